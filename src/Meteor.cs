/*
 * Sets up a meteor with a random size, brightness and heading. It keeps the level's meteor count
 * in step with its own lifetime and flickers its alpha on each logic update.
 */
using UnityEngine;

public class Meteor : GalaxyFloat {
	private float m_scale;
	private Color m_color;

	void Start () {
		m_level.m_meteor++;

		MirrorRandom();
		m_degree = 180.0f - m_degree;

		float s = Random.Range (0.5f, 1.0f);
		float bs = Mathf.Sqrt(s);
		m_scale = bs;
		m_color = new Color(
			Random.Range( 0.9f, 1.0f ) * bs,
			Random.Range( 0.9f, 1.0f ) * bs,
			Random.Range( 0.9f, 1.0f ) * bs,
			bs );
		GameSupport.SetColorTree( gameObject, m_color );

		// Scale is s squared (0.25 to 1) and z is 2 minus that scale, so larger meteors sit at a
		// smaller z.
		s *= s;
		transform.localScale = new Vector3( s, s, 1.0f );
		Vector3 p = transform.localPosition;
		p.z = 2.0f - s;
		transform.localPosition = p;

		transform.Rotate( 0.0f, 0.0f, -m_degree );
	}

	void OnDestroy() {
		m_level.m_meteor--;
	}

	public override void UpdateLogic() {
		m_color.a = Random.Range (0.8f, 1.0f) * m_scale;
		GameSupport.SetColorTree( gameObject, m_color );
	}
}
