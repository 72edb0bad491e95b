/*
 * Collects camera steps and a view size from text lines and builds a View holding the steps. Init
 * allocates arrays of Const.MAX_VIEW_NUM entries and resets the count, so it must precede
 * ParseLine. Each accepted MOV, AMOV, POS or APOS line appends one step, and CreateView copies the
 * steps into arrays sized to the count.
 */
using UnityEngine;
using System.Collections.Generic;

public class ViewParse
{
    private GridPosView[] m_pos;
    private bool[] m_mov;
    private bool[] m_apos;
    private int m_posNum;

    /// <summary>
    /// Square view size: ParseSIZE stores the larger of its two values, and it stays 9 without a
    /// valid SIZE line.
    /// </summary>
    public int m_size = 9;

    public ViewParse()
    {
    }

    public View CreateView(GridMap map)
    {
        View view = new View();
        if (view != null)
        {
            view.m_pos = new GridPosView[m_posNum];
            view.m_mov = new bool[m_posNum];
            view.m_apos = new bool[m_posNum];
            view.m_posNum = m_posNum;
            for (int i = 0; i < m_posNum; i++)
            {
                view.m_pos[i] = m_pos[i];
                view.m_mov[i] = m_mov[i];
                view.m_apos[i] = m_apos[i];
            }
        }
        return view;
    }

    public void Init()
    {
        m_pos = new GridPosView[Const.MAX_VIEW_NUM];
        m_mov = new bool[Const.MAX_VIEW_NUM];
        m_apos = new bool[Const.MAX_VIEW_NUM];
        m_posNum = 0;
    }

    public void ParseLine(string line)
    {
        // The text before '=' must be non-empty, and lines without '=' and unknown tags are
        // logged.
        int cut_idx = line.IndexOf('=');
        if (cut_idx > 0)
        {
            line = line.ToUpper();
            string tag = line.Remove(cut_idx);
            string param = line.Remove(0,cut_idx+1);
            tag = tag.Trim();
            param = param.Trim();
            switch (tag)
            {
                case "SIZE":
                    this.ParseSIZE(param);
                    return;

                // MOV and AMOV scroll to their target while POS and APOS jump. The A forms give
                // absolute map cells, and the others give offsets from the previous target.
                case "MOV":
                    this.ParseMOVPOS(param, true, false);
                    return;

                case "AMOV":
                    this.ParseMOVPOS(param, true, true);
                    return;

                case "POS":
                    this.ParseMOVPOS(param, false, false);
                    return;

                case "APOS":
                    this.ParseMOVPOS(param, false, true);
                    return;
            }
        }
        Debug.Log(ValvanixGlobal.debug_line + "VIEW DATA ERROR : " + line);
    }

    private void ParseSIZE(string param)
    {
        string[] arr = param.Split(',');
        int size_x = 0;
        int size_y = 0;
        if (arr.Length == 2)
        {
            if (int.TryParse(arr[0], out size_x) && int.TryParse(arr[1], out size_y))
            {
                // For example, SIZE=9,12 stores 12.
                if (size_x < size_y) { size_x = size_y; }
                m_size = size_x;
                return;
            }
        }

        Debug.Log(ValvanixGlobal.debug_line + "VIEW SIZE ERROR");
    }

    private void ParseMOVPOS(string param, bool mov, bool apos)
    {
        string[] arr = param.Split(',');
        // Exactly two integers are required, so '1,2,3' or '1,x' adds no step.
        if (arr.Length == 2)
        {
            int x = 0;
            int y = 0;
            if (int.TryParse(arr[0], out x) && int.TryParse(arr[1], out y))
            {
                m_pos[m_posNum].x = x;
                m_pos[m_posNum].y = y;
                m_mov[m_posNum] = mov;
                m_apos[m_posNum++] = apos;
                return;
            }
        }

        Debug.Log(ValvanixGlobal.debug_line + "VIEW POSITION ERROR");
    }
}
