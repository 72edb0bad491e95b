/*
 * Holds the player's camera value, currencies, hearts, items and current level in static fields.
 * It persists them under PlayerPrefs keys prefixed by Const.GetPlayerDir, so each login keeps
 * separate values. Load changes a field only where its key exists and otherwise keeps the current
 * value, while Save writes every field and then flushes. Item counts are indexed by ItemType
 * values, and the ITEM_MAX choice slots hold ItemType values or ItemType.unknown.
 */
using UnityEngine;
using System;

public static class ValvanixPlayer
{

	public static float m_Camera;
	public static int m_Gem;
	public static int m_Coin;
	public static int m_Heart = 10;
	public static long m_HeartTime;
	public static int m_PlayLevel = -1;
	public static int[] m_Items;
	public static int[] m_ItemChoosed;

	public static void Load()
	{
		//	Load camera data
		String key = Const.GetPlayerDir() + "CAMERA";
		if (PlayerPrefs.HasKey(key)) {
			m_Camera = PlayerPrefs.GetFloat(key);
		}
		//	Load gem from PlayerPrefs
		key = Const.GetPlayerDir() + "GEM";
		if (PlayerPrefs.HasKey(key)) {
			m_Gem = PlayerPrefs.GetInt(key);
		}
		//	Load heart from PlayerPrefs
		key = Const.GetPlayerDir() + "HEART";
		if (PlayerPrefs.HasKey(key)) {
			m_Heart = PlayerPrefs.GetInt(key);
		}
		//	Load heart time from PlayerPrefs
		if (m_HeartTime == 0) {
			key = Const.GetPlayerDir() + "HEART_TIME";
			if (PlayerPrefs.HasKey(key)) {
				long.TryParse(PlayerPrefs.GetString(key), out m_HeartTime);
			}else{
				m_HeartTime = DateTime.Now.ToFileTimeUtc() / 10000000;
			}
		}

		//	Load items
		LoadItems();
	}
	
	public static void Save()
	{
		String key = Const.GetPlayerDir() + "CAMERA";
		PlayerPrefs.SetFloat(key, m_Camera);
		key = Const.GetPlayerDir() + "GEM";
		PlayerPrefs.SetInt(key, m_Gem);
		key = Const.GetPlayerDir() + "HEART";
		PlayerPrefs.SetInt(key, m_Heart);
		key = Const.GetPlayerDir() + "HEART_TIME";
		PlayerPrefs.SetString(key, m_HeartTime.ToString());
		SaveItems();
		PlayerPrefs.Save();
	}

	public static int IsItemChoosed(int item)
	{
		for (int i = 0; i < Const.ITEM_MAX; i++) {
			// Returns the first slot (0 to ITEM_MAX-1) that holds the item, or -1 if none does.
			// m_ItemChoosed must already be allocated, which Load does through InitItems.
			if (m_ItemChoosed[i] == item) {
				return i;
			}
		}
		return -1;
	}

	private static void LoadItems()
	{
		InitItems();
		String head = Const.GetPlayerDir() + "ITEMS-";
		String key;
		// Counts are indexed by ItemType value, from addStep1 to max.
		for (int i = ItemType.addStep1; i <= ItemType.max; i++) {
			key = (head + ItemType.GetName(i));
			if (PlayerPrefs.HasKey(key)) {
				m_Items[i] = PlayerPrefs.GetInt(key);
			}
		}
		for (int i = 0; i < Const.ITEM_MAX; i++) {
			key = (head + "CHOOSED-" + (i + 1).ToString());
			if (PlayerPrefs.HasKey(key)) {
				m_ItemChoosed[i] = PlayerPrefs.GetInt(key);
			}
		}
	}

	private static void SaveItems()
	{
		String head = Const.GetPlayerDir() + "ITEMS-";
		for (int i = ItemType.addStep1; i <= ItemType.max; i++) {
			PlayerPrefs.SetInt(head + ItemType.GetName(i), m_Items[i]);
		}
		for (int i = 0; i < Const.ITEM_MAX; i++) {
			PlayerPrefs.SetInt(head + "CHOOSED-" + (i + 1).ToString(), m_ItemChoosed[i]);
		}
	}

	private static void InitItems()
	{
		if (m_Items == null) {
			// Sized max + 1 so that ItemType values can index the array directly. Entries below
			// addStep1 are never loaded or saved.
			m_Items = new int[ItemType.max + 1];
			for (int i = ItemType.addStep1; i <= ItemType.max; i++) {
				m_Items[i] = 0;
			}
		}
		if (m_ItemChoosed == null) {
			m_ItemChoosed = new int[Const.ITEM_MAX];
			for (int i = 0; i < Const.ITEM_MAX; i++) {
				m_ItemChoosed[i] = ItemType.unknown;
			}
		}
	}

	public static void ValidPlayLevel()
	{
		// If the current level is locked, the loop walks up from level 0 and stops at the first
		// locked level, leaving m_PlayLevel at the last level of the unbroken unlocked run. For
		// example, with levels 0 to 2 open and level 3 locked, the result is 2. The starting value
		// of -1 counts as locked.
		if (Level.CanPlayLevel(m_PlayLevel)) {
			return;
		}
		for (int i = 0; i < Level.GetTotal(); i++) {
			if (Level.CanPlayLevel(i)) {
				m_PlayLevel = i;
			}else{
				return;
			}
		}
	}

	public static void PlayNextLevel()
	{
		// Advances without checking the level count. A later call to ValidPlayLevel pulls a locked
		// or out-of-range index back to the furthest unlocked level.
		m_PlayLevel++;
	}

}
