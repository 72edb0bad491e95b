/*
 * Runs a block with hit points. Each removal fades it, enlarges it unless lasered, and fires its
 * effect if asked. Above HP 1 it creates a replacement whose name ends in the next lower HP,
 * sharing its UUID and set shaking. At HP 1 no replacement is made and the map's fall hold applies
 * instead.
 */
using UnityEngine;

public class StuffHP : Stuff 
{
	protected int m_hp    = 1;  // 生命值
	protected int m_maxHP = 1;  // 最大
	
	public void SetHP(int hp) { m_hp = hp; }
	public void SetMaxHP(int maxHP) { m_maxHP = maxHP; }
	
	public override void OnRemove(RemoveForce force, bool triggerEffect) 
	{ 
		// 调用hp特有的消除
		OnRemoveStuffHP(force, triggerEffect);
	}
	
	// 消除效果
	protected void OnRemoveStuffHP(RemoveForce force, bool triggerEffect) 
	{ 
		FadeOut(16, true);
		if (force != RemoveForce.laser)
		{
			ZoomOut(16, true);
		}
		if (triggerEffect)
		{
			TriggerEffect(force);
		}
		// The replacement takes over the cell while this object fades out and destroys itself.
		if (m_hp > 1) 
		{
			string name = GetName();
			// Swaps the final name character for the lower HP, so a name ending in 3 ends in 2.
			name = name.Remove(name.Length-1) + (m_hp-1);
			Stuff stuff = MAP().CreateStuff(name, GetPosMap());
			if (stuff)
			{
				stuff.SetUUID(GetUUID());
				stuff.SetShake(Random.Range(100, 120));
			}
		}
		else
		{
			MAP().HoldUpDown(Const.STUFF_FALL_HOLD);
		}
	}
}
