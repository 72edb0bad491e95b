/*
 * Gathers a spawner definition from text lines and builds a Spawn from it. Init must run first: it
 * allocates the fixed-size list, rate and position arrays and sets the defaults of unlimited time
 * and no water. ParseLine handles TIME, LIST, RATE, POS, APOS and a bare WATER line, and LIST is
 * what selects the list type. CreateSpawn normalises rates through PureListRate and then copies
 * everything into right-sized arrays of a new SpawnList.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnParse
{
    private SpawnType m_type;

    // SpawnList
    private int m_time;
    private string[] m_list;
    private float[] m_rate;
    private int m_listNum;
    private int m_rateNum;

    // SpawnCommon
    private GridPosView[] m_pos;
    private GridDir[] m_dir;
    private bool[] m_apos;
    private int m_posNum;

    //
    private bool m_water;

    public SpawnParse()
    {
    }

    public Spawn CreateSpawn(GridMap map)
    {
        Spawn spawn = null;
        switch (m_type)
        {
            // SpawnList
            case SpawnType.list:

                PureListRate();
                // PureListRate sets the count to 0 when names and rates cannot be reconciled or no
                // name remains, so the definition yields null.
                if (m_listNum <= 0)
                {
                    Debug.Log(ValvanixGlobal.debug_line + "SPAWN LIST HAS NO VALID DATA");
                    return null;
                }

                SpawnList spawn_list = new SpawnList();
                spawn_list.m_time = m_time;
                spawn_list.m_list = new string[m_listNum];
                spawn_list.m_rate = new float[m_listNum];
                spawn_list.m_listNum = m_listNum;

                spawn = spawn_list;
                for (int i = 0; i < m_listNum; i++)
                {
                    spawn_list.m_list[i] = m_list[i];
                    spawn_list.m_rate[i] = m_rate[i];
                }
                break;
        }

        if (spawn != null)
        {
            spawn.SetGridMap(map);

            spawn.m_type = m_type;

            spawn.m_water = m_water;
            spawn.m_pos = new GridPosView[m_posNum];
            spawn.m_dir = new GridDir[m_posNum];
            spawn.m_apos = new bool[m_posNum];
            spawn.m_posNum = m_posNum;
            for (int i = 0; i < m_posNum; i++)
            {
                spawn.m_pos[i] = m_pos[i];
                spawn.m_dir[i] = m_dir[i];
                spawn.m_apos[i] = m_apos[i];
            }
        }

        return spawn;
    }

    public void Init()
    {
        m_type = SpawnType.unknown;

        // SpawnList
        m_time = -1;
        m_list = new string[Const.MAX_SPAWN_LIST];
        m_rate = new float[Const.MAX_SPAWN_LIST];
        m_listNum = 0;
        m_rateNum = 0;
        // -1 marks a rate never given, which PureListRate treats like 0.
        for (int i = 0; i < Const.MAX_SPAWN_LIST; i++) { m_rate[i] = -1.0f; }

        // SpawnCommon
        m_pos = new GridPosView[Const.MAX_SPAWN_POS];
        m_dir = new GridDir[Const.MAX_SPAWN_POS];
        m_apos = new bool[Const.MAX_SPAWN_POS];
        m_posNum = 0;

        m_water = false;
    }

    public void ParseLine(string line)
    {
        line = line.Trim();
        line = line.ToUpper();
        // WATER alone on a line allows spawning at water positions.
        if (line == "WATER")
        {
            m_water = true;
            return;
        }
        int cut_idx = line.IndexOf('=');
        if (cut_idx > 0)
        {
            string tag = line.Remove(cut_idx);
            string param = line.Remove(0, cut_idx + 1);
            tag = tag.Trim();
            param = param.Trim();
            switch (tag)
            {
                case "TIME":
                    this.ParseTIME(param);
                    return;

                case "LIST":
                    this.ParseLIST(param);
                    return;

                case "RATE":
                    this.ParseRATE(param);
                    return;

                case "POS":
                    this.ParsePOS(param, false);
                    return;

                case "APOS":
                    this.ParsePOS(param, true);
                    return;
            }
        }
        Debug.Log(ValvanixGlobal.debug_line + "[SPAWN] DATA ERROR : " + line);
    }

    private void ParseTIME(string param)
    {
        // A parsed value other than 0 is kept. Both 0 and unparsable text become -1, which
        // SpawnList treats as unlimited.
        m_time = -1;
        if (int.TryParse(param, out m_time))
        {
            if (m_time == 0)
                m_time = -1;
            return;
        }
        m_time = -1;
        Debug.Log(ValvanixGlobal.debug_line + "[SPAWN] TIME DATA ERROR");
        return;
    }

    private void ParseLIST(string param)
    {
        // The type is set even when a duplicate LIST line is rejected. Empty names, as in 'A,,B',
        // are kept so they stay aligned with RATE positions until PureListRate drops them.
        m_type = SpawnType.list;
        if (m_listNum > 0)
        {
            Debug.Log(ValvanixGlobal.debug_line + "ALREADY HAS SPAWN:LIST");
            return;
        }
        string[] arr = param.Split(',');
        int count_a = arr.Length;
        string temp;
        foreach (string a in arr)
        {
            temp = a.Trim();

            if (m_listNum >= Const.MAX_SPAWN_LIST)
            {
                Debug.Log(ValvanixGlobal.debug_line + "TOO MANY SPAWN LIST DATA");
                break;
            }
            m_list[m_listNum++] = temp;
        }
    }

    private void ParseRATE(string param)
    {
        if (m_rateNum > 0)
        {
            Debug.Log(ValvanixGlobal.debug_line + "ALREADY HAS SPAWN:RATE");
            return;
        }
        string[] arr = param.Split(',');
        int count_a = arr.Length;
        string temp;
        int rate;
        foreach (string a in arr)
        {
            temp = a.Trim();
            rate = 0;
            // Rates are integers, so text such as '2.5' gives 0, which later counts as
            // unspecified.
            int.TryParse(temp, out rate);

            if (m_rateNum >= Const.MAX_SPAWN_LIST)
            {
                Debug.Log(ValvanixGlobal.debug_line + "TOO MANY SPAWN LIST RATE DATA");
                break;
            }
            m_rate[m_rateNum++] = rate;
        }
    }

    private void ParsePOS(string param, bool apos)
    {
        string[] arr = param.Split(',');
        int count_p = arr.Length;
        if (count_p >= 2)
        {
            int x = 0;
            int y = 0;
            int dir = -1;
            if (int.TryParse(arr[0], out x) && int.TryParse(arr[1], out y))
            {
                m_pos[m_posNum].x = x;
                m_pos[m_posNum].y = y;
                // Without a third value, the direction keeps its default from Init. A value below
                // 0 or above GridDir.center becomes GridDir.down, and non-numeric text is taken as
                // 0 because TryParse writes 0.
                if (count_p > 2 )
                {
                    int.TryParse(arr[2], out dir);
                    if (dir < 0 || dir > (int)GridDir.center)
                    {
                        dir = (int)GridDir.down;
                    }
                    m_dir[m_posNum] = (GridDir)dir;
                }
                // POS stores view coordinates that SpawnList converts, while APOS stores map
                // coordinates used as given.
                m_apos[m_posNum] = apos;
                m_posNum++;
            }
            else
            {
                Debug.Log(ValvanixGlobal.debug_line + "SPAWN POSITION ERROR");
            }
        }
    }

    /// <summary>
    /// Turns names and weights into cumulative rates out of 10000 and drops empty names, keeping
    /// each name paired with the rate at the same index.
    /// </summary>
    private void PureListRate()
    {
        // More rates than names clears the list. Fewer rates is allowed, and the missing ones stay
        // -1.
        if (m_listNum < m_rateNum)
        {
            m_listNum = 0;
            Debug.Log(ValvanixGlobal.debug_line + "SPAWN LIST & RATE NUMBER ERROR");
            return;
        }

        string[] list_arr = new string[Const.MAX_SPAWN_LIST];
        float[] rate_arr = new float[Const.MAX_SPAWN_LIST];

        // 对list数组做过滤
        int valid_counter = 0;
        // An empty name is dropped together with its rate, so names [A, '', B] with rates [1, 5,
        // 3] become [A, B] with [1, 3].
        for (int i = 0; i < m_listNum; i++)
        {
            if (string.IsNullOrEmpty(m_list[i])) { continue; }
            list_arr[valid_counter] = m_list[i];
            rate_arr[valid_counter] = m_rate[i];
            valid_counter++;
        }
        m_listNum = valid_counter;

        // 统计rate信息
        valid_counter = 0;
        float total = 0;
        // valid_counter now counts entries whose rate is 0 or missing, while total sums only the
        // positive rates.
        for (int i = 0; i < m_listNum; i++)
        {
            if (rate_arr[i] > 0)
            {
                total += rate_arr[i];
            }
            else
            {
                valid_counter++;
            }
        }

        float rate;
        if (valid_counter > 0)
        {
            // A total of 10000 or more leaves nothing to share, so the list is cleared.
            if (total >= 10000)
            {
                m_listNum = 0;
                Debug.Log(ValvanixGlobal.debug_line + "SPAWN LIST - RATE ERROR - TOTAL TOO BIG (>=10000)");
                return;
            }
            // Unspecified entries split the remainder equally: names A, B, C with RATE=3000 give
            // [3000, 3500, 3500].
            rate = (10000 - total) / valid_counter;
            for (int i = 0; i < m_listNum; i++)
            {
                if (rate_arr[i] <= 0)
                {
                    rate_arr[i] = rate;
                }
            }
        }
        else
        {
            // When every rate is given, they are scaled to sum to 10000, so RATE=1,3 uses factor
            // 2500 and gives [2500, 7500].
            rate = 10000 / total;
            for (int i = 0; i < m_listNum; i++)
            {
                rate_arr[i] *= rate;
            }
        }

        // Prefix sums turn [3000, 3500, 3500] into [3000, 6500, 10000], the form SpawnList.DoSpawn
        // rolls against.
        rate = 0;
        for (int i = 0; i < m_listNum; i++)
        {
            rate += rate_arr[i];
            m_list[i] = list_arr[i];
            m_rate[i] = rate;
        }
    }
}
