/*
 * Animates a conveyor belt: Go starts 32 frames in which the floor strip scrolls and map falling
 * and sweets are held, while a glow steps across four light tiles. Update advances the counters
 * and FixPos turns them into the joint offset, the fade of the end floor tiles and the one lit
 * tile.
 */
using UnityEngine;

public class ConveyorBelt : Stuff
{
	private GameObject m_joint;
	private GameObject[] m_floor;
	private GameObject[] m_light;
	public GridDir m_beltDir;
	private int m_GO;
	private int m_floorStep;
	private int m_lightKey;
	private int m_lightStep;
	private Color m_color;

	private void Awake() {
		// Expects child 0 to hold five floor tiles as its children 0 to 4 and their lights as 5 to
		// 9; lights start fully transparent.
		m_joint = transform.GetChild(0).gameObject;
		m_floor = new GameObject[5];
		m_light = new GameObject[5];
		m_color = new Color(0.9f, 0.7f, 0.1f, 0.0f);
		for (int i = 0; i < 5; i++) {
			m_floor[i] = m_joint.transform.GetChild(i).gameObject;
			m_light[i] = m_joint.transform.GetChild(i + 5).gameObject;
			Renderer renderer = m_light[i].GetComponent<Renderer>();
			renderer.material.color = m_color;
		}
	}
	// Update is called once per frame
	private void Update() {
		if (m_GO > 0) {
			m_GO--;
			m_floorStep += 4;
			// While running, the glow step is pushed toward 0 or 32, both of which give alpha 0,
			// so the light fades out.
			if (m_lightStep > 0 && m_lightStep < 16) {
				m_lightStep--;
			}
			else if (m_lightStep >= 16 && m_lightStep < 32) {
				m_lightStep++;
			}
			MAP().HoldUpDown(6);
			MAP().HoldSweet(Const.SWEET_HOLD);
		}
		else {
			m_lightStep++;
		}
		FixPos();
    }
	public void Go() {
		m_GO = 32;
	}

	private void FixPos() {
		if (m_floorStep >= 32) {
			m_floorStep -= 32;
			m_lightKey--;
		}
		m_joint.transform.localPosition = new Vector3(0f, m_floorStep * 0.01f, 0f);
		Renderer renderer;
		// Example: m_floorStep 8 puts the joint at y 0.08 with floor 0 at alpha 0.75 and floor 4
		// at 0.25.
		float a = m_floorStep / 32.0f;
		float o = 1.0f - a;
		renderer = m_floor[0].GetComponent<Renderer>();
		renderer.material.color = new Color(1.0f, 1.0f, 1.0f, o);
		renderer = m_floor[4].GetComponent<Renderer>();
		renderer.material.color = new Color(1.0f, 1.0f, 1.0f, a);
		if (m_lightStep > 32) {
			m_lightStep -= 32;
			m_lightKey--;
		}
		if (m_lightKey < 0) m_lightKey = 3;
		if (m_lightStep < 16) {
			a = m_lightStep / 16.0f;
		}
		else {
			a = (32 - m_lightStep) / 16.0f;
		}
		for (int i = 0; i < 4; i++) {
			renderer = m_light[i].GetComponent<Renderer>();
			if (i == m_lightKey) {
				m_color.a = a;
			}
			else {
				m_color.a = 0.0f;
			}
			renderer.material.color = m_color;
		}
	}
	public void DestroyConveyorBelt() {
		Destroy(this.gameObject);
	}
	public override void OnRemove(RemoveForce force, bool triggerEffect) {
		// not support
	}
}
