/*
 * Drives a scrollable level-select map. Start builds one prefab per level, plus the planets, the
 * player marker and the top panels. Update then runs the per-frame animation, input, spawning of
 * drifting decorations, counter animation and the heart regeneration timer. Touches go through
 * OnTouchDown, which lets the heart-refill popup and the shop popup claim them first, then the top
 * panels, and only then level selection or map scrolling. Gems, hearts, items and the chosen item
 * slots live in ValvanixPlayer, while the displayed counts m_nGem and m_nHeart trail them one step
 * at a time; starting a level spends a heart, saves, and fades out to the next scene through
 * OnFadeOver.
 */
using UnityEngine;

public class GameLevel : GameScene
{
    [Space(10)]
    public Camera m_cameraGame;
	public GameObject m_prefabLevel;
	public GameObject m_prefabFocus;
	private GameObject[] m_levels = null;
	public GameObject m_bg;
	/// <summary>
	/// Frame counter that feeds the sine sway and zoom of the background.
	/// </summary>
	private int m_offset = 0;
	private int m_scale = 0;
	private bool m_over = false;
	/// <summary>
	/// Which reward the next rewarded video grants: true for gems (set by ClickGemAD), false for
	/// hearts (set by ClickHeartAD).
	/// </summary>
	private bool m_adShop = false;
	/// <summary>
	/// Frames left during which OnVideoRewarded ignores further reward callbacks; it is set to 15
	/// on each accepted reward and counted down in UpdateAdMob.
	/// </summary>
	private int m_adProtect = 0;

    [Space(10)]
    public AudioSource m_audioStart;
    public AudioSource m_audioClickBtn;
    public AudioSource m_audioClickTab;
    public AudioSource m_audioClickFail;
    public AudioSource m_audioHeartBeat;
    public AudioSource m_music;
    /// <summary>
    /// Target music volume, taken from the inspector value in InitAudio; the fade-in climbs back to
    /// it.
    /// </summary>
    private float m_musicVolume = 0;

    [Space(10)]
	public GameObject m_prefabAstronaut;
    public GameObject m_prefabMeteor;
    public GameObject[] m_prefabMeteorolite;
    public GameObject m_prefabSatellite;
    /// <summary>
    /// Live counts per decoration kind that cap spawning in UpdateFloatObject; this class only
    /// reads them.
    /// </summary>
    public int m_astronaut = 0;
	public int m_meteor = 0;
    public int m_meteorolite = 0;
    public int m_satellite = 0;
	/// <summary>
	/// Frames left before another meteor or meteorite burst may spawn.
	/// </summary>
	private int m_delay = 0;

    private bool m_enableInput = false;
	private bool m_touchDown = false;
	private float m_touchDownY = 0;
	private float m_cameraY = 0;
	/// <summary>
	/// Scroll velocity in world units per frame: set by each drag move, then decayed by 5% per
	/// frame after release, which gives the map inertia.
	/// </summary>
	private float m_deltaY = 0;
    /// <summary>
    /// Upper camera limit, six units below the last level; overshoot past it is eased back in
    /// UpdateInput.
    /// </summary>
    private float m_maxY = 0;

    [Space(10)]
    public Camera m_cameraPlanet;
	public GameObject m_prefabPlanet;
	private GameObject[] m_planets;

    [Space(10)]
	public GameObject m_player;
    public GameObject m_playerIcon;
    public GameObject m_playerPanel;

    [Space(10)]
	public GameObject m_popupHeart;
    [Space(10)]
	public GameObject m_popupShop;
	public GameObject m_dragItem;
	/// <summary>
	/// True while either popup is open; RefillInputDown, ShopInputDown and ShopInputUp only act
	/// while it is set.
	/// </summary>
	private bool m_bPopup = false;
	/// <summary>
	/// Active shop tab, 0 to 2, and the page it shows (shop child index minus 2); see SetShopTab.
	/// </summary>
	private int m_tab = 0;
	private int m_page = 0;
	/// <summary>
	/// Item selected in the shop, an index into ValvanixPlayer.m_Items and into the item grid.
	/// </summary>
	private int m_item = 0;
	/// <summary>
	/// Floating copy of an item while it is dragged toward a top-panel slot; null when no drag is
	/// in progress.
	/// </summary>
	private GameObject m_drag = null;
    private float m_dragOffX = 0;
    private float m_dragOffY = 0;

    [Space(10)]
    public GameObject m_panelGem;
	public GameObject m_panelCoin;
	public GameObject m_panelHeart;
	public GameObject m_panelItems;
	public Camera m_cameraUI;
	/// <summary>
	/// Gem and heart counts currently drawn; they step toward the stored values in UpdatePanelIcon.
	/// </summary>
	private int m_nGem = 0;
    private int m_nHeart = 0;
    /// <summary>
    /// Pulse counter for each of the four top-panel item slots: 0 is idle, positive grows, negative
    /// shrinks back; see UpdatePanelItems.
    /// </summary>
    private int[] m_itemScale;

    /// <summary>
    /// Finger that began the current press, 99 for the mouse, or -1 when nothing is pressed.
    /// </summary>
    private int m_fingerID = -1;
    /// <summary>
    /// Whether mouse input is read; cleared as soon as any touch is seen and set again by a mouse
    /// button press.
    /// </summary>
    private bool m_mouse = true;

    void Start()
    {
		MyAdMob.Init(this);

		InitAudio();

        // Init Levels
        Level.LoadList();
		if(m_levels == null)
		{
			m_levels = new GameObject[Level.GetTotal()];
		}

		// Create Level Prefabs
		for(int i = 0; i < Level.GetTotal(); i++)
		{
			m_levels[i] = Instantiate(m_prefabLevel, transform, true);
			StarLevel starLevel = m_levels[i].GetComponent<StarLevel>();
			starLevel.SetLevel(i);
		}

        // The scroll limit comes from the last level's local height, so the levels must be created
        // first.
        m_maxY = m_levels[Level.GetTotal()-1].transform.localPosition.y-6;
		
		// InitPlayer needs m_levels to place the marker and restores the saved camera height,
		// which InitPlanets then copies to the planet camera.
		InitPlayer();

        InitPlanets();
		InitPopup();
		InitPanel();
		InitShade();

		SetTopPanelItems(false);

		if(Login.IsAlreadyLogin())
		{
			Login.LoadIcon();
			GameSupport.SetSprite(m_playerIcon, Login.m_icon);
		}
		
        // Input stays off until this 45-frame fade-in reports "START" to OnFadeOver.
        GameSupport.Fade(FadeStyle.fade_in, 45, Color.black, this, "START");
    }

