/// <summary>
/// Two values: unknown, which is zero and so the default, and list.
/// </summary>
public enum SpawnType
{
    unknown,
    list,
}
