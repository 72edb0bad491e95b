/*
 * Base for a two-ended portal whose IN end is row 0 and OUT end is row 1 of m_apos, each row
 * holding x, y and direction. SetGridMap must supply the map before CreateStuff, which subclasses
 * implement using m_map.
 */
using UnityEngine;

public abstract class Portal
{
    public PortalType m_type;
    public int[,] m_apos; // x,y,dir
    protected GridMap m_map;

    protected Portal()
    {
    }

    public abstract void CreateStuff();

    public void SetGridMap(GridMap map)
    {
        m_map = map;
    }

    public GridPosMap GetPosIN()
    {
        GridPosMap pos;
        pos.x = m_apos[0,0];
        pos.y = m_apos[0,1];
        return pos;
    }

    public GridPosMap GetPosOUT()
    {
        GridPosMap pos;
        pos.x = m_apos[1,0];
        pos.y = m_apos[1,1];
        return pos;
    }

    public GridDir GetDirIN()
    {
        return (GridDir)m_apos[0,2];
    }

    public GridDir GetDirOUT()
    {
        return (GridDir)m_apos[1,2];
    }
}
