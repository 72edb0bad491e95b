/*
 * Collects a laser's settings from KEY=VALUE text lines into six ints and hands them to the map to
 * build the laser. Init must run before ParseLine. CreateLaser uses whatever was parsed, with 0 in
 * any slot not set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

public class LaserParse
{
	public LaserParse()
	{
	}
	public Laser CreateLaser(GridMap map)
	{
		GridPosMap gridpos;
		// Slots 0 and 1 hold the position, 2 the direction, 3 and 4 the starting and full energy,
		// and 5 the rotation.
		gridpos.x = m_data[0];
		gridpos.y = m_data[1];
		return map.CreateLaser(gridpos,(GridDir) m_data[2],m_data[3],m_data[4],m_data[5]);
	}
	public void Init()
	{
       if(m_data == null)
       {
          m_data = new int[6];
       }
       for (int i = 0; i < 6; i++)
       {
         m_data[i] = 0;
       }
	}
	public void ParseLine(string line)
	{
		int pos = line.IndexOf('=');
      // A line with no '=', or one starting with '=', is logged as a data error.
      if(pos > 0)
      {
      	// Keys match case-insensitively because the whole line is upper-cased.
      	line = line.ToUpper();
       string left = line.Remove(pos);
       string right = line.Remove(0, pos+1);
       left = left.Trim();
       right = right.Trim();
         switch(left)
         {
         	case "APOS":
         		ParseAPOS(right);
         		return;
         	case "ENERGY":
         		ParseENERGY(right);
         		return;
         	case "ROTATE":
         		ParseROTATE(right);
         		return;
         }
      }

      Debug.Log(ValvanixGlobal.debug_line + "[LASER] DATA ERROR : " + line);
	}


    private void ParseAPOS(string param)
    {
    	string[] p = param.Split(',');
    	int count = p.Length;
    	if (count >= 2)
    	{
    		// Direction defaults to 0 when only x,y is given. A third value is read if present,
    		// and any further values are ignored; e.g. "apos = 3,4,2" fills slots 0 to 2 with 3, 4
    		// and 2.
    		m_data[2] = 0;
	    	if (int.TryParse(p[0], out m_data[0]) && int.TryParse(p[1], out m_data[1]))
	    	{
	    		if (count > 2)
	    		{
		    		if(int.TryParse(p[2], out m_data[2]))
		    		{
		    			return;
		    		}
	    		}
	    		else
	    		{
	    			return;
	    		}
	    	}
    	}
      Debug.Log(ValvanixGlobal.debug_line + "[LASER] APOS ERROR");
    }

    private void ParseENERGY(string param)
    {
    	string[] p = param.Split(',');
    	int count = p.Length;
    	// ENERGY needs exactly two values, starting and full energy.
    	if (count == 2)
    	{
	    	if (int.TryParse(p[0], out m_data[3]) && int.TryParse(p[1], out m_data[4]))
	    	{
	    		return;
	    	}
    	}
      Debug.Log(ValvanixGlobal.debug_line + "[LASER] ENERGY ERROR");
    }

    private void ParseROTATE(string param)
    {
    	if(int.TryParse(param, out m_data[5]))
    	{
    		return;
    	}
      Debug.Log(ValvanixGlobal.debug_line + "[LASER] ROTATE ERROR");
    }

    private int[] m_data;
}
