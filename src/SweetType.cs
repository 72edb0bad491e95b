/// <summary>
/// none, which is zero and so the default, then sweet, sweet4, sweet5 and sweetX as 1 to 4.
/// </summary>
public enum SweetType
{
    none,
    sweet,
    sweet4,
    sweet5,
    sweetX,
}
