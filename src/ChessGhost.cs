/*
 * Runs a ghost chess that, once triggered, opens its mouth, then fires one ghost ball at a time at
 * each collected target chess before fading out and clearing its cell. TriggerEffect gathers
 * targets into m_array and m_found: all chesses of its sub-type, or, with a company ghost, all
 * other chesses while the company slides over and fades. DoLogicUpdate steps m_behavior from 1 to
 * 3 and holds map falling and sweets while it is 1 or 2.
 */
using UnityEngine;

public class ChessGhost : Chess
{
	/// <summary>
	/// DoLogicUpdate also sets 3 once fading starts; TriggerEffect acts only while this is 0.
	/// </summary>
	private int m_behavior;	// 0:Idle, 1:Found, 2:Death
	private int m_mouseCnt;
	private int m_found;
	private int m_tick;
	private GridPosView[] m_array;

	private int m_glasses;
	private ChessGhost m_company;

	private void Awake() {
		m_type = StuffType.ghost;
		m_canGrassFall = true;
		m_canGrassPass = true;
		m_score = Const.SCORE_GHOST;
	}
	public void EffectWithGlasses(int glasses) {
		m_glasses = glasses;
	}
	public void SetCompany(ChessGhost chess) {
		m_company = chess;
	}
	public override void DoLogicUpdate() {
		if (!IsMoving() && m_triggleAfterMove) {
			m_triggleAfterMove = false;
			TriggerEffect(RemoveForce.ghost);
		}
		if (m_behavior == 1) {
			if (m_mouseCnt < Const.GHOST_MOUSE_STEP) {
				m_mouseCnt++;
				if (m_company) m_scale *= 1.03f;
				// Example: at m_mouseCnt 6, f is 0.5, so the mouth sits 0.1 below centre at half
				// scale and the eye squashes to (0.95, 0.5).
				float f = m_mouseCnt / 12.0f;
				m_addOn2.transform.localPosition = new Vector3(m_addOn2.transform.localPosition.x, (f - 1.0f) * 0.2f, m_addOn2.transform.localPosition.z);
				m_addOn2.transform.localScale = new Vector3(f, f, m_addOn2.transform.localScale.z);
				m_addOn1.transform.localPosition = new Vector3(m_addOn1.transform.localPosition.x, f * 0.22f, m_addOn1.transform.localPosition.z);
				m_addOn1.transform.localScale = new Vector3(1.0f - f * 0.1f, 1.0f - f, m_addOn1.transform.localScale.z);
			}
			else {
				m_addOn1.SetActive(false);
				// m_tick starts at 0, so the first ball fires on the frame the mouth finishes;
				// later ones come Const.GHOST_DELAY + 1 frames apart.
				if (m_tick <= 0) {
					m_tick = Const.GHOST_DELAY;
					if (m_found > 0) {
						MAP().m_audioGhost.pitch = Random.Range(0.8f, 1.0f);
						MAP().m_audioGhost.Play();
						int r = Random.Range(0, m_found);
						m_found--;
						GhostBall ball = MAP().CreateGhostBall(GetPosView(), m_array[r], m_glasses);
						if (ball && InGRASS()) ball.BringGrass();
						// Swap-remove: the last live target fills slot r, e.g. with m_found 3 and
						// r 1, m_found drops to 2 and m_array[1] takes m_array[2].
						m_array[r] = m_array[m_found];
					}
					else {
						m_behavior = 2;
						m_array = null;
						m_found = 0;
						m_tick = 16;
					}
				}
				else {
					m_tick--;
				}
			}
			MAP().HoldUpDown(Const.GHOST_FALL_HOLD);
			MAP().HoldSweet(Const.SWEET_HOLD);
		}
		else if (m_behavior == 2) {
			if (m_tick > 0) {
				m_tick--;
			}
			else {
				m_behavior = 3;
				FadeOut(Const.CHESS_FADEOUT, true);
				ZoomOut(Const.CHESS_ZOOMOUT, false);
				m_data.SetStuff(StuffLayer.chess, null);
			}
			MAP().HoldUpDown(Const.GHOST_FALL_HOLD);
			MAP().HoldSweet(Const.SWEET_HOLD);
		}
	}
	public override void OnRemove(RemoveForce force, bool triggerEffect) {
		if (force == RemoveForce.destroy) {
			FadeOut(Const.CHESS_FADEOUT, true);
		}
		else if (triggerEffect) {
			TriggerEffect(force);
			// A ghost removed by a neighbour's nearby blast still triggers but does not blast
			// again, so blasts spread only one ring.
			if (force != RemoveForce.nearby) {
				GridPosView view = GetPosView();
				GridPosView blast;
				blast.x = view.x;
				blast.y = view.y - 1;
				MAP().RemoveStuff(RemoveForce.nearby, blast, true);
				blast.y = view.y + 1;
				MAP().RemoveStuff(RemoveForce.nearby, blast, true);
				blast.x = view.x - 1;
				blast.y = view.y;
				MAP().RemoveStuff(RemoveForce.nearby, blast, true);
				blast.x = view.x + 1;
				MAP().RemoveStuff(RemoveForce.nearby, blast, true);
			}
		}
	}
	public override bool IsSweetChess() {
		return true;
	}
	public override void TriggerEffect(RemoveForce force) {
		if (m_behavior > 0) return;
		m_behavior = 1;
		if (m_addOn2) m_addOn2.SetActive(true);
		if (m_subType < 0) {
			m_subType = MAP().FindRandomChessSubType();
		}
		if (m_subType < 0) return;
		if (m_company) {
			GridPosView s = GetPosView();
			GridPosView t = m_company.GetPosView();
			GridDir dir = GridDir.center;
			// In the same column the direction is up when this ghost's y is smaller, else down;
			// otherwise left when this x is smaller, else right.
			if (s.x == t.x) {
				dir = s.y < t.y ? GridDir.up : GridDir.down;
			} else if (s.x < t.x) dir = GridDir.left; else dir = GridDir.right;
			m_company.SetMove(dir, 16, 1.0f);
			m_company.FadeOut(Const.CHESS_FADEOUT, true);
			m_found = MAP().FindAllOtherChesses(this, out m_array);
		}
		else {
			m_found = MAP().FindChessesBySubType(m_subType, out m_array);
		}
	}

	public void CreateEye() {
		m_addOn1 = GameObject.Instantiate(MAP().m_prefabGhostEye, transform, true);
	}
	public void CreateMouse() {
		m_addOn2 = GameObject.Instantiate(MAP().m_prefabGhostMouse, transform, true);
		m_addOn2.transform.localScale = new Vector3(0.1f, 0.1f, m_addOn2.transform.localScale.z);
		m_addOn2.SetActive(false);
	}
}
