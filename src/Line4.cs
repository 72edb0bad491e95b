/*
 * Loops a tutorial on a 4 by 2 chess grid set up by InitChess. It highlights [1,1], swaps it up
 * with [1,0], clears four pieces and shows the key piece, then resets, pauses and repeats. m_count
 * counts frames within a state, and m_state selects the step.
 */
using UnityEngine;

public class Line4 : GuideLine {
    private void Awake() {
        InitChess(4, 2);
    }

    // Update is called once per frame
    private void Update() {
        switch (m_state) {
            case 0:
                m_chess[1, 1].SetFocus(true);
                m_state = 1;
                m_count = 0;
                break;

            case 1:
                // Post-increment means a check of > 55 fires on the 57th frame spent in this
                // state.
                if (m_count++ > 55) {
                    m_chess[1, 1].SetFocus(false);
                    m_chess[1, 1].SetMove(GridDir.up, 20, 1f);
                    m_chess[1, 0].SetMove(GridDir.down, 20, 1f);

                    m_state = 2;
                    m_count = 0;
                }

                break;

            case 2:
                if (m_count++ > 30) {
                    // The cleared set uses [1,1], the piece moved up, in place of [1,0], which
                    // moved down.
                    m_chess[0, 0].FadeOut(Const.CHESS_FADEOUT, false);
                    m_chess[0, 0].ZoomOut(Const.CHESS_ZOOMOUT, true);
                    m_chess[1, 1].FadeOut(Const.CHESS_FADEOUT, false);
                    m_chess[1, 1].ZoomOut(Const.CHESS_ZOOMOUT, true);
                    m_chess[2, 0].FadeOut(Const.CHESS_FADEOUT, false);
                    m_chess[2, 0].ZoomOut(Const.CHESS_ZOOMOUT, true);
                    m_chess[3, 0].FadeOut(Const.CHESS_FADEOUT, false);
                    m_chess[3, 0].ZoomOut(Const.CHESS_ZOOMOUT, true);

                    m_chessKey.FadeIn(Const.CHESS_FADEIN);
                    m_chessKey.ZoomIn(Const.CHESS_ZOOMIN);

                    m_state = 3;
                    m_count = 0;
                }

                break;

            case 3:
                if (m_count++ > 90) {
                    // Positions are restored before the idle state, so state 0 restarts from the
                    // original layout after about sixty frames.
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
