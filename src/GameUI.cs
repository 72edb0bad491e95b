/*
 * Runs the in-game overlay: top, left and right panels (steps, score, progress bar, stars, goal
 * icons), a row of item slots, and the info, menu, sunglasses and win/lose popups. Awake loads
 * player data, fixes the UI camera size, measures the screen in world units and then initialises
 * each part. Update animates the panels and redraws a readout only when the GridMap value it polls
 * has changed. UpdateInput hands one tap to a fixed chain of handlers and stops at the first that
 * consumes it, while ClickGrid applies the focused item to a map cell. The popups share one shade
 * and their flags block lower-priority input.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameUI : GameShade {
	[Space(10)]
	public GridMap m_map;			// 主畫面
	public Camera m_cameraUI;
	/// <summary>
	/// World-space corners of the screen (bottom-left and top-right), read through the UI camera in
	/// Awake.
	/// </summary>
	private Vector2 m_min;
	private Vector2 m_max;
	/// <summary>
	/// Pixel size of one grid cell: the width of a 9:16 area at screen height split into 9.4 cells.
	/// </summary>
	private float m_gridPixel = 0;

	[Space(10)]
	public AudioSource m_audioClickBtn;
	public AudioSource m_audioClickTab;
	public AudioSource m_audioClickFail;

	// 過關
	public GameObject m_objLOSE;
	private bool m_bLose = false;
	public GameObject m_objWIN;
	private bool m_bWin = false;

	// 主目標
	private GameGoal[] m_mainGoals;
	private GameObject[] m_objGoals;
	private int m_mainGoalsNum;

	// Info
	public GameObject m_info;
	private bool m_bInfo = false;

	// 道具
	private GameObject m_items;
	/// <summary>
	/// Slot index currently selected, or -1 for none.
	/// </summary>
	private int m_itemFocus = -1;
	/// <summary>
	/// Slot last handed to ItemEffect; MakeClickEffect reads it to know which slot and stock to
	/// charge.
	/// </summary>
	private int m_itemWorking = -1;
	/// <summary>
	/// Per slot, true once the slot has been used in this level; CanItemEffect then refuses it.
	/// </summary>
	private bool[] m_itemUsed;
	/// <summary>
	/// Per-slot pulse counters used by UpdateItems.
	/// </summary>
	private int[] m_itemScale;

	// 功能選單
	public GameObject m_menu;
	private bool m_bMenu = false;

	// 面板
	public Sprite[] m_spriteStepNum;
	public Sprite[] m_spriteTinyStar;
	public Texture2D m_textureBarLight;

	private GameObject m_panelT;
	private GameObject m_panelL;
	private GameObject m_panelR;
	/// <summary>
	/// These start at 5 and 1 and decay every frame in UpdatePanelPos, sliding the panels into
	/// place.
	/// </summary>
	private float m_offsetPanelX = 5f;
	private float m_offsetPanelY = 1f;

	private GameObject m_numStep1;
	private GameObject m_numStep2;
	private GameObject m_bar2;
	private GameObject[] m_numScore;
	private GameObject[] m_tinyStar;

	/// <summary>
	/// Last drawn values; -1 differs from any real step, score or star count, so the first frame
	/// always redraws.
	/// </summary>
	private int m_gameStep = -1;
	private int m_score = -1;
	private int m_star = -1;
	private float m_barNum = -1f;

	/// <summary>
	/// Horizontal distance of the side panels from the centre, set in InitPanel.
	/// </summary>
	private float m_offsetX;

	// 太陽眼鏡
	public GameObject m_sunglasses;
	public GameObject m_arrow1;
	public GameObject m_arrow2;
	private bool m_bSunglasses = false;
	/// <summary>
	/// Cell given to SunglassesOn, read later by AddSunglasses.
	/// </summary>
	private GridData m_data;
	/// <summary>
	/// Cycles from -15 to 15 to pulse the two arrows.
	/// </summary>
	private int m_arrowScale = 0;

	private void Awake() {
		ValvanixPlayer.Load();
		// Screen.height * 9 / 16 is integer division before dividing by 9.4: a 1920-pixel-high
		// screen gives 1080 / 9.4 ≈ 114.9 pixels.
		m_gridPixel = Screen.height * 9 / 16 / 9.4f;
		
		// The size must be set before the two corners are read, because ScreenToWorldPoint depends
		// on it.
		m_cameraUI.orthographicSize = 10.24f;

		m_min = m_cameraUI.ScreenToWorldPoint(new Vector3(0, 0));
		m_max = m_cameraUI.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));

		// InitPanel must come first because it finds m_panelT and m_items, which InitGoal and
		// InitItems use. InitPanel already calls the next four inits, so they run a second time
		// here; InitGoal reuses its arrays because of its null checks.
		InitPanel();
		InitShade();
		InitGoal();
		InitInfo();
		InitMenu();
		InitSunglasses();
		InitItems();
	}

	private void Update() {
		UpdateShade();
		UpdatePanel();
		UpdateItems();
		UpdateSunglasses();
	}

	private void OnDestroy() {
		ValvanixPlayer.Save();
	}

	// 玩家有操作的時候 (東西可能會被放新的道具做掉)
	public bool UpdateInput(float x, float y) {
		// Order matters: an open info panel or menu takes the tap first, a finished game then
		// leaves the scene, and items are only reached when nothing else claimed the tap.
		if (InfoInput(x, y)) {
			return true;
		}
		if (MenuInput(x, y)) {
			return true;
		}
		if (GameInput(x, y)) {
			return true;
		}
		if (SunglassesInput(x, y)) {
			return true;
		}
		if (ItemInput(x, y)) {
			return true;
		}
		return false;
	}

	//---------------------------------------------------------------------
	// game
	//---------------------------------------------------------------------
	private bool GameInput(float posX, float posY) {
		// InfoInput and MenuInput return false after a win or loss, so any tap arrives here and
		// returns to the previous scene.
		if (m_bWin || m_bLose) {
			GameSupport.LoadPrevScene();
			return true;
		}
		return false;
	}

	public void GameLose() {
		m_bLose = true;
		SetShade(true);
		m_objLOSE.SetActive(true);
		
		Debug.Log("GAME LOSE");
		
		// Analytics are reported only when that instance exists.
		if (MyGameDataAnalysis._Instance != null)
		{
			MyGameDataAnalysis._Instance.ReportMissionFailed(ValvanixGlobal.MapLevelFile, "game");
		}
	}

	public void GameWin() {
		m_bWin = true;
		SetShade(true);
		m_objWIN.SetActive(true);

		Debug.Log("GAME WIN");
		if (MyGameDataAnalysis._Instance != null)
		{
			MyGameDataAnalysis._Instance.ReportMissionCompleted(ValvanixGlobal.MapLevelFile);
		}
	}

	//---------------------------------------------------------------------
	// 主目標
	//---------------------------------------------------------------------
	private void InitGoal() {
		if (m_mainGoals == null)
		{
			m_mainGoals = new GameGoal[Const.MAX_MAINGOAL_NUM];
		}
		if (m_objGoals == null)
		{
			m_objGoals = new GameObject[Const.MAX_MAINGOAL_NUM];
		}
		// Goal slot i is child i of the top panel's first child, and its child 3 holds the icon;
		// clearing it leaves unused slots blank.
		for (int i = 0; i < Const.MAX_MAINGOAL_NUM; ++i) {
			m_objGoals[i] = m_panelT.transform.GetChild(0).transform.GetChild(i).gameObject;
			SpriteRenderer rend = m_objGoals[i].transform.GetChild(3).GetComponent<SpriteRenderer>();
			rend.sprite = null;
		}
	}

	public void AddMainGoal(GameGoal goal) {
		if (goal == null) {
			return;
		}
		// Goals beyond the limit are not stored, but the layout and the refresh below still run.
		if (m_mainGoalsNum < Const.MAX_MAINGOAL_NUM) {
			string sc = GetGoalFileByStuffName(goal.GetName());
			
			UnityEngine.U2D.SpriteAtlas MyGameAtlas = MyAtlas.GetGameAtlas();
			Sprite icon = MyGameAtlas.GetSprite( sc );
			
			if (icon == null) {
				Debug.Log("[ERROR] AddMainGoal(" + goal.GetName() + "') - " + sc + " - NO TEXTURE");
				return;
			}

			// set size
			float aspect = 1;
			// The larger side of the icon is fitted to 128 pixels: a 256 by 128 icon gives 2,
			// inverted below to a scale of 0.5.
			if (icon.textureRect.width > icon.textureRect.height)
			{
				aspect = icon.textureRect.width / 128f;
			}
			else
			{
				aspect = icon.textureRect.height / 128f;
			}

			// Guards the inversion against a zero-sized rect.
			if (aspect != 0){
				aspect = 1/aspect;
			}

			GameObject imageObj = m_objGoals[m_mainGoalsNum].transform.GetChild(3).gameObject;
			imageObj.transform.localScale = new Vector3(aspect, aspect, 1);
			// set sprite
			SpriteRenderer rend = imageObj.GetComponent<SpriteRenderer>();
			// A new sprite is cut from the atlas texture at the icon's rect with a centred pivot.
			rend.sprite = Sprite.Create (icon.texture, icon.textureRect, new Vector2 (0.5f, 0.5f));

			m_mainGoals[m_mainGoalsNum++] = goal;
		}
		else {
			Debug.Log("TOO MANY MAIN GOAL");
		}

		// Centres the visible slots for one, two or three goals; any other count leaves the
		// positions as they were.
		switch (m_mainGoalsNum) {
		case 1:
			m_objGoals[0].transform.localPosition = new Vector3(1.05f, -0.75f, 0);
			break;
		case 2:
			m_objGoals[0].transform.localPosition = new Vector3(0.5f, -0.75f, 0);
			m_objGoals[1].transform.localPosition = new Vector3(1.6f, -0.75f, 0);
			break;
		case 3:
			m_objGoals[0].transform.localPosition = new Vector3(0.1f, -0.75f, 0);
			m_objGoals[1].transform.localPosition = new Vector3(1.05f, -0.75f, 0);
			m_objGoals[2].transform.localPosition = new Vector3(2.0f, -0.75f, 0);
			break;
		}
		for (int i = 0; i < Const.MAX_MAINGOAL_NUM; ++i) {
			m_objGoals[i].SetActive(i < m_mainGoalsNum);
		}
		UpdateGoal();
	}

	private void UpdateGoal() {
		for (int i = 0; i < m_mainGoalsNum; ++i) {
			string numText = m_mainGoals[i].GetNumText();
			// Three digit children are centred on 0 with 0.3 spacing: for "12" they sit at -0.15
			// and 0.15, and the third, at 0.45, is hidden. Characters past the third are not
			// shown.
			for (int j = 0; j < 3; ++j) {
				GameObject obj = m_objGoals[i].transform.GetChild(j).gameObject;
				float pX = (j - 0.5f * (numText.Length - 1)) * 0.3f;
				obj.transform.localPosition = new Vector3(pX, obj.transform.localPosition.y, 0);
				if (j >= numText.Length) {
					obj.SetActive(false);
					continue;
				}
				obj.SetActive(true);
				SpriteRenderer rend = obj.GetComponent<SpriteRenderer>();
				rend.sprite = GameSupport.GetFontSprite(numText[j]);
				// A finished goal reads "OK" and is tinted green.
				if (numText == "OK") {
					rend.material.color = new Color(0.3f, 1f, 0.1f, 1f);
				} else {
					rend.material.color = Color.white;
				}
			}
		}
	}

	private string GetGoalFileByStuffName(string name) {
		// Goal names are upper-cased and variant names are mapped to one atlas sprite name; names
		// not listed are returned upper-cased but otherwise unchanged.
		name = name.ToUpper();
		switch(name) {
		case "CSX1":
			name = "CS01";
			break;
		case "CSX2":
			name = "CS02";
			break;
		case "CSX3":
			name = "CS03";
			break;
		case "CSX4":
			name = "CS04";
			break;
		case "CSX5":
			name = "CS05";
			break;
		case "CSX6":
			name = "CS06";
			break;
		case "BOX":
		case "BOX1":
			name = "BOX2";
			break;
		case "CAG1":
		case "CAG2":
		case "CAG3":
			name = "CAGE";
			break;
		case "DIRT":
			name = "DRT1";
			break;
		case "GOLDORE":
			name = "GOR1";
			break;
		case "ICE":
			name = "ICE1";
			break;
		case "JELLY":
			name = "JLY2";
			break;
		}
		return name;
	}

	//---------------------------------------------------------------------
	// Info
	//---------------------------------------------------------------------
	private void InitInfo() {
		m_info.SetActive(false);
	}
	public void InfoOn() {
		m_bInfo = true;
		SetShade(true);
		m_info.SetActive(true);
	}
	public void InfoOff() {
		m_bInfo = false;
		SetShade(false);
		m_info.SetActive(false);
	}

	private bool InfoInput(float posX, float posY) {
		if (m_bWin || m_bLose) {
			return false;
		}
		Vector2 posW = m_cameraUI.ScreenToWorldPoint(new Vector3(posX, posY, 0));
		// Hit box around the info panel, 4.75 to the left, 4.65 to the right and 7.35 up and down.
		// An outside tap closes the panel; while it is open, every other tap is swallowed.
		if (posW.x > m_info.transform.position.x + 4.65f	||
		    posW.x < m_info.transform.position.x - 4.75f	||
		    posW.y > m_info.transform.position.y + 7.35f		||
		    posW.y < m_info.transform.position.y - 7.35f		) {
			if (m_bInfo) {
				InfoOff();
				return true;
			}
		}
		return m_bInfo;
	}

	//---------------------------------------------------------------------
	// 道具
	//---------------------------------------------------------------------
	public bool IsFocused() {
		return m_itemFocus >= 0;
	}
	private void InitItems() {
		m_itemFocus = -1;
		m_itemWorking = -1;
		if (m_itemUsed == null) {
			m_itemUsed = new bool[Const.ITEM_MAX];
			for (int i = 0; i < Const.ITEM_MAX; ++i) {
				m_itemUsed[i] = false;
			}
		}
		if (m_itemScale == null) {
			m_itemScale = new int[Const.ITEM_MAX];
			for (int i = 0; i < Const.ITEM_MAX; ++i) {
				m_itemScale[i] = 0;
			}
		}
		// Each slot shows the item id the player chose for that slot.
		for (int i = 0; i < Const.ITEM_MAX; ++i) {
			ItemPanel panel = m_items.transform.GetChild(i).GetComponent<ItemPanel>();
			if (panel != null) {
				panel.SetItem(ValvanixPlayer.m_ItemChoosed[i]);
				panel.SetExtraNumShow(false);
			}
		}
		SyncItems();
	}

	private void UpdateItems() {
		// The focused slot counts 0 to 10, jumps to -10 and climbs back, so its absolute value
		// rises and falls; other slots decay toward 0. A count of 10 gives a scale of 1.15.
		for (int i = 0; i < Const.ITEM_MAX; ++i) {
			if (i == m_itemFocus) {
				m_itemScale[i] ++;
				if (m_itemScale[i] > 10) {
					m_itemScale[i] = -10;
				}
			}
			else if (m_itemScale[i] > 0) {
				m_itemScale[i] --;
			}
			else if (m_itemScale[i] < 0) {
				m_itemScale[i] ++;
			}
			GameObject obj = m_items.transform.GetChild(i).gameObject;
			float s = Mathf.Abs(m_itemScale[i]) *0.015f + 1;
			obj.transform.localScale = new Vector3(s, s, 1);
		}
	}

	private void SyncItems() {
		for (int i = 0; i < Const.ITEM_MAX; ++i) {
			ItemPanel panel = m_items.transform.GetChild(i).GetComponent<ItemPanel>();
			if (panel != null) {
				panel.SetShow(CanItemEffect(i), false);
			}
		}
	}

	private bool ItemInput(float posX, float posY) {
		if (m_bWin || m_bLose) {
			return false;
		}
		Vector2 posW = m_cameraUI.ScreenToWorldPoint(new Vector3(posX, posY, 0));
		// Taps are tested against a band 1.5 units tall around the item row, then against a box
		// 1.5 units wide around each slot; the first slot that matches wins.
		if (posW.y > m_items.transform.position.y - 0.75f	&&
		    posW.y < m_items.transform.position.y + 0.75f		) {
			for (int i = 0 ; i < Const.ITEM_MAX ; ++i)
			{
				GameObject obj = m_items.transform.GetChild(i).gameObject;
				if (obj != null) {
					if (posW.x > obj.transform.position.x - 0.75f	&&
					    posW.x < obj.transform.position.x + 0.75f		) {
						ClickItem(i);
						return true;
					}
				}
			}
		}
		return false;
	}

	private void ClickItem(int item) {
		m_audioClickTab.pitch = 1;
		// Tapping the focused slot clears focus, tapping a usable slot focuses it, and tapping an
		// unusable slot clears focus without a sound.
		if (m_itemFocus == item) {
			m_audioClickTab.Play();
			m_itemFocus = -1;
		}
		else if (CanItemEffect(item)) {
			m_audioClickTab.Play();
			m_itemFocus = item;
		}
		else {
			m_itemFocus = -1;
		}
	}

	public void ClickGrid(GridPosView grid) {
		// Does nothing unless a slot is focused.
		if (m_itemFocus < 0 || m_itemFocus >= Const.ITEM_MAX) {
			return;
		}
		bool err;
		if (ItemEffect(grid, m_itemFocus, out err)) {
			m_audioClickBtn.Play();
			MakeClickEffect(grid);
		}
		else {
			m_itemFocus = -1;
			// On failure focus is always cleared, but the fail sound plays only when ItemEffect
			// reported an error.
			if (err) {
				m_audioClickFail.Play();
			}
		}
	}

	private void MakeClickEffect(GridPosView grid) {
		// Relies on m_itemWorking having been set by ItemEffect.
		if (m_itemWorking < 0 || m_itemWorking >= Const.ITEM_MAX) {
			return;
		}

		// Effect
		GridPosMap gridPos = m_map.GridPosViewToMap(grid);
		GameObject obj = GameObject.Instantiate(m_map.m_prefabGhostBallPS, m_map.transform, true);
		int item = ValvanixPlayer.m_ItemChoosed[m_itemWorking];
		if (obj) {
			// Item ids 0 to 2 spawn the effect at the left panel on the popup layer; other ids
			// spawn it at the tapped cell on the effects layer.
			if (item == 0 || item == 1 || item == 2) {
				// new items
				obj.transform.position = m_panelL.transform.position;
				obj.layer = Const.UNITY_LAYER_POPUP;
			}
			else {
				// other
				m_map.FixObjectOffset(obj, gridPos);
				obj.layer = Const.UNITY_LAYER_VFX;
			}
		}

		// Set item
		m_itemUsed[m_itemWorking] = true;
		ValvanixPlayer.m_Items[item] --;
		m_itemFocus = -1;
		SyncItems();


		if (MyGameDataAnalysis._Instance != null)
		{
			MyGameDataAnalysis._Instance.ReportItemUse(ItemType.GetName(item), 1);
		}
	}

	private bool CanItemEffect(int item) {
		// A slot is usable only if it is in range, unused this level, holds an item id from 0 to
		// 6, and the player has at least one of it.
		if (item < 0 || item >= Const.ITEM_MAX) {
			return false;
		}
		if (m_itemUsed[item]) {
			return false;
		}
		item = ValvanixPlayer.m_ItemChoosed[item];
		if (item < 0 || item > 6) {
			return false;
		}
		return ValvanixPlayer.m_Items[item] > 0;
	}

	private bool ItemEffect(GridPosView grid, int item, out bool err) {
		// err starts true, so an invalid slot or an empty cell counts as an error for ClickGrid.
		err = true;
		if (item < 0 || item >= Const.ITEM_MAX) {
			return false;
		}

		GridData data = m_map.GetPosData(grid);
		if (data == null) {
			return false;
		}

		// Records the slot before applying the effect so that MakeClickEffect can charge it.
		m_itemWorking = item;
		item = ValvanixPlayer.m_ItemChoosed[item];
		return ItemType.TakeEffect(m_map, data, item, out err);
	}

	//---------------------------------------------------------------------
	// 功能選單
	//---------------------------------------------------------------------
	private void InitMenu() {
		m_menu.SetActive(false);
	}
	public void MenuOn() {
		// Opening plays the tab sound at pitch 1 and closing plays it at 0.5, so the two can be
		// told apart.
		m_audioClickTab.pitch = 1;
		m_audioClickTab.Play();
		m_bMenu = true;
		SetShade(true);
		m_menu.SetActive(true);
		m_itemFocus = -1;
		GameObject restart = m_menu.transform.GetChild(1).gameObject;
		// The restart button is dimmed to alpha 0.25 when no hearts remain, and MenuInput skips
		// it.
		GameSupport.SetColorTree(restart, new Color(1,1,1,ValvanixPlayer.m_Heart>0? 1f:0.25f));
	}
	public void MenuOff() {
		m_audioClickTab.pitch = 0.5f;
		m_audioClickTab.Play();
		m_bMenu = false;
		SetShade(false);
		m_menu.SetActive(false);
	}

	private bool MenuInput(float posX, float posY) {
		if (m_bWin || m_bLose) {
			return false;
		}
		// While the menu is open, a tap outside its box (±4.15 across, ±3.95 up and down) closes
		// it.
		if (m_bMenu) {
			Vector2 posW = m_cameraUI.ScreenToWorldPoint(new Vector3(posX, posY, 0));
			if (posW.x > m_menu.transform.position.x + 4.15f	||
			    posW.x < m_menu.transform.position.x - 4.15f	||
			    posW.y > m_menu.transform.position.y + 3.95f	||
			    posW.y < m_menu.transform.position.y - 3.95f	) {
				MenuOff();
				return true;
			}
		}

		// Y坐標轉換
		posY = Screen.height - posY;
		Vector2 posZERO = m_cameraUI.WorldToScreenPoint(m_panelR.transform.position);

		// 無論UI是否顯示，菜單都可以打開
		if (posY < m_gridPixel*1.5f &&	// 此处详细算了一下4k屏幕 和 5:3， 发现图标都还算对齐，且不会点击到方块
			posX > posZERO.x - m_gridPixel*0.7f
		)
		{
			if (!m_bMenu) {
				MenuOn();
			}
		}
		else {
			if (m_bMenu) {
				// 判斷是否按下按鈕
				float posCenterX = Screen.width / 2f;
				float rangeCenter = m_gridPixel * 2;
				if (posX > posCenterX - rangeCenter &&
				    posX < posCenterX + rangeCenter
				)
				{
					for (int i = 0 ; i < 4 ; ++i)
					{
						// Restart cannot be hit while no hearts remain.
						if (i == 1 && ValvanixPlayer.m_Heart <= 0) {
							continue;
						}
						GameObject obj = m_menu.transform.GetChild(i).gameObject;
						posZERO = m_cameraUI.WorldToScreenPoint(obj.transform.position);
						float buttonPosY = Screen.height - posZERO.y;
						float range2 = m_gridPixel / 2.1f;
						if (posY > buttonPosY - range2 &&
						    posY < buttonPosY + range2
						)
						{
							m_audioClickBtn.Play();
							switch (i) {
							case 0: // 解除菜單
								MenuOff();
								break;
							case 1: // 重來
								RestartGame();
								break;
							case 2: // 說明
								MenuOff();
								InfoOn();
								break;
							case 3: // 返回
								if (MyGameDataAnalysis._Instance != null)
								{
									MyGameDataAnalysis._Instance.ReportMissionFailed(ValvanixGlobal.MapLevelFile, "menu");
								}
								GameSupport.LoadPrevScene();
								break;
							}
							return true;
						}
					}
				}
			}
		}
		// While the menu is open, any tap it did not handle is still swallowed.
		return m_bMenu;
	}

	private void RestartGame() {
		// Restarting costs one heart, and it is saved before the reload so the cost is kept.
		ValvanixPlayer.m_Heart --;
		ValvanixPlayer.Save();
		GameSupport.ReloadScene();
	}

	//---------------------------------------------------------------------
	// Panel
	//---------------------------------------------------------------------
	private void InitPanel() {
		// Relies on a fixed child order: 0 top panel, 1 left panel, 2 right panel, 4 item row.
		m_panelT = transform.GetChild(0).gameObject;
		m_panelL = transform.GetChild(1).gameObject;
		m_panelR = transform.GetChild(2).gameObject;
		m_items = transform.GetChild(4).gameObject;

		m_numStep1 = m_panelL.transform.GetChild(0).gameObject;
		m_numStep2 = m_panelL.transform.GetChild(1).gameObject;
		m_numScore = new GameObject[6];
		for (int i = 0; i < 6; ++i) {
			m_numScore[i] = m_panelT.transform.GetChild(1).transform.GetChild(i).gameObject;
			// Six score digits are laid out 0.31 apart, starting at -2.6.
			m_numScore[i].transform.localPosition = new Vector3(i* 0.31f - 2.6f, m_numScore[i].transform.localPosition.y, 0);
		}
		m_tinyStar = new GameObject[Const.GAME_STAR_NUM];
		for (int i = 0; i < Const.GAME_STAR_NUM; ++i) {
			m_tinyStar[i] = m_panelT.transform.GetChild(2).transform.GetChild(i).gameObject;
		}
		m_bar2 = m_panelT.transform.GetChild(2).transform.GetChild(4).gameObject;

		// Half the width of a 10:16 area at screen height, clamped to the right screen edge. With
		// size 10.24 the height is 20.48, giving 6.4; a 9:16 screen's edge is at 5.76, so that
		// value is used instead.
		m_offsetX = (m_max.y - m_min.y)/16*10/2;
		if (m_max.x < m_offsetX) {
			m_offsetX = m_max.x;
		}
		float aspect = (m_max.x - m_min.x)/(m_max.y - m_min.y);
		// Screens narrower than 9:16 push the side panels out a further 0.2.
		if (aspect < 0.5625f) {
			m_offsetX += 0.2f;
		}

		InitShade();
		InitGoal();
		InitInfo();
		InitMenu();
	}

	private void UpdatePanel() {
		UpdatePanelPos();
		UpdateStep();
		UpdateScore();
		UpdateBar();
		UpdateStar();
		UpdateGoal();
	}

	private void UpdatePanelPos() {
		// Offsets shrink geometrically, so the panels slide in from above and from the sides;
		// after 50 frames the side offset is about 5 × 0.95^50 ≈ 0.38.
		m_offsetPanelY *= 0.925f;
		m_offsetPanelX *= 0.95f;
		// The root is anchored to the top screen edge, so all panels hang from it.
		transform.position = new Vector3(0, m_max.y + m_offsetPanelY, 0);
		m_panelL.transform.localPosition = new Vector3(1.28f - m_offsetX - m_offsetPanelX, m_panelL.transform.localPosition.y, m_panelL.transform.localPosition.z);
		m_panelR.transform.localPosition = new Vector3(m_offsetX - 1.28f + m_offsetPanelX, m_panelR.transform.localPosition.y, m_panelR.transform.localPosition.z);
		m_items.transform.localPosition = new Vector3(0, -18.8f - m_offsetPanelX,0);
	}

	private void UpdateStep() {
		// The unclamped value is cached, so the display redraws only when the map's step count
		// changes.
		int n = m_map.m_gameStep;
		if (m_gameStep == n) {
			return;
		}
		m_gameStep = n;
		if (n > 99) {
			n = 99;
		}
		SpriteRenderer rend = m_numStep1.GetComponent<SpriteRenderer>();
		// Two sprites show the tens and the ones: 57 shows 5 and 7, and anything above 99 shows
		// 99.
		rend.sprite = m_spriteStepNum[n / 10];
		rend = m_numStep2.GetComponent<SpriteRenderer>();
		rend.sprite = m_spriteStepNum[n % 10];
	}

	private void UpdateScore() {
		int n = m_map.m_scoreDis;
		if (m_score == n) {
			return;
		}
		m_score = n;
		// Scores above 999999 show six question marks; shorter scores are padded with zeros to six
		// characters.
		string numText = (n > 999999)? "??????":n.ToString();
		int c0 = numText.Length;
		while (numText.Length < 6) {
			numText = "0" + numText;
		}
		for (int i = 0; i < 6; ++i) {
			SpriteRenderer rend = m_numScore[i].GetComponent<SpriteRenderer>();
			rend.sprite = GameSupport.GetFontSprite(numText[i]);
			// A zero score is drawn at alpha 0.1 and padding zeros at 0.25. For 4321 the text is
			// "004321", c0 is 4, and the first two places (6 and 5 > 4) are faint.
			if (n == 0) {
				rend.material.color = new Color(1,1,1,0.1f);
			}
			else if (6 - i > c0) {
				rend.material.color = new Color(1,1,1,0.25f);
			}
			else {
				rend.material.color = Color.white;
			}
		}
	}

	private void UpdateBar() {
		float n = m_map.GetScoreProgress();
		if (m_barNum == n) {
			return;
		}
		m_barNum = n;
		SpriteRenderer rend = m_bar2.GetComponent<SpriteRenderer>();
		// The progress value scales the width of the cropped 256-pixel region, so 0.5 shows 128
		// pixels; the left pivot makes the bar grow to the right.
		rend.sprite = Sprite.Create (m_textureBarLight, new Rect (0f, 0f, n*256, 16), new Vector2 (0f, 0.5f));
	}

	private void UpdateStar() {
		int n = m_map.m_gameStar;
		if (m_star == n) {
			return;
		}
		m_star = n;
		SpriteRenderer rend;
		for (int i = 0; i < Const.GAME_STAR_NUM; ++i) {
			rend = m_tinyStar[i].GetComponent<SpriteRenderer>();
			// The first n stars use the lit sprite (index 1) and the rest use the dim one.
			if (i >= n) {
				rend.sprite = m_spriteTinyStar[0];
			}
			else {
				rend.sprite = m_spriteTinyStar[1];
			}
		}
	}

	public bool HasPopup() {
		return m_bMenu || m_bInfo || m_bSunglasses;
	}

	public bool IsWinLoseWorking() {
		return m_bWin || m_bLose;
	}
	//---------------------------------------------------------------------
	// 太陽眼鏡
	//---------------------------------------------------------------------
	private void InitSunglasses() {
		m_sunglasses.SetActive(false);
	}

	private void UpdateSunglasses() {
		if (!m_bSunglasses) {
			return;
		}
		// Same triangle pulse as the items, over -15 to 15, giving arrow scales from 1 to 1.375.
		m_arrowScale ++;
		if (m_arrowScale > 15) {
			m_arrowScale = -15;
		}
		float s = Mathf.Abs(m_arrowScale) *0.025f + 1;
		m_arrow1.transform.localScale = new Vector3(s, s, 1);
		m_arrow2.transform.localScale = new Vector3(s, s, 1);
	}

	public void SunglassesOn(GridData data) {
		m_audioClickTab.pitch = 1;
		m_audioClickTab.Play();
		// Stores the cell for AddSunglasses, clears any chess focus on the map, and places the
		// popup on the cell's screen row at x = 0.
		m_data = data;
		m_map.CancelFocusChess();
		float x;
		float y;
		m_map.GridToScreen(data.GetPosMap(), out x, out y);
		Vector2 posW = m_cameraUI.ScreenToWorldPoint(new Vector3(0, y));
		m_sunglasses.transform.position = new Vector3(0, posW.y, 0);
		m_bSunglasses = true;
		SetShade(true);
		m_sunglasses.SetActive(true);
	}
	public void SunglassesOff() {
		m_audioClickTab.pitch = 0.5f;
		m_audioClickTab.Play();
		m_bSunglasses = false;
		SetShade(false);
		m_sunglasses.SetActive(false);
		m_itemFocus = -1;
	}

	private bool SunglassesInput(float posX, float posY) {
		if (m_bWin || m_bLose || !m_bSunglasses) {
			return false;
		}
		Vector2 posW = m_cameraUI.ScreenToWorldPoint(new Vector3(posX, posY, 0));
		// Taps outside a band 1.35 above and below the popup close it; a tap in x -2 to -0.5 picks
		// one direction (false), x 0.5 to 2 picks the other (true), and any other tap inside the
		// band is swallowed.
		if (posW.y > m_sunglasses.transform.position.y + 1.35f	||
		    posW.y < m_sunglasses.transform.position.y - 1.35f) {
			SunglassesOff();
			return true;
		}
		else if (posW.x < -0.5f && posW.x > -2.0f) {
			AddSunglasses(false);
			SunglassesOff();
			return true;
		}
		else if (posW.x > 0.5f && posW.x < 2.0f) {
			AddSunglasses(true);
			SunglassesOff();
			return true;
		}
		return m_bSunglasses;
	}

	private void AddSunglasses(bool dir) {
		m_audioClickBtn.Play();
		// Only a chess-type piece on the chess layer that has a ChessBasic gets sunglasses, and
		// only then is the item charged through MakeClickEffect.
		Stuff stuff = m_data.GetStuff(StuffLayer.chess);
		if (stuff != null && stuff.m_type == StuffType.chess) {
			ChessBasic chess = stuff.GetComponent<ChessBasic>();
			if (chess != null) {
				chess.MAP().m_audioItemSUNGLASSES.Play();
				chess.CreateUnderArrow();
				chess.CreateSunglasses(dir);
				MakeClickEffect(m_data.GetPosView());
			}
		}
	}
}
