/*
 * Builds kitty definitions from text lines of the form TAG=value and turns each finished
 * definition into a placed GameKitty. Init resets the fields and allocates the arrays that the
 * APOS and SIZE parsers write into, so it must run before ParseLine. IsReady only reports whether
 * a TYPE was given. CreateKitty copies the parsed values into a new GameKitty and has it create
 * its map object.
 */
using UnityEngine;
using System.Collections.Generic;

public class KittyParse
{
    private string m_type;
    private int[] m_apos; // x,y,dir
    private int[] m_size; // size of x,y

    public KittyParse()
    {
    }

    /// <summary>
    /// The values go into the new kitty's own arrays, so later parsing into this parser's arrays
    /// does not change it.
    /// </summary>
    public GameKitty CreateKitty(GridMap map)
    {
        GameKitty kitty = new GameKitty();
        if (kitty != null)
        {
            if (kitty.m_apos == null) { kitty.m_apos = new int[3]; }
            if (kitty.m_size == null) { kitty.m_size = new int[2]; }

            kitty.m_type = m_type;
            for (int i = 0; i < 3; i++) { kitty.m_apos[i] = m_apos[i]; }
            for (int i = 0; i < 2; i++) { kitty.m_size[i] = m_size[i]; }

            kitty.CreateStuff(map);
        }
        return kitty;
    }

    public bool IsReady()
    {
        if (string.IsNullOrEmpty(m_type))
        {
            return false;
        }
        return true;
    }

    public void Init()
    {
        m_type = string.Empty;
        if (m_apos == null) { m_apos = new int[3]; }
        if (m_size == null) { m_size = new int[2]; }
        m_apos[0] = m_apos[1] = m_apos[2] = 0;
        // Without a SIZE line a kitty occupies one cell, and its direction is 0 when APOS omits
        // it.
        m_size[0] = m_size[1] = 1;
    }

    public void ParseLine(string line)
    {
        // The text before '=' must be non-empty, so '=X', a line without '=' and an unknown tag
        // are all logged. The TYPE value ends up uppercase because the line is uppercased.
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
                case "TYPE":
                    this.ParseTYPE(param);
                    return;

                case "APOS":
                    this.ParseAPOS(param);
                    return;

                case "SIZE":
                    this.ParseSIZE(param);
                    return;
            }
        }
        Debug.Log(ValvanixGlobal.debug_line + "[KITTY] DATA ERROR : " + line);
    }

    private void ParseTYPE(string param)
    {
        m_type = param;

        if (string.IsNullOrEmpty(param))
        {
            Debug.Log(ValvanixGlobal.debug_line + "[KITTY] TYPE ERROR");
        }
    }

    private void ParseAPOS(string param)
    {
        // Takes x, y and an optional direction, so '4,7' gives x=4, y=7, dir=0. TryParse writes 0
        // on failure, so a bad value such as '3,X' still stores x=3, y=0 before the error is
        // logged.
        string[] apos = param.Split(',');
        int count = apos.Length;
        if (count >= 2)
        {
            m_apos[2] = 0;
            if (int.TryParse(apos[0], out m_apos[0]) && int.TryParse(apos[1], out m_apos[1]))
            {
                if (count > 2)
                {
                    if (int.TryParse(apos[2], out m_apos[2]))
                    {
                        return;
                    }
                }
                else
                    return;
            }
        }
        Debug.Log(ValvanixGlobal.debug_line + "[KITTY] APOS ERROR");
    }

    private void ParseSIZE(string param)
    {
        string[] size = param.Split(',');
        int count = size.Length;
        if (count == 2)
        {
            if (int.TryParse(size[0], out m_size[0]) && int.TryParse(size[1], out m_size[1]))
            {
                return;
            }
        }
        Debug.Log(ValvanixGlobal.debug_line + "[KITTY] SIZE ERROR");
    }
}
