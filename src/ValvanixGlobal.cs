using UnityEngine;
using System;

public static class ValvanixGlobal
{

	//	玩家初始化遊戲後，而<load hard level>尚未開啟前，
	//	提示玩家注意關卡的難度定義

	public const int HelpLevel = 5; // level id start from 0
	/// <summary>
	/// Starts true on every run. Nothing here stores it.
	/// </summary>
	public static bool FirstHelp = true;
	public static String debug_line;
	
	public static string MapFilePath;
	public static string MapLevelFile;
}
