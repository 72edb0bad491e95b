/*
 * Runs one level of a grid-based match game in a Unity scene: it reads a sectioned level text into
 * a square of GridData cells, sizes the cameras, and each frame turns taps and drags into swaps,
 * finds matches, lets pieces fall above the water row and float below it, moves contents through
 * portals and conveyor belts, reshuffles a stuck board and decides win or loss. Awake must run
 * before Start, because parsing writes into the score and camera state that Awake prepares, and
 * closing a [VIEW] section sizes the cameras again for the parsed board. Update is a fixed
 * pipeline in which frame counters (m_sweetDelay, m_UpDownDelay, m_singleDelay, m_holdInput,
 * m_goalDelay) gate one another, so a match, the falls that follow it and the per-step effects
 * happen one after another. Contents are stored in map coordinates, while the player sees and
 * touches a window of m_boardRange cells shifted by m_offsetPos.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Storage and object placement use GridPosMap, while most board helpers take GridPosView; every
/// conversion adds or subtracts m_offsetPos, so a view cell names a different map cell after a
/// scroll.
/// </summary>
public class GridMap : GameScene
{
	/// <summary>
	/// True until the first Update that a popup or a scroll does not stop. That frame skips
	/// portals, ball checks and falling, and while the flag is true CreateStuff does not count new
	/// grass toward goals, so grass placed by the level file is not scored.
	/// </summary>
	private bool m_bFirst;

	/// <summary>
	/// Frames left before GameLose once the steps are gone. It counts down only while the game is
	/// not won, m_gameStep is 0 or less and m_goalDelay has run out, and GameLose fires on the
	/// frame it reaches exactly 0.
	/// </summary>
	private int m_gameLose;

	/// <summary>
	/// Counts only frames in which no piece was moving; GetFrameCount exposes it.
	/// </summary>
	private int m_frameCount;

	/// <summary>
	/// Value of m_gameStep last handled by UpdateThingsByStep; a difference starts one per-step
	/// pass. CostStep sets it to -1, so even a step taken with 0 remaining still triggers the pass.
	/// </summary>
	private int m_singleStep;

	/// <summary>
	/// Idle frames still to wait before the per-step pass; it is held at 2 while pieces move or a
	/// fall or match hold is active.
	/// </summary>
	private int m_singleDelay;

	public GameUI m_ui;

	public GameObject m_bg;

	/// <summary>
	/// Frame counter behind the background drift and zoom in UpdateBG.
	/// </summary>
	private int m_offset;

	private int m_scale;

	/// <summary>
	/// True while input comes from the mouse; any touch in a frame clears it, and a later
	/// left-button press sets it again without that press being acted on.
	/// </summary>
	private bool m_mouse;

	/// <summary>
	/// Actions built from [ACTION] sections; the first m_actionNum entries are valid and DoAction
	/// runs them in order.
	/// </summary>
	private ValvanixAction[] m_actions;

	private int m_actionNum;

	[Space(10f)]
	public AudioSource m_audioBasic;

	public AudioSource m_audioGhost;

	public AudioSource m_audioGhostHit;

	public AudioSource m_audioChoose;

	public AudioSource m_audioMove;

	public AudioSource m_audioMoveFail;

	public AudioSource m_audioFall;

	public AudioSource m_audioFloat;

	public AudioSource m_audioJump;

	public AudioSource m_audioBlastLine;

	public AudioSource m_audioBlast;

	public AudioSource m_audioBubble;

	[Space(10f)]
	public AudioSource m_audioEggs;

	public AudioSource m_audioFence;

	public AudioSource m_audioFenceElectricty;

	public AudioSource m_audioIce;

	public AudioSource m_audioIron;

	public AudioSource m_audioKitty;

	public AudioSource m_audioLaserShoot;

	public AudioSource m_audioLaserUp;

	public AudioSource m_audioLaserDown;

	public AudioSource m_audioLaserHit;

	public AudioSource m_audioPenguinCry;

	public AudioSource m_audioPenguinFly;

	public AudioSource m_audioPenguinDie;

	public AudioSource m_audioSoccer;

	[Space(10f)]
	public AudioSource m_audioItemADD_STEP;

	public AudioSource m_audioItemSUNGLASSES;

	public AudioSource m_audioItemWINDGLASSES;

	public AudioSource m_audioItemUFO_FLY;

	public AudioSource m_audioItemUFO_TALK;

	public AudioSource m_audioItemUFO_AHH;

	[Space(10f)]
	public AudioSource m_audioKidsCheering;

	public AudioSource m_audioScore;

	public AudioSource m_audioWater;

	/// <summary>
	/// Of these cameras InitCamera sizes all but m_cameraBG, and FixeCameraPosition moves the game,
	/// shadow, VFX and water cameras together.
	/// </summary>
	[Space(10f)]
	public Camera m_cameraBG;

	public Camera m_cameraShadow;

	public Camera m_cameraGame;

	public Camera m_cameraWater;

	public Camera m_cameraVFX;

	/// <summary>
	/// World corners of the screen as seen by the game camera, measured by GetGameWorldScreenSize;
	/// InitCamera uses them to scale orthographic sizes.
	/// </summary>
	private Vector2 m_min;

	private Vector2 m_max;

	/// <summary>
	/// Vertical shift of the VFX camera from the game camera, applied again by FixeCameraPosition
	/// each time the view moves.
	/// </summary>
	public float m_offsetVFX;

	/// <summary>
	/// Margin, in viewport units, by which the shadow camera rectangle extends past the game
	/// camera; UpdateCameraShadow eases it between 0.015 and 0.1.
	/// </summary>
	private float m_shadow;

	/// <summary>
	/// Side of the visible square board in cells; InitCamera clamps it to the MIN and MAX view
	/// constants, and a [VIEW] section replaces it with the parsed size.
	/// </summary>
	public int m_boardRange;

	/// <summary>
	/// Kept apart from m_sweetAnalyzer, so the stuck-board test does not overwrite the snapshot
	/// used for matching.
	/// </summary>
	private SweetAnalyzer m_detectAnalyzer;

	/// <summary>
	/// Cell and direction of the last player swap; UndoExchangeChess replays them, which moves the
	/// two pieces back because m_grids already holds them exchanged.
	/// </summary>
	[Space(10f)]
	public GridPosView m_exchangePos;

	public GridDir m_exchangeDir;

	/// <summary>
	/// Set when a player swap found no match in its snapshot. Update reverses the swap once
	/// m_sweetDelay is 0, unless AnalyzeSweet first finds a match and clears it through
	/// CleanExchangeUndo, which charges the step.
	/// </summary>
	private bool m_exchangeUndo;

	/// <summary>
	/// Set by a swap involving a ghost; AnalyzeSweet uses it once to run the per-step pass straight
	/// away when that swap leaves no ordinary match.
	/// </summary>
	private bool m_exchangeGhost;

	private bool m_gameWin;

	public int m_gameStep;

	/// <summary>
	/// Score needed for each star, filled by the STAR key of [GAME]; m_gameStar indexes the next
	/// one to reach.
	/// </summary>
	private int[] m_gameStarVal;

	/// <summary>
	/// Stars earned so far, judged against the displayed score; UpdateGoals requires at least one
	/// before a win.
	/// </summary>
	public int m_gameStar;

	public int m_score;

	/// <summary>
	/// Score shown on screen; UpdateScore moves it toward m_score a little each frame.
	/// </summary>
	public int m_scoreDis;

	private GameGoal[] m_goals;

	private int m_goalNum;

	/// <summary>
	/// Parallel with m_nameCount: names that were counted and how often, up to MAX_NAMEBUF_NUM
	/// distinct names; goals read them through GetTargetCount.
	/// </summary>
	private string[] m_nameStuff;

	private int[] m_nameCount;

	private int m_nameStNum;

	/// <summary>
	/// Frames left until goals are checked; each AddNameCount(Stuff) restarts it at GOAL_DELAY, so
	/// goals are judged only after that many frames with no new count.
	/// </summary>
	private int m_goalDelay;

	/// <summary>
	/// Finger followed for a drag; the mouse uses the id 99.
	/// </summary>
	private int m_fingerID;

	private bool m_touchDown;

	private Chess m_focusChess;

	/// <summary>
	/// View cell of the last accepted tap, used both as the drag origin and to test whether a
	/// second tap is adjacent.
	/// </summary>
	private GridPosView m_touchGrid;

	/// <summary>
	/// Screen position at touch-down; drag distance is measured from here.
	/// </summary>
	private Vector2 m_touchPos;

	/// <summary>
	/// Frames during which board taps are refused; HoldInput only raises it and UpdateInput counts
	/// it down.
	/// </summary>
	private int m_holdInput;

	private GameKitty[] m_kittys;

	private int m_kittyNum;

	/// <summary>
	/// Cells in map coordinates indexed [x, y], rebuilt on every level load.
	/// </summary>
	private GridData[,] m_grids;

	/// <summary>
	/// Next row to fill in a MAP, ICE or MISC section, despite the name; leaving any of those
	/// sections resets it, so each grid section starts at row 0.
	/// </summary>
	private int m_column;

	private MapParseState m_state;

	private bool m_inRem;

	private ActionParse m_actionParse;

	private GoalParse m_goalParse;

	private KittyParse m_kittyParse;

	private LaserParse m_laserParse;

	private PortalParse m_portalParse;

	private SpawnParse m_spawnParse;

	private ViewParse m_viewParse;

	public int m_playerStep;

	private Portal[] m_portals;

	private int m_portalNum;

	/// <summary>
	/// Second grid for UpdatePortalStep: moved contents are written here first, and m_enable marks
	/// the cells to copy back into m_grids.
	/// </summary>
	private GridData[,] m_gridsTemp;

	[Space(10f)]
	public GameObject m_prefabBubble;

	public GameObject m_prefabBubbleSmall;

	public GameObject m_prefabHeadband;

	public GameObject m_prefabSunglasses;

	public GameObject m_prefabWindglasses;

	public GameObject m_prefabGhost;

	public GameObject m_prefabGhostEye;

	public GameObject m_prefabGhostMouse;

	public GameObject m_prefabArrow;

	public GameObject m_prefabGalaxy;

	public GameObject m_prefabGhostBall;

	public GameObject m_prefabBlastAreaPS;

	public GameObject m_prefabBlastLinePS;

	public GameObject m_prefabGhostBallPS;

	public GameObject m_prefabConveyorBelt;

	public GameObject m_prefabRingIN;

	public GameObject m_prefabRingOUT;

	public GameObject m_prefabPortalIN;

	public GameObject m_prefabPortalOUT;

	public GameObject m_shuffle;

	/// <summary>
	/// 0 idle, 1 icon fading in, 2 shuffle this frame, 3 short wait, 4 icon fading out;
	/// UpdateShuffle advances it.
	/// </summary>
	private int m_shuffleState;

	private int m_shuffleCount;

	/// <summary>
	/// Frames the board must stay still with no match hold before it is tested for a possible move;
	/// reset to 30 whenever a piece moves or a shuffle starts.
	/// </summary>
	private int m_cleanDelay;

	private Spawn[] m_spawns;

	private int m_spawnNum;

	/// <summary>
	/// One flag per basic colour, set when a plain piece of that colour is created.
	/// </summary>
	private bool[] m_chessBorned;

	private SweetAnalyzer m_sweetAnalyzer;

	/// <summary>
	/// Frames until the next match analysis; a match sets it to SWEET_DELAY and HoldSweet raises
	/// it, and board taps and the per-step pass wait for it.
	/// </summary>
	private int m_sweetDelay;

	/// <summary>
	/// Set by CheckChessMoving when any visible piece is moving; while true, input is not read and
	/// the match, goal and lose logic in Update is skipped.
	/// </summary>
	private bool m_chessMoving;

	/// <summary>
	/// Per-column flags, by view x, for pieces already falling or floating; a flagged column gets
	/// no diagonal move in that pass, so straight moves come first.
	/// </summary>
	private bool[] m_fallFlag;

	private bool[] m_floatFlag;

	/// <summary>
	/// Frames during which falling, floating, spawning, ball checks and the per-step pass wait;
	/// HoldUpDown only raises it.
	/// </summary>
	private int m_UpDownDelay;

	/// <summary>
	/// When true, the next pass moves pieces only straight; UpdateChessUpDown sets it on every held
	/// frame, so diagonal sliding starts one pass after straight falling resumes.
	/// </summary>
	private bool m_LRFallDelay;

	private bool m_LRFloatDelay;

	/// <summary>
	/// m_scrolling is set while the view moves toward m_scrollPos, m_scrollSkip asks UpdateScroll
	/// to finish at once, m_scrollCnt counts frames left in the current one-cell step, and
	/// m_scrollX/Y hold the sub-cell camera shift.
	/// </summary>
	private bool m_scrolling;

	private bool m_scrollSkip;

	private int m_scrollCnt;

	private float m_scrollX;

	private float m_scrollY;

	/// <summary>
	/// Map cell shown at the view's top-left; every view-to-map conversion adds it.
	/// </summary>
	private GridPosMap m_offsetPos;

	/// <summary>
	/// Map cell the view is scrolling toward.
	/// </summary>
	private GridPosMap m_scrollPos;

	/// <summary>
	/// m_offsetPos before the current one-cell step, used to choose the sign of the sub-cell shift.
	/// </summary>
	private GridPosMap m_offsetOld;

	/// <summary>
	/// View script driving scrolling; IsScrolling reports true while it is set, even between scroll
	/// moves.
	/// </summary>
	private View m_viewAction;

	private View m_startView;

	/// <summary>
	/// Map row of the water surface; view rows from GetWaterGridView down are under water.
	/// AddGridWater lowers the number, raising the water, but not below -1.
	/// </summary>
	public int m_waterLevel;

	public WaterSim m_water;

	public int m_bubbleCount;

	public GameObject[] m_prefabChessBasic;

	public GameObject[] m_prefabGoldOre;

	public GameObject m_prefabOctopus;

	public GameObject m_prefabOiler;

	public GameObject m_prefabSoccer;

	public GameObject[] m_prefabTreasureBox;

	public GameObject[] m_prefabBox;

	public GameObject[] m_prefabCage;

	public GameObject[] m_prefabDirt;

	public GameObject m_prefabEggs;

	public GameObject m_prefabFence;

	public GameObject m_prefabGoal;

	public GameObject m_prefabGrass;

	public GameObject m_prefabGrid;

	public GameObject[] m_prefabIce;

	public GameObject m_prefabIron;

	public GameObject[] m_prefabJelly;

	public GameObject m_prefabKitty;

	public GameObject m_prefabLaser;

	public GameObject m_prefabLaserPS;

	public GameObject m_prefabLaserHitPS;

	public GameObject m_prefabPenguin;

	public GameObject m_prefabRedPenguin;

	public GameObject m_prefabRock;

	public GameObject m_prefabUFO;

	/// <summary>
	/// Starting counters: 30 idle frames before a loss, 30 quiet frames before a stuck-board check,
	/// and the water surface at map row 37 unless [GAME] WATER sets another.
	/// </summary>
	public GridMap ()
	{
		m_bFirst = true;
		m_gameLose = 30;
		m_mouse = true;
		m_cleanDelay = 30;
		m_LRFallDelay = true;
		m_LRFloatDelay = true;
		m_waterLevel = 37;
	}

	/// <summary>
	/// Camera, input, scroll and score state is prepared here, before Start parses the level into
	/// it; the shuffle icon starts hidden.
	/// </summary>
	private void Awake ()
	{
		GameSupport.Init ();
		InitCamera ();
		InitInput ();
		InitScroll ();
		InitShade ();
		InitScore ();
		m_shuffle.SetActive (false);
	}

	private void Start ()
	{
		// A path in ValvanixGlobal.MapFilePath wins; otherwise the level name is loaded from
		// Resources under Maps/, falling back to 1200 when no name is set. The mission report
		// receives the global name as given, before that fallback.
		if (string.IsNullOrEmpty (ValvanixGlobal.MapFilePath)) {
			string levelFile = ValvanixGlobal.MapLevelFile;
			if (string.IsNullOrEmpty (levelFile)) {
				levelFile = "1200";
			}
			if (MyGameDataAnalysis._Instance != null) {
				MyGameDataAnalysis._Instance.ReportMissionBegin (ValvanixGlobal.MapLevelFile);
			}
			LoadResourceFile ("Maps/" + levelFile);
		}
		else {
			LoadPathFile (ValvanixGlobal.MapFilePath);
		}
		// Runs after parsing because m_startView is built when the [VIEW] section closes. Copying
		// m_gameStep into m_singleStep keeps the first idle frame from running a per-step pass.
		SetViewAction (m_startView);
		m_singleStep = m_gameStep;
		FixeCameraPosition ();
		GameSupport.Fade (FadeStyle.fade_in, 45, Color.black, this, "START");
	}

	private void Update ()
	{
		if (ValvanixGlobal.FirstHelp) {
			ValvanixGlobal.FirstHelp = false;
			m_ui.InfoOn ();
		}
		// Background, shadow, score and bubbles animate every frame; input is read only while no
		// piece moves, and a popup or a scroll stops the board logic below.
		UpdateBG ();
		UpdateCameraShadow ();
		UpdateScore ();
		UpdateBubble ();
		if (!m_chessMoving) {
			UpdateInput ();
		}
		if (m_ui.HasPopup ()) {
			return;
		}
		if (IsScrolling ()) {
			m_water.SetScrollFlag (true);
			UpdateScroll ();
			return;
		}
		m_water.SetScrollFlag (false);
		// The first board frame skips portals, ball checks and falling; every later frame runs
		// them before spawning.
		if (m_bFirst) {
			m_bFirst = false;
		}
		else {
			UpdatePortalFrame ();
			UpdateFootBall ();
			UpdateChessUpDown ();
		}
		UpdateSpawn ();
		// While the shuffle animation runs, the rest of the frame is skipped, so no matching or
		// goal check happens mid-shuffle.
		if (UpdateShuffle ()) {
			return;
		}
		// Moving pieces keep the per-step pass two idle frames away; only a still board counts
		// frames, checks goals, frees kitties, looks for matches and reverses a failed swap.
		if (m_chessMoving) {
			m_singleDelay = 2;
		}
		else {
			m_frameCount++;
			UpdateGoals ();
			UpdateKittys ();
			AnalyzeSweet ();
			if (m_sweetDelay <= 0 && m_exchangeUndo) {
				UndoExchangeChess ();
			}
			UpdateThingsByStep ();
			// A loss needs no win, no steps left and no pending goal check for m_gameLose frames
			// in a row; a recent count keeps m_goalDelay above 0 and so postpones it.
			if (!m_gameWin && m_gameStep <= 0 && m_goalDelay <= 0) {
				m_gameLose--;
				if (m_gameLose == 0) {
					m_ui.GameLose ();
				}
			}
		}
		// Runs even while pieces move, because that is where the quiet-frame counter is reset.
		CheckNeedShuffle ();
	}

	/// <summary>
	/// Calls DoSingleStep on each chess-layer thing in view and then moves portal and belt
	/// contents, once per change of m_gameStep. Example: a swap calls CostStep, m_gameStep goes 20
	/// to 19 and m_singleStep to -1; after the holds end, two calls count m_singleDelay down from 2
	/// and the third sees the mismatch, runs the pass and sets m_singleStep to 19.
	/// </summary>
	private void UpdateThingsByStep ()
	{
		if (m_UpDownDelay > 0 || m_sweetDelay > 0) {
			m_singleDelay = 2;
			return;
		}
		if (m_singleDelay > 0) {
			m_singleDelay--;
			return;
		}
		if (m_singleStep != m_gameStep) {
			m_singleStep = m_gameStep;
			for (int i = 0; i < m_boardRange; i++) {
				for (int j = 0; j < m_boardRange; j++) {
					GridPosView pos;
					pos.x = j;
					pos.y = i;
					Stuff posStuff = GetPosStuff (Const.LAYER_CHESS, pos);
					if (posStuff) {
						posStuff.DoSingleStep ();
					}
				}
			}
			UpdatePortalStep ();
		}
	}

	/// <summary>
	/// Sways the background sideways by up to 1.5 units and zooms it between scale 1.0 and 1.2,
	/// both as sine waves of m_offset; at m_offset 0 it sits at x 0 with scale 1.1, and the sway
	/// repeats about every 6283 frames (2π / 0.001).
	/// </summary>
	private void UpdateBG ()
	{
		m_bg.transform.position = new Vector3 (Mathf.Sin (m_offset * 0.001f) * 1.5f, 0f, 0f);
		float scale = 1.1f - Mathf.Sin (m_offset * 0.002f) * 0.1f;
		m_bg.transform.localScale = new Vector3 (scale, scale, 1f);
		m_offset++;
		m_scale++;
	}

	public int GetFrameCount ()
	{
		return m_frameCount;
	}

	public override void OnFadeOver (string id)
	{
		switch (id) {
		case "START":
			break;
		}
	}

	/// <summary>
	/// Passes the trigger name to the DoCheck of every parsed action in order.
	/// </summary>
	public void DoAction (string when)
	{
		for (int i = 0; i < m_actionNum; i++) {
			m_actions [i].DoCheck (when);
		}
	}

	/// <summary>
	/// Fits a square board viewport: the board plus SCREEN_SPAN spare cells spans the usable width,
	/// and screens wider than 9:16 are treated as 9:16. Example with a board range of 10 for 9
	/// cells on a 1440x1920 screen (aspect 0.75): width is capped to 1080, viewWidth 0.9,
	/// viewHeight 0.9 × 1080 / 1920 = 0.50625, then viewWidth becomes 0.9 × 0.5625 / 0.75 = 0.675,
	/// so the rect is 972 pixels both ways. y lifts it by SCREEN_SPAN_B cells of that size.
	/// </summary>
	private void InitCamera ()
	{
		if (m_boardRange < Const.MIN_GRID_VIEW_NUM) {
			m_boardRange = Const.MIN_GRID_VIEW_NUM;
		}
		else if (m_boardRange > Const.MAX_GRID_VIEW_NUM) {
			m_boardRange = Const.MAX_GRID_VIEW_NUM;
		}
		float width = Screen.width;
		float height = Screen.height;
		float maxAspect = 0.5625f;
		float aspect = width / height;
		if (aspect > maxAspect) {
			width = height * maxAspect;
		}
		float boardRange = GetBoardRange ();
		float viewWidth = m_boardRange / boardRange;
		float viewHeight = viewWidth * width / height;
		float cellPixels = viewWidth * width / m_boardRange;
		float y = cellPixels * Const.SCREEN_SPAN_B / height;
		if (aspect > maxAspect) {
			viewWidth *= maxAspect / aspect;
		}
		// Size 1 is set first so the world extents measured next scale linearly; the smaller world
		// side, or 9:16 of the height on wide screens, must then hold boardRange cells.
		m_cameraGame.orthographicSize = 1f;
		m_cameraGame.rect = new Rect ((1f - viewWidth) / 2f, y, viewWidth, viewHeight);
		GetGameWorldScreenSize ();
		float worldSpan = m_max.x - m_min.x;
		float worldHeight = m_max.y - m_min.y;
		if (worldSpan > worldHeight) {
			worldSpan = worldHeight;
		}
		if (aspect > maxAspect) {
			worldSpan = worldHeight * maxAspect;
		}
		float sizeScale = boardRange * Const.GRID_SIZE / worldSpan;
		m_cameraGame.orthographicSize *= sizeScale;
		// Measured again because the size just changed. The VFX camera covers the full screen
		// height at the same world scale, and m_offsetVFX places its centre that far above the
		// board centre, matching the board drawn in its smaller viewport.
		GetGameWorldScreenSize ();
		m_cameraVFX.orthographicSize = Const.GRID_SIZE * boardRange * worldHeight / worldSpan / 2f;
		float screenCells = (m_max.y - m_min.y) / Const.GRID_SIZE;
		float halfBoard = m_boardRange * 0.5f;
		m_offsetVFX = (screenCells * 0.5f - halfBoard - Const.SCREEN_SPAN_B) * Const.GRID_SIZE;
		m_cameraVFX.transform.position = new Vector3 (0f, m_offsetVFX, m_cameraVFX.transform.position.z);
		m_shadow = 0.1f;
		SetCameraShadow (m_shadow);
		// The water camera copies the game camera so the water lines up with the board.
		m_cameraWater.orthographicSize = m_cameraGame.orthographicSize;
		m_cameraWater.rect = m_cameraGame.rect;
	}

	/// <summary>
	/// Eases the shadow margin by 0.005 per frame, down toward 0.015 while scrolling and back up to
	/// 0.1 otherwise; from 0.1 the shrink takes about 17 frames, and the cameras are changed only
	/// on frames where the value moved.
	/// </summary>
	public void UpdateCameraShadow ()
	{
		float shadow = m_shadow;
		if (IsScrolling ()) {
			if (m_shadow > 0.015f) {
				m_shadow -= 0.005f;
			}
		}
		else if (m_shadow < 0.1f) {
			m_shadow += 0.005f;
		}
		if (shadow != m_shadow) {
			SetCameraShadow (m_shadow);
		}
	}

	/// <summary>
	/// Grows the game rect by shadow on the left and right and by the same pixel amount top and
	/// bottom (shadow × width / height in viewport units), and scales the orthographic size by the
	/// width ratio so the shadow camera draws at the same world scale. Example: rect width 0.9 and
	/// shadow 0.1 give width 1.1 and a size scale of 1.1 / 0.9 ≈ 1.22.
	/// </summary>
	public void SetCameraShadow (float shadow)
	{
		Rect rect = m_cameraGame.rect;
		float shadowY = shadow * Screen.width / Screen.height;
		float sizeScale = (rect.width + shadow * 2f) / rect.width;
		rect.x -= shadow;
		rect.y -= shadowY;
		rect.width += shadow * 2f;
		rect.height += shadowY * 2f;
		m_cameraShadow.orthographicSize = m_cameraGame.orthographicSize * sizeScale;
		m_cameraShadow.rect = rect;
	}

	/// <summary>
	/// Centres the game, shadow, water and VFX cameras on the middle of the visible cells, using
	/// the same axes as FixObjectOffset (map y down as negative world y), shifted by the 0.64 that
	/// GameWorldToGridView adds back, plus the sub-cell scroll shift. Then shows each grid tile's
	/// first child only inside the view and resyncs the water.
	/// </summary>
	public void FixeCameraPosition ()
	{
		float x = (m_offsetPos.x + m_boardRange * 0.5f) * Const.GRID_SIZE;
		float y = 0f - (m_offsetPos.y + m_boardRange * 0.5f) * Const.GRID_SIZE;
		x -= 0.64f;
		y += 0.64f;
		x += m_scrollX;
		y += m_scrollY;
		m_cameraGame.transform.position = new Vector3 (x, y, m_cameraGame.transform.position.z);
		m_cameraShadow.transform.position = m_cameraGame.transform.position;
		m_cameraVFX.transform.position = new Vector3 (x, y + m_offsetVFX, m_cameraGame.transform.position.z);
		m_cameraWater.transform.position = m_cameraGame.transform.position;
		// The whole map is walked because tiles that have just left the view must be hidden too.
		for (int i = 0; i < Const.MAX_GRID_NUM; i++) {
			for (int j = 0; j < Const.MAX_GRID_NUM; j++) {
				GridPosMap pos;
				pos.x = j;
				pos.y = i;
				GridData posData = GetPosData (pos);
				if (posData == null) {
					continue;
				}
				GameObject grid = posData.m_grid;
				if (!(grid == null)) {
					GridPosView viewPos = GridPosMapToView (pos);
					grid.transform.GetChild (0).gameObject.SetActive (IsGridPosValid (viewPos));
				}
			}
		}
		SyncWaterLevel ();
	}

	/// <summary>
	/// Inverse of object placement: undo the 0.64 shift, flip y so rows grow downward, divide by
	/// GRID_SIZE to get a map cell, then convert to view. Returns false for a cell outside the
	/// visible square, with pos still set.
	/// </summary>
	public bool GameWorldToGridView (float x, float y, out GridPosView pos)
	{
		x += 0.64f;
		y -= 0.64f;
		y = (0f - y);
		GridPosMap mapPos = default(GridPosMap);
		mapPos.x = (int)(x / Const.GRID_SIZE);
		mapPos.y = (int)(y / Const.GRID_SIZE);
		pos = GridPosMapToView (mapPos);
		return IsGridPosValid (pos);
	}

	public Vector3 GameWorldToScreen (Vector3 worldPos)
	{
		return m_cameraGame.WorldToScreenPoint (worldPos);
	}

	public bool ScreenToGridView (float x, float y, out GridPosView pos)
	{
		Vector3 worldPos = m_cameraGame.ScreenToWorldPoint (new Vector3 (x, y));
		return GameWorldToGridView (worldPos.x, worldPos.y, out pos);
	}

	/// <summary>
	/// Takes a map position, not a view one, and projects the cell's placement point with the game
	/// camera.
	/// </summary>
	public void GridToScreen (GridPosMap pos, out float x, out float y)
	{
		Vector3 screenPos = m_cameraGame.WorldToScreenPoint (new Vector3 (pos.x * Const.GRID_SIZE, -pos.y * Const.GRID_SIZE));
		x = screenPos.x;
		y = screenPos.y;
	}

	private void GetGameWorldScreenSize ()
	{
		m_min = m_cameraGame.ScreenToWorldPoint (new Vector3 (0f, 0f));
		m_max = m_cameraGame.ScreenToWorldPoint (new Vector3 (Screen.width, Screen.height));
	}

	/// <summary>
	/// Cells the board viewport must span: the visible board plus SCREEN_SPAN spare cells.
	/// </summary>
	private float GetBoardRange ()
	{
		return Const.SCREEN_SPAN + m_boardRange;
	}

	/// <summary>
	/// Tests whether any swap could still make a match among the still pieces; GetChessSnap leaves
	/// moving and jellied pieces out.
	/// </summary>
	private bool DetectSweetChance ()
	{
		if (m_detectAnalyzer == null) {
			m_detectAnalyzer = new SweetAnalyzer ();
		}
		GetChessSnap (m_detectAnalyzer);
		return m_detectAnalyzer.HasRemoveChance ();
	}

	/// <summary>
	/// Picks a random colour (1..6) still on the board, scanning cyclically from a random start;
	/// returns -1 when no plain chess is left.
	/// </summary>
	public int FindRandomChessSubType ()
	{
		// Marks which colours appear among plain pieces in view; special pieces and out-of-range
		// subtypes are ignored.
		bool[] onBoard = new bool[Const.BASIC_CHESS_NUM];
		for (int c = 0; c < Const.BASIC_CHESS_NUM; c++) {
			onBoard [c] = false;
		}
		for (int i = 0; i < m_boardRange; i++) {
			for (int j = 0; j < m_boardRange; j++) {
				GridPosView pos;
				pos.x = j;
				pos.y = i;
				Chess posChess = GetPosChess (pos);
				if (posChess && posChess.m_type == StuffType.chess) {
					int subType = posChess.GetSubType ();
					if (subType >= 1 && subType <= Const.BASIC_CHESS_NUM) {
						onBoard [subType - 1] = true;
					}
				}
			}
		}
		// Example with six colours and colours 2 and 6 present: a random start at index 3 checks
		// 3, 4, 5 and returns 6; a start at 0 checks 0, then 1, and returns 2.
		int index = UnityEngine.Random.Range (0, Const.BASIC_CHESS_NUM);
		for (int tried = 0; tried < Const.BASIC_CHESS_NUM; tried++) {
			if (index >= Const.BASIC_CHESS_NUM) {
				index = 0;
			}
			if (onBoard [index]) {
				return index + 1;
			}
			index++;
		}
		return -1;
	}

	/// <summary>
	/// Collects view cells holding a plain piece of the given subtype, row by row; the array is
	/// sized for every view cell so it cannot overflow, and only the first returned-count entries
	/// are meaningful.
	/// </summary>
	public int FindChessesBySubType (int subType, out GridPosView[] pos_array)
	{
		int result = 0;
		pos_array = new GridPosView[m_boardRange * m_boardRange];
		for (int i = 0; i < m_boardRange; i++) {
			for (int j = 0; j < m_boardRange; j++) {
				GridPosView pos;
				pos.x = j;
				pos.y = i;
				Chess posChess = GetPosChess (pos);
				if (posChess && posChess.m_type == StuffType.chess && posChess.GetSubType () == subType) {
					pos_array [result].x = pos.x;
					pos_array [result].y = pos.y;
					result++;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Collects view cells where eggs may go: enabled cells with an empty chess layer, or cells
	/// holding a plain, non-special piece that can be dragged.
	/// </summary>
	public int FindEggsPlaces (out GridPosView[] pos_array)
	{
		GridPosView pos = default(GridPosView);
		int result = 0;
		pos_array = new GridPosView[m_boardRange * m_boardRange];
		for (int i = 0; i < m_boardRange; i++) {
			for (int j = 0; j < m_boardRange; j++) {
				pos.x = j;
				pos.y = i;
				GridData posData = GetPosData (pos);
				if (posData != null && posData.m_enable && posData.GetStuff (Const.LAYER_CHESS) == null) {
					pos_array [result].x = pos.x;
					pos_array [result].y = pos.y;
					result++;
				} else {
					Chess posChess = GetPosChess (pos);
					if (posChess && posChess.m_type == StuffType.chess && !posChess.IsSweetChess () && posChess.CanDrag ()) {
						pos_array [result].x = pos.x;
						pos_array [result].y = pos.y;
						result++;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Collects every plain piece or ghost in view except me; other chess-layer things are skipped.
	/// </summary>
	public int FindAllOtherChesses (Chess me, out GridPosView[] pos_array)
	{
		int result = 0;
		pos_array = new GridPosView[m_boardRange * m_boardRange];
		for (int i = 0; i < m_boardRange; i++) {
			for (int j = 0; j < m_boardRange; j++) {
				GridPosView pos;
				pos.x = j;
				pos.y = i;
				Chess posChess = GetPosChess (pos);
				if (!posChess || posChess == me) {
					continue;
				}
				switch (posChess.m_type) {
				case StuffType.chess:
				case StuffType.ghost:
					pos_array [result].x = pos.x;
					pos_array [result].y = pos.y;
					result++;
					break;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Swaps the pieces at pos and its neighbour in dir, in m_grids and by animation. backUp true
	/// marks a player swap that may be taken back: the snapshot is analysed afterwards and, with no
	/// match, m_exchangeUndo is set for Update to reverse it. A swap with a ghost, or of two
	/// special pieces, is final: it costs its step at once, turns backUp off and fires the combined
	/// effect. Nothing happens if either cell lacks a piece or either piece is not ready to drag.
	/// </summary>
	private void ExchangeChess (GridPosView pos, GridDir dir, bool backUp)
	{
		GridPosView nextPos = GetNextPos (pos, dir);
		Chess posChess = GetPosChess (pos);
		Chess nextChess = GetPosChess (nextPos);
		if (!posChess || !nextChess) {
			return;
		}
		// Cleared before the readiness check, so a refused swap leaves no earlier ghost flag
		// behind.
		m_exchangeGhost = false;
		if (!posChess.IsReadyToDrag () || !nextChess.IsReadyToDrag ()) {
			return;
		}
		bool inGrass = false;
		if (posChess.IsGhostChess () || nextChess.IsGhostChess ()) {
			inGrass = (posChess.InGRASS () || nextChess.InGRASS ());
			backUp = false;
			m_exchangeGhost = true;
			CostStep ();
			if (posChess.IsGhostChess () && nextChess.IsGhostChess ()) {
				posChess.TriggerEffectAfterMove ();
				((ChessGhost)posChess).SetCompany ((ChessGhost)nextChess);
			}
			else {
				// Ghost with another piece: the ghost takes that piece's colour before its effect,
				// and falling and matching are held for a few frames while the effect runs.
				HoldUpDown (3);
				HoldSweet ();
				Chess ghost;
				Chess other;
				if (nextChess.IsGhostChess ()) {
					ghost = nextChess;
					other = posChess;
				}
				else {
					ghost = posChess;
					other = nextChess;
				}
				ghost.SetSubType (other.GetSubType ());
				ghost.TriggerEffectAfterMove ();
				// A special partner passes its glasses kind on to the ghost's effect.
				if (other.IsSweetChess ()) {
					((ChessGhost)ghost).EffectWithGlasses (((ChessBasic)other).GetGlasses ());
				}
			}
		}
		else if (posChess.IsSweetChess () && nextChess.IsSweetChess ()) {
			inGrass = (posChess.InGRASS () || nextChess.InGRASS ());
			CostStep ();
			backUp = false;
			posChess.TriggerEffectAfterMove ();
			posChess.SetSweetCompany (nextChess);
		}
		// If either piece sat in grass, both carry grass with them.
		if (inGrass) {
			posChess.BringGrass ();
			nextChess.BringGrass ();
		}
		// CHESS_EXCHANGE animates a swap that may still be reversed; CHESS_UNEXCHANGE a final swap
		// or a reversal.
		if (backUp) {
			posChess.SetMove (dir, Const.CHESS_EXCHANGE, 1f);
			nextChess.SetMove (GetMirrorDir (dir), Const.CHESS_EXCHANGE, 1f);
		}
		else {
			posChess.SetMove (dir, Const.CHESS_UNEXCHANGE, 1f);
			nextChess.SetMove (GetMirrorDir (dir), Const.CHESS_UNEXCHANGE, 1f);
		}
		// Cell contents change at once while the animation catches up.
		GridPosMap mapPos = GridPosViewToMap (pos);
		GridPosMap nextMapPos = GridPosViewToMap (nextPos);
		m_grids [mapPos.x, mapPos.y].SetStuff (Const.LAYER_CHESS, nextChess);
		m_grids [nextMapPos.x, nextMapPos.y].SetStuff (Const.LAYER_CHESS, posChess);
		// An ordinary swap's step is not charged here: CleanExchangeUndo charges it when a later
		// analysis finds a match while m_exchangeUndo is set.
		if (backUp) {
			if (m_sweetAnalyzer == null) {
				m_sweetAnalyzer = new SweetAnalyzer ();
			}
			GetChessSnap (m_sweetAnalyzer);
			if (!m_sweetAnalyzer.Analyze ()) {
				m_exchangeUndo = true;
			}
			m_exchangePos = pos;
			m_exchangeDir = dir;
		}
	}

	/// <summary>
	/// Plays the failed-move sound at a random pitch and swaps back with backUp false, so nothing
	/// is analysed and no undo is queued again.
	/// </summary>
	public void UndoExchangeChess ()
	{
		m_audioMoveFail.pitch = UnityEngine.Random.Range (0.7f, 1f);
		m_audioMoveFail.Play ();
		m_exchangeUndo = false;
		ExchangeChess (m_exchangePos, m_exchangeDir, false);
	}

	/// <summary>
	/// Called when a match is found: a pending undo becomes a real move, costing one step and
	/// holding falls for 2 frames; otherwise it only clears the flag.
	/// </summary>
	public void CleanExchangeUndo ()
	{
		if (m_exchangeUndo) {
			CostStep ();
			HoldUpDown (2);
		}
		m_exchangeUndo = false;
	}

	/// <summary>
	/// Same test as CanStopByFence, but a blocking fence also plays its sound and shakes.
	/// </summary>
	private bool StopByFence (GridPosView pos, GridDir dir)
	{
		Fence fence = GetStopByFence (pos, dir);
		if (fence != null) {
			m_audioFence.Play ();
			fence.SetShake (UnityEngine.Random.Range (140, 150));
			return true;
		}
		return false;
	}

	public bool CanStopByFence (GridPosView pos, GridDir dir)
	{
		return GetStopByFence (pos, dir) != null;
	}

	/// <summary>
	/// A straight move is blocked by the one fence on the crossed edge. A diagonal is blocked when
	/// a pair of fences walls it off: the start cell's corner, the target cell's facing corner, a
	/// straight wall between the columns or one between the rows. Example for up_left from (5,5):
	/// left and top of (5,5); bottom and right of (4,4); right edges of (4,5) and (4,4); bottom
	/// edges of (5,4) and (4,4). The second fence of the first matching pair is returned.
	/// </summary>
	private Fence GetStopByFence (GridPosView pos, GridDir dir)
	{
		Fence result = null;
		switch (dir) {
		case GridDir.up:
		case GridDir.right:
		case GridDir.down:
		case GridDir.left:
			result = GetFence (pos, 0, 0, dir);
			break;
		case GridDir.up_left:
			result = GetFence (pos, 0, 0, GridDir.up);
			if (result != null) {
				result = GetFence (pos, 0, 0, GridDir.left);
			}
			if (result == null) {
				result = GetFence (pos, -1, -1, GridDir.down);
				if (result != null) {
					result = GetFence (pos, -1, -1, GridDir.right);
				}
			}
			if (result == null) {
				result = GetFence (pos, -1, 0, GridDir.right);
				if (result != null) {
					result = GetFence (pos, -1, -1, GridDir.right);
				}
			}
			if (result == null) {
				result = GetFence (pos, 0, -1, GridDir.down);
				if (result != null) {
					result = GetFence (pos, -1, -1, GridDir.down);
				}
			}
			break;
		case GridDir.up_right:
			result = GetFence (pos, 0, 0, GridDir.up);
			if (result != null) {
				result = GetFence (pos, 0, 0, GridDir.right);
			}
			if (result == null) {
				result = GetFence (pos, 1, -1, GridDir.down);
				if (result != null) {
					result = GetFence (pos, 1, -1, GridDir.left);
				}
			}
			if (result == null) {
				result = GetFence (pos, 1, 0, GridDir.left);
				if (result != null) {
					result = GetFence (pos, 1, -1, GridDir.left);
				}
			}
			if (result == null) {
				result = GetFence (pos, 0, -1, GridDir.down);
				if (result != null) {
					result = GetFence (pos, 1, -1, GridDir.down);
				}
			}
			break;
		case GridDir.down_left:
			result = GetFence (pos, 0, 0, GridDir.down);
			if (result != null) {
				result = GetFence (pos, 0, 0, GridDir.left);
			}
			if (result == null) {
				result = GetFence (pos, -1, 1, GridDir.up);
				if (result != null) {
					result = GetFence (pos, -1, 1, GridDir.right);
				}
			}
			if (result == null) {
				result = GetFence (pos, -1, 0, GridDir.right);
				if (result != null) {
					result = GetFence (pos, -1, 1, GridDir.right);
				}
			}
			if (result == null) {
				result = GetFence (pos, 0, 1, GridDir.up);
				if (result != null) {
					result = GetFence (pos, -1, 1, GridDir.up);
				}
			}
			break;
		case GridDir.down_right:
			result = GetFence (pos, 0, 0, GridDir.down);
			if (result != null) {
				result = GetFence (pos, 0, 0, GridDir.right);
			}
			if (result == null) {
				result = GetFence (pos, 1, 1, GridDir.up);
				if (result != null) {
					result = GetFence (pos, 1, 1, GridDir.left);
				}
			}
			if (result == null) {
				result = GetFence (pos, 1, 0, GridDir.left);
				if (result != null) {
					result = GetFence (pos, 1, 1, GridDir.left);
				}
			}
			if (result == null) {
				result = GetFence (pos, 0, 1, GridDir.up);
				if (result != null) {
					result = GetFence (pos, 1, 1, GridDir.up);
				}
			}
			break;
		}
		return result;
	}

	/// <summary>
	/// Each cell keeps the fence on its top edge at index 0 and on its left edge at index 1, so a
	/// bottom or right edge is read from the cell below or to the right. Positions are view cells
	/// after the offset; outside the view GetPosData gives null and no fence is found.
	/// </summary>
	private Fence GetFence (GridPosView pos, int offsetX, int offsetY, GridDir dir)
	{
		pos.x += offsetX;
		pos.y += offsetY;
		switch (dir) {
		case GridDir.up: {
			GridData posData = GetPosData (pos);
			if (posData != null) {
				return posData.GetFence (0);
			}
			break;
		}
		case GridDir.down:
			pos.y++;
			{
				GridData posData = GetPosData (pos);
				if (posData != null) {
					return posData.GetFence (0);
				}
			}
			break;
		case GridDir.left: {
			GridData posData = GetPosData (pos);
			if (posData != null) {
				return posData.GetFence (1);
			}
			break;
		}
		case GridDir.right:
			pos.x++;
			{
				GridData posData = GetPosData (pos);
				if (posData != null) {
					return posData.GetFence (1);
				}
			}
			break;
		}
		return null;
	}

	/// <summary>
	/// Takes one step, not below 0, and forces the next per-step pass by making m_singleStep differ
	/// from any step count.
	/// </summary>
	private void CostStep ()
	{
		if (m_gameStep > 0) {
			m_gameStep--;
		}
		m_singleStep = -1;
	}

	/// <summary>
	/// Zero or negative amounts are ignored.
	/// </summary>
	public void AddStep (int step)
	{
		if (step > 0) {
			m_gameStep += step;
		}
	}

	/// <summary>
	/// The threshold array is allocated once; thresholds stay 0 until a STAR line sets them.
	/// </summary>
	private void InitScore ()
	{
		if (m_gameStarVal == null) {
			m_gameStarVal = new int[Const.GAME_STAR_NUM];
		}
		for (int i = 0; i < Const.GAME_STAR_NUM; i++) {
			m_gameStarVal [i] = 0;
		}
		m_gameStar = 0;
		m_score = 0;
		m_scoreDis = 0;
	}

	public void AddScore (int score)
	{
		m_score += score;
	}

	/// <summary>
	/// Closes a tenth of the gap plus one per frame, so large gains roll quickly and small ones
	/// still finish: a gap of 95 shrinks to 85, then 76, then 68. At most one star is awarded per
	/// frame, against the displayed score, and a threshold still at 0 is passed at once.
	/// </summary>
	public void UpdateScore ()
	{
		if (m_scoreDis < m_score) {
			m_scoreDis += (m_score - m_scoreDis) / 10 + 1;
			m_audioScore.volume = 0.05f;
			if (!m_audioScore.isPlaying) {
				m_audioScore.Play ();
			}
		}
		if (m_gameStar < Const.GAME_STAR_NUM && m_scoreDis >= m_gameStarVal [m_gameStar]) {
			m_gameStar++;
			UnityEngine.Debug.Log ("分数破星了");
		}
	}

	/// <summary>
	/// Maps the displayed score onto a bar where each star takes an equal share, interpolating
	/// between the previous threshold and the next. Example with three stars at 1000, 2000 and
	/// 3000, displayed 1500 and one star: (1500 - 1000) / (2000 - 1000) = 0.5, divided by 3 plus
	/// 1/3, gives 0.5. Returns 1 with all stars, and 0 when a threshold is not above the previous
	/// one or none of the checked thresholds exceed the score.
	/// </summary>
	public float GetScoreProgress ()
	{
		if (m_gameStar >= Const.GAME_STAR_NUM) {
			return 1;
		}
		float lower = 0f;
		for (int i = 0; i <= m_gameStar; i++) {
			if (m_scoreDis < m_gameStarVal [i]) {
				if (m_gameStarVal [i] <= lower) {
					return 0f;
				}
				float share = (m_scoreDis - lower) / (m_gameStarVal [i] - lower);
				share /= Const.GAME_STAR_NUM;
				return share + (float)i / Const.GAME_STAR_NUM;
			}
			lower = m_gameStarVal [i];
		}
		return 0f;
	}

	/// <summary>
	/// Indexes outside the star range give 0.
	/// </summary>
	public int GetStarVal (int index)
	{
		if (index >= 0 && index < Const.GAME_STAR_NUM) {
			return m_gameStarVal [index];
		}
		return 0;
	}

	private void LoadGameMemory ()
	{
	}

	/// <summary>
	/// Stores stars and score under keys made of the Const prefix plus the level name; nothing is
	/// saved while MapLevelFile is empty.
	/// </summary>
	private void SaveGameMemory ()
	{
		if (!string.IsNullOrEmpty (ValvanixGlobal.MapLevelFile)) {
			PlayerPrefs.SetInt (Const.GetMapStarDir () + ValvanixGlobal.MapLevelFile, m_gameStar);
			PlayerPrefs.SetInt (Const.GetMapScoreDir () + ValvanixGlobal.MapLevelFile, m_score);
			PlayerPrefs.Save ();
		}
	}

	/// <summary>
	/// TryParse leaves 0 on failure, so an unreadable STEP value gives a level with no steps.
	/// </summary>
	private void ParseGAME_STEP (string param)
	{
		m_gameStep = 0;
		if (!int.TryParse (param, out m_gameStep)) {
			UnityEngine.Debug.Log (ValvanixGlobal.debug_line + "[GAME] STEP DATA ERROR");
		}
	}

	/// <summary>
	/// Needs at least GAME_STAR_NUM comma-separated values, and extra ones are ignored. A short
	/// list changes nothing; an unreadable value stops parsing with that slot set to 0 and later
	/// slots unchanged.
	/// </summary>
	private void ParseGAME_STAR (string param)
	{
		string[] values = param.Split (',');
		if (values.Length < Const.GAME_STAR_NUM) {
			UnityEngine.Debug.Log (ValvanixGlobal.debug_line + "[GAME] STAR DATA ERROR");
			return;
		}
		for (int i = 0; i < Const.GAME_STAR_NUM; i++) {
			if (!int.TryParse (values [i], out m_gameStarVal [i])) {
				UnityEngine.Debug.Log (ValvanixGlobal.debug_line + "[GAME] STAR DATA ERROR");
				break;
			}
		}
	}

	private void ParseGAME_WATER (string param)
	{
		m_waterLevel = 37;
		// TryParse writes 0 on failure, so the default of 37 is set again.
		if (!int.TryParse (param, out m_waterLevel)) {
			m_waterLevel = 37;
			UnityEngine.Debug.Log (ValvanixGlobal.debug_line + "[GAME] WATER DATA ERROR");
		}
	}

	/// <summary>
	/// Counts m_goalDelay down and checks all goals on the frame it reaches 0. While the water is
	/// not still the countdown halts at 1, so goals are judged on still water: starting at 3 with
	/// moving water it goes 2, 1, then waits. A win needs every main goal met and at least one
	/// star; it saves, shows the win screen and calls ValvanixPlayer.PlayNextLevel.
	/// </summary>
	private void UpdateGoals ()
	{
		if (m_gameWin || (!m_water.IsStill () && m_goalDelay <= 1)) {
			return;
		}
		if (m_goalDelay > 0) {
			m_goalDelay--;
			if (m_goalDelay == 0) {
				bool mainGoalsMet = true;
				for (int i = 0; i < m_goalNum; i++) {
					m_goals [i].DoCheck ();
					if (m_goals [i].m_main && !m_goals [i].IsOK ()) {
						mainGoalsMet = false;
					}
				}
				if (mainGoalsMet && m_gameStar > 0) {
					SaveGameMemory ();
					m_gameWin = true;
					m_ui.GameWin ();
					ValvanixPlayer.PlayNextLevel ();
				}
			}
		}
	}

	/// <summary>
	/// A name never counted gives 0.
	/// </summary>
	public int GetTargetCount (string name)
	{
		for (int i = 0; i < m_nameStNum; i++) {
			if (name == m_nameStuff [i]) {
				return m_nameCount [i];
			}
		}
		return 0;
	}

	/// <summary>
	/// Counts the thing's own name and its group aliases, then restarts the goal countdown.
	/// </summary>
	public void AddNameCount (Stuff stuff)
	{
		AddNameCount (stuff.GetName ());
		AddNameCountAlias (stuff.GetName ());
		m_goalDelay = Const.GOAL_DELAY;
	}

	/// <summary>
	/// Adds one to a known name or appends it with count 1; once MAX_NAMEBUF_NUM names exist, new
	/// ones are dropped. Empty names are ignored.
	/// </summary>
	public void AddNameCount (string name)
	{
		if (string.IsNullOrEmpty (name)) {
			return;
		}
		for (int i = 0; i < m_nameStNum; i++) {
			if (m_nameStuff [i] == name) {
				m_nameCount [i]++;
				return;
			}
		}
		if (m_nameStNum < Const.MAX_NAMEBUF_NUM) {
			m_nameStuff [m_nameStNum] = name;
			m_nameCount [m_nameStNum++] = 1;
		}
	}

	/// <summary>
	/// Adds group names for four-character codes. Examples: CS14 also counts CSX4; CS63 counts CSX3
	/// and BUBBLE, raises the water a row and plays the bubble sound; CSD2 counts CSX2 and
	/// HEADBAND; BOX1 counts BOX, while BOX2 gets no alias. CSGT gets none because its last
	/// character is not a digit.
	/// </summary>
	private void AddNameCountAlias (string name)
	{
		if (string.IsNullOrEmpty (name)) {
			return;
		}
		if (name.Length == 4) {
			if (name.StartsWith ("CS") && name [3] >= '1' && name [3] <= '9') {
				AddNameCount ("CSX" + name [3]);
			}
			if (name.StartsWith ("CS") && name [2] == '6' && name [3] >= '1' && name [3] <= '9') {
				AddNameCount ("BUBBLE");
				AddGridWater ();
				m_audioBubble.Play ();
			}
			if (name.StartsWith ("CSD") && name [3] >= '1' && name [3] <= '9') {
				AddNameCount ("HEADBAND");
			}
			switch (name) {
			case "BOX1":
				AddNameCount ("BOX");
				break;
			case "CAG1":
				AddNameCount ("CAGE");
				break;
			case "DRT1":
				AddNameCount ("DIRT");
				break;
			case "GOR1":
				AddNameCount ("GOLDORE");
				break;
			case "GRAS":
				AddNameCount ("GRASS");
				break;
			case "ICE1":
				AddNameCount ("ICE");
				break;
			case "JLY1":
				AddNameCount ("JELLY");
				break;
			case "PGN0":
				AddNameCount ("PENGUIN");
				break;
			}
		}
	}

	private void InitInput ()
	{
		m_fingerID = -1;
		m_touchDown = false;
		m_focusChess = null;
	}

	/// <summary>
	/// While a drag is active only the tracked finger is followed, and its last position is applied
	/// before the release; otherwise a new touch starts a tap. Any touch turns the mouse path off,
	/// and it returns only after a later press, which itself is not acted on.
	/// </summary>
	private void UpdateInput ()
	{
		if (m_holdInput > 0) {
			m_holdInput--;
		}
		for (int i = 0; i < Input.touchCount; i++) {
			Touch touch = Input.GetTouch (i);
			if (m_touchDown) {
				if (touch.fingerId == m_fingerID) {
					ChessTouchMove (touch.position.x, touch.position.y, touch.fingerId);
					if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
						ChessTouchUp ();
					}
				}
			}
			else if (touch.phase == TouchPhase.Began) {
				ChessTouchDown (touch.position.x, touch.position.y, touch.fingerId);
			}
			m_mouse = false;
		}
		if (m_mouse) {
			if (m_touchDown) {
				ChessTouchMove (Input.mousePosition.x, Input.mousePosition.y, 99);
			}
			if (Input.GetMouseButtonDown (0)) {
				ChessTouchDown (Input.mousePosition.x, Input.mousePosition.y, 99);
			}
			if (Input.GetMouseButtonUp (0)) {
				ChessTouchUp ();
			}
		}
		else if (Input.GetMouseButtonDown (0)) {
			m_mouse = true;
		}
	}

	/// <summary>
	/// Keeps the longer of the current and requested hold.
	/// </summary>
	public void HoldInput (int hold)
	{
		if (hold > m_holdInput) {
			m_holdInput = hold;
		}
	}

	/// <summary>
	/// Tapping during a scroll skips it, unless a popup takes the tap. Otherwise a tap either swaps
	/// with the focused chess when adjacent, or focuses the tapped chess for a drag.
	/// </summary>
	private void ChessTouchDown (float x, float y, int fingerID)
	{
		// A tap during a scroll skips the scroll instead of acting on the board.
		if (IsScrolling () && !m_ui.HasPopup ()) {
			SkipScrolling ();
		}
		else if (!m_ui.UpdateInput (x, y) && m_shuffleState <= 0 && m_gameStep > 0 && m_holdInput <= 0 && m_UpDownDelay <= 0 && m_sweetDelay <= 0) {
			// The previous tap is saved first because ScreenToGridView overwrites m_touchGrid even
			// when it returns false.
			GridPosView lastTouchGrid = m_touchGrid;
			Chess lastFocusChess = m_focusChess;
			if (ScreenToGridView (x, y, out m_touchGrid)) {
				// While the UI has focus, the tapped cell goes to it instead of the board.
				if (m_ui.IsFocused ()) {
					m_ui.ClickGrid (m_touchGrid);
					return;
				}
				// A second tap next to the focused piece swaps them. Example: focus at (3,4) and a
				// tap at (3,3) gives up; a tap at (4,4) gives right. A tap that is not adjacent
				// falls through and focuses the new cell.
				if (m_focusChess != null) {
					CancelFocusChess ();
					if (lastTouchGrid.x == m_touchGrid.x) {
						if (lastTouchGrid.y - 1 == m_touchGrid.y) {
							TryExchangeChess (lastTouchGrid, GridDir.up);
							return;
						}
						if (lastTouchGrid.y + 1 == m_touchGrid.y) {
							TryExchangeChess (lastTouchGrid, GridDir.down);
							return;
						}
					}
					else if (lastTouchGrid.y == m_touchGrid.y) {
						if (lastTouchGrid.x - 1 == m_touchGrid.x) {
							TryExchangeChess (lastTouchGrid, GridDir.left);
							return;
						}
						if (lastTouchGrid.x + 1 == m_touchGrid.x) {
							TryExchangeChess (lastTouchGrid, GridDir.right);
							return;
						}
					}
				}
				m_touchDown = true;
				m_fingerID = fingerID;
				m_touchPos.x = x;
				m_touchPos.y = y;
				m_focusChess = GetPosChess (m_touchGrid);
				if (m_focusChess) {
					if (m_focusChess.CanDrag ()) {
						switch (m_focusChess.m_type) {
						case StuffType.chess:
						case StuffType.ghost:
						case StuffType.octopus:
							m_audioChoose.pitch = UnityEngine.Random.Range (0.7f, 0.9f);
							m_audioChoose.Play ();
							break;
						}
						// Tapping the focused piece again shakes it and keeps it focused.
						if (lastFocusChess == m_focusChess) {
							m_focusChess.SetShake (UnityEngine.Random.Range (200, 220));
						}
						m_focusChess.SetFocus (true);
					}
					else {
						// Pieces that cannot be dragged are not focused; a drag from this cell
						// still reaches ExchangeChess, which checks readiness itself.
						m_focusChess = null;
					}
				}
			}
		}
	}

	/// <summary>
	/// Once the pointer has moved more than half a cell in screen pixels on either axis, the larger
	/// axis picks the swap direction and the drag ends. dy is reversed because screen y grows
	/// upward while rows grow downward. Example: width 1080 and 9 cells give a 60-pixel threshold
	/// by integer division; 70 pixels right and 20 down swaps right.
	/// </summary>
	private void ChessTouchMove (float x, float y, int fingerID)
	{
		float dx = x - m_touchPos.x;
		float dy = m_touchPos.y - y;
		float halfCell = Screen.width / (m_boardRange * 2);
		float absDx = Mathf.Abs (dx);
		float absDy = Mathf.Abs (dy);
		if (!(!(absDx > halfCell) && !(absDy > halfCell))) {
			if (absDx > absDy) {
				if (dx > 0f) {
					ExchangeChess (m_touchGrid, GridDir.right, backUp: true);
				}
				else {
					ExchangeChess (m_touchGrid, GridDir.left, backUp: true);
				}
			}
			else if (dy > 0f) {
				ExchangeChess (m_touchGrid, GridDir.down, backUp: true);
			}
			else {
				ExchangeChess (m_touchGrid, GridDir.up, backUp: true);
			}
			m_touchDown = false;
			CancelFocusChess ();
		}
	}

	/// <summary>
	/// Ends the drag; focus is kept, so a follow-up tap can still swap.
	/// </summary>
	private void ChessTouchUp ()
	{
		m_touchDown = false;
	}

	public void CancelFocusChess ()
	{
		if (m_focusChess) {
			m_focusChess.SetFocus (false);
			m_focusChess = null;
		}
	}

	/// <summary>
	/// Tap-to-swap path: a fence on the crossed edge stops the swap with its own feedback;
	/// otherwise the move sound plays and a reversible swap starts.
	/// </summary>
	private void TryExchangeChess (GridPosView pos, GridDir dir)
	{
		if (!StopByFence (pos, dir)) {
			m_audioMove.pitch = UnityEngine.Random.Range (0.7f, 1f);
			m_audioMove.Play ();
			ExchangeChess (pos, dir, backUp: true);
		}
	}

	/// <summary>
	/// Frees at most one kitty per frame, the first whose area is clear of ice; CloneKitty receives
	/// the last active entry and the count drops by one, taking the last slot out of the scan.
	/// </summary>
	private void UpdateKittys ()
	{
		for (int i = 0; i < m_kittyNum; i++) {
			if (!IsKittyCoveredByIce (m_kittys [i])) {
				UnityEngine.Debug.Log ("KITTY '" + m_kittys [i].m_type + "' OK!");
				m_kittys [i].CloneKitty (this, m_kittys [m_kittyNum - 1]);
				m_kittyNum--;
				break;
			}
		}
	}

	/// <summary>
	/// Scans the kitty's rectangle of map cells from m_apos, with m_size[0] as width and m_size[1]
	/// as height; one iced cell is enough.
	/// </summary>
	public bool IsKittyCoveredByIce (GameKitty kitty)
	{
		GridPosMap pos = default(GridPosMap);
		for (int i = 0; i < kitty.m_size [1]; i++) {
			for (int j = 0; j < kitty.m_size [0]; j++) {
				pos.x = kitty.m_apos [0] + j;
				pos.y = kitty.m_apos [1] + i;
				GridData posData = GetPosData (pos);
				if (posData != null && posData.InICE ()) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Parse state is reset before reading, so a missing resource leaves an empty level.
	/// </summary>
	public bool LoadResourceFile (string file)
	{
		InitParse ();
		TextAsset textAsset = Resources.Load (file) as TextAsset;
		if (textAsset) {
			UnityEngine.Debug.Log ("LoadResourceFile('" + file + "')");
			Parse (textAsset.text);
			return true;
		}
		UnityEngine.Debug.Log ("[ERROR] LoadResourceFile('" + file + "')");
		return false;
	}

	/// <summary>
	/// File.ReadAllText throws for a missing file, so the empty check covers only an empty one.
	/// </summary>
	public bool LoadPathFile (string path)
	{
		InitParse ();
		string text = File.ReadAllText (path);
		if (string.IsNullOrEmpty (text)) {
			UnityEngine.Debug.Log ("[ERROR] LoadPathFile('" + path + "')");
			return false;
		}
		UnityEngine.Debug.Log ("LoadPathFile('" + path + "')");
		Parse (text);
		return true;
	}

	/// <summary>
	/// Every cell is recreated and bound to its map position; the object arrays and sub-parsers are
	/// allocated once and reset by their counts.
	/// </summary>
	private void InitParse ()
	{
		m_column = 0;
		m_state = MapParseState.init;
		m_inRem = false;
		if (m_grids == null) {
			m_grids = new GridData[Const.MAX_GRID_NUM, Const.MAX_GRID_NUM];
		}
		for (int i = 0; i < Const.MAX_GRID_NUM; i++) {
			for (int j = 0; j < Const.MAX_GRID_NUM; j++) {
				m_grids [j, i] = new GridData ();
				m_grids [j, i].Init (this, j, i);
			}
		}
		m_actionNum = 0;
		if (m_actionParse == null) {
			m_actionParse = new ActionParse ();
		}
		if (m_actions == null) {
			m_actions = new ValvanixAction[Const.MAX_ACTION_NUM];
		}
		m_actionParse.Init ();
		m_goalNum = 0;
		if (m_goalParse == null) {
			m_goalParse = new GoalParse ();
		}
		if (m_goals == null) {
			m_goals = new GameGoal[Const.MAX_GOAL_NUM];
		}
		m_goalParse.Init ();
		m_kittyNum = 0;
		if (m_kittyParse == null) {
			m_kittyParse = new KittyParse ();
		}
		if (m_kittys == null) {
			m_kittys = new GameKitty[Const.MAX_KITTY_NUM];
		}
		m_kittyParse.Init ();
		if (m_laserParse == null) {
			m_laserParse = new LaserParse ();
		}
		m_laserParse.Init ();
		m_portalNum = 0;
		if (m_portalParse == null) {
			m_portalParse = new PortalParse ();
		}
		if (m_portals == null) {
			m_portals = new Portal[Const.MAX_PORTAL_NUM];
		}
		m_portalParse.Init ();
		m_spawnNum = 0;
		if (m_spawnParse == null) {
			m_spawnParse = new SpawnParse ();
		}
		if (m_spawns == null) {
			m_spawns = new Spawn[Const.MAX_SPAWN_NUM];
		}
		m_spawnParse.Init ();
		if (m_viewParse == null) {
			m_viewParse = new ViewParse ();
		}
		m_viewParse.Init ();
		m_nameStNum = 0;
		if (m_nameStuff == null) {
			m_nameStuff = new string[Const.MAX_NAMEBUF_NUM];
		}
		if (m_nameCount == null) {
			m_nameCount = new int[Const.MAX_NAMEBUF_NUM];
		}
	}

	private void Parse (string text)
	{
		ParseLines (text.Split ('\n'));
	}

	private void ParseLines (string[] lines)
	{
		int lineNum = 0;
		foreach (string line in lines) {
			ValvanixGlobal.debug_line = "LINE " + string.Format ("{0:D3}", lineNum++ + 1) + " |-> ";
			ParseLine (line);
			if (m_state == MapParseState.end) {
				break;
			}
		}
		if (m_state != MapParseState.end) {
			ChangeState (MapParseState.end);
		}
	}

	private void ParseLine (string line)
	{
		if (m_inRem) {
			int commentEnd = line.IndexOf ("*/");
			if (commentEnd >= 0) {
				line = line.Remove (0, commentEnd + 2);
				m_inRem = false;
			}
			else {
				return;
			}
		}
		else {
			int slash = line.IndexOf ('/');
			if (slash >= 0 && slash < line.Length - 1) {
				switch (line [slash + 1]) {
				case '/':
					line = line.Remove (slash);
					break;
				case '*': {
					int commentEnd = line.IndexOf ("*/");
					if (commentEnd > slash + 1) {
						line = line.Remove (slash, commentEnd - slash + 2);
						m_inRem = false;
					}
					else {
						line = line.Remove (slash);
						m_inRem = true;
					}
					break;
				}
				}
			}
		}
		line = line.Trim ();
		if (string.IsNullOrEmpty (line)) {
			return;
		}
		switch (line.ToUpper ()) {
		case "[GAME]":
			ChangeState (MapParseState.game);
			return;
		case "[VIEW]":
			ChangeState (MapParseState.view);
			return;
		case "[MAP]":
			ChangeState (MapParseState.map);
			return;
		case "[ICE]":
			ChangeState (MapParseState.ice);
			return;
		case "[MISC]":
			ChangeState (MapParseState.misc);
			return;
		case "[ACTION]":
			ChangeState (MapParseState.action);
			return;
		case "[GOAL]":
			ChangeState (MapParseState.goal);
			return;
		case "[KITTY]":
			ChangeState (MapParseState.kitty);
			return;
		case "[LASER]":
			ChangeState (MapParseState.laser);
			return;
		case "[PORTAL]":
			ChangeState (MapParseState.portal);
			return;
		case "[SPAWN]":
			ChangeState (MapParseState.spawn);
			return;
		case "[END]":
			ChangeState (MapParseState.end);
			return;
		}
		switch (m_state) {
		case MapParseState.game:
			ParseLineGAME (line);
			break;
		case MapParseState.view:
			ParseLineVIEW (line);
			break;
		case MapParseState.map:
			ParseLineMAP (line);
			break;
		case MapParseState.ice:
			ParseLineICE (line);
			break;
		case MapParseState.misc:
			ParseLineMISC (line);
			break;
		case MapParseState.action:
			m_actionParse.ParseLine (line);
			break;
		case MapParseState.goal:
			m_goalParse.ParseLine (line);
			break;
		case MapParseState.kitty:
			m_kittyParse.ParseLine (line);
			break;
		case MapParseState.laser:
			m_laserParse.ParseLine (line);
			break;
		case MapParseState.portal:
			m_portalParse.ParseLine (line);
			break;
		case MapParseState.spawn:
			m_spawnParse.ParseLine (line);
			break;
		default:
			UnityEngine.Debug.Log (ValvanixGlobal.debug_line + "UNKNOWN DATA : " + line);
			break;
		}
	}

	/// <summary>
	/// Builds the object for the section being left before switching: [VIEW] yields the start view
	/// and a new board size, so the cameras are sized again; grid sections reset the row counter;
	/// ACTION, GOAL, KITTY, LASER, PORTAL and SPAWN each add at most one object, so several of a
	/// kind need repeated headers. Goals are also registered with the UI.
	/// </summary>
	private void ChangeState (MapParseState state)
	{
		if (m_state == MapParseState.view) {
			m_startView = m_viewParse.CreateView (this);
			m_boardRange = m_viewParse.m_size;
			InitCamera ();
		}
		if (m_state == MapParseState.map || m_state == MapParseState.ice || m_state == MapParseState.misc) {
			m_column = 0;
		}
		if (m_state == MapParseState.action) {
			ValvanixAction valvanixAction = m_actionParse.CreateAction (this);
			if (valvanixAction != null) {
				m_actions [m_actionNum++] = valvanixAction;
			}
			m_actionParse.Init ();
		}
		if (m_state == MapParseState.goal) {
			GameGoal gameGoal = m_goalParse.CreateGoal (this);
			if (gameGoal != null) {
				m_ui.AddMainGoal (gameGoal);
				m_goals [m_goalNum++] = gameGoal;
			}
			m_goalParse.Init ();
		}
		if (m_state == MapParseState.kitty) {
			if (m_kittyParse.IsReady ()) {
				GameKitty gameKitty = m_kittyParse.CreateKitty (this);
				if (gameKitty != null) {
					m_kittys [m_kittyNum++] = gameKitty;
				}
			}
			m_kittyParse.Init ();
		}
		if (m_state == MapParseState.laser) {
			m_laserParse.CreateLaser (this);
			m_laserParse.Init ();
		}
		if (m_state == MapParseState.portal) {
			Portal portal = m_portalParse.CreatePortal (this);
			if (portal != null) {
				m_portals [m_portalNum++] = portal;
			}
			m_portalParse.Init ();
		}
		if (m_state == MapParseState.spawn) {
			Spawn spawn = m_spawnParse.CreateSpawn (this);
			if (spawn != null) {
				m_spawns [m_spawnNum++] = spawn;
			}
			m_spawnParse.Init ();
		}
		m_state = state;
	}

	/// <summary>
	/// Reads KEY = VALUE after upper-casing the whole line; a missing =, an empty key or value, or
	/// an unknown key is logged as a data error.
	/// </summary>
	private void ParseLineGAME (string line)
	{
		int equals = line.IndexOf ('=');
		if (equals > 0) {
			line = line.ToUpper ();
			string key = line.Remove (equals);
			string value = line.Remove (0, equals + 1);
			key = key.Trim ();
			value = value.Trim ();
			if (!string.IsNullOrEmpty (value)) {
				switch (key) {
				case "STEP":
					ParseGAME_STEP (value);
					return;
				case "STAR":
					ParseGAME_STAR (value);
					return;
				case "WATER":
					ParseGAME_WATER (value);
					return;
				}
			}
		}
		UnityEngine.Debug.Log (ValvanixGlobal.debug_line + "[GAME] DATA ERROR : " + line);
	}

	private void ParseLineVIEW (string line)
	{
		m_viewParse.ParseLine (line);
	}

	/// <summary>
	/// Each line is the next map row, its comma-separated cells going to x = 0, 1, and so on; cells
	/// past MAX_GRID_NUM are logged one by one. MAP uses ParseTextMAP, while ICE and MISC rows feed
	/// the same cells through ParseText.
	/// </summary>
	private void ParseLineMAP (string line)
	{
		if (m_column >= Const.MAX_GRID_NUM) {
			UnityEngine.Debug.Log (ValvanixGlobal.debug_line + "TOO MANY DATA Y");
			return;
		}
		string[] cells = line.Split (',');
		int x = 0;
		foreach (string value in cells) {
			if (x >= Const.MAX_GRID_NUM) {
				UnityEngine.Debug.Log (ValvanixGlobal.debug_line + "TOO MANY DATA X");
				continue;
			}
			GridPosMap pos;
			pos.x = x;
			pos.y = m_column;
			m_grids [x++, m_column].ParseTextMAP (pos, value);
		}
		m_column++;
	}

	private void ParseLineICE (string line)
	{
		if (m_column >= Const.MAX_GRID_NUM) {
			UnityEngine.Debug.Log (ValvanixGlobal.debug_line + "TOO MANY DATA Y");
			return;
		}
		string[] cells = line.Split (',');
		int x = 0;
		foreach (string text in cells) {
			if (x >= Const.MAX_GRID_NUM) {
				UnityEngine.Debug.Log (ValvanixGlobal.debug_line + "TOO MANY DATA X");
				continue;
			}
			GridPosMap pos;
			pos.x = x;
			pos.y = m_column;
			m_grids [x++, m_column].ParseText (pos, text);
		}
		m_column++;
	}

	private void ParseLineMISC (string line)
	{
		if (m_column >= Const.MAX_GRID_NUM) {
			UnityEngine.Debug.Log (ValvanixGlobal.debug_line + "TOO MANY DATA Y");
			return;
		}
		string[] cells = line.Split (',');
		int x = 0;
		foreach (string text in cells) {
			if (x >= Const.MAX_GRID_NUM) {
				UnityEngine.Debug.Log (ValvanixGlobal.debug_line + "TOO MANY DATA X");
				continue;
			}
			GridPosMap pos;
			pos.x = x;
			pos.y = m_column;
			m_grids [x++, m_column].ParseText (pos, text);
		}
		m_column++;
	}

	public bool IsGridPosValid (GridPosMap pos)
	{
		if (pos.x >= 0 && pos.x < Const.MAX_GRID_NUM && pos.y >= 0) {
			return pos.y < Const.MAX_GRID_NUM;
		}
		return false;
	}

	/// <summary>
	/// View bounds: the visible m_boardRange square, not the whole map.
	/// </summary>
	public bool IsGridPosValid (GridPosView pos)
	{
		if (pos.x >= 0 && pos.x < m_boardRange && pos.y >= 0) {
			return pos.y < m_boardRange;
		}
		return false;
	}

	public bool IsGridEnable (GridPosMap pos)
	{
		if (IsGridPosValid (pos)) {
			return m_grids [pos.x, pos.y].IsEnable ();
		}
		return false;
	}

	public bool IsGridEmpty (int layer, GridPosMap pos)
	{
		if (IsGridPosValid (pos)) {
			return m_grids [pos.x, pos.y].IsEmpty (layer);
		}
		return false;
	}

	public bool IsGridEmpty (int layer, GridPosView pos)
	{
		GridPosMap mapPos = GridPosViewToMap (pos);
		return IsGridEmpty (layer, mapPos);
	}

	/// <summary>
	/// These tests take view cells; a target outside the map counts as not empty.
	/// </summary>
	public bool CanMoveDown (int layer, GridPosView pos)
	{
		pos.y++;
		if (IsGridEmpty (layer, pos)) {
			return true;
		}
		return false;
	}

	public bool CanMoveDownLeft (int layer, GridPosView pos)
	{
		pos.x--;
		pos.y++;
		if (IsGridEmpty (layer, pos)) {
			return true;
		}
		return false;
	}

	public bool CanMoveDownRight (int layer, GridPosView pos)
	{
		pos.x++;
		pos.y++;
		if (IsGridEmpty (layer, pos)) {
			return true;
		}
		return false;
	}

	public bool CanMoveLeft (int layer, GridPosView pos)
	{
		pos.x--;
		if (IsGridEmpty (layer, pos)) {
			return true;
		}
		return false;
	}

	public bool CanMoveRight (int layer, GridPosView pos)
	{
		pos.x++;
		if (IsGridEmpty (layer, pos)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Checkerboard parity in map coordinates, so tile shading stays fixed while the view scrolls.
	/// </summary>
	public bool IsGridEven (GridPosMap pos)
	{
		return ((pos.x + pos.y) & 1) == 0;
	}

	public bool IsGridEven (GridPosView pos)
	{
		GridPosMap mapPos = GridPosViewToMap (pos);
		return IsGridEven (mapPos);
	}

	public bool IsGridInJail (GridPosView pos)
	{
		GridData posData = GetPosData (pos);
		if (posData != null) {
			return posData.InJail ();
		}
		return false;
	}

	/// <summary>
	/// Directions are numbered 0 to 7 in 45-degree steps (belts rotate by dir × 45), so adding 4
	/// modulo 8 reverses one: 6 becomes 2 and 7 becomes 3.
	/// </summary>
	public GridDir GetMirrorDir (GridDir dir)
	{
		return (GridDir)(((int)dir + 4) & 7);
	}

	/// <summary>
	/// Only the four straight directions move the position; a diagonal returns it unchanged.
	/// </summary>
	public GridPosView GetNextPos (GridPosView pos, GridDir move)
	{
		switch (move) {
		case GridDir.up:
			pos.y--;
			break;
		case GridDir.down:
			pos.y++;
			break;
		case GridDir.left:
			pos.x--;
			break;
		case GridDir.right:
			pos.x++;
			break;
		}
		return pos;
	}

	public GridPosMap GetNextPos (GridPosMap pos, GridDir move)
	{
		switch (move) {
		case GridDir.up:
			pos.y--;
			break;
		case GridDir.down:
			pos.y++;
			break;
		case GridDir.left:
			pos.x--;
			break;
		case GridDir.right:
			pos.x++;
			break;
		}
		return pos;
	}

	public GridData GetPosData (GridPosMap pos)
	{
		if (m_grids != null && IsGridPosValid (pos)) {
			return m_grids [pos.x, pos.y];
		}
		return null;
	}

	/// <summary>
	/// Cells outside the visible square give null even where the map has them.
	/// </summary>
	public GridData GetPosData (GridPosView pos)
	{
		if (IsGridPosValid (pos)) {
			GridPosMap mapPos = GridPosViewToMap (pos);
			return GetPosData (mapPos);
		}
		return null;
	}

	/// <summary>
	/// Null when the chess layer is empty or holds something without a Chess component.
	/// </summary>
	public Chess GetPosChess (GridPosMap pos)
	{
		if (IsGridPosValid (pos) && m_grids != null) {
			Stuff stuff = m_grids [pos.x, pos.y].GetStuff (Const.LAYER_CHESS);
			if (stuff) {
				return stuff.GetComponent<Chess> ();
			}
		}
		return null;
	}

	public Chess GetPosChess (GridPosView pos)
	{
		if (IsGridPosValid (pos)) {
			GridPosMap mapPos = GridPosViewToMap (pos);
			return GetPosChess (mapPos);
		}
		return null;
	}

	private Chess GetNextPosChess (GridPosView pos, GridDir dir)
	{
		pos = GetNextPos (pos, dir);
		if (IsGridPosValid (pos)) {
			return GetPosChess (pos);
		}
		return null;
	}

	public Stuff GetPosStuff (int layer, GridPosMap pos)
	{
		if (IsGridPosValid (pos)) {
			return m_grids [pos.x, pos.y].GetStuff (layer);
		}
		return null;
	}

	/// <summary>
	/// Unlike GetPosData, there is no view-bounds check, so a view cell outside the visible square
	/// still reaches its map cell.
	/// </summary>
	public Stuff GetPosStuff (int layer, GridPosView pos)
	{
		GridPosMap mapPos = GridPosViewToMap (pos);
		return GetPosStuff (layer, mapPos);
	}

	public int GetPlayerStep ()
	{
		return m_playerStep;
	}

	private void InitPortalBuffer ()
	{
		if (m_gridsTemp == null) {
			m_gridsTemp = new GridData[Const.MAX_GRID_NUM, Const.MAX_GRID_NUM];
			for (int i = 0; i < Const.MAX_GRID_NUM; i++) {
				for (int j = 0; j < Const.MAX_GRID_NUM; j++) {
					m_gridsTemp [j, i] = new GridData ();
					m_gridsTemp [j, i].Init (this, j, i);
				}
			}
			return;
		}
		// On later calls every buffer cell is unmarked, so only cells written in this pass are
		// copied back.
		for (int k = 0; k < Const.MAX_GRID_NUM; k++) {
			for (int l = 0; l < Const.MAX_GRID_NUM; l++) {
				m_gridsTemp [l, k].m_enable = false;
			}
		}
	}

	/// <summary>
	/// Moves a floor or ring portal's contents only when both ends are in view: copied into the OUT
	/// cell of the buffer, announced to the portal, then cleared from the IN cell.
	/// </summary>
	private void PickPortalData (Portal portal)
	{
		GridPosMap posIN = portal.GetPosIN ();
		GridPosMap posOUT = portal.GetPosOUT ();
		GridPosView viewIN = GridPosMapToView (posIN);
		GridPosView viewOUT = GridPosMapToView (posOUT);
		if (IsGridPosValid (viewIN) && IsGridPosValid (viewOUT)) {
			m_gridsTemp [posOUT.x, posOUT.y].BufferStuffsFrom (m_grids [posIN.x, posIN.y]);
			m_grids [posIN.x, posIN.y].PortalStuffs (portal);
			m_grids [posIN.x, posIN.y].ClearStuffs ();
		}
	}

	/// <summary>
	/// Each belt in view animates every step; its contents move only when the next cell in the belt
	/// direction holds another belt.
	/// </summary>
	private void PickConveyorBeltData (GridPosView pos)
	{
		GridPosMap mapPos = GridPosViewToMap (pos);
		if (IsGridPosValid (mapPos)) {
			ConveyorBelt conveyorBelt = m_grids [mapPos.x, mapPos.y].GetConveyorBelt ();
			if (conveyorBelt) {
				conveyorBelt.Go ();
				GridPosMap nextPos = GetNextPos (mapPos, conveyorBelt.m_beltDir);
				if (IsGridPosValid (nextPos) && m_grids [nextPos.x, nextPos.y].GetConveyorBelt () != null) {
					m_gridsTemp [nextPos.x, nextPos.y].BufferStuffsFrom (m_grids [mapPos.x, mapPos.y]);
					m_grids [mapPos.x, mapPos.y].MoveStuffs (conveyorBelt.m_beltDir);
					m_grids [mapPos.x, mapPos.y].ClearStuffs ();
				}
			}
		}
	}

	/// <summary>
	/// Wall portals move one piece at once, bypassing the buffer.
	/// </summary>
	private void PortalChess (Chess chess, Portal portal)
	{
		GridPosMap posIN = portal.GetPosIN ();
		GridPosMap posOUT = portal.GetPosOUT ();
		m_grids [posIN.x, posIN.y].SetStuff (Const.LAYER_CHESS, null);
		m_grids [posOUT.x, posOUT.y].SetStuff (Const.LAYER_CHESS, chess);
		chess.SetPortal (portal, 8, 0);
	}

	/// <summary>
	/// Runs on every board frame after the first: a wall portal pulls a still piece from IN to OUT
	/// whenever OUT's chess layer is empty.
	/// </summary>
	private void UpdatePortalFrame ()
	{
		for (int i = 0; i < m_portalNum; i++) {
			if (m_portals [i].m_type == PortalType.WALL && IsGridEmpty (Const.LAYER_CHESS, m_portals [i].GetPosOUT ())) {
				Chess posChess = GetPosChess (m_portals [i].GetPosIN ());
				if (posChess && !posChess.IsMoving ()) {
					PortalChess (posChess, m_portals [i]);
				}
			}
		}
	}

	/// <summary>
	/// Two phases keep moves from chaining within one step: portal and belt moves write into
	/// m_gridsTemp, then marked cells are copied back. Example: belts at x 0, 1 and 2 all pointing
	/// right move the x-0 contents to 1 and the x-1 contents to 2, instead of pushing the first
	/// contents twice.
	/// </summary>
	private void UpdatePortalStep ()
	{
		InitPortalBuffer ();
		for (int i = 0; i < m_portalNum; i++) {
			switch (m_portals [i].m_type) {
			case PortalType.FLOOR:
			case PortalType.TRANS:
				PickPortalData (m_portals [i]);
				break;
			}
		}
		for (int j = 0; j < m_boardRange; j++) {
			for (int k = 0; k < m_boardRange; k++) {
				GridPosView pos;
				pos.x = k;
				pos.y = j;
				PickConveyorBeltData (pos);
			}
		}
		for (int l = 0; l < Const.MAX_GRID_NUM; l++) {
			for (int m = 0; m < Const.MAX_GRID_NUM; m++) {
				if (m_gridsTemp [m, l].m_enable) {
					m_grids [m, l].SetStuffsFrom (m_gridsTemp [m, l]);
				}
			}
		}
	}

	/// <summary>
	/// Returns what the cell's RemoveStuff reports; false outside the view or map.
	/// </summary>
	public bool RemoveStuff (RemoveForce force, GridPosView pos, bool triggerEffect = true)
	{
		if (IsGridPosValid (pos)) {
			GridPosMap mapPos = GridPosViewToMap (pos);
			if (IsGridPosValid (mapPos)) {
				return m_grids [mapPos.x, mapPos.y].RemoveStuff (force, triggerEffect);
			}
		}
		return false;
	}

	/// <summary>
	/// Works along the column through pos. The origin is removed, then each direction walks
	/// outward, passing cells whose RemoveStuff returns false and stopping at the first that
	/// returns true. If the origin is in grass, grass goes onto each passed cell that accepts it
	/// until a cell that blocks grass, and on that side leaving the view ends the walk.
	/// </summary>
	public void RemoveStuffLineX (RemoveForce force, GridPosView pos, bool triggerEffect = true)
	{
		if (pos.x < 0 || pos.y >= m_boardRange) {
			return;
		}
		GridData posData = GetPosData (pos);
		if (posData != null) {
			bool inGrass = posData.InGRASS ();
			bool spreadGrass = inGrass;
			GridPosView hitPos = default(GridPosView);
			hitPos.x = pos.x;
			RemoveStuff (force, pos, triggerEffect);
			int upDist = 1;
			while (upDist < m_boardRange) {
				hitPos = default(GridPosView);
				hitPos.x = pos.x;
				hitPos.y = pos.y - upDist;
				if (spreadGrass) {
					posData = GetPosData (hitPos);
					if (posData == null) {
						break;
					}
					if (posData.CanGrassFall ()) {
						CreateStuff ("GRAS", hitPos);
					}
					if (!posData.CanGrassPass ()) {
						spreadGrass = false;
					}
				}
				if (!RemoveStuff (force, hitPos, triggerEffect)) {
					upDist++;
					continue;
				}
				break;
			}
			spreadGrass = inGrass;
			int downDist = 1;
			while (downDist < m_boardRange) {
				hitPos = default(GridPosView);
				hitPos.x = pos.x;
				hitPos.y = pos.y + downDist;
				if (spreadGrass) {
					posData = GetPosData (hitPos);
					if (posData == null) {
						break;
					}
					if (posData.CanGrassFall ()) {
						CreateStuff ("GRAS", hitPos);
					}
					if (!posData.CanGrassPass ()) {
						spreadGrass = false;
					}
				}
				if (!RemoveStuff (force, hitPos, triggerEffect)) {
					downDist++;
					continue;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Same walk along the row through pos, left first, then right.
	/// </summary>
	public void RemoveStuffLineY (RemoveForce force, GridPosView pos, bool triggerEffect = true)
	{
		if (pos.y < 0 || pos.y >= m_boardRange) {
			return;
		}
		GridData posData = GetPosData (pos);
		if (posData != null) {
			bool inGrass = posData.InGRASS ();
			bool spreadGrass = inGrass;
			GridPosView hitPos = default(GridPosView);
			hitPos.y = pos.y;
			RemoveStuff (force, pos, triggerEffect);
			int leftDist = 1;
			while (leftDist < m_boardRange) {
				hitPos = default(GridPosView);
				hitPos.x = pos.x - leftDist;
				hitPos.y = pos.y;
				if (spreadGrass) {
					posData = GetPosData (hitPos);
					if (posData == null) {
						break;
					}
					if (posData.CanGrassFall ()) {
						CreateStuff ("GRAS", hitPos);
					}
					if (!posData.CanGrassPass ()) {
						spreadGrass = false;
					}
				}
				if (!RemoveStuff (force, hitPos, triggerEffect)) {
					leftDist++;
					continue;
				}
				break;
			}
			spreadGrass = inGrass;
			int rightDist = 1;
			while (rightDist < m_boardRange) {
				hitPos = default(GridPosView);
				hitPos.x = pos.x + rightDist;
				hitPos.y = pos.y;
				if (spreadGrass) {
					posData = GetPosData (hitPos);
					if (posData == null) {
						break;
					}
					if (posData.CanGrassFall ()) {
						CreateStuff ("GRAS", hitPos);
					}
					if (!posData.CanGrassPass ()) {
						spreadGrass = false;
					}
				}
				if (!RemoveStuff (force, hitPos, triggerEffect)) {
					rightDist++;
					continue;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Clears a square of radius range without the cells where both offsets reach range, its four
	/// corners: range 1 gives a plus of 5 cells, range 2 a 5×5 square less corners, 21 cells. Grass
	/// at the centre spreads to every hit cell.
	/// </summary>
	public void RemoveStuffArea (RemoveForce force, GridPosView pos, int range, bool triggerEffect = true)
	{
		GridData posData = GetPosData (pos);
		if (posData == null) {
			return;
		}
		bool inGrass = posData.InGRASS ();
		for (int i = pos.y - range; i <= pos.y + range; i++) {
			for (int j = pos.x - range; j <= pos.x + range; j++) {
				int dx = Mathf.Abs (j - pos.x);
				int dy = Mathf.Abs (i - pos.y);
				if (dx >= range && dy >= range) {
					continue;
				}
				GridPosView hitPos;
				hitPos.x = j;
				hitPos.y = i;
				if (inGrass) {
					CreateStuff ("GRAS", hitPos);
				}
				RemoveStuff (force, hitPos, triggerEffect);
			}
		}
	}

	/// <summary>
	/// Removes with destroy force in every visible cell, without effects.
	/// </summary>
	private void RemoveViewStuff ()
	{
		for (int i = 0; i < m_boardRange; i++) {
			for (int j = 0; j < m_boardRange; j++) {
				GridPosView pos;
				pos.x = j;
				pos.y = i;
				RemoveStuff (RemoveForce.destroy, pos, triggerEffect: false);
			}
		}
	}

	/// <summary>
	/// Only plain pieces that can be washed are removed: faded out and taken off the chess layer
	/// without effects.
	/// </summary>
	public void RemoveChess (GridPosView pos)
	{
		if (!IsGridPosValid (pos)) {
			return;
		}
		GridPosMap mapPos = GridPosViewToMap (pos);
		Chess posChess = GetPosChess (mapPos);
		if (posChess) {
			if (posChess.m_type != StuffType.chess || !posChess.CanWash ()) {
				return;
			}
			posChess.FadeOut (Const.CHESS_FADEOUT, true);
			m_grids [mapPos.x, mapPos.y].RemoveLayerStuff (Const.LAYER_CHESS, RemoveForce.destroy, false);
		}
	}

	/// <summary>
	/// Once the board has been still with no match hold for 30 counted frames, a board with no
	/// possible swap starts the shuffle. Moving pieces reset the count; frames with a match hold
	/// neither count nor reset it.
	/// </summary>
	private void CheckNeedShuffle ()
	{
		if (!m_chessMoving) {
			if (m_sweetDelay <= 0) {
				if (m_cleanDelay > 0) {
					m_cleanDelay--;
				}
				else if (!DetectSweetChance ()) {
					m_shuffle.SetActive (value: true);
					GameSupport.SetColor (m_shuffle, new Color (1f, 1f, 1f, 0f));
					m_shuffleState = 1;
					m_shuffleCount = 0;
					m_cleanDelay = 30;
				}
			}
		}
		else {
			m_cleanDelay = 30;
		}
	}

	/// <summary>
	/// State 1 takes 20 frames, fading and growing the icon while it turns 18 degrees a frame, one
	/// full turn; state 2 shuffles in a single frame; state 3 waits about 20 frames; state 4 takes
	/// 15 frames, spinning 72 degrees a frame, fading out and growing from scale 1 to 3. Returns
	/// true while active so Update skips the board logic.
	/// </summary>
	private bool UpdateShuffle ()
	{
		UpdateShade ();
		if (m_shuffleState > 0) {
			switch (m_shuffleState) {
			case 1: {
				SetShade (true);
				float fade = m_shuffleCount / 20f;
				if (fade > 1f) {
					fade = 1f;
				}
				GameSupport.SetColorTree (m_shuffle, new Color (1f, 1f, 1f, fade));
				m_shuffle.transform.Rotate (new Vector3 (0f, 0f, -18f));
				m_shuffle.transform.localScale = new Vector3 (fade, fade, fade);
				m_shuffleCount++;
				if (m_shuffleCount >= 20) {
					m_shuffleState = 2;
				}
				break;
			}
			case 2:
				Shuffle ();
				m_shuffleState = 3;
				m_shuffleCount = 0;
				break;
			case 3:
				if (m_shuffleCount == 0) {
					// The first wait frame adds the length of the previous frame in thirtieths of
					// a second, truncated, shortening the wait after a slow shuffle frame: a
					// 0.2-second frame adds 6.
					m_shuffleCount += (int)(Time.deltaTime * 30f);
					UnityEngine.Debug.Log ("DELAY = " + m_shuffleCount);
				}
				m_shuffleCount++;
				if (m_shuffleCount >= 20) {
					m_shuffleState = 4;
					m_shuffleCount = 0;
				}
				break;
			case 4: {
				m_shuffleCount++;
				m_shuffle.transform.Rotate (new Vector3 (0f, 0f, 72f));
				float fade = m_shuffleCount / 15f;
				fade = 1f - fade;
				if (fade < 0f) {
					fade = 0f;
				}
				GameSupport.SetColorTree (m_shuffle, new Color (1f, 1f, 1f, fade));
				fade = 3f - fade * 2f;
				m_shuffle.transform.localScale = new Vector3 (fade, fade, fade);
				if (m_shuffleCount >= 15) {
					m_shuffle.SetActive (value: false);
					SetShade (false);
					m_shuffleState = 0;
				}
				break;
			}
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Searches for colour changes that leave no instant match but a possible swap. First each pair
	/// of washable pieces, from a random rotation, has its colours exchanged; a pair that makes a
	/// match is swapped back, and the first pair leaving a possible move is kept. Failing that, up
	/// to count × 6 random recolours from the colours present are tried, kept even when rejected.
	/// After two rounds the reached state is used.
	/// </summary>
	private void Shuffle ()
	{
		SweetAnalyzer sweetAnalyzer = new SweetAnalyzer ();
		GetChessSnap (sweetAnalyzer);
		int cellNum = m_boardRange * m_boardRange;
		GridPosView[] positions = new GridPosView[cellNum];
		int[] oldTypes = new int[cellNum];
		int count = 0;
		int[] colors = new int[7];
		int colorNum = 0;
		for (int i = 0; i < m_boardRange; i++) {
			for (int j = 0; j < m_boardRange; j++) {
				// Colours are changed on the live pieces the snapshot holds, so the analyzer sees
				// each change directly.
				Chess chess = sweetAnalyzer.m_data [j, i].chess;
				if (chess == null || !chess.CanWash ()) {
					continue;
				}
				int subType = chess.GetSubType ();
				if (subType > 0 && subType <= Const.BASIC_CHESS_NUM) {
					bool known = false;
					for (int k = 0; k < colorNum; k++) {
						if (colors [k] == subType) {
							known = true;
							break;
						}
					}
					if (!known) {
						colors [colorNum++] = subType;
					}
				}
				oldTypes [count] = subType;
				positions [count].x = j;
				positions [count++].y = i;
			}
		}
		if (count < 1) {
			return;
		}
		bool firstRound = true;
		bool found = false;
		while (!found) {
			int start = UnityEngine.Random.Range (0, count);
			for (int l = 0; l < count - 1 && !found; l++) {
				for (int m = l + 1; m < count; m++) {
					int first = start + l;
					if (first >= count) {
						first -= count;
					}
					int second = start + m;
					if (second >= count) {
						second -= count;
					}
					Chess chessA = sweetAnalyzer.m_data [positions [first].x, positions [first].y].chess;
					Chess chessB = sweetAnalyzer.m_data [positions [second].x, positions [second].y].chess;
					int swapType = chessA.GetSubType ();
					chessA.SetSubType (chessB.GetSubType ());
					chessB.SetSubType (swapType);
					sweetAnalyzer.Clean ();
					if (sweetAnalyzer.Analyze ()) {
						swapType = chessA.GetSubType ();
						chessA.SetSubType (chessB.GetSubType ());
						chessB.SetSubType (swapType);
						continue;
					}
					sweetAnalyzer.Clean ();
					if (sweetAnalyzer.HasRemoveChance ()) {
						UnityEngine.Debug.Log ("SHUFFLE - SWAP " + first + "," + second + " from " + start);
						found = true;
						break;
					}
				}
			}
			if (found) {
				break;
			}
			UnityEngine.Debug.Log ("SHUFFLE - SWAP FAIL - from " + start);
			int tries = count * 6;
			while (tries-- > 0) {
				int index = UnityEngine.Random.Range (0, count);
				Chess target = sweetAnalyzer.m_data [positions [index].x, positions [index].y].chess;
				if (target != null) {
					target.SetSubType (colors [UnityEngine.Random.Range (0, colorNum)]);
				}
				sweetAnalyzer.Clean ();
				if (!sweetAnalyzer.Analyze ()) {
					sweetAnalyzer.Clean ();
					if (sweetAnalyzer.HasRemoveChance ()) {
						found = true;
						break;
					}
				}
			}
			if (found || !firstRound) {
				break;
			}
			firstRound = false;
		}
		// Cells whose colour changed are removed and recreated as plain pieces jumping from the
		// board centre; unchanged cells stay. Matching is then held for SWEET_DELAY.
		int[] newTypes = new int[count];
		for (int n = 0; n < count; n++) {
			newTypes [n] = sweetAnalyzer.m_data [positions [n].x, positions [n].y].chess.GetSubType ();
		}
		for (int i = 0; i < count; i++) {
			if (oldTypes [i] == newTypes [i]) {
				newTypes [i] = 0;
			}
			else {
				RemoveChess (positions [i]);
			}
		}
		GridPosView pos;
		pos.x = m_boardRange / 2;
		pos.y = m_boardRange / 2;
		for (int i = 0; i < count; i++) {
			if (newTypes [i] > 0) {
				Stuff stuff = CreateStuff ("CS0" + newTypes [i], positions [i]);
				stuff.SetJumpFrom (pos, 20);
			}
		}
		HoldSweet (Const.SWEET_DELAY);
	}

	/// <summary>
	/// Spawners run only when no fall hold is active.
	/// </summary>
	private void UpdateSpawn ()
	{
		if (m_UpDownDelay <= 0) {
			for (int i = 0; i < m_spawnNum; i++) {
				m_spawns [i].DoSpawn ();
			}
		}
	}

	/// <summary>
	/// Builds a thing from its four-character code on an enabled map cell, digits read as char
	/// minus '0'. Examples: EG35 makes eggs of type '5', 3 of them; FC12 a fence on edge 1 with 2
	/// HP, returned unnamed; OI25 an oiler of colour 5 with 2; PGN3 a penguin with 3 HP; CBT2 a
	/// belt with direction 2. Codes ending in R pick colour 1 to 6 (Random.Range excludes its max)
	/// and recurse. Other results are named with the code, and a failure is logged.
	/// </summary>
	public Stuff CreateStuff (string name, GridPosMap pos)
	{
		GridData posData = GetPosData (pos);
		Stuff stuff = null;
		if (posData != null && posData.m_enable) {
			switch (name) {
			default:
				if (name.Length == 4) {
					if (name.StartsWith ("EG") && name [2] >= '1' && name [2] <= '9') {
						stuff = CreateEggs (pos, name [3], name [2] - 48);
					}
					if (name.StartsWith ("FC") && (name [2] == '0' || name [2] == '1') && name [3] >= '1' && name [3] <= '5') {
						return CreateFence (pos, name [2] - 48, name [3] - 48);
					}
					if (name.StartsWith ("OI") && name [2] >= '1' && name [2] <= '9') {
						if (name [3] >= '1' && name [3] <= '9') {
							stuff = CreateOiler (pos, name [3] - 48, name [2] - 48);
							break;
						}
						if (name [3] == 'R') {
							int color = UnityEngine.Random.Range (1, 7);
							return CreateStuff ("OI" + name [2] + color, pos);
						}
					}
					if (name.StartsWith ("PGN") && name [3] >= '0' && name [3] <= '9') {
						stuff = CreatePenguin (pos, name [3] - 48);
					}
				}
				break;
			case "CS01":
			case "CS02":
			case "CS03":
			case "CS04":
			case "CS05":
			case "CS06":
				stuff = CreateChessBasic (pos, name [3] - 48);
				if (m_chessBorned == null) {
					m_chessBorned = new bool[Const.BASIC_CHESS_NUM];
					for (int j = 0; j < Const.BASIC_CHESS_NUM; j++) {
						m_chessBorned [j] = false;
					}
				}
				// name[3] - 49 is the colour minus 1.
				m_chessBorned [name [3] - 49] = true;
				break;
			case "CS11":
			case "CS12":
			case "CS13":
			case "CS14":
			case "CS15":
			case "CS16":
				stuff = CreateChessBasicSunglasses (pos, name [3] - 48, arrowDir: true);
				break;
			case "CS21":
			case "CS22":
			case "CS23":
			case "CS24":
			case "CS25":
			case "CS26":
				stuff = CreateChessBasicSunglasses (pos, name [3] - 48, arrowDir: false);
				break;
			case "CS31":
			case "CS32":
			case "CS33":
			case "CS34":
			case "CS35":
			case "CS36":
				stuff = CreateChessBasicWindglasses (pos, name [3] - 48);
				break;
			case "CS61":
			case "CS62":
			case "CS63":
			case "CS64":
			case "CS65":
			case "CS66":
				stuff = CreateChessBasicBubble (pos, name [3] - 48);
				break;
			case "CSD1":
			case "CSD2":
			case "CSD3":
			case "CSD4":
			case "CSD5":
			case "CSD6":
				stuff = CreateChessBasicHeadband (pos, name [3] - 48);
				break;
			case "CSGT":
				stuff = CreateChessGhost (pos);
				break;
			case "CS0R":
			case "CS1R":
			case "CS2R":
			case "CS3R":
			case "CS6R":
			case "CSDR": {
				int color = UnityEngine.Random.Range (1, 7);
				return CreateStuff ("CS" + name [2] + color, pos);
			}
			case "TBX1":
			case "TBX2":
			case "TBX3":
			case "TBX4":
			case "TBX5":
			case "TBX6":
				stuff = CreateTreasureBox (pos, name [3] - 48);
				break;
			case "TBXR":
				return CreateStuff ("TBX" + UnityEngine.Random.Range (1, 7), pos);
			case "CBT0":
			case "CBT2":
			case "CBT4":
			case "CBT6":
				stuff = CreateConveyorBelt (pos, (GridDir)(name [3] - 48));
				break;
			case "GRAS":
				stuff = CreateGrass (pos);
				break;
			case "ICE1":
			case "ICE2":
				stuff = CreateIce (pos, name [3] - 48);
				break;
			case "BOX1":
			case "BOX2":
			case "BOX3":
			case "BOX4":
			case "BOX5":
				stuff = CreateBox (pos, name [3] - 48);
				break;
			case "CAG1":
			case "CAG2":
			case "CAG3":
				stuff = CreateCage (pos, name [3] - 48);
				break;
			case "DRT1":
			case "DRT2":
			case "DRT3":
				stuff = CreateDirt (pos, name [3] - 48);
				break;
			case "GOL0":
			case "GOL4":
				stuff = CreateGoal (pos, name [3] == '0');
				break;
			case "GOR1":
			case "GOR2":
				stuff = CreateGoldOre (pos, name [3] - 48);
				break;
			case "IRON":
				stuff = CreateIron (pos);
				break;
			case "JLY1":
			case "JLY2":
			case "JLY3":
			case "JLY4":
				stuff = CreateJelly (pos, name [3] - 48);
				break;
			case "OCT1":
			case "OCT2":
			case "OCT3":
			case "OCT4":
			case "OCT5":
			case "OCT6":
				stuff = CreateOctopus (pos, name [3] - 48);
				break;
			case "OCTR": {
				int color = UnityEngine.Random.Range (1, 7);
				return CreateStuff ("OCT" + color, pos);
			}
			case "ROCK":
				stuff = CreateRock (pos);
				break;
			case "RPGN":
				stuff = CreateRedPenguin (pos);
				break;
			case "SOCR":
				stuff = CreateSoccer (pos);
				break;
			}
		}
		if (stuff) {
			stuff.SetName (name);
			// Grass created after the first board frame counts toward goals; grass from the level
			// file does not.
			if (!m_bFirst) {
				switch (name) {
				case "GRAS":
					AddNameCount (stuff);
					break;
				}
			}
		}
		else {
			UnityEngine.Debug.Log ("CreateStuff(" + name + ") ERROR " + pos.x + "," + pos.y);
		}
		return stuff;
	}

	public Stuff CreateStuff (string name, GridPosView pos)
	{
		if (IsGridPosValid (pos)) {
			GridPosMap mapPos = GridPosViewToMap (pos);
			return CreateStuff (name, mapPos);
		}
		return null;
	}

	/// <summary>
	/// Map x grows right, map y grows down as negative world y; z is kept.
	/// </summary>
	public void FixObjectOffset (GameObject obj, GridPosMap pos)
	{
		float x = pos.x * Const.GRID_SIZE;
		float y = -pos.y * Const.GRID_SIZE;
		obj.transform.position = new Vector3 (x, y, obj.transform.position.z);
	}

	/// <summary>
	/// Counts m_sweetDelay down; at 0 it snapshots the still pieces and, on a match, removes it and
	/// creates specials, turns a pending undo into a spent step, holds falling for 16 frames and
	/// waits SWEET_DELAY before analysing again. A ghost swap with no match runs the per-step pass
	/// once right away.
	/// </summary>
	private bool AnalyzeSweet ()
	{
		if (m_sweetDelay > 0) {
			m_sweetDelay--;
			return false;
		}
		if (m_sweetAnalyzer == null) {
			m_sweetAnalyzer = new SweetAnalyzer ();
		}
		GetChessSnap (m_sweetAnalyzer);
		if (m_sweetAnalyzer.Analyze ()) {
			PutSweetSnap (m_sweetAnalyzer);
			CleanExchangeUndo ();
			HoldUpDown (16);
			m_sweetDelay = Const.SWEET_DELAY;
			return true;
		}
		if (m_exchangeGhost) {
			m_exchangeGhost = false;
			UpdateThingsByStep ();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Moving and jellied pieces go in as empty, so they can neither match nor count as possible
	/// moves; grass is recorded for every visible cell.
	/// </summary>
	private void GetChessSnap (SweetAnalyzer analyzer)
	{
		analyzer.SetMap (this);
		analyzer.Reset ();
		for (int i = 0; i < m_boardRange; i++) {
			for (int j = 0; j < m_boardRange; j++) {
				GridPosView pos;
				pos.x = j;
				pos.y = i;
				GridData posData = GetPosData (pos);
				if (posData != null) {
					analyzer.m_data [j, i].grass = posData.InGRASS ();
				}
				Chess chess = GetPosChess (pos);
				if (chess) {
					if (chess.IsMoving ()) {
						chess = null;
					}
					else if (chess.InJELLY ()) {
						chess = null;
					}
				}
				analyzer.m_data [j, i].chess = chess;
			}
		}
	}

	/// <summary>
	/// For each matched cell: grass spreads into it if the snapshot marked grass there, the piece
	/// is removed, and unless the cell is caged a special may take its place. sweet4 gives a CS1
	/// piece of the removed colour when valueX ≥ valueY, otherwise CS2; sweet5 gives a ghost;
	/// sweetX gives CS3. The snapshot is reset afterwards.
	/// </summary>
	private void PutSweetSnap (SweetAnalyzer analyzer)
	{
		for (int i = 0; i < m_boardRange; i++) {
			for (int j = 0; j < m_boardRange; j++) {
				if (!analyzer.m_data [j, i].IsSweet ()) {
					continue;
				}
				GridPosView pos;
				pos.x = j;
				pos.y = i;
				Chess posChess = GetPosChess (pos);
				if (posChess) {
					GridData posData = GetPosData (pos);
					if (analyzer.m_data [j, i].grass && !posData.InGRASS ()) {
						CreateStuff ("GRAS", pos);
					}
					m_audioBasic.Play ();
					int subType = posChess.GetSubType ();
					RemoveStuff (RemoveForce.move, pos, triggerEffect: true);
					if (!posData.InCAGE ()) {
						switch (analyzer.m_data [j, i].GetSweetType ()) {
						case SweetType.sweet4:
							if (analyzer.m_data [j, i].valueX >= analyzer.m_data [j, i].valueY) {
								CreateStuff ("CS1" + subType, pos);
							}
							else {
								CreateStuff ("CS2" + subType, pos);
							}
							break;
						case SweetType.sweet5:
							CreateStuff ("CSGT", pos);
							break;
						case SweetType.sweetX:
							CreateStuff ("CS3" + subType, pos);
							break;
						}
					}
				}
			}
		}
		analyzer.Reset ();
	}

	/// <summary>
	/// Only lengthens the match hold, never shortens it.
	/// </summary>
	public void HoldSweet (int value = Const.SWEET_HOLD)
	{
		if (m_sweetDelay < value) {
			m_sweetDelay = value;
		}
	}

	/// <summary>
	/// During a hold both diagonal flags are set again, so the first pass after the hold moves
	/// pieces only straight. Floating runs before falling.
	/// </summary>
	private void UpdateChessUpDown ()
	{
		if (m_UpDownDelay > 0) {
			m_UpDownDelay--;
			m_LRFallDelay = true;
			m_LRFloatDelay = true;
			return;
		}
		CheckChessMoving ();
		UpdateChessFloat ();
		UpdateChessFall ();
	}

	public void HoldUpDown (int hold)
	{
		if (m_UpDownDelay < hold) {
			m_UpDownDelay = hold;
		}
	}

	private void CheckChessMoving ()
	{
		m_chessMoving = false;
		if (m_fallFlag == null) {
			m_fallFlag = new bool[Const.MAX_GRID_VIEW_NUM];
		}
		if (m_floatFlag == null) {
			m_floatFlag = new bool[Const.MAX_GRID_VIEW_NUM];
		}
		for (int i = 0; i < m_boardRange; i++) {
			m_fallFlag [i] = false;
			m_floatFlag [i] = false;
			for (int j = 0; j < m_boardRange; j++) {
				GridPosView pos;
				// The outer index is the column, so the flags are per view x.
				pos.x = i;
				pos.y = j;
				Chess posChess = GetPosChess (pos);
				if (posChess && posChess.IsMoving ()) {
					m_chessMoving = true;
					if (posChess.IsFalling ()) {
						m_fallFlag [i] = true;
					}
					else if (posChess.IsFloating ()) {
						m_floatFlag [i] = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Falling happens only in rows above the water row. A straight pass moves each ready piece
	/// into an empty, unjailed cell below unless a fence is on that edge. Then, from the bottom row
	/// upward, an empty cell in a column with nothing falling takes a piece from the upper right,
	/// or else the upper left, only when the piece straight above cannot fill it (none, cannot
	/// fall, or fenced) and no fence blocks the diagonal.
	/// </summary>
	private void UpdateChessFall ()
	{
		GridPosMap mapPos = default(GridPosMap);
		GridPosView toPos = default(GridPosView);
		GridPosView fromPos = default(GridPosView);
		int waterGridView = GetWaterGridView ();
		if (waterGridView > m_boardRange) {
			waterGridView = m_boardRange;
		}
		// Row 0 has nothing above it in view, so the straight pass starts at row 1.
		for (int i = 1; i < waterGridView; i++) {
			for (int j = 0; j < m_boardRange; j++) {
				toPos.x = j;
				toPos.y = i;
				if (!IsGridEmpty (Const.LAYER_CHESS, toPos) || IsGridInJail (toPos)) {
					continue;
				}
				fromPos.x = j;
				fromPos.y = i - 1;
				Chess posChess = GetPosChess (fromPos);
				if (!posChess || CanStopByFence (fromPos, GridDir.down) || !posChess.IsReadyToFall ()) {
					continue;
				}
				if (!m_audioFall.isPlaying) {
					m_audioFall.pitch = UnityEngine.Random.Range (0.8f, 1f);
					m_audioFall.Play ();
				}
				mapPos = GridPosViewToMap (toPos);
				m_grids [mapPos.x, mapPos.y - 1].SetStuff (Const.LAYER_CHESS, null);
				m_grids [mapPos.x, mapPos.y].SetStuff (Const.LAYER_CHESS, posChess);
				posChess.SetMove (GridDir.down, Const.CHESS_SPEED, 1f);
				m_fallFlag [j] = true;
			}
		}
		if (m_LRFallDelay) {
			m_LRFallDelay = false;
			return;
		}
		for (int row = waterGridView - 1; row > 0; row--) {
			for (int k = 0; k < m_boardRange; k++) {
				if (m_fallFlag [k]) {
					continue;
				}
				toPos.x = k;
				toPos.y = row;
				if (!IsGridEmpty (Const.LAYER_CHESS, toPos) || IsGridInJail (toPos)) {
					continue;
				}
				fromPos.x = k + 1;
				fromPos.y = row - 1;
				Chess posChess = GetPosChess (fromPos);
				Chess aboveChess;
				if (posChess && !CanStopByFence (fromPos, GridDir.down_left)) {
					fromPos.x = k;
					aboveChess = GetPosChess (fromPos);
					if ((!aboveChess || !aboveChess.CanFall () || CanStopByFence (fromPos, GridDir.down)) && posChess.IsReadyToFall ()) {
						if (!m_audioFall.isPlaying) {
							m_audioFall.pitch = UnityEngine.Random.Range (0.8f, 1f);
							m_audioFall.Play ();
						}
						mapPos = GridPosViewToMap (toPos);
						m_grids [mapPos.x + 1, mapPos.y - 1].SetStuff (Const.LAYER_CHESS, null);
						m_grids [mapPos.x, mapPos.y].SetStuff (Const.LAYER_CHESS, posChess);
						posChess.SetMove (GridDir.down_left, Const.CHESS_SPEED, 1f);
						m_fallFlag [k] = true;
						continue;
					}
				}
				fromPos.x = k - 1;
				fromPos.y = row - 1;
				posChess = GetPosChess (fromPos);
				if (!posChess || CanStopByFence (fromPos, GridDir.down_right)) {
					continue;
				}
				fromPos.x = k;
				aboveChess = GetPosChess (fromPos);
				if ((!aboveChess || !aboveChess.CanFall () || CanStopByFence (fromPos, GridDir.down)) && posChess.IsReadyToFall ()) {
					if (!m_audioFall.isPlaying) {
						m_audioFall.pitch = UnityEngine.Random.Range (0.8f, 1f);
						m_audioFall.Play ();
					}
					mapPos = GridPosViewToMap (toPos);
					m_grids [mapPos.x - 1, mapPos.y - 1].SetStuff (Const.LAYER_CHESS, null);
					m_grids [mapPos.x, mapPos.y].SetStuff (Const.LAYER_CHESS, posChess);
					posChess.SetMove (GridDir.down_right, Const.CHESS_SPEED, 1f);
					m_fallFlag [k] = true;
				}
			}
		}
	}

	/// <summary>
	/// Mirror of falling for rows at or below the water row: pieces rise into empty cells above
	/// them, straight first, then diagonally from the lower right or lower left. Nothing floats
	/// when the water row is at or past the second-to-last view row, and a negative water row is
	/// treated as 0.
	/// </summary>
	private void UpdateChessFloat ()
	{
		GridPosMap mapPos = default(GridPosMap);
		GridPosView toPos = default(GridPosView);
		GridPosView fromPos = default(GridPosView);
		int waterGridView = GetWaterGridView ();
		if (waterGridView >= m_boardRange - 1) {
			return;
		}
		if (waterGridView < 0) {
			waterGridView = 0;
		}
		for (int row = m_boardRange - 1; row >= waterGridView; row--) {
			for (int i = 0; i < m_boardRange; i++) {
				toPos.x = i;
				toPos.y = row;
				if (!IsGridEmpty (Const.LAYER_CHESS, toPos) || IsGridInJail (toPos)) {
					continue;
				}
				fromPos.x = i;
				fromPos.y = row + 1;
				Chess posChess = GetPosChess (fromPos);
				if (!posChess || CanStopByFence (fromPos, GridDir.up) || !posChess.IsReadyToFloat ()) {
					continue;
				}
				if (!m_audioFloat.isPlaying) {
					m_audioFloat.pitch = UnityEngine.Random.Range (0.8f, 1.2f);
					m_audioFloat.Play ();
				}
				mapPos = GridPosViewToMap (toPos);
				m_grids [mapPos.x, mapPos.y + 1].SetStuff (Const.LAYER_CHESS, null);
				m_grids [mapPos.x, mapPos.y].SetStuff (Const.LAYER_CHESS, posChess);
				posChess.SetMove (GridDir.up, Const.CHESS_SPEED_FLOAT, 1f);
				m_floatFlag [i] = true;
			}
		}
		if (m_LRFloatDelay) {
			m_LRFloatDelay = false;
			return;
		}
		for (int j = waterGridView; j < m_boardRange - 1; j++) {
			for (int k = 0; k < m_boardRange; k++) {
				if (m_floatFlag [k]) {
					continue;
				}
				toPos.x = k;
				toPos.y = j;
				if (!IsGridEmpty (Const.LAYER_CHESS, toPos) || IsGridInJail (toPos)) {
					continue;
				}
				fromPos.x = k + 1;
				fromPos.y = j + 1;
				Chess posChess = GetPosChess (fromPos);
				Chess belowChess;
				if (posChess && !CanStopByFence (fromPos, GridDir.up_left)) {
					fromPos.x = k;
					belowChess = GetPosChess (fromPos);
					if ((!belowChess || !belowChess.CanFloat () || CanStopByFence (fromPos, GridDir.up)) && posChess.IsReadyToFloat ()) {
						if (!m_audioFloat.isPlaying) {
							m_audioFloat.pitch = UnityEngine.Random.Range (0.8f, 1.2f);
							m_audioFloat.Play ();
						}
						mapPos = GridPosViewToMap (toPos);
						m_grids [mapPos.x + 1, mapPos.y + 1].SetStuff (Const.LAYER_CHESS, null);
						m_grids [mapPos.x, mapPos.y].SetStuff (Const.LAYER_CHESS, posChess);
						posChess.SetMove (GridDir.up_left, Const.CHESS_SPEED_FLOAT, 1f);
						m_floatFlag [k] = true;
						continue;
					}
				}
				fromPos.x = k - 1;
				fromPos.y = j + 1;
				posChess = GetPosChess (fromPos);
				if (!posChess || CanStopByFence (fromPos, GridDir.up_right)) {
					continue;
				}
				fromPos.x = k;
				belowChess = GetPosChess (fromPos);
				if ((!belowChess || !belowChess.CanFloat () || CanStopByFence (fromPos, GridDir.up)) && posChess.IsReadyToFloat ()) {
					if (!m_audioFloat.isPlaying) {
						m_audioFloat.pitch = UnityEngine.Random.Range (0.8f, 1.2f);
						m_audioFloat.Play ();
					}
					mapPos = GridPosViewToMap (toPos);
					m_grids [mapPos.x - 1, mapPos.y + 1].SetStuff (Const.LAYER_CHESS, null);
					m_grids [mapPos.x, mapPos.y].SetStuff (Const.LAYER_CHESS, posChess);
					posChess.SetMove (GridDir.up_right, Const.CHESS_SPEED_FLOAT, 1f);
					m_floatFlag [k] = true;
				}
			}
		}
	}

	/// <summary>
	/// A view script takes over scrolling from the current offset; passing null cancels any skip
	/// request.
	/// </summary>
	public void SetViewAction (View view)
	{
		m_viewAction = view;
		if (m_viewAction != null) {
			m_viewAction.InitAction (m_offsetPos);
		}
		else {
			m_scrollSkip = false;
		}
		UpdateViewAction ();
	}

	/// <summary>
	/// NextAction receives the map to issue its next scroll; with no script, a pending skip ends.
	/// </summary>
	private void UpdateViewAction ()
	{
		if (m_viewAction == null) {
			m_scrollSkip = false;
		}
		else {
			m_viewAction.NextAction (this);
		}
	}

	/// <summary>
	/// Starts a smooth scroll; UpdateScroll moves toward pos one cell per VIEW_SCROLL frames.
	/// </summary>
	public void SetViewScrollTo (GridPosMap pos)
	{
		m_scrolling = true;
		m_scrollPos = pos;
	}

	/// <summary>
	/// Jumps the view without animation and repositions the cameras and water.
	/// </summary>
	public void SetViewTo (GridPosMap pos)
	{
		m_offsetPos = pos;
		m_scrolling = false;
		m_scrollCnt = 0;
		m_scrollX = 0f;
		m_scrollY = 0f;
		FixeCameraPosition ();
	}

	private void InitScroll ()
	{
		m_scrolling = false;
		m_scrollSkip = false;
		m_scrollCnt = 0;
		m_scrollX = 0f;
		m_scrollY = 0f;
		m_offsetPos.Clean ();
		m_scrollPos.Clean ();
	}

	/// <summary>
	/// True during a scroll move and for as long as a view script is attached.
	/// </summary>
	public bool IsScrolling ()
	{
		if (!m_scrolling) {
			return m_viewAction != null;
		}
		return true;
	}

	public void SkipScrolling ()
	{
		m_scrollSkip = true;
	}

	/// <summary>
	/// Skipping runs the view script until m_scrollSkip is cleared, which happens once no script is
	/// left, then jumps to the target. Otherwise the offset steps one cell toward the target on
	/// both axes at once, and m_scrollX/Y start close to a full cell back toward the old place,
	/// GRID_SIZE × m_scrollCnt / VIEW_SCROLL, shrinking to 0 as the count runs down (9 to 0 with
	/// VIEW_SCROLL 10), so the camera slides.
	/// </summary>
	private void UpdateScroll ()
	{
		if (m_scrollSkip) {
			while (m_scrollSkip) {
				UpdateViewAction ();
			}
			m_offsetPos.x = m_scrollPos.x;
			m_offsetPos.y = m_scrollPos.y;
			m_scrollCnt = 0;
			m_scrollX = 0f;
			m_scrollY = 0f;
			FixeCameraPosition ();
			return;
		}
		if (m_scrollCnt == 0 && m_offsetPos.IsEqual (m_scrollPos)) {
			m_scrolling = false;
			UpdateViewAction ();
			return;
		}
		m_scrollX = 0f;
		m_scrollY = 0f;
		if (m_scrollCnt <= 0) {
			m_scrollCnt = Const.VIEW_SCROLL;
			m_offsetOld.x = m_offsetPos.x;
			m_offsetOld.y = m_offsetPos.y;
			if (m_offsetPos.x < m_scrollPos.x) {
				m_offsetPos.x++;
			}
			if (m_offsetPos.x > m_scrollPos.x) {
				m_offsetPos.x--;
			}
			if (m_offsetPos.y < m_scrollPos.y) {
				m_offsetPos.y++;
			}
			if (m_offsetPos.y > m_scrollPos.y) {
				m_offsetPos.y--;
			}
		}
		m_scrollCnt--;
		float offset = Const.GRID_SIZE * m_scrollCnt / Const.VIEW_SCROLL;
		if (m_offsetOld.x < m_scrollPos.x) {
			m_scrollX = 0f - offset;
		}
		if (m_offsetOld.x > m_scrollPos.x) {
			m_scrollX = offset;
		}
		if (m_offsetOld.y < m_scrollPos.y) {
			m_scrollY = offset;
		}
		if (m_offsetOld.y > m_scrollPos.y) {
			m_scrollY = 0f - offset;
		}
		FixeCameraPosition ();
	}

	public int GetPosMapY ()
	{
		return m_offsetPos.y;
	}

	/// <summary>
	/// Example: with the offset at (2,5), view (0,0) is map (2,5) and view (3,1) is map (5,6).
	/// </summary>
	public GridPosMap GridPosViewToMap (GridPosView pos)
	{
		GridPosMap result = default(GridPosMap);
		result.x = pos.x + m_offsetPos.x;
		result.y = pos.y + m_offsetPos.y;
		return result;
	}

	public GridPosView GridPosMapToView (GridPosMap mapPos)
	{
		GridPosView result = default(GridPosView);
		result.x = mapPos.x - m_offsetPos.x;
		result.y = mapPos.y - m_offsetPos.y;
		return result;
	}

	/// <summary>
	/// Raises the water one row by lowering the surface row number, not below -1, and tells the
	/// simulation.
	/// </summary>
	public void AddGridWater ()
	{
		m_audioWater.pitch = UnityEngine.Random.Range (0.8f, 1f);
		m_audioWater.Play ();
		m_waterLevel--;
		if (m_waterLevel < -1) {
			m_waterLevel = -1;
		}
		m_water.IncGridView ();
	}

	/// <summary>
	/// Water row in map terms: the view's top row plus the simulation's view row.
	/// </summary>
	public int GetWaterGridMap ()
	{
		return GetPosMapY () + m_water.GetGridView ();
	}

	public int GetWaterGridView ()
	{
		return m_water.GetGridView ();
	}

	public void MakeGridRipple (int x)
	{
		m_water.MakeGridRipple (x);
	}

	/// <summary>
	/// With the surface above the view's top row the simulation gets -2; otherwise the row relative
	/// to the view, so level 37 with the view at map row 30 gives 7. The display offset follows the
	/// view, including the horizontal scroll shift.
	/// </summary>
	private void SyncWaterLevel ()
	{
		if (m_waterLevel < m_offsetPos.y) {
			m_water.SetGridView (-2);
		}
		else {
			m_water.SetGridView (m_waterLevel - m_offsetPos.y);
		}
		m_water.SetDisplayOffset (m_offsetPos.x * Const.GRID_SIZE + m_scrollX, -m_offsetPos.y * Const.GRID_SIZE);
		m_water.SyncWaterGrid ();
	}

	/// <summary>
	/// Every 10th frame picks one random visible cell; a piece in water there releases 1 or 2
	/// bubbles, as Random.Range excludes 3.
	/// </summary>
	private void UpdateBubble ()
	{
		m_bubbleCount++;
		if (m_bubbleCount < 10) {
			return;
		}
		m_bubbleCount = 0;
		GridPosView pos = default(GridPosView);
		pos.x = UnityEngine.Random.Range (0, m_boardRange);
		pos.y = UnityEngine.Random.Range (0, m_boardRange);
		Chess posChess = GetPosChess (pos);
		if (posChess && posChess.InWater ()) {
			int bubbles = UnityEngine.Random.Range (1, 3);
			for (int i = 0; i < bubbles; i++) {
				CreateBubble (pos);
			}
		}
	}

	/// <summary>
	/// Instantiated in local coordinates under the map, then placed on the cell; the bubble gets
	/// the water simulation.
	/// </summary>
	public void CreateBubble (GridPosMap pos)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate (m_prefabBubbleSmall, base.transform, false);
		FixObjectOffset (gameObject, pos);
		Bubble bubble = gameObject.GetComponent<Bubble> ();
		bubble.m_waterSim = m_water;
	}

	public void CreateBubble (GridPosView pos)
	{
		GridPosMap mapPos = GridPosViewToMap (pos);
		CreateBubble (mapPos);
	}

	/// <summary>
	/// Takes view cells, converts both to map positions for the ball, and shrinks it to 0.4 scale.
	/// </summary>
	public GhostBall CreateGhostBall (GridPosView pos, GridPosView target, int glasses)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate (m_prefabGhostBall, base.transform, true);
		if (gameObject) {
			gameObject.transform.localScale = new Vector3 (0.4f, 0.4f, 0.4f);
			GhostBall ghostBall = gameObject.GetComponent<GhostBall> ();
			GridPosMap mapPos = GridPosViewToMap (pos);
			GridPosMap mapTarget = GridPosViewToMap (target);
			ghostBall.Init (this, mapPos, mapTarget, glasses);
			FixObjectOffset (gameObject, mapPos);
			return ghostBall;
		}
		return null;
	}

	public Chess CreateChessBasic (GridPosMap pos, int subType)
	{
		return CreateChessSub (pos, subType, 0);
	}

	public Chess CreateChessBasic (GridPosView pos, int subType)
	{
		GridPosMap mapPos = GridPosViewToMap (pos);
		return CreateChessBasic (mapPos, subType);
	}

	public Chess CreateChessBasicSunglasses (GridPosMap pos, int subType, bool arrowDir)
	{
		return CreateChessSub (pos, subType, (!arrowDir) ? 2 : 1);
	}

	public Chess CreateChessBasicSunglasses (GridPosView pos, int subType, bool arrowDir)
	{
		GridPosMap mapPos = GridPosViewToMap (pos);
		return CreateChessBasicSunglasses (mapPos, subType, arrowDir);
	}

	public Chess CreateChessBasicWindglasses (GridPosMap pos, int subType)
	{
		return CreateChessSub (pos, subType, 3);
	}

	public Chess CreateChessBasicWindglasses (GridPosView pos, int subType)
	{
		GridPosMap mapPos = GridPosViewToMap (pos);
		return CreateChessBasicWindglasses (mapPos, subType);
	}

	public Chess CreateChessBasicBubble (GridPosMap pos, int subType)
	{
		return CreateChessSub (pos, subType, 4);
	}

	public Chess CreateChessBasicBubble (GridPosView pos, int subType)
	{
		GridPosMap mapPos = GridPosViewToMap (pos);
		return CreateChessBasicBubble (mapPos, subType);
	}

	public Chess CreateChessBasicHeadband (GridPosMap pos, int subType)
	{
		return CreateChessSub (pos, subType, 5);
	}

	public Chess CreateChessBasicHeadband (GridPosView pos, int subType)
	{
		GridPosMap mapPos = GridPosViewToMap (pos);
		return CreateChessBasicHeadband (mapPos, subType);
	}

	/// <summary>
	/// Refuses an occupied cell or a colour outside 1..BASIC_CHESS_NUM; the prefab index is the
	/// colour minus 1. glasses picks the decoration: 0 plain, 1 and 2 sunglasses with an arrow
	/// (CS1x and CS2x), 3 windglasses with a gear (CS3x), 4 bubble (CS6x), 5 headband (CSDx).
	/// </summary>
	private Chess CreateChessSub (GridPosMap pos, int subType, int glasses)
	{
		if (!IsGridEmpty (Const.LAYER_CHESS, pos)) {
			return null;
		}
		if (subType < 1 || subType > Const.BASIC_CHESS_NUM) {
			return null;
		}
		GameObject gameObject = UnityEngine.Object.Instantiate (m_prefabChessBasic [subType - 1], base.transform, true);
		if (gameObject) {
			ChessBasic chess = gameObject.GetComponent<ChessBasic> ();
			m_grids [pos.x, pos.y].SetStuff (Const.LAYER_CHESS, chess);
			chess.FadeIn (Const.CHESS_FADEIN);
			chess.SetSubType (subType);
			switch (glasses) {
			case 1:
				chess.CreateUnderArrow ();
				chess.CreateSunglasses (true);
				break;
			case 2:
				chess.CreateUnderArrow ();
				chess.CreateSunglasses (false);
				break;
			case 3:
				chess.CreateUnderGear ();
				chess.CreateWindglasses ();
				break;
			case 4:
				chess.CreateBubble ();
				break;
			case 5:
				chess.CreateHeadband ();
				break;
			}
			chess.ZoomIn (Const.CHESS_ZOOMIN);
			FixObjectOffset (gameObject, pos);
			return chess;
		}
		return null;
	}

	/// <summary>
	/// Ghosts carry no colour; CreateEye and CreateMouse run before the fade-in.
	/// </summary>
	public ChessGhost CreateChessGhost (GridPosMap pos)
	{
		if (!IsGridEmpty (Const.LAYER_CHESS, pos)) {
			return null;
		}
		GameObject gameObject = UnityEngine.Object.Instantiate (m_prefabGhost, base.transform, true);
		if (gameObject) {
			ChessGhost ghost = gameObject.GetComponent<ChessGhost> ();
			m_grids [pos.x, pos.y].SetStuff (Const.LAYER_CHESS, ghost);
			ghost.CreateEye ();
			ghost.CreateMouse ();
			ghost.FadeIn (Const.CHESS_FADEIN);
			FixObjectOffset (gameObject, pos);
			return ghost;
		}
		return null;
	}

	public StuffHP CreateGoldOre (GridPosMap pos, int hp)
	{
		return CreateStuffHP (m_prefabGoldOre, Const.LAYER_CHESS, pos, hp);
	}

	/// <summary>
	/// Uses the same colour range and empty-cell check as plain pieces.
	/// </summary>
	public Stuff CreateOctopus (GridPosMap pos, int subType)
	{
		if (subType < 1 || subType > Const.BASIC_CHESS_NUM || !IsGridEmpty (Const.LAYER_CHESS, pos)) {
			return null;
		}
		GameObject gameObject = UnityEngine.Object.Instantiate (m_prefabOctopus, base.transform, true);
		if (gameObject) {
			Octopus octopus = gameObject.GetComponent<Octopus> ();
			octopus.FadeIn (Const.CHESS_FADEIN);
			octopus.InitData (subType);
			m_grids [pos.x, pos.y].SetStuff (Const.LAYER_CHESS, octopus);
			FixObjectOffset (gameObject, pos);
			return octopus;
		}
		return null;
	}

	/// <summary>
	/// addStep is passed to the oiler together with its colour.
	/// </summary>
	public Stuff CreateOiler (GridPosMap pos, int subType, int addStep)
	{
		if (subType < 1 || subType > Const.BASIC_CHESS_NUM || !IsGridEmpty (Const.LAYER_CHESS, pos)) {
			return null;
		}
		GameObject gameObject = UnityEngine.Object.Instantiate (m_prefabOiler, base.transform, true);
		if (gameObject) {
			Oiler oiler = gameObject.GetComponent<Oiler> ();
			oiler.FadeIn (Const.CHESS_FADEIN);
			oiler.InitData (subType, addStep);
			m_grids [pos.x, pos.y].SetStuff (Const.LAYER_CHESS, oiler);
			FixObjectOffset (gameObject, pos);
			return oiler;
		}
		return null;
	}

	public Soccer CreateSoccer (GridPosMap pos)
	{
		if (!IsGridEmpty (Const.LAYER_CHESS, pos)) {
			return null;
		}
		GameObject gameObject = UnityEngine.Object.Instantiate (m_prefabSoccer, base.transform, true);
		if (gameObject) {
			Soccer soccer = gameObject.GetComponent<Soccer> ();
			soccer.FadeIn (Const.CHESS_FADEIN);
			m_grids [pos.x, pos.y].SetStuff (Const.LAYER_CHESS, soccer);
			FixObjectOffset (gameObject, pos);
			return soccer;
		}
		return null;
	}

	/// <summary>
	/// On each board frame after the first with no fall hold, every ball in view runs its goal
	/// check.
	/// </summary>
	private void UpdateFootBall ()
	{
		if (m_UpDownDelay > 0) {
			return;
		}
		for (int i = 0; i < m_boardRange; i++) {
			for (int j = 0; j < m_boardRange; j++) {
				GridPosView pos;
				pos.x = j;
				pos.y = i;
				Chess posChess = GetPosChess (pos);
				if (posChess && posChess.m_type == StuffType.soccer) {
					((Soccer)posChess).CheckGoal ();
				}
			}
		}
	}

	/// <summary>
	/// One prefab per colour, indexed by the colour minus 1.
	/// </summary>
	public Chess CreateTreasureBox (GridPosMap pos, int subType)
	{
		if (subType < 1 || subType > Const.BASIC_CHESS_NUM || !IsGridEmpty (Const.LAYER_CHESS, pos)) {
			return null;
		}
		GameObject gameObject = UnityEngine.Object.Instantiate (m_prefabTreasureBox [subType - 1], base.transform, true);
		if (gameObject) {
			Chess treasureBox = gameObject.GetComponent<Chess> ();
			m_grids [pos.x, pos.y].SetStuff (Const.LAYER_CHESS, treasureBox);
			treasureBox.FadeIn (Const.CHESS_FADEIN);
			treasureBox.ZoomIn (Const.CHESS_ZOOMIN);
			treasureBox.SetSubType (subType);
			FixObjectOffset (gameObject, pos);
			return treasureBox;
		}
		return null;
	}

	public StuffHP CreateBox (GridPosMap pos, int hp)
	{
		return CreateStuffHP (m_prefabBox, Const.LAYER_CHESS, pos, hp);
	}

	public StuffHP CreateCage (GridPosMap pos, int hp)
	{
		return CreateStuffHP (m_prefabCage, Const.LAYER_CAGE, pos, hp);
	}

	/// <summary>
	/// Belts use their own layer; the object turns clockwise by dir × 45 degrees, so CBT2 turns
	/// -90.
	/// </summary>
	public ConveyorBelt CreateConveyorBelt (GridPosMap pos, GridDir dir)
	{
		if (!IsGridEmpty (Const.LAYER_CBLET, pos)) {
			return null;
		}
		GameObject gameObject = UnityEngine.Object.Instantiate (m_prefabConveyorBelt, base.transform, true);
		if (gameObject) {
			ConveyorBelt belt = gameObject.GetComponent<ConveyorBelt> ();
			belt.m_beltDir = dir;
			m_grids [pos.x, pos.y].SetConveyorBelt (belt);
			gameObject.transform.Rotate (0f, 0f, -(int)dir * 45);
			FixObjectOffset (gameObject, pos);
			return belt;
		}
		return null;
	}

	public StuffHP CreateDirt (GridPosMap pos, int hp)
	{
		return CreateStuffHP (m_prefabDirt, Const.LAYER_CHESS, pos, hp);
	}

	/// <summary>
	/// num is clamped to 1..9; the type character is passed on unchanged.
	/// </summary>
	public Stuff CreateEggs (GridPosMap pos, char ctype, int num)
	{
		if (!IsGridEmpty (Const.LAYER_CHESS, pos)) {
			return null;
		}
		if (num < 1) {
			num = 1;
		}
		if (num > 9) {
			num = 9;
		}
		GameObject gameObject = UnityEngine.Object.Instantiate (m_prefabEggs, base.transform, true);
		if (gameObject) {
			Eggs eggs = gameObject.GetComponent<Eggs> ();
			eggs.SetEggType (ctype);
			eggs.SetEggNum (num);
			m_grids [pos.x, pos.y].SetStuff (Const.LAYER_CHESS, eggs);
			FixObjectOffset (gameObject, pos);
			return eggs;
		}
		return null;
	}

	/// <summary>
	/// dir 0 is a cell's top edge and 1 its left edge, as GetFence reads them; hp must be
	/// 1..MAX_HP_FENCE. No layer check is made, and the fence attaches to the cell through
	/// SetFence.
	/// </summary>
	public Fence CreateFence (GridPosMap pos, int dir, int hp)
	{
		if (dir < 0 || dir > 1 || hp < 1 || hp > Const.MAX_HP_FENCE) {
			return null;
		}
		GameObject gameObject = UnityEngine.Object.Instantiate (m_prefabFence, base.transform, true);
		if (gameObject) {
			FixObjectOffset (gameObject, pos);
			Fence fence = gameObject.GetComponent<Fence> ();
			GridData gridData = m_grids [pos.x, pos.y];
			fence.FadeIn (6);
			fence.SetSubType (-1);
			fence.Init (gridData, dir, hp);
			gridData.SetFence (fence, dir);
			return fence;
		}
		return null;
	}

	/// <summary>
	/// Goals use their own layer and are moved the same distance up from the cell for GOL0, or down
	/// and turned 180 degrees for GOL4.
	/// </summary>
	public Goal CreateGoal (GridPosMap pos, bool up)
	{
		if (!IsGridEmpty (Const.LAYER_GOAL, pos)) {
			return null;
		}
		GameObject gameObject = UnityEngine.Object.Instantiate (m_prefabGoal, base.transform, true);
		if (gameObject) {
			Goal goal = gameObject.GetComponent<Goal> ();
			goal.FadeIn (6);
			m_grids [pos.x, pos.y].SetStuff (Const.LAYER_GOAL, goal);
			FixObjectOffset (gameObject, pos);
			if (up) {
				goal.transform.position = new Vector3 (goal.transform.position.x, goal.transform.position.y + 0.97279996f, goal.transform.position.z);
			}
			else {
				goal.transform.position = new Vector3 (goal.transform.position.x, goal.transform.position.y - 0.97279996f, goal.transform.position.z);
				goal.SetDegree (180f);
			}
			return goal;
		}
		return null;
	}

	public Goal CreateGoal (GridPosView pos, bool up)
	{
		GridPosMap mapPos = GridPosViewToMap (pos);
		return CreateGoal (mapPos, up);
	}

	/// <summary>
	/// Created only where the cell accepts grass; grass has its own layer, so a piece can share the
	/// cell.
	/// </summary>
	public Grass CreateGrass (GridPosMap pos)
	{
		GridData posData = GetPosData (pos);
		if (posData != null && posData.CanGrassFall ()) {
			GameObject gameObject = UnityEngine.Object.Instantiate (m_prefabGrass, base.transform, true);
			if (gameObject) {
				Grass grass = gameObject.GetComponent<Grass> ();
				grass.FadeIn (6);
				m_grids [pos.x, pos.y].SetStuff (Const.LAYER_GRASS, grass);
				FixObjectOffset (gameObject, pos);
				return grass;
			}
		}
		return null;
	}

	/// <summary>
	/// Background tile shaded by map parity; even cells are darker and more transparent.
	/// </summary>
	public GameObject CreateGrid (GridPosMap pos)
	{
		if (!IsGridPosValid (pos)) {
			return null;
		}
		GameObject gameObject = UnityEngine.Object.Instantiate (m_prefabGrid, base.transform, true);
		Renderer gridRenderer = gameObject.GetComponent<Renderer> ();
		if (IsGridEven (pos)) {
			gridRenderer.material.color = new Color (0.35f, 0.35f, 0.35f, 0.4f);
		}
		else {
			gridRenderer.material.color = new Color (0.45f, 0.45f, 0.45f, 0.5f);
		}
		FixObjectOffset (gameObject, pos);
		return gameObject;
	}

	public StuffHP CreateIce (GridPosMap pos, int hp)
	{
		return CreateStuffHP (m_prefabIce, Const.LAYER_ICE, pos, hp);
	}

	public Iron CreateIron (GridPosMap pos)
	{
		if (!IsGridEmpty (Const.LAYER_CHESS, pos)) {
			return null;
		}
		GameObject gameObject = UnityEngine.Object.Instantiate (m_prefabIron, base.transform, true);
		if (gameObject) {
			Iron iron = gameObject.GetComponent<Iron> ();
			iron.FadeIn (6);
			m_grids [pos.x, pos.y].SetStuff (Const.LAYER_CHESS, iron);
			FixObjectOffset (gameObject, pos);
			return iron;
		}
		return null;
	}

	public StuffHP CreateJelly (GridPosMap pos, int hp)
	{
		return CreateStuffHP (m_prefabJelly, Const.LAYER_JELLY, pos, hp);
	}

	/// <summary>
	/// The kitty is placed and initialised but not entered into any grid layer here.
	/// </summary>
	public Kitty CreateKitty (GridPosMap pos, string name, int dir, int w, int h)
	{
		if (!IsGridPosValid (pos)) {
			return null;
		}
		GameObject gameObject = UnityEngine.Object.Instantiate (m_prefabKitty, base.transform, true);
		if (gameObject) {
			FixObjectOffset (gameObject, pos);
			Kitty kitty = gameObject.GetComponent<Kitty> ();
			kitty.InitData (name, dir, w, h);
			kitty.FadeIn (30);
			kitty.m_map = this;
			return kitty;
		}
		return null;
	}

	/// <summary>
	/// maxEP is clamped to 1..MAX_EP_LASER first and EP to 0..maxEP, so maxEP 0 with EP 5 becomes 1
	/// and 1.
	/// </summary>
	public Laser CreateLaser (GridPosMap pos, GridDir dir, int EP, int maxEP, int rotate)
	{
		if (!IsGridEmpty (Const.LAYER_CHESS, pos)) {
			return null;
		}
		if (maxEP < 1) {
			maxEP = 1;
		}
		if (maxEP > Const.MAX_EP_LASER) {
			maxEP = Const.MAX_EP_LASER;
		}
		if (EP < 0) {
			EP = 0;
		}
		if (EP > maxEP) {
			EP = maxEP;
		}
		GameObject gameObject = UnityEngine.Object.Instantiate (m_prefabLaser, base.transform, true);
		if (gameObject) {
			Laser laser = gameObject.GetComponent<Laser> ();
			laser.InitLaser (dir, rotate, EP, maxEP);
			m_grids [pos.x, pos.y].SetStuff (Const.LAYER_CHESS, laser);
			FixObjectOffset (gameObject, pos);
			return laser;
		}
		return null;
	}

	/// <summary>
	/// hp must be 0..9 and the chess layer empty.
	/// </summary>
	public Stuff CreatePenguin (GridPosMap pos, int hp)
	{
		if (hp < 0 || hp > 9 || !IsGridEmpty (Const.LAYER_CHESS, pos)) {
			return null;
		}
		GameObject gameObject = UnityEngine.Object.Instantiate (m_prefabPenguin, base.transform, true);
		if (gameObject) {
			Penguin penguin = gameObject.GetComponent<Penguin> ();
			penguin.FadeIn (6);
			penguin.InitData (hp);
			m_grids [pos.x, pos.y].SetStuff (Const.LAYER_CHESS, penguin);
			FixObjectOffset (gameObject, pos);
			return penguin;
		}
		return null;
	}

	/// <summary>
	/// Placed only on an enabled cell whose SetPortal accepts it.
	/// </summary>
	public PortalFloorIN CreatePortalFloorIN (GridPosMap pos)
	{
		if (IsGridEnable (pos)) {
			GameObject gameObject = UnityEngine.Object.Instantiate (m_prefabPortalIN, base.transform, true);
			if (gameObject) {
				PortalFloorIN portal = gameObject.GetComponent<PortalFloorIN> ();
				if (m_grids [pos.x, pos.y].SetPortal (portal)) {
					FixObjectOffset (gameObject, pos);
					return portal;
				}
			}
		}
		return null;
	}

	public PortalFloorOUT CreatePortalFloorOUT (GridPosMap pos)
	{
		if (IsGridEnable (pos)) {
			GameObject gameObject = UnityEngine.Object.Instantiate (m_prefabPortalOUT, base.transform, true);
			if (gameObject) {
				PortalFloorOUT portal = gameObject.GetComponent<PortalFloorOUT> ();
				if (m_grids [pos.x, pos.y].SetPortal (portal)) {
					FixObjectOffset (gameObject, pos);
					return portal;
				}
			}
		}
		return null;
	}

	public PortalFloorIN CreatePortalWallIN (GridPosMap pos, GridDir dir)
	{
		PortalFloorIN portalFloorIN = CreatePortalFloorIN (pos);
		FixDir (portalFloorIN, dir);
		return null;
	}

	public PortalFloorOUT CreatePortalWallOUT (GridPosMap pos, GridDir dir)
	{
		PortalFloorOUT portalFloorOUT = CreatePortalFloorOUT (pos);
		FixDir (portalFloorOUT, dir);
		return null;
	}

	public void CreatePortalTransIN (GridPosMap pos, GridDir dir)
	{
		if (IsGridEnable (pos)) {
			GameObject gameObject = UnityEngine.Object.Instantiate (m_prefabRingIN, base.transform, true);
			if (gameObject) {
				PortalFloorIN portal = gameObject.GetComponent<PortalFloorIN> ();
				if (m_grids [pos.x, pos.y].SetPortal (portal)) {
					FixObjectOffset (gameObject, pos);
					FixDir (portal, dir);
				}
			}
		}
	}

	public void CreatePortalTransOUT (GridPosMap pos, GridDir dir)
	{
		if (!IsGridEnable (pos)) {
			return;
		}
		GameObject gameObject = UnityEngine.Object.Instantiate (m_prefabRingOUT, base.transform, true);
		if (gameObject) {
			PortalFloorOUT portal = gameObject.GetComponent<PortalFloorOUT> ();
			if (m_grids [pos.x, pos.y].SetPortal (portal)) {
				FixObjectOffset (gameObject, pos);
				FixDir (portal, dir);
			}
		}
	}

	/// <summary>
	/// Tilts a portal 75 degrees toward the given edge and moves it 0.768 units that way; diagonal
	/// directions leave it unchanged.
	/// </summary>
	private void FixDir (PortalBase portal, GridDir dir)
	{
		if (portal) {
			switch (dir) {
			case GridDir.up:
				portal.transform.Rotate (-75f, 0f, 0f);
				portal.transform.position = new Vector3 (portal.transform.position.x, portal.transform.position.y + 0.768f, portal.transform.position.z);
				break;
			case GridDir.down:
				portal.transform.Rotate (75f, 0f, 0f);
				portal.transform.position = new Vector3 (portal.transform.position.x, portal.transform.position.y - 0.768f, portal.transform.position.z);
				break;
			case GridDir.left:
				portal.transform.Rotate (0f, -75f, 0f);
				portal.transform.position = new Vector3 (portal.transform.position.x - 0.768f, portal.transform.position.y, portal.transform.position.z);
				break;
			case GridDir.right:
				portal.transform.Rotate (0f, 75f, 0f);
				portal.transform.position = new Vector3 (portal.transform.position.x + 0.768f, portal.transform.position.y, portal.transform.position.z);
				break;
			}
		}
	}

	public Stuff CreateRedPenguin (GridPosMap pos)
	{
		if (!IsGridEmpty (Const.LAYER_CHESS, pos)) {
			return null;
		}
		GameObject gameObject = UnityEngine.Object.Instantiate (m_prefabRedPenguin, base.transform, true);
		if (gameObject) {
			RedPenguin redPenguin = gameObject.GetComponent<RedPenguin> ();
			redPenguin.FadeIn (6);
			m_grids [pos.x, pos.y].SetStuff (Const.LAYER_CHESS, redPenguin);
			FixObjectOffset (gameObject, pos);
			return redPenguin;
		}
		return null;
	}

	public Rock CreateRock (GridPosMap pos)
	{
		if (!IsGridEmpty (Const.LAYER_CHESS, pos)) {
			return null;
		}
		GameObject gameObject = UnityEngine.Object.Instantiate (m_prefabRock, base.transform, true);
		if (gameObject) {
			Rock rock = gameObject.GetComponent<Rock> ();
			rock.FadeIn (6);
			m_grids [pos.x, pos.y].SetStuff (Const.LAYER_CHESS, rock);
			FixObjectOffset (gameObject, pos);
			return rock;
		}
		return null;
	}

	/// <summary>
	/// hp picks prefab hp - 1 and the max HP is the prefab count. Example with three prefabs: hp 2
	/// uses the second prefab with max 3, while hp 0 or 4 gives null.
	/// </summary>
	public StuffHP CreateStuffHP (GameObject[] prefabs, int layer, GridPosMap pos, int hp)
	{
		if (hp < 1 || hp > prefabs.Length || !IsGridEmpty (layer, pos)) {
			return null;
		}
		GameObject gameObject = UnityEngine.Object.Instantiate (prefabs [hp - 1], base.transform, true);
		if (gameObject) {
			StuffHP stuff = gameObject.GetComponent<StuffHP> ();
			stuff.FadeIn (6);
			stuff.SetSubType (-1);
			stuff.SetHP (hp);
			stuff.SetMaxHP (prefabs.Length);
			m_grids [pos.x, pos.y].SetStuff (layer, stuff);
			FixObjectOffset (gameObject, pos);
			return stuff;
		}
		return null;
	}

	/// <summary>
	/// No cell check is made; the UFO is initialised with the map and the map cell.
	/// </summary>
	public ItemUFO CreateUFO (GridPosMap pos)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate (m_prefabUFO, base.transform, true);
		if (gameObject) {
			ItemUFO ufo = gameObject.GetComponent<ItemUFO> ();
			if (ufo) {
				ufo.InitUFO (this, pos);
			}
			return ufo;
		}
		return null;
	}
}
