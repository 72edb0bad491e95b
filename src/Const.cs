/*
 * Holds game-wide constants and builds the PlayerPrefs key prefixes used for per-account data.
 * Each prefix starts with a login-dependent segment from GetLoginDir, so a Facebook or Google Play
 * account gets its own key space, while a guest, or any account without an id, shares the bare
 * prefix. GetMapStarDir and GetMapScoreDir add the STAR- or SCORE- tag after the MAP- prefix.
 * Level reads its star counts through that prefix, and ValvanixPlayer reads and writes its values
 * through GetPlayerDir. The remaining members are fixed numeric limits, layer indices, timing
 * values and score values.
 */
using System;

public static class Const
{
	public const String MEMORY_PLAYER = "PLAYER-";
	public const String MEMORY_MAP = "MAP-";
	public const String MEMORY_STAR = "STAR-";
	public const String MEMORY_SCORE = "SCORE-";

	public static String GetPlayerDir()
	{
		return GetLoginDir() + MEMORY_PLAYER;
	}

	public static String GetMapDir()
	{
		return GetLoginDir() + MEMORY_MAP;
	}

	public static String GetMapStarDir()
	{
		return GetMapDir() + MEMORY_STAR;
	}

	public static String GetMapScoreDir()
	{
		return GetMapDir() + MEMORY_SCORE;
	}

	/// <summary>
	/// Returns an empty string when Login.m_id is null or empty, or when the login type is neither
	/// Facebook nor Google Play, so guest data is keyed with no account segment. For example, type
	/// LOGIN_GOOGLEPLAY with id "42" gives "GP-42-", and GetMapStarDir then yields
	/// "GP-42-MAP-STAR-". The Login fields are read on every call, so changing them changes every
	/// key built afterwards.
	/// </summary>
	private static String GetLoginDir()
	{
		String dir = string.Empty;
		if (!String.IsNullOrEmpty(Login.m_id)) {
			switch (Login.m_type) {
			case Login.LOGIN_FACEBOOK:
				dir = "FB-" + Login.m_id + "-";
				break;
			case Login.LOGIN_GOOGLEPLAY:
				dir = "GP-" + Login.m_id + "-";
				break;
			default:
				break;
			}
		}
		return dir;
	}

	//	Game environment

	public const int GAME_STAR_NUM = 3;

	//	Shop Control

	public const int SHOP_PAGE_GEM = 0;
	public const int GEM_TO_HEART = 5;
	public const int HEART_FROM_TV = 3;
	public const int HEART_DEFAULT = 10;
	public const int HEART_TICK = 600;	// 600 seconds = 10 minutes

	//	Game Rule Defines

	public const int UNITY_LAYER_UI = 5;
	public const int UNITY_LAYER_VFX = 11;
	public const int UNITY_LAYER_GUI = 12;
	public const int UNITY_LAYER_POPUP = 13;
	public const int ITEM_MAX = 4;

	public const float SCREEN_SPAN = 0.4f;
	public const float SCREEN_SPAN_B = 3.6f;

	public const float GRID_SIZE = 1.28f;
	public const float LEVEL_SPAN = 2.2f;

	public const float PI = 3.1415927f;

	public const int MAX_GRID_NUM = 36;
	public const int MAX_GRID_VIEW_NUM = 9;
	public const int MIN_GRID_VIEW_NUM = 7;

	public const int MAX_ACTION_NUM = 16;
	public const int MAX_GOAL_NUM = 16;
	public const int MAX_MAINGOAL_NUM = 3;
	public const int MAX_NAMEBUF_NUM = 256;

	public const int MAX_KITTY_NUM = 32;

	public const int MAX_PORTAL_NUM = 54;
	public const int MAX_SPAWN_NUM = 54;
	public const int MAX_SPAWN_LIST = 36;
	public const int MAX_SPAWN_POS = 36;
	public const int MAX_VIEW_NUM = 16;

	public const int BASIC_CHESS_NUM = 6;

	public const int LAYER_TOTAL_NUM = 6;
	public const int LAYER_UNDER = 0;
	public const int LAYER_ICE = 1;
	public const int LAYER_CHESS = 2;
	public const int LAYER_COVER1 = 3;
	public const int LAYER_COVER2 = 4;
	public const int LAYER_TOP = 5;

	public const int LAYER_CBLET = 0;
	public const int LAYER_GRASS = 1;
	public const int LAYER_CAGE = 3;
	public const int LAYER_JELLY = 3;
	public const int LAYER_GOAL = 4;

	/// <summary>
	/// All 32 bits set, which is the largest uint value.
	/// </summary>
	public const uint INVALID_UUID = 0xFFFFFFFF;

	public const int VIEW_SCROLL = 15;
	public const int WATRE_SPEED = 6;
	public const int CHESS_SPEED_FLOAT = 5;
	public const int CHESS_SPEED = 3;
	public const int CHESS_EXCHANGE = 5;
	public const int CHESS_UNEXCHANGE = 8;
	public const int CHESS_FADEIN = 6;
	public const int CHESS_FADEOUT = 16;
	public const int CHESS_ZOOMIN = 8;
	public const int CHESS_ZOOMOUT = 16;
	public const int CHESS_BLAST_HOLD = 15;
	public const int ARROW_SPEED = 15;
	public const int GEAR_SPEED = 60;
	public const int FOCUS_DELAY = 10;

	public const int SWEET_DELAY = 18;
	public const int SWEET_HOLD = 10;

	public const int GOAL_DELAY = 45;
	public const int GHOST_FALL_HOLD = 3;
	public const int GHOST_MOUSE_STEP = 12;
	public const int GHOST_DELAY = 1;
	public const int GHOST_LIFE_MIN = 42;
	public const int GHOST_LIFE_MAX = 49;

	public const int LASER_CHARGE = 16;
	public const int LASER_FALL_HOLD = 60;

	public const int EGGS_CHARGE = 16;

	public const int PENGUIN_FALL_HOLD = 25;

	public const int PORTAL_SPEED = 12;
	public const int PORTAL_DELAY = 8;

	public const int STUFF_FALL_HOLD = 15;

	//	Game rule limit

	public const int MAX_HP_FENCE = 5;
	public const int MAX_EP_LASER = 4;

	//	Special score for classic

	public const int SCORE_DEFAULT = 100;
	public const int SCORE_SUN_CHESS = 1000;
	public const int SCORE_WIND_CHESS = 2000;
	public const int SCORE_GHOST = 5000;
	public const int SCORE_KITTY = 1000;
	public const int SCORE_SOCCER = 10000;

	public const int SCORE_BOX = 100;
	public const int SCORE_CAGE = 100;
	public const int SCORE_DIRT = 100;
	public const int SCORE_FENCE = 500;
	public const int SCORE_GOLD_ORE = 500;
	public const int SCORE_ICE = 100;
	public const int SCORE_IRON = 100;
	public const int SCORE_JELLY = 100;
	public const int SCORE_OCTOPUS = 1000;
	public const int SCORE_PENGUIN = 200;
	public const int SCORE_ROCK = 100;
	public const int SCORE_RED_PENGUIN = 2000;
}
