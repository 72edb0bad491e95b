/// <summary>
/// Layers passed where an int layer goes; the same numbers as Const.LAYER_*.
/// </summary>
public static class StuffLayer
{
    public const int chess = Const.LAYER_CHESS;
}
