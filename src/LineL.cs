/*
 * Loops a tutorial on a 4 by 3 chess grid set up by InitChess. It highlights [0,0], swaps it right
 * with [1,0], and clears five pieces that meet at column 1. The key piece then appears and moves
 * down before the layout resets and repeats. m_count counts frames inside each m_state.
 */
using UnityEngine;

public class LineL : GuideLine {
    private void Awake() {
        InitChess(4, 3);
    }

    // Update is called once per frame
    private void Update() {
        switch (m_state) {
            case 0:
                m_chess[0, 0].SetFocus(true);
                m_state = 1;
                m_count = 0;
                break;

            case 1:
                // Post-increment makes this fire on the 57th frame in the state.
                if (m_count++ > 55) {
                    m_chess[0, 0].SetFocus(false);
                    m_chess[0, 0].SetMove(GridDir.right, 20, 1f);
                    m_chess[1, 0].SetMove(GridDir.left, 20, 1f);

                    m_state = 2;
                    m_count = 0;
                }

                break;

            case 2:
                if (m_count++ > 30) {
                    // [0,0], now moved into column 1, joins [2,0] and [3,0] along row 0 and [1,1]
                    // and [1,2] down column 1.
                    m_chess[0, 0].FadeOut(Const.CHESS_FADEOUT, false);
                    m_chess[0, 0].ZoomOut(Const.CHESS_ZOOMOUT, true);
                    m_chess[2, 0].FadeOut(Const.CHESS_FADEOUT, false);
                    m_chess[2, 0].ZoomOut(Const.CHESS_ZOOMOUT, true);
                    m_chess[3, 0].FadeOut(Const.CHESS_FADEOUT, false);
                    m_chess[3, 0].ZoomOut(Const.CHESS_ZOOMOUT, true);
                    m_chess[1, 1].FadeOut(Const.CHESS_FADEOUT, false);
                    m_chess[1, 1].ZoomOut(Const.CHESS_ZOOMOUT, true);
                    m_chess[1, 2].FadeOut(Const.CHESS_FADEOUT, false);
                    m_chess[1, 2].ZoomOut(Const.CHESS_ZOOMOUT, true);

                    m_chessKey.FadeIn(Const.CHESS_FADEIN);
                    m_chessKey.ZoomIn(Const.CHESS_ZOOMIN);

                    m_state = 3;
                    m_count = 0;
                }

                break;

            case 3:
                // Unlike the other waits, this one uses >=, so it fires on the 21st frame, and the
                // next state on the 71st.
                if (m_count++ >= 20) {
                    m_chessKey.SetMove(GridDir.down, 20, 2f);

                    m_state = 4;
                    m_count = 0;
                }

                break;

            case 4:
                if (m_count++ >= 70) {
                    // Positions are restored only after the key piece's move has had 71 frames.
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
