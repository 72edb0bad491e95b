/*
 * Base for spawners that drop new pieces at a list of positions on a GridMap. Each position has
 * its own entry direction and a flag choosing map or view coordinates. SetChessShowPath starts a
 * newly created piece moving and shifts it back from its cell.
 */
using UnityEngine;

public abstract class Spawn
{
    public SpawnType m_type;

    // SpawnCommon
    public GridPosView[] m_pos;
    public GridDir[] m_dir;
    /// <summary>
    /// When true, the matching m_pos entry is used as map coordinates as given. When false, it goes
    /// through GridPosViewToMap.
    /// </summary>
    public bool[] m_apos;
    public int m_posNum;

    public bool m_water;

    protected GridMap m_map;

    protected Spawn()
    {
    }

    public abstract void DoSpawn();

    public void SetGridMap(GridMap map)
    {
        m_map = map;
    }

    protected void SetChessShowPath(Stuff stuff, GridDir dir)
    {
        if (stuff == null) { return; }
        if (dir == GridDir.center) { return; }

        float x = 0;
        float y = 0;

        switch (dir)
        {
            case GridDir.up:
                y = -1;
                break;

            case GridDir.up_right:
                x = -1;
                y = -1;
                break;

            case GridDir.right:
                x = -1;
                break;

            case GridDir.down_right:
                x = -1;
                y = 1;
                break;

            case GridDir.down:
                y = 1;
                break;

            case GridDir.down_left:
                x = 1;
                y = 1;
                break;

            case GridDir.left:
                x = 1;
                break;

            case GridDir.up_left:
                x = 1;
                y = -1;
                break;
        }

        // The piece is shifted by 0.6 of a cell: for GridDir.right, x drops by 0.6 × GRID_SIZE,
        // and for GridDir.up, y drops by the same amount. The same 0.6 goes to SetMove, and pieces
        // in water use the float speed.
        float real = 0.6f;
        if (stuff.InWater())
        {
            stuff.SetMove(dir, Const.CHESS_SPEED_FLOAT, real);
        }
        else
        {
            stuff.SetMove(dir, Const.CHESS_SPEED, real);
        }

        x *= real;
        y *= real;
        x = x * Const.GRID_SIZE + stuff.transform.position.x;
        y = y * Const.GRID_SIZE + stuff.transform.position.y;
        stuff.transform.position = new Vector3(x, y, stuff.transform.position.z);
    }
}
