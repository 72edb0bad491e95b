/*
 * Holds the signed-in account's type, id, name, icon and friend list in static fields, and
 * persists them through PlayerPrefs and through PNG files via GameSupport. Load and Save
 * round-trip the type, id and name under fixed keys. SaveFriends stores friends as a count plus
 * keys numbered from 1, and LoadFriends reads them back into parallel arrays. Const builds its
 * per-account key prefix from m_type and m_id, so these fields decide which stored player and
 * level data is used.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public static class Login
{
	public const int LOGIN_INIT = 0;
	public const int LOGIN_GUEST = 1;
	public const int LOGIN_FACEBOOK = 2;
	public const int LOGIN_GOOGLEPLAY = 3;
	
	public static int m_type;
	public static String m_id = String.Empty;
	public static String m_name = "PLAYER";
	public static Sprite m_icon;
	public static int m_friends;
	public static String[] m_friendName;
	public static String[] m_friendID;
	public static Sprite[] m_friendIcon;
	
	public static void Load()
	{
		String key = "LOGIN-TYPE";
		if (PlayerPrefs.HasKey(key)) {
			m_type = PlayerPrefs.GetInt(key);
		}
		key = "LOGIN-ID";
		if (PlayerPrefs.HasKey(key)) {
			m_id = PlayerPrefs.GetString(key);
		}
		key = "LOGIN-NAME";
		if (PlayerPrefs.HasKey(key)) {
			m_name = PlayerPrefs.GetString(key);
		}
	}
	
	public static void Save()
	{
		String key = "LOGIN-TYPE";
		PlayerPrefs.SetInt(key, m_type);
		key = "LOGIN-ID";
		PlayerPrefs.SetString(key, m_id);
		key = "LOGIN-NAME";
		PlayerPrefs.SetString(key, m_name);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Resets the fields to their initial values but writes nothing to PlayerPrefs until Save runs.
	/// The friend arrays are left in place while m_friends drops to zero.
	/// </summary>
	public static void Logout()
	{
		m_type = LOGIN_INIT;
		m_id = String.Empty;
		m_name = "PLAYER";
		m_icon = null;
		m_friends = 0;
	}

	public static bool IsAlreadyLogin()
	{
		// True for any type above LOGIN_GUEST, which means Facebook (2) and Google Play (3).
		// LOGIN_INIT and LOGIN_GUEST count as not logged in.
		return m_type > LOGIN_GUEST;
	}
	
	public static void LoadIcon()
	{
		if (IsAlreadyLogin()) {
			Texture2D file = GameSupport.LoadTextureFromPNG("PlayerIcon");
			// The loaded texture is rescaled to 128x128 so that the sprite rectangle covers it
			// exactly.
			Texture2D tex = GameSupport.ScaleTexture(file, 128, 128);
			m_icon = Sprite.Create(tex, new Rect(0, 0, 128, 128), new Vector2(0.5f, 0.5f));
		} else {
			m_icon = null;
		}
	}
	public static void SaveIcon(Texture2D texture)
	{
		if (texture == null) {
			return;
		}
		GameSupport.SaveTextureToPNG(texture, "PlayerIcon");
	}

	public static void SetID(String id)
	{
		// Null or empty input is ignored, so the stored id is never cleared through this method.
		if (String.IsNullOrEmpty(id)) {
			return;
		}
		m_id = id;
	}

	public static void SetName(String name)
	{
		if (String.IsNullOrEmpty(name)) {
			return;
		}
		m_name = name;
	}

	public static void LoadFriends()
	{
		String key = "LOGIN-FRIENDS";
		if (PlayerPrefs.HasKey(key)) {
			m_friends = PlayerPrefs.GetInt(key);
		}
		// The arrays are rebuilt only when the saved count is positive. Missing id or name keys
		// leave null entries, but every friend still gets a sprite built from FriendsIcon-<n>.
		if (m_friends > 0) {
			m_friendName = new String[m_friends];
			m_friendID = new String[m_friends];
			m_friendIcon = new Sprite[m_friends];
			for (int i = 0; i < m_friends; i++) {
				String index = (i + 1).ToString();
				key = "FRIENDS_ID-" + index;
				if (PlayerPrefs.HasKey(key)) {
					m_friendID[i] = PlayerPrefs.GetString(key);
				}
				key = "FRIENDS_NAME-" + index;
				if (PlayerPrefs.HasKey(key)) {
					m_friendName[i] = PlayerPrefs.GetString(key);
				}
				Texture2D file = GameSupport.LoadTextureFromPNG("FriendsIcon-" + index);
				Texture2D tex = GameSupport.ScaleTexture(file, 128, 128);
				m_friendIcon[i] = Sprite.Create(tex, new Rect(0, 0, 128, 128), new Vector2(0.5f, 0.5f));
			}
		}
	}

	public static void SaveFriends(List<object> friends)
	{
		int count = friends.Count;
		String key = "LOGIN-FRIENDS";
		PlayerPrefs.SetInt(key, count);
		for (int i = 0; i < count; i++) {
			// Each element must be a dictionary with string "id" and "name" entries, or the casts
			// throw. Unlike the other overload, this one saves no icons and does not call
			// PlayerPrefs.Save.
			Dictionary<String, object> dict = (Dictionary<String, object>)friends[i];
			String index = (i + 1).ToString();
			key = "FRIENDS_ID-" + index;
			PlayerPrefs.SetString(key, (String)dict["id"]);
			key = "FRIENDS_NAME-" + index;
			PlayerPrefs.SetString(key, (String)dict["name"]);
		}
	}

	public static void SaveFriends(UnityEngine.SocialPlatforms.IUserProfile[] friends)
	{
		int count = friends.Length;
		String key = "LOGIN-FRIENDS";
		PlayerPrefs.SetInt(key, count);
		for (int i = 0; i < count; i++) {
			String index = (i + 1).ToString();
			key = "FRIENDS_ID-" + index;
			PlayerPrefs.SetString(key, friends[i].id);
			key = "FRIENDS_NAME-" + index;
			PlayerPrefs.SetString(key, friends[i].userName);
			// Icons are written as FriendsIcon-1, FriendsIcon-2 and so on, which matches the
			// numbering LoadFriends uses to read them back.
			GameSupport.SaveTextureToPNG(friends[i].image, "FriendsIcon-" + index);
		}
		PlayerPrefs.Save();
	}
	
}
