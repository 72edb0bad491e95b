/*
 * Defines a dirt stuff that cannot be forced down, is removed only by nearby, sunglasses,
 * windglasses or laser forces, and sets Const.SCORE_DIRT once m_hp is 1.
 */
using UnityEngine;

public class Dirt : StuffHP
{
	private void Awake() {
		m_type = StuffType.dirt;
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
		switch (m_hp) {
		case 1: m_score = Const.SCORE_DIRT; break;
		case 2: break;
		case 3: break;
		}
	}
}
