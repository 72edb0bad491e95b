/*
 * Lays out one level marker on a winding path and shows whether it can be played, its earned stars
 * and its four-digit number.
 */
using UnityEngine;

/// <summary>
/// 準星星系統
/// </summary>
public class StarLevel : MonoBehaviour
{
	public Sprite m_tinyStar;

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// SETTING BY LEVEL
	/// </summary>
	/// <param name="level"></param>
	public void SetLevel( int level )
	{
		// The marker x is sin(level·π/6)·3.5, repeating every 12 levels (level 3 sits at x 3.5); y
		// climbs by Const.LEVEL_SPAN per level.
		bool canPlay = Level.CanPlayLevel( level );

		// POSITION
		transform.position = new Vector3( Mathf.Sin( level * Mathf.PI / 6 ) * 3.5f, level * Const.LEVEL_SPAN, 0 );

		// COLOR
		GameSupport.SetColor( transform.GetChild( 7 ).gameObject, new Color( 1, 1, 1, canPlay ? 1.0f : 0.25f ) );
		// Children 0 to 2 are the star slots and fade to 0.15 when the level cannot be played.
		for ( int i = 0; i < 3; i++ )
		{
			GameSupport.SetColor( transform.GetChild( i ).gameObject, new Color( 1, 1, 1, canPlay ? 1.0f : 0.15f ) );
		}

		// STAR
		SpriteRenderer sr;
		if ( level < Level.m_levelStar.Length )
		{
			// Only the first m_levelStar[level] slots get the tiny-star sprite.
			for ( int i = 0; i < Level.m_levelStar[level]; i++ )
			{
				sr = transform.GetChild( i ).GetComponent<SpriteRenderer>();
				if ( sr )
				{
					sr.sprite = m_tinyStar;
				}
			}
		}
		
		// NUM
		string numberText = (level+1).ToString(); 
		// Pads to four digits: level 41 shows "0042".
		while ( numberText.Length < 4 )
		{
		    numberText = "0" + numberText;
		}

		for ( int i = 0; i < 4; i++ )
		{
			sr = transform.GetChild( 3 + i ).GetComponent<SpriteRenderer>();
			sr.sprite = GameSupport.GetFontSprite( numberText[i] );
		    sr.material.color = new Color( 1, 1, 1, canPlay ? 0.85f : 0.15f );
		}

		// #IF END
		if ( level < 999 )
		{
			// Below level 999 the leading digit is hidden, and the digits sit at -0.6, -0.3, 0 and
			// 0.3, so the three visible digits are centered.
			transform.GetChild(3).gameObject.SetActive( false );
			for ( int i = 0; i < 4; ++i )
			{
				transform.GetChild(3+i).transform.localPosition = new Vector3( ( i - 2f ) * 0.3f, 0, 0 ); 
			}
		}
	}
}