    void Update()
    {
		UpdateAudio();
        UpdateShade();
		
		// Background
		m_bg.transform.position = new Vector3(Mathf.Sin(m_offset * 0.002f) * 1.5f, 0, 0);
		float scale = 1.1f - Mathf.Sin(m_offset * 0.004f) * 0.1f;
		m_bg.transform.localScale = new Vector3(scale, scale, 1);
		m_offset++;

		m_scale++;

		// Input
		UpdateInput();

        // Update planets (camera only)
        UpdatePlanets();

        // Update float objects (astronaut, satellite, meteor)
        UpdateFloatObject();

        // Panel
        UpdatePanelIcon();
        UpdatePanelItems();
        // Called every frame so the heart countdown and regeneration keep running.
        SyncHeart();

		// remember camera position
		ValvanixPlayer.m_Camera = m_cameraGame.transform.position.y;

		UpdateAdMob();
	}

	public override void OnFadeOver(string id)
	{
		// "START" comes from the fade-in in Start and "END" from the fade-out started when a level
		// is chosen; other ids are ignored.
		switch (id)
		{
			case "START":
				m_enableInput = true;
				break;
			case "END":
				GameSupport.LoadNextScene();
				break;
		}
	}

	private void UpdateAdMob()
	{
		// The reward guard counts down even while no popup is open.
		if(m_adProtect > 0)
		{
			m_adProtect --;
		}
		
		if(!m_bPopup)
		{
			return;
		}

		// Tab 0 shows page 0, which is child 2 of the shop; its first child covers the gem-video
		// button and its second is a loading spinner.
		if(m_popupShop.activeSelf && m_tab == 0)
		{
			Transform panel = m_popupShop.transform.GetChild(2);
			GameObject cover = panel.GetChild(0).gameObject;
			GameObject refreash = panel.GetChild(1).gameObject;
			refreash.transform.Rotate(0f, 0f, -0.75f);

			// While no video is loaded, the spinner turns 0.75 degrees per frame and a new request
			// is made each frame until a video loads.
			if(MyAdMob.IsVideoLoaded())
			{
				cover.SetActive(true);
				refreash.SetActive(false);
			}
			else
			{
				cover.SetActive(false);
				refreash.SetActive(true);
				MyAdMob.RequestVideo();
			}
		}

		// The heart popup uses the same scheme, with the cover at child 1 and the spinner at child
		// 2.
		if(m_popupHeart.activeSelf)
		{
			GameObject cover = m_popupHeart.transform.GetChild(1).gameObject;
			GameObject refreash = m_popupHeart.transform.GetChild(2).gameObject;
			refreash.transform.Rotate(0f, 0f, -0.75f);
			
			if(MyAdMob.IsVideoLoaded())
			{
				cover.SetActive(true);
				refreash.SetActive(false);
			}
			else
			{
				cover.SetActive(false);
				refreash.SetActive(true);
				MyAdMob.RequestVideo();
			}
		}
	}

	public void OnVideoRewarded()
	{
		// Rewards arriving within 15 frames of an accepted one are dropped, so one video cannot
		// pay twice.
		if(m_adProtect > 0)
		{
			return;
		}
		m_adProtect = 15;

		if(m_adShop)
		{
			// GemAD
			int gem = UnityEngine.Random.Range(1, 1000);
			int num = 1;
			if(gem > 980)
			{
				num = 3;
			}
			else if(gem > 900)
			{
				num = 2;
			}

			// Only the stored count changes here; UpdatePanelIcon counts the displayed gems up to
			// it.
			ValvanixPlayer.m_Gem += num;
			
			ValvanixPlayer.Save();
			SyncGem();
			if(MyGameDataAnalysis._Instance != null){
				MyGameDataAnalysis._Instance.ReportReword(num, "AdMob RewardVideo");
			}
		}
		else
		{
			// HeartAD
			ValvanixPlayer.m_Heart += 3;
			ValvanixPlayer.Save();
			if(MyGameDataAnalysis._Instance != null){
				MyGameDataAnalysis._Instance.ReportRefillHeart(3, "AdMob RewardVideo");
			}
		}
	}

	private void InitAudio()
	{
		// Music starts silent and UpdateAudio raises it by 0.01 per frame up to the inspector
		// volume; once a level is chosen (m_over), it falls by 0.02 per frame instead.
		m_musicVolume = m_music.volume;
		m_music.volume = 0;
	}

	private void UpdateAudio()
	{
		if(m_over)
		{
			if(m_music.volume > 0)
			{
				m_music.volume -= 0.02f;
			}
		}
		else
		{
			if(m_music.volume < m_musicVolume)
			{
				m_music.volume += 0.01f;
			}
		}
	}

