/// <summary>
/// unknown, which is zero and so the default, then FLOOR, WALL and TRANS as 1 to 3.
/// </summary>
public enum PortalType
{
    unknown,
    FLOOR,
    WALL,
    TRANS,
}
