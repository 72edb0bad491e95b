/*
 * Runs the title screen. Each frame it sways a layered background on sine waves, then steps
 * m_state through the music fade-in (0), logo fade (1), start-text fade (2) and ready (3); a tap
 * before state 3 jumps straight to ready. In ready, a tap on the start text, or the music no
 * longer playing, calls ClickOK. ClickOK either opens the login dialog or goes to state 8, which
 * starts the fade-out. Login runs as a guest, through a chain of Facebook Graph callbacks, or
 * through Google Play authentication, and each path ends in StartGame. Clicks go first to
 * PopupInput, which swallows them while any dialog is up; when the fade-out ends, the login is
 * saved and the next scene loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using Facebook.MiniJSON;

using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi.SavedGame;

/// <summary>
/// TITLE
/// </summary>
public class GameTitle : GameScene
{
	[Space(10)]
	public Camera				m_camera;

	public GameObject			m_bg;
	public GameObject			m_galaxy;
	public GameObject			m_logo;
	public GameObject			m_start;

	[Space(10)]
	public AudioSource			m_audioStart;
	public AudioSource			m_music;

	/// <summary>
	/// Filled in Awake by child index under m_bg and under the sand object, so the scene hierarchy
	/// must keep that child order.
	/// </summary>
	private GameObject			m_rocket;
	private GameObject			m_ocean;
	private GameObject			m_smallTree;
	private GameObject			m_tree;
	private GameObject			m_sand;
	private GameObject			m_animal1;
	private GameObject			m_animal2;
	private GameObject			m_animal3;
	private GameObject			m_animal4;
	private GameObject			m_animal5;

	/// <summary>
	/// 0 music fade-in, 1 logo fade, 2 start fade, 3 ready, 8 start requested, 9 ending; m_count
	/// counts frames within the current state and is reset on each change.
	/// </summary>
	private int					m_state;
	private int					m_count;
	/// <summary>
	/// Incremented once per frame; m_offset drives every sine used for the background sway.
	/// </summary>
	private int					m_offset;
	private int					m_scale;

	/// <summary>
	/// Static, so it outlives scene reloads; reset to 0 when a Facebook login begins, raised by one
	/// in each DoHandleResultFB call, and set to 4 on logout.
	/// </summary>
	private static int			m_facebookLoadGraph = 0;
	/// <summary>
	/// Profile picture from the /me/picture call, kept only when that call had no error;
	/// SaveLoginFile stores it as the icon.
	/// </summary>
	private static Texture2D	m_facebookTexture = null;

	/// <summary>
	/// Static guard so PlayGamesPlatform.Activate runs at most once per app run.
	/// </summary>
	private static bool			m_googlePlayInitReady = false;

	public Text					m_textWelcome = null;
	public Text					m_textName = null;
	public Text					m_textDebug1 = null;
	public Text					m_textDebug2 = null;

	[Space(10)]
	public GameObject			m_option;
	public GameObject			m_cardIcon;
	public Text					m_cardText;
	public Text					m_cardFrom;


	[Space(10)]
	public GameObject			m_logIn;
	public GameObject			m_logOut;
	public GameObject			m_logging;
	public GameObject			m_logFail;

	/// <summary>
	/// True while a login request is in flight; UpdatePopup closes the logging dialog as soon as it
	/// turns false.
	/// </summary>
	private bool				m_bIsLogging = false;
	/// <summary>
	/// While true, PopupInput consumes every click, so OnClick never reaches the start and option
	/// buttons.
	/// </summary>
	private bool				m_bPopup = false;

	/// <summary>
	/// One-shot flag so that the automatic ClickOK in the ready state fires only once.
	/// </summary>
	private bool				m_auto = true;

	private void Awake()
	{
		// OBJECT
		m_rocket =		m_bg.transform.GetChild( 0 ).gameObject;
		m_ocean =		m_bg.transform.GetChild( 1 ).gameObject;
		m_smallTree =	m_bg.transform.GetChild( 2 ).gameObject;
		m_tree =		m_bg.transform.GetChild( 3 ).gameObject;
		m_sand =		m_bg.transform.GetChild( 4 ).gameObject;
		m_animal1 =		m_sand.transform.GetChild( 0 ).gameObject;
		m_animal2 =		m_sand.transform.GetChild( 1 ).gameObject;
		m_animal3 =		m_sand.transform.GetChild( 2 ).gameObject;
		m_animal4 =		m_sand.transform.GetChild( 3 ).gameObject;
		m_animal5 =		m_sand.transform.GetChild( 4 ).gameObject;

		// INIT ALPHA
		GameSupport.SetColorTree( m_logo, new Color( 1, 1, 1, 0 ) );
		GameSupport.SetColorTree( m_start, new Color( 1, 1, 1, 0 ) );
		// Starts silent so state 0 can raise the volume frame by frame.
		m_music.volume = 0.0f;

		// INIT DATA
		try
		{
			// Failures while loading are swallowed, leaving whatever Login already holds;
			// InitOption below reads that state, so loading must come first.
			Login.Load();
			Login.LoadIcon();
		}
		catch
		{
		}

		// An empty name clears both the welcome line and the debug line.
		SetLoginText( String.Empty );

		InitOption();
		InitShade();
		InitPopup();
	}

	// Use this for initialization
	void Start()
	{
		GameSupport.Fade( FadeStyle.fade_in, 45, Color.black, this, "START" );
	}
	
	// Update is called once per frame
	void Update()
	{
		++m_offset;
		++m_scale;

		// OFFSET
		float OFFSET = Mathf.Sin( m_offset * 0.008f ) * 1.5f;
		// OFFSET swings between -1.5 and 1.5 with a period of about 785 frames (2π/0.008).
		m_bg.transform.position = new Vector3( OFFSET, m_bg.transform.position.y, 0 );

		// SCALE
		float SCALE = 1.1f - Mathf.Sin( m_offset * 0.004f ) * 0.1f;
		// SCALE stays between 1.0 and 1.2 and moves at half the speed of OFFSET, a period of about
		// 1571 frames.
		m_bg.transform.localScale = new Vector3( SCALE, SCALE, 1 );

		// GALAXY
		m_galaxy.transform.position = new Vector3( -OFFSET, m_galaxy.transform.position.y, 0 );
		// The galaxy moves opposite to the background. The layers below each subtract a different
		// fraction of OFFSET from a fixed base x, so they slide at different speeds.
		m_galaxy.transform.localScale = new Vector3( SCALE, SCALE, 1 );

		// ROCKET
		m_rocket.transform.localPosition = new Vector3( -1.72f - OFFSET * 0.75f, m_rocket.transform.localPosition.y, m_rocket.transform.localPosition.z );

		// OCEAN
		m_ocean.transform.localPosition = new Vector3( -OFFSET * 0.65f, m_ocean.transform.localPosition.y, m_ocean.transform.localPosition.z );

		// SMALL TREE
		m_smallTree.transform.localPosition = new Vector3( -OFFSET * 0.3f, m_smallTree.transform.localPosition.y, m_smallTree.transform.localPosition.z );

		// TREE
		m_tree.transform.localPosition = new Vector3( 4.8f - OFFSET * 0.2f, m_tree.transform.localPosition.y, m_tree.transform.localPosition.z );

		// SAND
		m_sand.transform.localPosition = new Vector3( -OFFSET * 0.1f, m_sand.transform.localPosition.y, m_sand.transform.localPosition.z );


		// ANIMAL
		m_animal1.transform.localPosition = new Vector3( -4.0f - OFFSET * 0.125f, m_animal1.transform.localPosition.y, m_animal1.transform.localPosition.z );
		// For example, at OFFSET 1.5 this animal sits at -0.5 - 0.225 = -0.725.
		m_animal2.transform.localPosition = new Vector3( -0.5f - OFFSET * 0.150f, m_animal2.transform.localPosition.y, m_animal2.transform.localPosition.z );
		m_animal3.transform.localPosition = new Vector3( 2.0f - OFFSET * 0.175f, m_animal3.transform.localPosition.y, m_animal3.transform.localPosition.z );
		m_animal4.transform.localPosition = new Vector3( 4.0f - OFFSET * 0.150f, m_animal4.transform.localPosition.y, m_animal4.transform.localPosition.z );
		m_animal5.transform.localPosition = new Vector3( -OFFSET * 0.075f, m_animal5.transform.localPosition.y, m_animal5.transform.localPosition.z );


		// UPDATE STATE
		switch ( m_state )
		{
		// PLAY SOUND
		case 0:
			// Volume rises 0.01 per frame and hits the 0.5 cap after 50 frames; the state itself
			// ends on frame 111.
			m_music.volume += 0.01f;
			if ( m_music.volume > 0.5f ) m_music.volume = 0.5f;
			if ( ++m_count > 110 )
			{
				m_state = 1;
				m_count = 0;
			}
			break;

		// FADE LOGO
		case 1:
			// Alpha rises as m_count/90; on the switching frame no alpha is set, so the last value
			// written is 90/90 = 1.
			if ( ++m_count > 90 )
			{
				m_state = 2;
				m_count = 0;
			}
			else
			{
				GameSupport.SetColorTree( m_logo, new Color( 1, 1, 1, m_count / 90.0f ) );
			}
			break;

		// FADE START
		case 2:
			// Same as the logo fade, over 60 frames.
			if ( ++m_count > 60 )
			{
				m_state = 3;
				m_count = 0;
			}
			else
			{
				GameSupport.SetColorTree( m_start, new Color( 1, 1, 1, m_count / 60.0f ) );
			}
			break;

		// READY
		case 3:
			// This fires once the music is no longer playing; clearing m_auto keeps it from firing
			// again on later frames.
			if ( !m_music.isPlaying && m_auto )
			{
				m_auto = false;
				ClickOK();
			}

			// The start text dims while the shade is shown: a value of 1 gives alpha 0.25 and 0.5
			// gives 0.625.
			float val = GetShadeValue();
			if ( val > 0.01f )
			{
				GameSupport.SetColorTree( m_start, new Color( 1, 1, 1, ( 1 - val ) * 0.75f + 0.25f ) );
			}
			break;

		// START
		case 8:
			// Runs for one frame only: it closes any dialog and starts the 90-frame fade whose
			// "END" is handled in OnFadeOver.
			ClosePopup();
			m_state = 9;
			m_count = 0;
			GameSupport.Fade( FadeStyle.fade_out, 90, Color.black, this, "END" );
			break;

		// END
		case 9:
			// BGM
			m_music.volume -= 0.01f;
			if ( m_music.volume < 0 ) m_music.volume = 0f;
			// TEXT
			float SCALE2 = 1.0f + m_count++ * 0.03f; 
			// m_count is post-incremented, so the first scale is 1.0, growing by 0.03 per frame.
			// The text alpha reaches 0 at m_count 25 and the logo alpha at about 34.
			m_start.transform.localScale = new Vector3( SCALE2, SCALE2, 1.0f );
			SCALE2 = 1 - m_count * 0.04f;
			if ( SCALE2 < 0.0f ) SCALE2 = 0;
			Color color2 = new Color( 1, 1, 1, SCALE2 );
			GameSupport.SetColorTree( m_start, color2 );
			// LOGO
			SCALE2 = 1 - m_count * 0.03f;
			if ( SCALE2 < 0.0f ) SCALE2 = 0;
			color2.a = SCALE2;
			GameSupport.SetColorTree( m_logo, color2 );
			// BG
			SCALE2 = m_galaxy.transform.position.y * 0.01f;
			// The galaxy y shrinks 1% per frame toward 0, and the background drops by 1% of the
			// galaxy's previous y, so both drift in step.
			m_galaxy.transform.position = new Vector3( m_galaxy.transform.position.x, m_galaxy.transform.position.y * 0.99f, 0 );
			m_bg.transform.position = new Vector3( m_bg.transform.position.x, m_bg.transform.position.y - SCALE2, 0 );
			// Returning here skips the shade, popup and input updates, so no clicks are handled
			// during the ending.
			return;
		}

		UpdateShade();
		UpdatePopup();

		UpdateInput();
	}

	private void StartGame()
	{
		// TO ANIM
		m_state = 8;

		// Only sets the state; the next Update performs the state-8 fade.
		SetLoginText( Login.m_name );
	}

	// FADE
	public override void OnFadeOver( string id )
	{
		switch ( id )
		{
		case "START":
			break;
		case "END":
			// The icon and friends are saved and Login is persisted before the scene load, then
			// the login is reported.
			SaveLoginFile();
			Login.Save();
			GameSupport.LoadNextScene();
			// REPORT
			if( MyGameDataAnalysis._Instance != null )
			{
				MyGameDataAnalysis._Instance.ReportLogin();
			}
			break;
		}
	}


	// FACEBOOK
	private static bool m_fackbookInitReady = false;

	private void LoginFacebook()
	{
		// Clears the progress counter and any earlier picture so a failed attempt leaves no stale
		// texture.
		m_bIsLogging = true;

		m_facebookLoadGraph = 0;
		m_facebookTexture = null;

		InitFacebook();
	}

	private void LogoutFacebook()
	{
		m_facebookLoadGraph = 4;
		// FB.LogOut is called only once initialization has been requested.
		if ( m_fackbookInitReady ) FB.LogOut();
	}

	private void InitFacebook()
	{
		// The flag is static and set before FB.Init, so init is requested at most once per app
		// run; a later attempt goes straight on to the login.
		if ( m_fackbookInitReady )
		{
			OnInitCompleteFB();
			return;
		}
		m_fackbookInitReady = true;

		FB.Init( this.OnInitCompleteFB, this.OnHideUnityFB, null );
	}

	private void OnInitCompleteFB()
	{
		if ( FB.IsInitialized )
		{
			// Any existing session is logged out before read permissions are requested; if logging
			// was cancelled meanwhile, no login prompt is shown.
			FB.LogOut();
			if( m_bIsLogging )
			{
				FB.LogInWithReadPermissions( new List<string>() { "public_profile", "email", "user_friends" }, this.HandleLoginResultFB );
			}
		}
		else
		{
			// Initialization failed: the logging dialog closes through the cleared flag and the
			// failure dialog opens.
			m_bIsLogging = false;
			PopupLogFail();
		}
	}

	private void OnHideUnityFB( bool isGameShown )
	{
	}

	private void HandleLoginResultFB( IResult result )
	{
		m_textDebug1.text = "LOGIN";

		DoHandleResultFB( result );

		// Login.m_type becomes Facebook only when DoHandleResultFB found a non-empty id; otherwise
		// the chain stops with the failure dialog.
		if ( Login.m_type == Login.LOGIN_FACEBOOK )
		{
			FB.API( "/me", HttpMethod.GET, this.ProfileMeCallbackFB );
		}
		else
		{
			m_bIsLogging = false;
			PopupLogFail();
		}
	}

	private void ProfileMeCallbackFB( IGraphResult result )
	{
		m_textDebug1.text = "DOWNLOAD";

		DoHandleResultFB( result );

		// Each Graph callback starts the next call: /me, then /me/picture, then /me/friends, then
		// StartGame. Errors in the later steps do not stop the chain.
		FB.API( "/me/picture", Facebook.Unity.HttpMethod.GET, this.ProfilePhotoCallbackFB );
	}

	private void ProfilePhotoCallbackFB( IGraphResult result )
	{
		m_textDebug1.text = "DOWNLOAD PICTURE";

		DoHandleResultFB( result );

		if ( string.IsNullOrEmpty( result.Error ) )
		{
			m_facebookTexture = result.Texture;
		}

		FB.API( "/me/friends", Facebook.Unity.HttpMethod.GET, this.ProfileFriendsCallbackFB );
	}
	
	private void ProfileFriendsCallbackFB( IGraphResult result )
	{
		m_textDebug1.text = "SEARCH FRIENDS";

		DoHandleResultFB( result );

		// Clearing the flag lets UpdatePopup close the logging dialog.
		m_bIsLogging = false;
		StartGame();
	}

	private void DoHandleResultFB( IResult result )
	{
		// Counted even when the result is null or empty.
		m_facebookLoadGraph++;

		if ( null == result || string.IsNullOrEmpty( result.RawResult ) )
		{
			return;
		}

		m_textDebug2.text = result.RawResult;

		if ( string.IsNullOrEmpty( result.Error ) && !result.Cancelled )
		{
			try
			{
				// Any parse or cast failure is swallowed by the catch; id, name and friends are
				// each optional keys.
				Dictionary<string, object> dic = Json.Deserialize( result.RawResult ) as Dictionary<string, object>;
				if ( dic.ContainsKey( "user_id" ) )
				{
					Login.SetID( (string)dic[ "user_id" ] );
				}
				if ( dic.ContainsKey( "name" ) )
				{
					Login.SetName( (string)dic[ "name" ] );
				}
				object obj;
				List<object> friends = new List<object>();
				if( dic.TryGetValue( "friends", out obj ) )
				{
					// Friends are read from {"friends":{"data":[...]}}. When that key is absent,
					// an empty list is saved, replacing any list saved before.
					friends = (List<object>)(((Dictionary<string, object>)obj)[ "data" ]);
				}
				Login.SaveFriends( friends );
			}
			catch
			{
			}

			// A successful, uncancelled result with a non-empty Login.m_id marks the login as
			// Facebook.
			if ( !string.IsNullOrEmpty( Login.m_id ) )
			{
				Login.m_type = Login.LOGIN_FACEBOOK;
			}
		}
	}


	// GooglePlay
	private void LoginGooglePLay()
	{
		InitGooglePlay();

		// Authentication starts only when the local user is not already authenticated.
		if ( !Social.localUser.authenticated )
		{
			m_bIsLogging = true;

			// loging in
			m_textDebug1.text = "LOGIN";
			Social.localUser.Authenticate( ( bool success ) =>
			{
				// The flag is cleared first so the logging dialog closes on success and on failure
				// alike.
				m_bIsLogging = false;
				if ( success )
				{
					Login.SetID( Social.localUser.id );
					Login.SetName( Social.localUser.userName );

					if ( !string.IsNullOrEmpty( Login.m_id ) )
					{
						// The type is set only for a non-empty id, the same rule as for Facebook.
						Login.m_type = Login.LOGIN_GOOGLEPLAY;
					}

					SaveLoginFile();

					StartGame();
				}
				else
				{
					PopupLogFail();
				}
			} );
		}
	}

	private void LogoutGooglePlay()
	{
		// Activation must come first so that Social.Active is the PlayGamesPlatform the cast
		// expects.
		InitGooglePlay();
	
		( (PlayGamesPlatform)Social.Active ).SignOut();
	}
	
	private void InitGooglePlay()
	{
		if ( m_googlePlayInitReady )
		{
			return;
		}
		m_googlePlayInitReady = true;

		PlayGamesPlatform.Activate();
	}



	private void UpdateInput()
	{
		for ( int i = 0; i < Input.touchCount; ++i )
		{
			Touch touchData = Input.GetTouch( i );
			// TAP ON
			if( touchData.phase == TouchPhase.Began )
			{
				// The first began touch wins; the mouse is checked only when no touch began this
				// frame.
				OnClick( touchData.position.x, touchData.position.y );
				return;
			}
		}

		if ( Input.GetMouseButtonDown( 0 ) )
		{
			OnClick( Input.mousePosition.x, Input.mousePosition.y );
		}

	}


	private void OnClick( float posX, float posY )
	{
		// POPUP
		if ( PopupInput( posX, posY ) )
		{
			// Clicks handled by an open dialog go no further.
			return;
		}

		// NOT ACTIVE
		if ( m_state == 9 )
		{
			// do nothing
			return;
		}

		// TAP ON EVERYWHERE
		if ( m_state < 3 )
		{
			// Skips the intro fades by forcing full opacity and jumping to ready.
			GameSupport.SetColorTree( m_logo, Color.white );
			GameSupport.SetColorTree( m_start, Color.white );
			m_state = 3;
			return;
		}

		// POS
		Vector3 pos = m_camera.ScreenToWorldPoint( new Vector3( posX, posY, 0 ) );

		// START OR END
		float SQ;
		float SY;
		SQ = pos.x - m_start.transform.position.x;
		SY = pos.y - m_start.transform.position.y;
		// A squared distance under 1.4 is a radius of about 1.18 world units around the start
		// text.
		if ( SQ * SQ + SY * SY < 1.4f )
		{
			m_audioStart.Play();

			ClickOK();
		}

		// OPTION
		if ( m_option.activeSelf )
		{
			SQ = pos.x - m_option.transform.position.x;
			SY = pos.y - m_option.transform.position.y;
			// Radius 1 world unit.
			if( SQ * SQ + SY * SY < 1.0f )
			{
				PopupLogOut();
			}
		}
	}

	private void ClickOK()
	{
		// Without a saved login, the login dialog opens; otherwise the game starts directly.
		if ( !Login.IsAlreadyLogin() )
		{
			PopupLogIn();
		}
		else
		{
			StartGame();
		}
	}

	private void LoginGuset()
	{
		Login.m_type = Login.LOGIN_GUEST;
		// The guest login needs no request, so the game starts at once.
		Login.m_name = "GUEST PLAYER";
		StartGame();
	}


	private void LoginOut()
	{
		// The provider session is closed before Login is cleared, since the branch reads
		// Login.m_type.
		if ( Login.m_type == Login.LOGIN_FACEBOOK )
		{
			LogoutFacebook();
		}
		else if ( Login.m_type == Login.LOGIN_GOOGLEPLAY )
		{
			LogoutGooglePlay();
		}

		// Cleared, persisted, then the option card is refreshed, which also hides the option
		// button.
		Login.Logout();
		Login.Save();

		// INIT OPTION
		InitOption();

		// REPORT LOGOUT
		if ( MyGameDataAnalysis._Instance != null )
		{
			MyGameDataAnalysis._Instance.ReportLogin();
		}
	}

	private void SetLoginText( string text )
	{
		if ( string.IsNullOrEmpty( text ) )
		{
			m_textWelcome.text = string.Empty;
			m_textDebug1.text = string.Empty;
		}
		else
		{
			m_textWelcome.text = "WELCOME";
		}
		m_textName.text = text;
	}


	private void SaveLoginFile()
	{
		// The Facebook icon is saved only if the picture downloaded. The Google icon and friends
		// are saved only while still authenticated.
		if ( Login.m_type == Login.LOGIN_FACEBOOK ) // FACEBOOK
		{
			if ( m_facebookTexture != null )
			{
				Login.SaveIcon( m_facebookTexture );
			}
		}
		else if ( Login.m_type == Login.LOGIN_GOOGLEPLAY ) // GOOGLE PLAY
		{
			if ( Social.localUser.authenticated )
			{
				Login.SaveIcon( Social.localUser.image );
				Login.SaveFriends( Social.localUser.friends );
			}
		}
	}


	// OPTION
	private void InitOption()
	{
		// RIGHT
		Vector2 POS_LEFT = m_camera.ScreenToWorldPoint( new Vector3( 0, 0 ) );
		// Places the option button so its distance from the left screen edge equals its height
		// above the bottom edge; for example, a left edge of -5, a bottom of -3 and a y of -2 give
		// x = -4.
		float RIGHT = POS_LEFT.x + m_option.transform.position.y - POS_LEFT.y;
		m_option.transform.position = new Vector3( RIGHT, m_option.transform.position.y, m_option.transform.position.z );
		// ACTIVE
		m_option.SetActive( Login.IsAlreadyLogin() );

		// The card shows the saved icon, the name and a provider label; a guest or empty type gets
		// an empty label.
		GameSupport.SetSprite( m_cardIcon, Login.m_icon );
		m_cardText.text = Login.m_name;
		switch ( Login.m_type )
		{
		case Login.LOGIN_FACEBOOK: m_cardFrom.text = "FACEBOOK"; break;
		case Login.LOGIN_GOOGLEPLAY: m_cardFrom.text = "GOOGLE PLAY"; break;
		default: m_cardFrom.text = string.Empty; break;
		}
	}

	private void InitPopup()
	{
		// Every Popup method calls this before showing its own dialog, so at most one dialog is
		// visible.
		m_logIn.SetActive( false );
		m_logOut.SetActive( false );
		m_logging.SetActive( false );
		m_logFail.SetActive( false );
		m_textDebug1.text = string.Empty;
	}

	private void PopupLogIn()
	{
		m_bPopup = true;
		SetShade( true );
		InitPopup();
		m_logIn.SetActive( true );
	}
	
	private void PopupLogOut()
	{
		m_bPopup = true;
		SetShade( true );
		InitPopup();
		m_logOut.SetActive( true );
	}

	private void PopupLogging()
	{
		m_bPopup = true;
		// Also sets the in-flight flag, so UpdatePopup keeps this dialog open until the login code
		// clears it.
		m_bIsLogging = true;
		SetShade( true );
		InitPopup();
		m_logging.SetActive( true );
	}

	private void PopupLogFail()
	{
		m_bPopup = true;
		SetShade( true );
		InitPopup();
		m_logFail.SetActive( true );
	}

	private void ClosePopup()
	{
		m_bPopup = false;
		SetShade( false );
		InitPopup();
	}

	private void UpdatePopup()
	{
		// The logging dialog closes once the flag clears; its first child spins 0.75 degrees per
		// frame, one turn per 480 frames.
		if ( m_logging.activeSelf )
		{
			if( !m_bIsLogging )
			{
				ClosePopup();
			}
			
			// This rotation still runs on the frame the dialog closes.
			Transform card = m_logging.transform.GetChild( 0 );
			card.Rotate( 0f, 0f, -0.75f );
		}
	}

	private bool PopupInput( float posX, float posY )
	{
		if ( !m_bPopup )
		{
			// With no dialog up, OnClick goes on to its own hit tests.
			return false;
		}

		// POS
		Vector3 pos = m_camera.ScreenToWorldPoint( new Vector3( posX, posY, 0 ) );

		// IN DIALOG
		if ( m_bPopup )
		{
			// One box of 8.3 by 7.9 around m_logIn's position serves every dialog. A click outside
			// it closes the dialog unless the logging dialog is shown, and the click is consumed
			// either way.
			if ( pos.x > m_logIn.transform.position.x + 4.15f ||
				 pos.x < m_logIn.transform.position.x - 4.15f ||
				 pos.y > m_logIn.transform.position.y + 3.95f ||
				 pos.y < m_logIn.transform.position.y - 3.95f )
			{
				// CLOSE DIALOG
				if ( !m_logging.activeSelf )
				{
					ClosePopup();
				}
				return true;
			}
		}

		// LOGIN BUTTON
		if ( m_logIn.activeSelf )
		{
			// Children 0 to 2 map to OnClickLogin 1 to 3; each hit box is 6.3 by 1.56 world units.
			for ( int i = 0; i < 3; ++i )
			{
				GameObject GO = m_logIn.transform.GetChild( i ).gameObject;
				if ( pos.x > GO.transform.position.x - 3.15f &&
					 pos.x < GO.transform.position.x + 3.15f &&
					 pos.y > GO.transform.position.y - 0.78f &&
					 pos.y < GO.transform.position.y + 0.78f )
				{
					OnClickLogin( i + 1 );
					break;
				}
			}
		}

		// LOGOUT
		if ( m_logOut.activeSelf )
		{
			// YES
			GameObject buttonYES = m_logOut.transform.GetChild( 0 ).gameObject;
			if ( pos.x > buttonYES.transform.position.x - 1.7f &&
				 pos.x < buttonYES.transform.position.x + 1.7f &&
				 pos.y > buttonYES.transform.position.y - 0.77f &&
				 pos.y < buttonYES.transform.position.y + 0.77f )
			{
				// The dialog is closed before logout so InitOption sees the cleared login.
				ClosePopup();
				LoginOut();
				return true;
			}

			// NO
			GameObject buttonNO = m_logOut.transform.GetChild( 1 ).gameObject;
			if ( pos.x > buttonNO.transform.position.x - 1.7f &&
				 pos.x < buttonNO.transform.position.x + 1.7f &&
				 pos.y > buttonNO.transform.position.y - 0.77f &&
				 pos.y < buttonNO.transform.position.y + 0.77f )
			{
				ClosePopup();
			}
		}

		// LOG FAIL
		if ( m_logFail.activeSelf )
		{
			// BACK
			GameObject Back = m_logFail.transform.GetChild( 0 ).gameObject;
			if ( pos.x > Back.transform.position.x - 1.95f &&
				 pos.x < Back.transform.position.x + 1.95f &&
				 pos.y > Back.transform.position.y - 0.62f &&
				 pos.y < Back.transform.position.y + 0.62f )
			{
				ClosePopup();
			}
		}


		// Any click inside an open dialog is consumed, even one that hits no button.
		return true;
	}
	
	private void OnClickLogin( int index )
	{
		Debug.Log( "CLICK LOGIN BUTTON " + index );

		// 1 guest, 2 Facebook, 3 Google Play; each shows the logging dialog first so it is up
		// before the login begins.
		switch ( index )
		{
		case 1:
			// guest
			PopupLogging();
			LoginGuset();
			break;

		case 2:
			// facebook
			PopupLogging();
			LoginFacebook();
			break;

		case 3:
			// google play
			PopupLogging();
			LoginGooglePLay();
			break;
		}
	}

}