    private void UpdateFloatObject()
    {
        GameObject prefab = null;
        GalaxyFloat item = null;
        // One int roll from 0 to 4999 feeds an else-if chain: below 20 an astronaut, below 40 a
        // satellite, below 50 a meteor, below 100 a burst. When a cap or delay blocks a branch, a
        // low roll falls through to the next one; e.g. a roll of 10 with two astronauts present
        // can spawn a satellite.
        float rand = Random.Range(0, 5000);
        // The int range gives -7 to 6 units around the camera height, so spawns appear near the
        // visible part of the map.
        float posY = Random.Range(-7, 7) + m_cameraGame.transform.position.y;

        if(rand < 20 && m_astronaut < 2)
        {
            prefab = Instantiate(m_prefabAstronaut, transform, true);
            if(prefab != null)
            {
                item = prefab.GetComponent<GalaxyFloat>();
                item.Init(this, posY, Random.Range(0.01f, 0.015f), Random.Range(-20, 20));
            }
        }
        else if(rand < 40 && m_satellite < 1)
        {
            prefab = Instantiate(m_prefabSatellite, transform, true);
            if(prefab != null)
            {
                item = prefab.GetComponent<GalaxyFloat>();
                item.Init(this, posY, Random.Range(0.01f, 0.03f), Random.Range(-60, 60));
            }
        }
        else if(rand < 50 && m_delay <= 0 && m_meteor < 2)
        {
            m_delay += 15;

            prefab = Instantiate(m_prefabMeteor, transform, true);
            if(prefab != null)
            {
                item = prefab.GetComponent<GalaxyFloat>();
                item.Init(this, posY, Random.Range(0.25f, 0.3f), Random.Range(-45, 45));
            }
        }
        else if(rand < 100 && m_delay <= 0 && m_meteorolite < 5)
        {
            // Int range, so 1 to 14 pieces.
            int pieces = Random.Range(1, 15);
            // A burst of that many meteorites blocks further meteors and bursts for 15 + 5 × pieces
            // frames. For example, 4 pieces block them for 35 frames.
            m_delay += 15 + pieces * 5;

            float baseSpeed = Random.Range(0.01f, 0.03f); 
            float angle = Random.Range(-30, 30);
            bool direction = Random.Range(0, 2) == 0;
            // Prefab slots 0–2 serve one direction and 3–5 the mirrored one, so
            // m_prefabMeteorolite needs six entries.
            int offset = direction ? 3 : 0;

            for(int i = 0; i < pieces; i++)
            {   
                prefab = Instantiate(m_prefabMeteorolite[Random.Range(0, 3) + offset], transform, true);
                if(prefab != null)
                {
                    item = prefab.GetComponent<GalaxyFloat>();
                    // Each piece varies the burst's shared speed by up to ±20% and its angle by up
                    // to ±45%, which keeps the group together.
                    item.Init(this, 
                        posY,
                        baseSpeed * (1f + Random.Range(-0.2f, 0.2f)), 
                        angle * (1f + Random.Range(-0.45f, 0.45f)));

                    if(direction)
                    {
                        item.Mirror();
                    }
                }
            }
        }

        if(m_delay > 0)
        {
            m_delay--;
        }
    }

	private void UpdateInput()
	{
		if(!m_enableInput)
		{
			return;
		}

		// Only the finger that started the press moves or releases it; other fingers are ignored
		// until it lifts, and a new press starts only from a Began phase.
		for(int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);

			if(m_touchDown)
			{
				if(touch.fingerId == m_fingerID)
				{
					OnTouchMove(touch.position.x, touch.position.y, touch.fingerId);

					// The final position is applied as a move before the release.
					if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
					{
						OnTouchUp(touch.position.x, touch.position.y, touch.fingerId);
					}
				}
			}
			else
			{
				if(touch.phase == TouchPhase.Began)
				{
					OnTouchDown(touch.position.x, touch.position.y, touch.fingerId);
				}
			}

			// Any touch turns off mouse handling, so the same press is not handled a second time
			// through Unity's mouse emulation of touches.
			m_mouse = false;
		}

		if(m_mouse)
		{
			if(m_touchDown)
			{
				// The mouse uses the fixed id 99.
				OnTouchMove(Input.mousePosition.x, Input.mousePosition.y, 99);
			}

			if(Input.GetMouseButtonDown(0))
			{
				OnTouchDown(Input.mousePosition.x, Input.mousePosition.y, 99);
			}

			if(Input.GetMouseButtonUp(0))
			{
				OnTouchUp(Input.mousePosition.x, Input.mousePosition.y, 99);
			}
		}
		else
		{
			if(Input.GetMouseButtonDown(0))
			{
				m_mouse = true;
			}
		}

