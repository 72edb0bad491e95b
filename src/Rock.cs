/*
 * Runs a rock block that gravity cannot move and line effects cannot pass, and that only a laser
 * removes. Removal fades it, enlarges it unless lasered, sets its score and holds the map's fall
 * timing.
 */
using UnityEngine;

// 岩石class
public class Rock : Stuff 
{
	void Awake() 
	{ 
		m_type = StuffType.rock;
		m_canForceDown	  = false;
		m_canForceLinePass = false;
	}

	public override bool CanRemove(RemoveForce force) 
	{ 
		if (force == RemoveForce.laser)
		{
			return true;
		}
		return false;
	}
	
	public override void OnRemove(RemoveForce force, bool triggerEffect) 
	{ 
		FadeOut (16, true);
		if (force != RemoveForce.laser)
		{
			ZoomOut(16, true);
		}
		if (triggerEffect) 
		{
			TriggerEffect(force);
		}
		m_score = Const.SCORE_ROCK;
		MAP().HoldUpDown(Const.STUFF_FALL_HOLD);
	}

	// 触发效果
	public override void TriggerEffect(RemoveForce force) 
	{ 
	}
}
