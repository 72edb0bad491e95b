/*
 * Defines a box stuff that cannot be forced down, is removed only by nearby, sunglasses,
 * windglasses or laser forces, and sets Const.SCORE_BOX when its effect fires at m_hp 1.
 */
using UnityEngine;

public class Box : StuffHP
{
	private void Awake() {
		m_type = StuffType.box;
		m_canForceDown = false;
	}
	public override bool CanRemove(RemoveForce force) {
		switch (force) {
		case RemoveForce.nearby:
		case RemoveForce.sunglasses:
		case RemoveForce.windglasses:
		case RemoveForce.laser:
			return true;
		}
		return false;
	}
	public override void TriggerEffect(RemoveForce force) {
		// Only m_hp 1 sets a score; values 2 to 5 leave m_score unchanged.
		switch (m_hp) {
		case 1: m_score = Const.SCORE_BOX; break;
		case 2: break;
		case 3: break;
		case 4: break;
		case 5: break;
		}
	}
}
