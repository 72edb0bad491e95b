using UnityEngine;

public class ChessUnderArrow : MonoBehaviour
{
	private int m_count;

	// Start is called before the first frame update
	private void Start() {
		m_count = 0;
	}
	// Update is called once per frame
	private void Update() {
		m_count++;
		if (m_count > 30) {
			m_count = 0;
		}
		// Cycles every 31 frames; scale runs from 0.9 at frame 15 up to 1.3 at frames 0 and 30.
		float f = Mathf.Abs(m_count - 15) / 15.0f;
		f = 1.3f - f * 0.4f;
		this.transform.localScale = new Vector3(f, f, this.transform.localScale.z);
    }
}
