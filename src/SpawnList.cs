/*
 * Spawner that, on each DoSpawn, fills each empty chess-layer position with a piece picked at
 * random from a weighted list.
 */
using UnityEngine;

public class SpawnList : Spawn
{
    public int m_time;
    public string[] m_list;
    public float[] m_rate;
    public int m_listNum;

    public SpawnList()
    {
    }

    public override void DoSpawn()
    {
        // m_time counts the rounds left that create something. At 0 spawning stops, and a negative
        // count is never decremented, so it never runs out.
        if (m_time == 0) { return; }

        if (m_listNum <= 0) { return; }

        GridPosMap pos;

        Stuff newstuff = null;
        float rate;
        int j;
        bool trigger = false;

        int water = m_map.GetWaterGridMap();
        for (int i = 0; i < m_posNum; i++)
        {
            if (m_apos[i])
            {
                pos.x = m_pos[i].x;
                pos.y = m_pos[i].y;
            }
            else
            {
                pos = m_map.GridPosViewToMap(m_pos[i]);
            }

            if (!m_water)
            {
                // Unless WATER was set, positions whose y is at or past GetWaterGridMap's value
                // are skipped.
                if (pos.y >= water) { continue; }
            }

            if (m_map.IsGridEmpty(Const.LAYER_CHESS, pos))
            {
                // m_rate is cumulative, so its last entry is the total, and the first entry not
                // below the roll wins. With [3000, 6500, 10000], a roll of 4200 picks entry 1.
                rate = Random.Range(0.0f, m_rate[m_listNum-1]);
                for (j = 0; j < m_listNum; j++)
                {
                    if (rate <= m_rate[j])
                    {
                        newstuff = m_map.CreateStuff(m_list[j], pos);
                        if (newstuff)
                        {
                            trigger = true;
                        }
                        break;
                    }
                }

                SetChessShowPath(newstuff, m_dir[i]);
            }
        }

        if (trigger)
        {
            if (m_time > 0) { m_time--; }

            m_map.HoldSweet(Const.SWEET_DELAY);
        }
    }
}
