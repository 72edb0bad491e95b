using UnityEngine;

public class ChessUnderGear : MonoBehaviour
{
	private int m_count;

	// Start is called before the first frame update
	private void Start() {
		m_count = 0;
	}
	// Update is called once per frame
	private void Update() {
		m_count++;
		if (m_count > 120) {
			m_count = 0;
		}
		// Squared so the pulse lingers near 1.2 and dips to 1.1 only at the ends of each 121-frame
		// cycle.
		float f = Mathf.Abs(m_count - 60) / 60.0f;
		f *= f;
		f = 1.2f - f * 0.1f;
		this.transform.localScale = new Vector3(f, f, this.transform.localScale.z);
		transform.Rotate(0f, 0f, -1.75f);
    }
}
