/*
 * Holds a kitty's type, grid position with direction and footprint, and links them to its map
 * object. CreateStuff places that object from the stored values. CloneKitty reports the current
 * type and a score to the map, removes its own object, and then takes over another kitty's values.
 */
using UnityEngine;

public class GameKitty
{
    public string m_type;
    public int[] m_apos; // x,y,dir
    public int[] m_size; // size of x,y
    private Stuff m_stuff;
    public GameKitty()
    {
    }
    public void CreateStuff(GridMap map)
    {
        GridPosMap pos;
        pos.x = m_apos[0];
        pos.y = m_apos[1];
        m_stuff = map.CreateKitty(pos, m_type, m_apos[2], m_size[0], m_size[1]);
    }

    public void CloneKitty(GridMap map, GameKitty kitty)
    {
        map.AddNameCount(m_type);
        map.AddScore(Const.SCORE_KITTY);

        KittyFree();

        m_type = kitty.m_type;
        for (int i = 0; i < 3; i++) { m_apos[i] = kitty.m_apos[i]; }
        for (int i = 0; i < 2; i++) { m_size[i] = kitty.m_size[i]; }
        // The Stuff reference is shared, not copied, while the arrays above are copied element by
        // element.
        m_stuff = kitty.m_stuff;
    }

    private void KittyFree()
    {
        if (m_stuff == null) { return; }
        m_stuff.TriggerEffect(RemoveForce.move);
        m_stuff = null;
    }
}