		// While coasting after release, velocity decays 5% per frame. Near the bottom the camera
		// is clamped to 3 and then eased 15% of the way toward 6 each frame, so it settles at 6;
		// e.g. a target of 4 becomes 4.3. Above m_maxY it is eased back by 15% of the overshoot.
		if(!m_touchDown)
		{
			m_deltaY *= 0.95f;
			float targetPos = m_cameraGame.transform.position.y - m_deltaY;

			if (targetPos < 3f)
			{
				targetPos = 3f;
			}
			if (targetPos < 6f)
			{
				targetPos += (6f - targetPos) * 0.15f;
			}

			if(targetPos > m_maxY)
			{
				targetPos -= (targetPos - m_maxY) * 0.15f;
			}

			m_cameraGame.transform.position = new Vector3(0, targetPos, -10);
		}
	}

	private void OnTouchDown(float posX, float posY, int fingerID)
	{
		// The press is recorded before any handler runs, so the release always clears it, even
		// when a popup consumes the touch.
		m_touchDown = true;
		m_fingerID = fingerID;

		// Popups come first. ShopInputDown returns true whenever m_bPopup is set, so while either
		// popup is open the touch never reaches the panels or the map.
		if(RefillInputDown(posX, posY))
		{
			return;
		}

		if(ShopInputDown(posX, posY))
		{
			return;
		}

		// The top band is everything above half a unit below the gem panel's centre. Within it,
		// ±1.65 units around the gem panel opens the shop's gem tab and the same width around the
		// heart panel opens the refill popup; the touch is consumed even between them.
		Vector3 temp = m_cameraUI.ScreenToWorldPoint(new Vector3(posX, posY, 0));
		if(temp.y > m_panelGem.transform.position.y-0.5f)
		{
			if(temp.x > m_panelGem.transform.position.x-1.65f)
			{
				if(temp.x < m_panelGem.transform.position.x+1.65f)
				{
					PopupShop(0);
				}
			}

			if(temp.x > m_panelCoin.transform.position.x-1.65f)
			{
				if(temp.x < m_panelCoin.transform.position.x+1.65f)
				{
				}
			}

			if(temp.x > m_panelHeart.transform.position.x-1.65f)
			{
				if(temp.x < m_panelHeart.transform.position.x+1.65f)
				{
					PopupRefillHeart();
				}
			}

			return;
		}
		else if(temp.y > m_panelItems.transform.position.y-0.75f)
		{
			if(temp.y < m_panelItems.transform.position.y+0.75f)
			{
				PopupShop(2);
                return;
			}
		}

		// Starting point for drag scrolling in OnTouchMove.
		m_touchDownY = posY;
		m_cameraY = m_cameraGame.transform.position.y;

		// 开始游行
		int focus = GetFocus(posX, posY);
		if(focus >= 0)
		{
			if(Level.CanPlayLevel(focus))
			{
				// With no hearts left, a playable level opens the refill popup instead.
				if(ValvanixPlayer.m_Heart > 0)
				{
					m_audioStart.Play();

					// ValidPlayLevel runs after the chosen level is stored, and UpdatePlayerPos
					// then moves the marker to it before the fade.
					ValvanixPlayer.m_PlayLevel = focus;

					// Valid PlayerPos
					ValvanixPlayer.ValidPlayLevel();

					// 更新游戏数据
                    UpdatePlayerPos();

					ValvanixPlayer.m_Heart--;

					ValvanixPlayer.Save();

					// 显示选中的关卡
					GameObject focusRing = Instantiate(m_prefabFocus, m_levels[focus].transform);
					
					// 开启加载的关卡
					GameSupport.Fade(FadeStyle.fade_out, 90, Color.black, this, "END");

					ValvanixGlobal.MapLevelFile = Level.GetLevelFile(focus);
					if(focus >= ValvanixGlobal.HelpLevel)
					{
						ValvanixGlobal.FirstHelp = false;
					}

					// m_over starts the music fade-out, and input stays off so a second level
					// cannot be chosen during the fade.
					m_over = true;
					m_enableInput = false;
				}
				else
				{
					PopupRefillHeart();
				}
			}
		}
	}

	private void OnTouchMove(float posX, float posY, int fingerID)
	{
		// An active item drag takes every move, and while the shade is showing the map does not
		// scroll.
		if(ShopInputMove(posX, posY))
		{
			return;
		}

		if(IsShading())
		{
			return;
		}

		// Screen pixels are scaled by 0.01 into world units and the camera moves opposite to the
		// finger; e.g. a 50-pixel move up lowers the camera by 0.5. The value stays in m_deltaY as
		// the release velocity.
		m_deltaY = (posY-m_touchDownY) * 0.01f;

		m_touchDownY = posY;
		m_cameraY = m_cameraGame.transform.position.y;

		float targetPos = m_cameraY - m_deltaY;

		// Only this lower limit applies during a drag; the soft limits at 6 and m_maxY are applied
		// by UpdateInput after release.
		if(targetPos < 3)
		{
			targetPos = 3;
		}

		m_cameraGame.transform.position = new Vector3(0, targetPos, -10);
	}

	private void OnTouchUp(float posX, float posY, int fingerID)
	{
		m_touchDown = false;
		m_fingerID = -1;
		
		// A drag in progress is dropped here.
		ShopInputUp(posX, posY);
	}

	private int GetFocus(float posX, float posY)
	{
		Vector3 pos = m_cameraGame.ScreenToWorldPoint(new Vector3(posX, posY, 0));

		// Heights from 0.75 spans below to 0.25 spans above i × LEVEL_SPAN map to index i; e.g.
		// 2.3 spans gives (int)3.05 = 3. The hit test then measures from that level object's own
		// position.
		int index = (int)(pos.y / Const.LEVEL_SPAN + 0.75f);

		if(index >= 0 && index < Level.GetTotal())
		{
			float offX = pos.x - m_levels[index].transform.localPosition.x;
			float offY = pos.y - m_levels[index].transform.localPosition.y;

			// A squared distance of at most 0.65 means a radius of about 0.81 world units.
			if(offX*offX + offY*offY <= 0.65f)
			{
				Debug.Log("CLICK = " + index);
                return index;
			}
		}
		return -1;
	}

    private void InitPlanets()
	{
		int total = Level.GetTotal();
		// One planet per six levels plus two; e.g. 30 levels give 7.
		total = total / 6 + 2;
		if(m_planets == null)
		{
			m_planets = new GameObject[total];
		}

		for(int i = 0; i < m_planets.Length; i++)
		{
			m_planets[i] = Instantiate(m_prefabPlanet, transform, true);
			Planet planet = m_planets[i].GetComponent<Planet>();
			if(planet != null)
			{
				planet.Init(this, i);
			}
		}

		m_cameraPlanet.transform.position = m_cameraGame.transform.position;
	}

	private void UpdatePlanets()
	{
		Vector3 pos = m_cameraPlanet.transform.position;
		pos.x = m_bg.transform.position.x;
		// The planet camera closes 1% of its height gap to the game camera each frame, giving
		// parallax, and copies the background's sideways sway.
		pos.y += (m_cameraGame.transform.position.y - pos.y) * 0.01f;
		m_cameraPlanet.transform.position = pos;
	}

	private void InitPlayer()
	{
		// Init playerPos
		ValvanixPlayer.Load();

		// Only a positive stored height is applied; otherwise the camera keeps its scene position.
		if(ValvanixPlayer.m_Camera > 0)
		{
			m_cameraGame.transform.position = new Vector3(0, ValvanixPlayer.m_Camera, -10);
		}

		ValvanixPlayer.ValidPlayLevel();
		UpdatePlayerPos();
	}

	private void UpdatePlayerPos()
	{
		int id = ValvanixPlayer.m_PlayLevel;
		if(id >= 0 && id < m_levels.Length)
		{
			Vector3 pos = m_levels[id].transform.position;

			// The marker sits 1.75 units from the level on the side facing x = 0, and the panel is
			// flipped horizontally when the level is left of centre. An out-of-range id leaves the
			// marker where it is.
			if(pos.x > 0)
			{
				pos.x -= 0.03f;
				m_player.transform.position = new Vector3(pos.x-1.75f, pos.y, pos.z);
				m_playerPanel.transform.localScale = new Vector3(1, 1, 1);
			}
			else
			{
				pos.x -= 0.03f;
				m_player.transform.position = new Vector3(pos.x+1.75f, pos.y, pos.z);
				m_playerPanel.transform.localScale = new Vector3(-1, 1, 1);
			}
		}
	}

	private void PopupRefillHeart()
	{
		// Pitch 1 on opening and 0.5 on closing lets one clip mark both.
		m_audioClickTab.pitch = 1;
		m_audioClickTab.Play();

		m_bPopup = true;
		SetShade(true);
		m_popupHeart.SetActive(true);

		SetTopPanelItems(false);
	}

	private void CloseRefillHeart()
	{
		m_audioClickTab.pitch = 0.5f;
		m_audioClickTab.Play();

		m_bPopup = false;
		SetShade(false);
		m_popupHeart.SetActive(false);
	}

	private bool RefillInputDown(float posX, float posY)
	{
		if(!m_bPopup)
		{
			return false;
		}

		Vector3 temp = m_cameraUI.ScreenToWorldPoint(new Vector3(posX, posY, 0));
		if(m_popupHeart.activeSelf)
		{
			// Any touch outside the 8.3 × 7.9 popup box closes it and is consumed.
			if(temp.x > m_popupHeart.transform.position.x + 4.15f ||
				temp.x < m_popupHeart.transform.position.x - 4.15f || 
				temp.y > m_popupHeart.transform.position.y + 3.95f ||
				temp.y < m_popupHeart.transform.position.y - 3.95f)
			{
				CloseRefillHeart();
                return true;
			}

			// 点击物体
			if(temp.y > m_popupHeart.transform.position.y - 3.6f)
            {
				if(temp.y < m_popupHeart.transform.position.y - 1.85f)
				{
					// gem
					if(temp.x > m_popupHeart.transform.position.x - 3.75f)
					{
						if(temp.x < m_popupHeart.transform.position.x - 0.15f)
						{
							Debug.Log("钻石换爱心 + 5");
							// The popup closes before the gem check, so without gems the shop
							// opens in its place on the gem tab.
							CloseRefillHeart();

							if(ValvanixPlayer.m_Gem > 0)
							{
								m_audioClickBtn.Play();

								ValvanixPlayer.m_Gem --;
								ValvanixPlayer.m_Heart += 5;

								SyncGem();
								ValvanixPlayer.Save();

								if(MyGameDataAnalysis._Instance != null){
									MyGameDataAnalysis._Instance.ReportRefillHeart(5, "GEM");
								}
							}
							else
							{
								m_audioClickFail.Play();
								PopupShop(0);
							}
							return true;
						}
					}

					// ADVIDEO
					if(temp.x < m_popupHeart.transform.position.x + 3.75f)
					{
						if(temp.x > m_popupHeart.transform.position.x + 0.15f)
						{
							if(MyAdMob.IsVideoLoaded())
							{
								ClickHeartAD();
							}
							// The touch is consumed even while no video is loaded.
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	private void ClickHeartAD()
	{
		m_audioClickBtn.Play();

		CloseRefillHeart();

		// Marks the coming reward as hearts for OnVideoRewarded.
		m_adShop = false;
		MyAdMob.ShowVideo();
	}

	private void InitPopup()
	{
		m_popupShop.SetActive(false);
		m_popupHeart.SetActive(false);
	}

	private void PopupShop(int tab)
	{
		m_audioClickTab.pitch = 1;
		m_audioClickTab.Play();

		m_bPopup = true;
		SetShade(true);
		m_popupShop.SetActive(true);

		SetShopTab(tab);
	}

	private void CloseShop()
	{
		m_audioClickTab.pitch = 0.5f;
		m_audioClickTab.Play();

		m_bPopup = false;
		SetShade(false);
		m_popupShop.SetActive(false);
		
		SetTopPanelItems(true);
	}

	private void SetShopTab(int tab)
	{
		// Tabs are clamped to 0–2. Tab 0 shows page 0, while tabs 1 and 2 show pages 2 and 3, so
		// page 1 is never chosen here. Pages are children 2 to 5 of the shop, with exactly one
		// active.
		if(tab < 0)
		{
			tab = 0;
		}
		if(tab > 2)
		{
			tab = 2;
		}

		m_tab = tab;
		m_page = m_tab + 1;
		if(tab == 0)
		{
			m_page = 0;
		}

		for(int i = 0; i < 4; i++)
		{
			m_popupShop.transform.GetChild(i+2).gameObject.SetActive(i == m_page);
		}

		GameObject tabs = m_popupShop.transform.GetChild(1).gameObject;
		// The tab highlight (first child of the tab bar) moves to the x of the chosen tab button,
		// which is child tab + 1.
		tabs.transform.GetChild(0).transform.localPosition = new Vector3(tabs.transform.GetChild(tab+1).transform.localPosition.x, 0, 0);

		// The item bar's top state is on only while the item tab is open.
		SetTopPanelItems(tab == 2);
		if(tab == 2)
		{
			UpdateItems();
		}
	}

	private void SetTopPanelItems(bool top)
	{
		for(int i = 0; i < 4; i++)
		{
			ItemPanel ip = m_panelItems.transform.GetChild(i).GetComponent<ItemPanel>();
			if(ip != null)
			{
				ip.SetTop(top);
			}
		}
	}

	private void UpdateItems()
	{
		GameObject panel = m_popupShop.transform.GetChild(5).gameObject;

		// left
		GameObject panelLeft = panel.transform.GetChild(0).gameObject;
		// Slots 0 to 6, so seven items; m_Items needs at least seven entries.
		for(int i = 0; i <= 6; i++)
		{
			Item item = panelLeft.transform.GetChild(i).GetComponent<Item>();
			if(item)
			{
				item.SetItem(i);
				item.SetNum(ValvanixPlayer.m_Items[i]);

				item.SetFocus(i == m_item);
			}
		}

		// middle
		GameObject panelMiddle = panel.transform.GetChild(1).gameObject;
		for(int i = 0; i < 15; i++)
		{
			GameObject level = panelMiddle.transform.GetChild(i).gameObject;
			
			// The selected entry is drawn at 1.2× and fully opaque; the others are drawn at 25%
			// alpha.
			float scale =  (i == m_item) ? 1.2f : 1f;
			level.transform.localScale = new Vector3(scale, scale, 1);
			GameSupport.SetColor(level, new Color(1, 1, 1, (i == m_item) ? 1 : 0.25f));
		}

		// panelDetail
		GameObject panelDetail = panel.transform.GetChild(3).gameObject;
		for(int i = 0; i <= 6; i++)
		{
			panelDetail.transform.GetChild(i).gameObject.SetActive(i == m_item);
		}

		string price = ItemType.GetPrice(m_item).ToString();
		// Prices are padded to two digits for the two digit sprites; e.g. 5 becomes "05".
		while(price.Length < 2)
		{
			price = "0" + price;
		}

		GameObject panelBuy = panel.transform.GetChild(4).gameObject;
		// The whole buy button dims to 35% alpha when the price exceeds the gems held.
		GameSupport.SetColorTree(panelBuy, new Color(1, 1, 1, (ItemType.GetPrice(m_item) <= ValvanixPlayer.m_Gem)?1:0.35f));

		for(int i = 0; i < 2; i++)
		{
			SpriteRenderer sr = panelBuy.transform.GetChild(i+1).GetComponent<SpriteRenderer>();
			sr.sprite = GameSupport.GetFontSprite(price[i]);
		}
	}

	private bool ShopInputDown(float posX, float posY)
	{
		if(!m_bPopup)
		{
			return false;
		}

		Vector3 temp = m_cameraUI.ScreenToWorldPoint(new Vector3(posX, posY, 0));
		if(m_popupShop.activeSelf)
		{
			// The box reaches 4.65 right, 4.75 left and 7.35 above and below the shop centre.
			// Because && binds tighter than ||, the m_tab != 2 test applies only to the bottom
			// edge, so on the item tab a touch below the box does not close the shop.
			if(temp.x > m_popupShop.transform.position.x + 4.65f ||
				temp.x < m_popupShop.transform.position.x - 4.75f || 
				temp.y > m_popupShop.transform.position.y + 7.35f ||
				temp.y < m_popupShop.transform.position.y - 7.35f && m_tab != 2)
			{
				CloseShop();
                return true;
			}

			// 点击物体
			if(temp.y > m_popupShop.transform.position.y + 5.65f)
            {
				if(temp.x < 0)
				{
					m_audioClickTab.Play();
	              SetShopTab(0);
				}
				else if(temp.x > 0)
				{
					m_audioClickTab.Play();
	              SetShopTab(2);
				}
			}

			if(m_tab == 0)
			{
				GameObject panelGem = m_popupShop.transform.GetChild(2).gameObject;
				GameObject btnGem = panelGem.transform.GetChild(0).gameObject;
				if(temp.x > btnGem.transform.position.x-1.85f)
				{
					if(temp.x < btnGem.transform.position.x+1.85f)
					{
						if(temp.y > btnGem.transform.position.y-0.72f)
						{
							if(temp.y < btnGem.transform.position.y+0.72f)
							{
								if(MyAdMob.IsVideoLoaded())
								{
									ClickGemAD();
								}
								// The touch is consumed even while no video is loaded.
								return true;
							}
						}
					}
				}				
			}

			if(m_tab == 2)
			{
				GameObject panel = m_popupShop.transform.GetChild(5).gameObject;

				// buy
				GameObject panelBuy = panel.transform.GetChild(4).gameObject;
				if(temp.x > panelBuy.transform.position.x-1.85f)
				{
					if(temp.x < panelBuy.transform.position.x+1.85f)
					{
						if(temp.y > panelBuy.transform.position.y-0.65f)
						{
							if(temp.y < panelBuy.transform.position.y+0.65f)
							{
								ClickBuyItem();
								return true;
							}
						}
					}
				}

				// top panel item
				if(temp.y > m_panelItems.transform.position.y-0.75f)
				{
					if(temp.y < m_panelItems.transform.position.y+0.75f)
					{
						for(int i = 0; i < 4; i++)
						{
							GameObject panelItem = m_panelItems.transform.GetChild(i).gameObject;
							if(temp.x > panelItem.transform.position.x - 0.75f)
							{
								if(temp.x < panelItem.transform.position.x+0.75f)
								{
									ClickPanelItem(i, false);
									return true;
								}
							}
						}
					}
				}

				// items
				GameObject panelLeft = panel.transform.GetChild(1).gameObject;
				for(int i = 0; i <= 6; i++)
				{
					GameObject item = panelLeft.transform.GetChild(i).gameObject;
					if(temp.x > item.transform.position.x-0.76f)
					{
						if(temp.x < item.transform.position.x+0.76f)
						{
							if(temp.y > item.transform.position.y-0.76f)
							{
								if(temp.y < item.transform.position.y+0.76f)
								{
									m_audioClickTab.Play();

									// Pressing an item selects it and, if no drag is in progress,
									// spawns the floating copy that ShopInputMove carries; the
									// grab offset keeps the copy fixed relative to the finger.
									m_item = i;

									// drag
									if(m_drag == null)
									{
										m_dragOffX = temp.x - item.transform.position.x;
										m_dragOffY = temp.y - item.transform.position.y;

										m_drag = Instantiate(m_dragItem, item.transform, true);
										m_drag.transform.position = item.transform.position;
										m_drag.transform.localScale = new Vector3(1.15f, 1.15f, 1);

										// Sorting order 99 draws the copy above the popup.
										GameSupport.ChangeSortingOrderTree(m_drag, 99);

										ItemPanel ip = m_drag.GetComponent<ItemPanel>();
										ip.SetItem(i);
										ip.SetTop(true);
										ip.SetShowShadow(true);
										ip.SetExtraNumShow(false);
									}

									UpdateItems();

				                    return true;
								}
							}
						}
					}
				}
			}
		}		
		// Every touch that arrives while a popup is open ends here as handled, even one that hit
		// nothing.
		return true;
	}

	private bool ShopInputMove(float posX, float posY)
	{
		if(m_drag != null)
		{
			Vector3 temp = m_cameraUI.ScreenToWorldPoint(new Vector3(posX, posY, 0));
			m_drag.transform.position = new Vector3(temp.x-m_dragOffX, temp.y-m_dragOffY, 0);
			return true;
		}
		return false;
	}

	private bool ShopInputUp(float posX, float posY)
	{
		if(!m_bPopup)
		{
			return false;
		}

		// The copy is destroyed on any release. Only a drop within the item bar's band and 0.75
		// units of a slot assigns the item, through ClickPanelItem with bSet true.
		if(m_drag != null)
		{
			Vector3 pos = m_drag.transform.position;
			Destroy(m_drag.gameObject);
			m_drag = null;

			// top panel item
			if(pos.y > m_panelItems.transform.position.y-0.75f)
			{
				if(pos.y < m_panelItems.transform.position.y+0.75f)
				{
					for(int i = 0; i < 4; i++)
					{
						GameObject panelItem = m_panelItems.transform.GetChild(i).gameObject;
						if(pos.x > panelItem.transform.position.x - 0.75f)
						{
							if(pos.x < panelItem.transform.position.x+0.75f)
							{
								ClickPanelItem(i, true);
								return true;
							}
						}
					}
				}
			}
		}
		return false;
	}
	
	private void ClickPanelItem(int item, bool bSet)
	{
		if(item < 0 || item >= 4)
		{
			return;
		}
		if(ValvanixPlayer.m_ItemChoosed.Length < 4)
		{
			return;
		}

		// A drop always places the selected item in the slot, first clearing it from any other
		// slot so each item appears once.
		if(bSet)
		{
			for(int i = 0; i < 4; i++)
			{
				if(ValvanixPlayer.m_ItemChoosed[i] == m_item)
				{
					ValvanixPlayer.m_ItemChoosed[i] = -1;
				}
			}
			ValvanixPlayer.m_ItemChoosed[item] = m_item;
			m_audioClickBtn.Play();
		}
		else
		{
			// A tap on an empty slot moves the selected item there, clearing the slot
			// IsItemChoosed reports when that index is 0 or more; a tap on a filled slot empties
			// it.
			if(ValvanixPlayer.m_ItemChoosed[item] == -1)
			{
				int add = ValvanixPlayer.IsItemChoosed(m_item);
				if(add >= 0)
				{
					ValvanixPlayer.m_ItemChoosed[add] = -1;	
				}

				ValvanixPlayer.m_ItemChoosed[item] = m_item;
				m_audioClickBtn.Play();
			}
			else
			{
				ValvanixPlayer.m_ItemChoosed[item] = -1;
				m_audioClickTab.Play();
			}
		}

		SyncItems();
		// A drop starts the pulse at its peak and a tap starts it small; see SetPanelItemFocus.
		SetPanelItemFocus(item, bSet);
	}

	private void ClickBuyItem()
	{
		// A price equal to the gems held is allowed.
		if(ItemType.GetPrice(m_item) <= ValvanixPlayer.m_Gem)
		{
			m_audioClickBtn.Play();

			ValvanixPlayer.m_Gem = ValvanixPlayer.m_Gem - ItemType.GetPrice(m_item);
			ValvanixPlayer.m_Items[m_item] ++;

			SyncGem();
			SyncItems();
			UpdateItems();
			ValvanixPlayer.Save();

			if(MyGameDataAnalysis._Instance != null){
	              MyGameDataAnalysis._Instance.ReportItemPurchase(ItemType.GetName(m_item), 1, ItemType.GetPrice(m_item));
	        }
		}
		else
		{
			m_audioClickFail.Play();

			// Without enough gems, the shop jumps to the gem tab.
			SetShopTab(0);
		}
	}

	private void ClickBuyGem(int index)
	{
		switch(index)
		{
			case 0:
				m_audioClickBtn.Play();
				ValvanixPlayer.m_Gem += 199;
				break;
			case 1:
				m_audioClickBtn.Play();
				ValvanixPlayer.m_Gem += 80;
				break;
			case 2:
				m_audioClickBtn.Play();
				ValvanixPlayer.m_Gem += 25;
				break;
			case 3:
				m_audioClickBtn.Play();
				ValvanixPlayer.m_Gem += 12;
				break;
			case 4:
				m_audioClickBtn.Play();
				ValvanixPlayer.m_Gem += 5;
				break;
		}
		// An index outside 0 to 4 adds nothing but still syncs and saves.
		SyncGem();
		ValvanixPlayer.Save();
	}

	private void ClickGemAD()
	{
		m_audioClickBtn.Play();
		CloseShop();

		// Marks the coming reward as gems for OnVideoRewarded.
		m_adShop = true;
		MyAdMob.ShowVideo();
	}

	private void InitPanel()
	{
		// This is the bottom-left screen corner in UI world space; -temp.x is its distance left of
		// x = 0.
		Vector3 temp = m_cameraUI.ScreenToWorldPoint(new Vector3(0, 0));

		float edge = 3.65f;

		// The gem and heart panels sit at ±3.65 and move inward when that would leave less than
		// 1.75 units to the screen edge; e.g. an edge at -5 gives 5 - 1.75 = 3.25.
		if (edge + 1.75f > -temp.x)
		{
			edge = -temp.x - 1.75f;
		}
		m_panelGem.transform.localPosition = new Vector3(-edge, 9.25f, 0);

		m_panelHeart.transform.localPosition = new Vector3(edge, 9.25f, 0);

		// Displayed counts start at the stored values, so nothing counts up on entry.
		m_nGem = ValvanixPlayer.m_Gem;
		m_nHeart = ValvanixPlayer.m_Heart;

		SyncGem();
		SyncCoin();
		SyncHeart();
		SyncItems();

		if(m_itemScale == null)
		{
			m_itemScale = new int[4];
			for(int i = 0; i < 4; i++)
			{
				m_itemScale[i] = 0;
			}
		}
	}

	private void UpdatePanelIcon()
    {
		// Gem
		GameObject gem = m_panelGem.transform.GetChild(1).gameObject;
		Vector3 scale = gem.transform.localScale;
		
		// Each step of the displayed count pops the icon to 1.4×, and it shrinks by 0.025 per
		// frame, so the next step comes about 16 frames later; e.g. a 5-gem reward takes about 80
		// frames to finish counting.
		if(scale.x > 1f)
		{
			scale.x -= 0.025f;
			scale.y -= 0.025f;
			gem.transform.localScale = scale;
		}
		else
		{
			if(m_nGem != ValvanixPlayer.m_Gem)
			{
				scale.x = 1.4f;
				scale.y = 1.4f;
				gem.transform.localScale = scale;

				if(m_nGem < ValvanixPlayer.m_Gem)
				{
					m_nGem ++;
				}
				else
				{
					m_nGem --;
				}
				SyncGem();
			}
		}
		
		GameObject heart = m_panelHeart.transform.GetChild(2).gameObject;
		scale = heart.transform.localScale;

		if(scale.x > 1f)
		{
			scale.x -= 0.025f;
			scale.y -= 0.025f;
			heart.transform.localScale = scale;
		}
		else
		{
			if(m_nHeart != ValvanixPlayer.m_Heart)
			{
				scale.x = 1.4f;
				scale.y = 1.4f;
				heart.transform.localScale = scale;

				if(m_nHeart < ValvanixPlayer.m_Heart)
				{
					m_nHeart ++;
				}
				else
				{
					m_nHeart --;
				}
				SyncHeart();
			}
		}
    }

	private void SetPanelItemFocus(int item, bool bSet)
	{
		if(item < 0 || item >= 4)
		{
			return;
		}

		// An idle slot starts at 10 for a drop or 1 for a tap. A slot that is shrinking back
		// (negative) is made positive so it grows again from its current size, and a slot that is
		// already growing is left alone.
		if(m_itemScale[item] == 0)
		{
			m_itemScale[item] = bSet ? 10 : 1;		
		}
		else if(m_itemScale[item] < 0)
		{
			m_itemScale[item] = -m_itemScale[item];
		}
	}

	private void SyncItems()
	{
		for(int i = 0; i < 4; i++)
		{
			ItemPanel ip = m_panelItems.transform.GetChild(i).GetComponent<ItemPanel>();
			if(ip != null)
			{
				ip.SetItem(ValvanixPlayer.m_ItemChoosed[i]);
				if(ValvanixPlayer.m_ItemChoosed[i] >= 0)
				{
					ip.SetShow(ValvanixPlayer.m_Items[ValvanixPlayer.m_ItemChoosed[i]] > 0, true);
					ip.SetExtraNum(ValvanixPlayer.m_Items[ValvanixPlayer.m_ItemChoosed[i]]);
					ip.SetExtraNumShow(true);
				}
				else
				{
					ip.SetExtraNumShow(false);
				}
			}
		}
	}

	private void UpdatePanelItems()
	{
		for(int i = 0; i < 4; i++)
		{
			// The counter climbs each frame, flips negative past 10, then climbs back to 0; scale
			// is 1 + 0.015 × |counter|. A tap therefore grows from 1.03 to 1.165 and shrinks back
			// to 1, while a drop starts at 11 and only shrinks.
			if(m_itemScale[i] != 0)
			{
				m_itemScale[i] ++;
				if(m_itemScale[i] > 10)
				{
					m_itemScale[i] = -m_itemScale[i];
				}

				GameObject panelItem = m_panelItems.transform.GetChild(i).gameObject;
				
				float scale = Mathf.Abs(m_itemScale[i]) * 0.015f + 1f;
				panelItem.transform.localScale = new Vector3(scale, scale, 1);
			}
		}
	}

	public void SyncGem()
	{
		// Draws the displayed count, not the stored one.
		string temp = m_nGem.ToString();

		for(int i = 0; i < 4; i++)
		{
			GameObject num = m_panelGem.transform.GetChild(0).transform.GetChild(i).gameObject;
			SpriteRenderer sr = num.GetComponent<SpriteRenderer>();
			if(i < temp.Length)
			{
				sr.sprite = GameSupport.GetFontSprite(temp[i]);
				num.SetActive(true);
			}
			else
			{
				num.SetActive(false);
			}

			// Digits are centred with 0.4 spacing; for three digits x = (i − 1.25) × 0.4, giving
			// -0.5, -0.1 and 0.3.
			num.transform.localPosition = new Vector3(((float)i-((float)temp.Length-0.5f)/2)*0.4f, 0, 0);
		}
	}

	private void SyncCoin()
	{

	}

	private void SyncHeart()
	{
		string temp = m_nHeart.ToString();

		for(int i = 0; i < 4; i++)
		{
			GameObject num = m_panelHeart.transform.GetChild(0).transform.GetChild(i).gameObject;
			SpriteRenderer sr = num.GetComponent<SpriteRenderer>();
			if(i < temp.Length)
			{
				sr.sprite = GameSupport.GetFontSprite(temp[i]);
				num.SetActive(true);
			}
			else
			{
				num.SetActive(false);
			}

			num.transform.localPosition = new Vector3(((float)i-((float)temp.Length-0.5f)/2)*0.4f, 0, 0);
		}

		// At 10 or more hearts the timer is hidden and the regeneration start is held at now, so a
		// fresh 600-second wait begins when hearts drop below 10.
		if(ValvanixPlayer.m_Heart >= 10)
		{
			m_panelHeart.transform.GetChild(1).gameObject.SetActive(false);
			ValvanixPlayer.m_HeartTime = System.DateTime.Now.ToFileTimeUtc() /10000000;
		}
		else
		{
			m_panelHeart.transform.GetChild(1).gameObject.SetActive(true);

			System.DateTime now = System.DateTime.Now; 

			// ToFileTimeUtc counts 100-nanosecond ticks, so dividing by 10,000,000 gives seconds.
			long time = now.ToFileTimeUtc()/10000000;
			long off = time - ValvanixPlayer.m_HeartTime; 
			// One heart per 600 seconds. After a long absence, HeartTime advances 600 per added
			// heart, one heart per frame, until it catches up or hearts reach 10.
			if(off > 600)
			{
				m_audioHeartBeat.Play();

				ValvanixPlayer.m_Heart ++;
				ValvanixPlayer.m_HeartTime += 600;
			}
			else
			{
				// Remaining seconds are shown as mm:ss on five sprites; e.g. 125 seconds elapsed
				// leave 475, which gives "55", then "7:55", padded to "07:55".
				off = 600 - off;

				string temp2 = (off % 60).ToString();
				while(temp2.Length < 2)
				{
					temp2 = "0" + temp2;
				}
				temp2 = ":" + temp2;
				temp2 = (off / 60).ToString() + temp2;
				while(temp2.Length < 5)
				{
					temp2 = "0" + temp2;
				}

				for(int i = 0; i < 5; i++)
				{
					GameObject num = m_panelHeart.transform.GetChild(1).transform.GetChild(i).gameObject;
					SpriteRenderer sr = num.GetComponent<SpriteRenderer>();
					sr.sprite = GameSupport.GetFontSprite(temp2[i]);
				}
			}
		}
	}
}
