using UnityEngine;

/// <summary>
/// LOGO
/// </summary>
public class GameLogo : GameScene
{
	private int					m_count;

	// Use this for initialization
	void Start()
	{
		GameSupport.Fade( FadeStyle.fade_in, 90, Color.black, this, "START" );
	}

	// Update is called once per frame
	void Update()
	{
		++m_count;

		// Advances on its own after 90 frames. The count is then pushed far negative, as it is by a
		// tap, so the fade-out is not started again on later frames.
		if ( m_count > 90 )
		{
			OnClick();
			m_count = -10000;
		}
		else if ( m_count > 0 )
		{
			UpdateInput();
		}
	}

	private void UpdateInput()
	{
		// Only the first new touch counts, so one frame starts at most one fade-out from touch.
		for ( int i = 0; i < Input.touchCount; ++i )
		{
			if( Input.GetTouch( i ).phase == TouchPhase.Began )
			{
				OnClick();
				return;
			}
		}

		if ( Input.GetMouseButtonDown( 0 ) )
		{
			OnClick();
		}
	}

	private void OnClick()
	{
		GameSupport.Fade( FadeStyle.fade_out, 50, Color.black, this, "END" );
		m_count = -10000;
	}

	// FADE
	public override void OnFadeOver(string id)
	{
		switch ( id )
		{
		case "START":
			break;
		case "END":
			GameSupport.LoadNextScene();
			break;
		}
	}
}
