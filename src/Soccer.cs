/*
 * Defines a soccer chess whose CanRemove refuses every force; CheckGoal, once it rests on a goal,
 * plays cheers, shakes the goal and destroys it, and OnRemove fades, zooms and scores it.
 */
using UnityEngine;

public class Soccer : Chess
{
	private void Awake() {
		m_type = StuffType.soccer;
		m_canGrassFall = true;
		m_canGrassPass = true;
		m_scale = 0.825f;
		m_score = Const.SCORE_SOCCER;
	}
	public void CheckGoal() {
		if (IsMoving()) return;
		Stuff goal = m_data.GetStuff(Const.LAYER_GOAL);
		if (goal != null && goal.m_type == StuffType.goal) {
			MAP().m_audioSoccer.pitch = Random.Range(0.9f, 1.0f);
			MAP().m_audioSoccer.Play();
			MAP().m_audioKidsCheering.pitch = Random.Range(0.9f, 1.0f);
			MAP().m_audioKidsCheering.Play();
			goal.SetShake(150f);
			m_data.RemoveLayerStuff(Const.LAYER_CHESS, RemoveForce.destroy, false);
		}
	}
	public override bool CanRemove(RemoveForce force) {
		return false;
	}
	public override void DoLogicUpdate() {
		// Turns a small angle one way while focused and twice that the other way otherwise, on
		// each logic update.
		this.transform.Rotate(0f, 0f, m_isFoucs ? 0.1f : -0.2f);
	}
	public override void OnRemove(RemoveForce force, bool triggerEffect) {
		FadeOut(32, true);
		ZoomOut(32, true);
		++gameObject.layer;
		DoGameScore();
	}
}
