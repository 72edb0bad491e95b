/// <summary>
/// Thirteen states in declared order from init, which is zero and so the default, to end.
/// </summary>
public enum MapParseState
{
    init,
    game,
    view,
    map,
    ice,
    misc,
    action,
    goal,
    kitty,
    laser,
    portal,
    spawn,
    end,
}
