/// <summary>
/// Two values: fade_in, which is zero and so the default, and fade_out.
/// </summary>
public enum FadeStyle
{
    fade_in,
    fade_out,
}
