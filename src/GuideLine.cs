/*
 * Base for small looping tutorial animations. InitChess collects a w × h grid of child pieces with
 * their home positions, adds a checkerboard background under each, and optionally hides a key
 * piece. Subclasses then drive a frame-counted sequence through m_state and m_count and call
 * ResetChessPos to put everything back.
 */
using UnityEngine;

public class GuideLine : MonoBehaviour {
	public GameObject m_prefabGrid;
	protected Stuff[,] m_chess;
	protected Vector3[,] m_pos;
	protected Stuff m_chessKey;
	protected Vector3 m_posKey;
	protected int m_state;
	protected int m_count;
	protected int m_w;
	protected int m_h;

	/// <summary>
	/// Children must be in row-major order, child j*w + i, with the key at child w*h; in a 3 by 2
	/// grid, piece (2,1) is child 5. Instantiated backgrounds are appended after the existing
	/// children, so these indices stay valid inside the loop.
	/// </summary>
	protected void InitChess(int w, int h, bool hasKey = true) {
		m_w = w;
		m_h = h;
		// The array is created as Stuff, so any piece, such as an ice tile, can be stored.
		m_chess = new Stuff[w, h];
		m_pos = new Vector3[w, h];
		for (int j = 0; j < h; ++j) {
			for (int i = 0; i < w; ++i) {
				m_chess[i,j] = transform.GetChild(j*w + i).gameObject.GetComponent<Stuff>();
				m_pos[i,j] = m_chess[i,j].transform.localPosition;
				GameObject obj = GameObject.Instantiate(m_prefabGrid, transform, false);
				Renderer rend = obj.GetComponent<Renderer>();
				obj.transform.localPosition = m_pos[i,j];
				obj.layer = Const.UNITY_LAYER_POPUP;
				// Adjacent cells alternate between a dark and a lighter translucent shade.
				if ((i+j)%2 == 0) {
					rend.material.color = new Color(0.25f,0.25f,0.25f, 0.4f);
				}
				else {
					rend.material.color = new Color(0.5f,0.5f,0.5f, 0.5f);
				}
			}
		}
		if (hasKey) {
			m_chessKey =  transform.GetChild(w*h).gameObject.GetComponent<Stuff>();
			// The key starts hidden, and its first child, if there is one, is attached as its
			// add-on.
			m_chessKey.FadeOut(1, false);
			if (m_chessKey.transform.childCount > 0) {
				m_chessKey.SetAddOn1(m_chessKey.transform.GetChild(0).gameObject);
			}
			m_posKey = m_chessKey.transform.localPosition;
		}
		else {
			m_chessKey = null;
		}
	}

	/// <summary>
	/// Moves each piece back home, fades and zooms it in, and hides the key again.
	/// </summary>
	protected void ResetChessPos() {
		for (int j = 0; j < m_h; ++j) {
			for (int i = 0; i < m_w; ++i) {
				m_chess[i,j].transform.localPosition = m_pos[i,j];
				m_chess[i,j].FadeIn(Const.CHESS_FADEIN);
				m_chess[i,j].ZoomIn(Const.CHESS_ZOOMIN);
			}
		}
		if (m_chessKey) {
			m_chessKey.FadeOut(1, false);
			m_chessKey.transform.localPosition = m_posKey;
		}
	}
}
