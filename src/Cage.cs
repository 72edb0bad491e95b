/*
 * Defines a cage stuff that grass can pass and that cannot be forced down; move, sunglasses,
 * windglasses, ghost and laser forces remove it, and m_hp 1 awards Const.SCORE_CAGE.
 */
using UnityEngine;

public class Cage : StuffHP
{
	private void Awake() {
		m_type = StuffType.cage;
		m_canForceDown = false;
		m_canGrassPass = true;
	}
	public override bool CanRemove(RemoveForce force) {
		switch (force) {
		case RemoveForce.move:
		case RemoveForce.sunglasses:
		case RemoveForce.windglasses:
		case RemoveForce.ghost:
		case RemoveForce.laser:
			return true;
		}
		return false;
	}
	public override void TriggerEffect(RemoveForce force) {
		switch (m_hp) {
		case 1: m_score = Const.SCORE_CAGE; break;
		case 2: break;
		case 3: break;
		}
	}
}
