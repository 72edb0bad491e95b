/*
 * Places and dresses one planet for a level index. Init sets its position, size and textures from
 * the index, then adds random tints and spin rates, and Update spins the ball and cover children
 * every frame. The child order matters: child 0 holds the ball sprite, child 1 the cover sprite
 * and its mask, child 2 a tank and child 3 a bolt.
 */
using UnityEngine;

public class Planet : MonoBehaviour {
	public Texture2D[] m_textureBall;
	public Texture2D[] m_textureCover;

	private float m_rollBall;
	private float m_rollCover;
	private const float m_freqCover = 2f;
	private const float m_freqScale = 8f;

	void Update() {
		transform.GetChild (0).gameObject.transform.Rotate (0f, 0f, m_rollBall);
		transform.GetChild (1).gameObject.transform.Rotate (0f, 0f, m_rollCover);
	}

	public void Init(GameLevel owner, int index) {
		m_rollBall = Random.Range (-0.05f, +0.05f);
		m_rollCover = Random.Range (-0.05f, +0.05f);

		// Planets alternate sides, at x = -4 for even indices and 4 for odd ones, and climb 6
		// level spans per index, starting at 3.
		transform.position = new Vector3 (
			 (index & 1) == 0 ? -4 : 4,
			(index * 6 + 3f)*Const.LEVEL_SPAN,
			0f );

		// Size is (sin(8 * index) * 0.375 + 1) squared, so it ranges from about 0.39 to 1.89.
		float scale = Mathf.Sin (index * m_freqScale) * 0.375f + 1.0f;
		scale *= scale;
		transform.localScale = new Vector3 (scale, scale, 1.0f);

		SpriteRenderer ball = transform.GetChild (0).transform.GetChild (0).GetComponent<SpriteRenderer>();
		Texture2D ballTexture = m_textureBall [index % m_textureBall.Length];
		ball.sprite = Sprite.Create(	ballTexture, 
										new Rect (0f, 0f, ballTexture.width, ballTexture.height), 
										new Vector2 (0.5f, 0.5f));
		Color ballColor = new Color (
			Random.Range( 0.7f, 1.0f ),
			Random.Range( 0.7f, 1.0f ),
			Random.Range( 0.7f, 1.0f ),
			1.0f);
		ball.material.color = ballColor;
		
		GameObject cover = transform.GetChild (1).gameObject;

		SpriteMask coverMask = cover.transform.GetChild (1).GetComponent<SpriteMask>();

		ball = cover.transform.GetChild (0).GetComponent<SpriteRenderer>();
		ball.material.color = ballColor;
		
		// The cover choice shifts by one each time the ball textures wrap around; with 3 ball
		// textures, index 3 uses cover (3 + 1) % count, so ball and cover pairings vary.
		ballTexture = m_textureCover [(index + index / m_textureBall.Length) % m_textureCover.Length];
		Sprite coverSprite = Sprite.Create(	ballTexture, 
										new Rect (0f, 0f, ballTexture.width, ballTexture.height), 
										new Vector2 (0.5f, 0.5f));
		ball.sprite = coverSprite;
		coverMask.sprite = coverSprite;

		GameObject tank = transform.GetChild(2).gameObject;
		// The tank shows only on planets whose ball texture slot is 2.
		tank.SetActive (index % m_textureBall.Length == 2);
		tank.transform.Rotate( 0f, 0f, Random.Range( -30, 30 ) );
		GameSupport.SetColorTree( tank, ballColor );

		GameObject bolt = transform.GetChild (3).gameObject;
		ballColor.a = Random.Range (0.3f, 1.0f);
		GameSupport.SetColorTree (bolt, ballColor);
	}
}
