/*
 * Sets up a satellite with a random tint, size and tilt plus a slow spin. It keeps the level's
 * satellite count in step with its own lifetime.
 */
using UnityEngine;

public class Satellite : GalaxyFloat {
	private float m_roll;

	void Start () {
		m_level.m_satellite++;

		float s = Random.Range (0.5f, 1.0f);
		Color c = new Color(
			Random.Range( 0.85f, 1.0f ) * s,
			Random.Range( 0.85f, 1.0f ) * s,
			Random.Range( 0.85f, 1.0f ) * s,
			1.0f	);
		GameSupport.SetColorTree( gameObject, c );

		s *= s;
		transform.localScale = new Vector3( s, s, 1.0f );
		Vector3 p = transform.localPosition;
		p.z = 4.0f - s;
		transform.localPosition = p;

		// The integer range gives a tilt of -10 to 9 degrees, while the float m_roll adds a small
		// turn on every update.
		transform.Rotate( 0.0f, 0.0f, Random.Range( -10, 10 ) );

		m_roll = Random.Range(-0.05f, 0.05f);

		MirrorRandom();
	}

	void OnDestroy() {
		m_level.m_satellite--;
	}

	public override void UpdateLogic() {
		transform.Rotate( 0.0f, 0.0f, m_roll );
	}
}
