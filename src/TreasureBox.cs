/*
 * Defines a treasure box chess worth 100 that, when triggered, spawns one random gift stuff at its
 * own map position.
 */
using UnityEngine;

public class TreasureBox : Chess
{
	private void Awake() {
		m_type = StuffType.treasure_box;
		m_canGrassPass = true;
		m_score = 100;
	}
	public override bool CanRemove(RemoveForce force) {
		switch (force) {
		case RemoveForce.move:
		case RemoveForce.sunglasses:
		case RemoveForce.windglasses:
		case RemoveForce.laser:
			return true;
		}
		return false;
	}
	public override void TriggerEffect(RemoveForce force) {
		int r = Random.Range(0, 10000);
		string gift;
		if (r < 7000) {		// 7/10
			// Gift names append the fourth character of this box's name; e.g. r 8500 yields "CS2"
			// plus that character.
			gift = "CS0" + GetName()[3];
		}
		else if (r < 9000) {	// 2/10
			if (r < 8000) {	// 1/10
				gift = "CS1";
			}
			else {			// 1/10
				gift = "CS2";
			}
			gift += GetName()[3];
		}
		else {				// 1/10
			gift = "BOX1";
		}
		MAP().CreateStuff(gift, GetPosMap());
	}
}
