/*
 * Loops a 3 by 2 demo of a swap that makes a line of three. Piece (1,1) is focused, swaps with
 * (1,0) after about 55 frames, the row is cleared about 30 frames later, and the pieces are reset
 * after about 90 more and a pause of 60.
 */
using UnityEngine;

public class Line3 : GuideLine {
	private void Awake () {
		InitChess(3, 2, false);
	}

	private void Update () {
		switch(m_state) {
		case 0:	// 選中一個，等待移動操作
			m_chess[1,1].SetFocus(true);
			m_state = 1;
			m_count = 0;
			break;
		case 1:	// 移動操作
			if (m_count++ > 55) {
				m_chess[1,1].SetFocus(false);
				m_chess[1,1].SetMove(GridDir.up, 20, 1f);
				m_chess[1,0].SetMove(GridDir.down, 20, 1f);
				m_state = 2;
				m_count = 0;
			}
			break;
		case 2:	// 消除
			if (m_count++ > 30) {
				// After the swap, piece (1,1) sits in row 0 between (0,0) and (2,0), so these
				// three form the cleared line.
				m_chess[0,0].FadeOut(Const.CHESS_FADEOUT, false);
				m_chess[0,0].ZoomOut(Const.CHESS_ZOOMOUT, true);
				m_chess[1,1].FadeOut(Const.CHESS_FADEOUT, false);
				m_chess[1,1].ZoomOut(Const.CHESS_ZOOMOUT, true);
				m_chess[2,0].FadeOut(Const.CHESS_FADEOUT, false);
				m_chess[2,0].ZoomOut(Const.CHESS_ZOOMOUT, true);
				m_state = 3;
				m_count = 0;
			}
			break;
		case 3:	// 回復並隔一段時間
			if (m_count++ > 90) {
				ResetChessPos();
				m_state = 9;
				m_count = 0;
			}
			break;
		case 9:	// 隔一段時間
			if (m_count++ > 60) {
				m_state = 0;
				m_count = 0;
			}
			break;
		}
	}
}
