/*
 * Defines a gold ore chess that stops lasers, blocks line forces, cannot be forced down, yields to
 * nearby, sunglasses, windglasses or laser removal, and scores at m_hp 1.
 */
using UnityEngine;

public class GoldOre : Chess
{
	private void Awake() {
		m_type = StuffType.gold_ore;
		m_canForceDown = false;
		m_canForceLinePass = false;
		m_canStopLaser = true;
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
		case 1: m_score = Const.SCORE_GOLD_ORE; break;
		case 2: break;
		}
	}
	public override void OnRemove(RemoveForce force, bool triggerEffect) {
		// Routes removal through OnRemoveStuffHP instead of the base Chess handling.
		OnRemoveStuffHP(force, triggerEffect);
	}
}
