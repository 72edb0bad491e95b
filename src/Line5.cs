/*
 * Loops a tutorial on a 5 by 2 chess grid set up by InitChess. It highlights the middle piece
 * [2,1], swaps it up with [2,0], fades and zooms out five pieces, and shows the key piece. It then
 * resets, pauses and repeats, stepping on m_state with m_count as a per-state frame counter.
 */
using UnityEngine;

public class Line5 : GuideLine {
    private void Awake() {
        InitChess(5, 2);
    }

    // Update is called once per frame
    private void Update() {
        switch (m_state) {
            case 0:
                m_chess[2, 1].SetFocus(true);
                m_state = 1;
                m_count = 0;
                break;

            case 1:
                // Post-increment means this fires on the 57th frame in the state. The swap moves
                // [2,1] up and [2,0] down together.
                if (m_count++ > 55) {
                    m_chess[2, 1].SetFocus(false);
                    m_chess[2, 1].SetMove(GridDir.up, 20, 1f);
                    m_chess[2, 0].SetMove(GridDir.down, 20, 1f);

                    m_state = 2;
                    m_count = 0;
                }

                break;

            case 2:
                if (m_count++ > 30) {
                    m_chess[0, 0].FadeOut(Const.CHESS_FADEOUT, false);
                    m_chess[0, 0].ZoomOut(Const.CHESS_ZOOMOUT, true);
                    m_chess[1, 0].FadeOut(Const.CHESS_FADEOUT, false);
                    m_chess[1, 0].ZoomOut(Const.CHESS_ZOOMOUT, true);
                    // [2,1], which moved up, replaces [2,0] in the middle of the cleared five.
                    m_chess[2, 1].FadeOut(Const.CHESS_FADEOUT, false);
                    m_chess[2, 1].ZoomOut(Const.CHESS_ZOOMOUT, true);
                    m_chess[3, 0].FadeOut(Const.CHESS_FADEOUT, false);
                    m_chess[3, 0].ZoomOut(Const.CHESS_ZOOMOUT, true);
                    m_chess[4, 0].FadeOut(Const.CHESS_FADEOUT, false);
                    m_chess[4, 0].ZoomOut(Const.CHESS_ZOOMOUT, true);

                    m_chessKey.FadeIn(Const.CHESS_FADEIN);
                    m_chessKey.ZoomIn(Const.CHESS_ZOOMIN);

                    m_state = 3;
                    m_count = 0;
                }

                break;

            case 3:
                if (m_count++ > 90) {
                    // Positions are restored before the idle state, so state 0 starts again from
                    // the original layout.
                    ResetChessPos();

                    m_state = 9;
                    m_count = 0;
                }

                break;

            case 9:
                if (m_count++ > 60) {
                    m_state = 0;
                    m_count = 0;
                }

                break;
        }
    }
}
