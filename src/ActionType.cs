/// <summary>
/// Two values, unknown and view; unknown is zero, so it is the default.
/// </summary>
public enum ActionType
{
    unknown,
    view,
}
