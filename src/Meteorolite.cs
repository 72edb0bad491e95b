/*
 * Sets up a meteorolite with a random tint, size, offset and spin. It keeps the level's count in
 * step with its own lifetime.
 */
using UnityEngine;

public class Meteorolite : GalaxyFloat {
	private float m_roll;

	void Start () {
		m_level.m_meteorolite++;

		float s = Random.Range (0.5f, 1.0f);
		Color c = new Color(
			Random.Range( 0.85f, 1.0f ) * s,
			Random.Range( 0.85f, 1.0f ) * s,
			Random.Range( 0.85f, 1.0f ) * s,
			1.0f	);
		GameSupport.SetColorTree( gameObject, c );

		s *= s;
		transform.localScale = new Vector3( s, s, 1.0f );
		Vector3 pos = transform.localPosition;
		// Integer Random.Range excludes its maximum, so these offsets are only -1 or 0, and the
		// roll is a whole number from -3 to 2 degrees per update.
		pos.x += Random.Range(-1, 1);
		pos.y = Random.Range(-1, 1) + m_initY;
		pos.z = 3.0f - s;
		transform.localPosition = pos;

		transform.Rotate( 0.0f, 0.0f, m_degree );

		m_roll = Random.Range(-3, 3);
	}

	void OnDestroy() {
		m_level.m_meteorolite--;
	}

	public override void UpdateLogic() {
		transform.Rotate( 0.0f, 0.0f, m_roll );
	}
}
