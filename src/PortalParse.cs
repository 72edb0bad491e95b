/*
 * Collects a portal definition from TYPE and APOS lines and builds the matching Portal subclass.
 * Init resets the type and count and allocates the 2×3 table, whose first accepted APOS fills the
 * IN end and second the OUT end. CreatePortal adjusts directions by type, copies both rows, hands
 * over the map and has the portal place its objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class PortalParse
{
    private PortalType m_type;
    private int[,] m_apos; // x,y,dir
    private int m_aposNum;

    public PortalParse()
    {
    }

    /// <summary>
    /// Each portal type normalises the parsed direction before it is copied. If TYPE was never set,
    /// or the two positions were not both given, the result is null.
    /// </summary>
    public Portal CreatePortal(GridMap map)
    {
        Portal portal = null;
        if (m_aposNum < 2) { return null; }
        switch (m_type)
        {
            case PortalType.FLOOR:
                portal = new PortalFloor();
                // Floor portals keep no facing, so both ends get GridDir.center whatever APOS
                // gave.
                m_apos[0, 2] = (int)GridDir.center;
                m_apos[1, 2] = (int)GridDir.center;
                break;

            case PortalType.WALL:
                portal = new PortalWall();
		        // Values under 4 are set to GridDir.up, and then any value over 3 is set to
		        // GridDir.down, leaving wall portals only these two facings.
		        if (m_apos[0,2] < 4) { m_apos[0,2] = (int)GridDir.up; }
		        if (m_apos[0,2] > 3) { m_apos[0,2] = (int)GridDir.down; }
		        if (m_apos[1,2] < 4) { m_apos[1,2] = (int)GridDir.up; }
		        if (m_apos[1,2] > 3) { m_apos[1,2] = (int)GridDir.down; }
                break;

            case PortalType.TRANS:
                portal = new PortalTrans();
		        // Masking with 6 keeps only the bits worth 2 and 4, so each end holds 0, 2, 4 or
		        // 6. For example, 5 becomes 4 and 3 becomes 2.
		        m_apos[0,2] &= 6;
		        m_apos[1,2] &= 6;
                break;
        }

        if (portal != null)
        {
            portal.m_type = m_type;
            // A fresh array keeps the portal apart from this parser's table, which the adjustments
            // above change in place.
            portal.m_apos = new int[2, 3];
            portal.m_apos[0, 0] = m_apos[0, 0];
            portal.m_apos[0, 1] = m_apos[0, 1];
            portal.m_apos[0, 2] = m_apos[0, 2];
            portal.m_apos[1, 0] = m_apos[1, 0];
            portal.m_apos[1, 1] = m_apos[1, 1];
            portal.m_apos[1, 2] = m_apos[1, 2];
            portal.SetGridMap(map);
            portal.CreateStuff();
        }

        return portal;
    }

    public void Init()
    {
        m_type = PortalType.unknown;
        m_aposNum = 0;
        if (m_apos == null) { m_apos = new int[2, 3]; }
    }

    public void ParseLine(string line)
    {
        line = line.Trim();
        // Uppercasing lets TYPE values such as 'floor' match the names below.
        line = line.ToUpper();
        int cut_idx = line.IndexOf('=');
        if (cut_idx > 0)
        {
            string tag = line.Remove(cut_idx);
            string param = line.Remove(0,cut_idx+1);
            tag = tag.Trim();
            param = param.Trim();
            switch (tag)
            {
                case "TYPE":
                    this.ParseTYPE(param);
                    return;

                case "APOS":
                    this.ParseAPOS(param);
                    return;
            }
        }
        Debug.Log(ValvanixGlobal.debug_line + "[PORTAL] DATA ERROR : " + line);
    }

    private void ParseTYPE(string param)
    {
        switch (param)
        {
            case "FLOOR":
                m_type = PortalType.FLOOR;
                return;
            
            case "WALL":
                m_type = PortalType.WALL;
                return;
            
            case "TRANS":
                m_type = PortalType.TRANS;
                return;
            
            default:
                Debug.Log(ValvanixGlobal.debug_line + "[PORTAL] TYPE ERROR");
                return;
        }
    }

    private void ParseAPOS(string param)
    {
        // Further APOS lines are logged and ignored, so the first two ends are kept.
        if (m_aposNum >= 2)
        {
            Debug.Log(ValvanixGlobal.debug_line + "[PORTAL] TOO MANY POSITION");
            return;
        }

        string[] apos = param.Split(',');
        int count = apos.Length;
        int x,y,d;
        // All three values are required, and the direction must lie between GridDir.up and
        // GridDir.center inclusive. A rejected line does not advance the count.
        if (count >= 3)
        if (int.TryParse(apos[0], out x))
        if (int.TryParse(apos[1], out y))
        if (int.TryParse(apos[2], out d))
        if (d >= (int)GridDir.up && d <= (int)GridDir.center)
        {
            m_apos[m_aposNum, 0] = x;
            m_apos[m_aposNum, 1] = y;
            m_apos[m_aposNum, 2] = d;
            m_aposNum++;
            return;
        }
        Debug.Log(ValvanixGlobal.debug_line + "[PORTAL] POSITION ERROR");
    }
}
