/*
 * Plays back camera steps on a GridMap, one per NextAction call, starting from the cell given to
 * InitAction. Each step jumps or scrolls to its target, and past the last step the view action is
 * set to null.
 */
using UnityEngine;

public class View
{
    public GridPosView[] m_pos;
    public bool[] m_mov;
    public bool[] m_apos;
    public int m_posNum;

    private int m_actionIdx = -1;
    private int m_targetIdx = -1;
    private GridPosMap m_target;

    public View()
    {
    }

    public void InitAction(GridPosMap start)
    {
        m_actionIdx = -1;
        m_targetIdx = -1;
        m_target = start;
    }

    public void NextAction(GridMap map)
    {
        m_actionIdx++;
        if (m_actionIdx >= m_posNum)
        {
            map.SetViewAction(null);
            return;
        }
        if (m_targetIdx < m_actionIdx)
        {
            m_targetIdx++;
            if (m_apos[m_targetIdx])
            {
                m_target.x = m_pos[m_targetIdx].x;
                m_target.y = m_pos[m_targetIdx].y;
            }
            else
            {
                // Relative steps add to the previous target: from (5,5), offset (2,0) reaches
                // (7,5), an absolute (1,1) then gives (1,1), and offset (0,3) gives (1,4).
                m_target.x += m_pos[m_targetIdx].x;
                m_target.y += m_pos[m_targetIdx].y;
            }
            if (m_mov[m_targetIdx])
            {
                map.SetViewScrollTo(m_target);
            }
            else
            {
                map.SetViewTo(m_target);
            }
        }
    }
}
