/*
 * Keeps the ordered list of level file names read from the Maps/maplist text resource, plus the
 * saved star count for each level, and decides which levels are unlocked. LoadList must run before
 * the other methods, because they index the static arrays it fills.
 */
using System;
using UnityEngine;

public class Level
{
	public static String[] m_levelFile;
	public static int[] m_levelStar;

	public Level()
	{
	}

	public static String GetLevelFile(int index)
	{
		if (index >= 0 && index < m_levelFile.Length) {
			return m_levelFile[index];
		}
		return null;
	}

	public static int GetTotal()
	{
		return m_levelFile.Length;
	}

	public static bool CanPlayLevel(int index)
	{
		if (index == 0) {
			return true;
		}
		int indexB = index - 1;
		// A level opens when the level before it has at least one star. For example, index 3
		// checks m_levelStar[2]. Negative indices and any index past the last level return false.
		if (indexB >= 0 && indexB < GetTotal() - 1 && m_levelStar[indexB] > 0) {
			return true;
		}
		return false;
	}

	public static void LoadList()
	{
		TextAsset txt = Resources.Load("Maps/maplist") as TextAsset;
		String[] buf = txt.text.Split('\n');
		int count = 0;
		foreach (String str in buf) {
			// The first pass counts non-blank lines so the array can be sized exactly. The second
			// pass stores trimmed names, and the trim also strips a trailing \r from CRLF text.
			if (String.IsNullOrEmpty(str.Trim())) {
				continue;
			}
			count++;
		}
		m_levelFile = new String[count];
		count = 0;
		foreach (String str in buf) {
			String fileName = str.Trim();
			if (String.IsNullOrEmpty(fileName)) {
				continue;
			}
			m_levelFile[count++] = fileName;
		}
		if (m_levelStar == null) {
			m_levelStar = new int[count];
		}
		// Star counts are read from keys under the current login prefix, so calling LoadList again
		// after a login change loads that account's stars.
		for (int i = 0; i < count; i++) {
			String key = Const.GetMapStarDir() + m_levelFile[i];
			if (PlayerPrefs.HasKey(key)) {
				m_levelStar[i] = PlayerPrefs.GetInt(key);
			}else{
				m_levelStar[i] = 0;
			}
		}
	}

}
