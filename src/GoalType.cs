/// <summary>
/// Two values: unknown, which is zero and so the default, and remove.
/// </summary>
public enum GoalType
{
    unknown,
    remove,
}
