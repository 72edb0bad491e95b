/*
 * Runs a red penguin block with a pulsing warm-coloured add-on. Removal by nearby force only fades
 * it. Any other accepted force fades and enlarges it, sets its score, and, when triggerEffect is
 * set, plays sounds, spawns a blast and calls RemoveStuffArea around its cell with windglasses
 * force and range 2.
 */
using UnityEngine;

// 红企鹅方块 class
public class RedPenguin : Stuff 
{
	private int m_breatheCnt = 0;
	
	void Awake() 
	{ 
		m_type = StuffType.penguin;
		m_canForceDown = false;
		m_addOn1 = transform.GetChild(0).gameObject;
	}

	public override void DoLogicUpdate() 
	{
		m_breatheCnt++;
		if (m_breatheCnt > 90)
		{
			// Wraps to 0 rather than 1, so the pulse cycle is 91 frames.
			m_breatheCnt = 0;
		}
		int breatheCnt = (m_breatheCnt > 45) ? (90 - m_breatheCnt) : m_breatheCnt;
		Renderer r = m_addOn1.GetComponent<Renderer>();
		float v = breatheCnt / 45.0f;
		// v 0.5 gives the colour (0.5, 0.21, 0.2), dimming red toward black.
		r.material.color = new Color(v, v*v*0.85f, v*0.4f, 1.0f);
	}
	public override bool CanRemove(RemoveForce force) 
	{ 
		switch (force)
		{
		case RemoveForce.nearby:
		case RemoveForce.sunglasses:
		case RemoveForce.windglasses:
		case RemoveForce.penguin:
		case RemoveForce.laser:
			return true;
		default:
			return false;
		}
	}
	
	public override void OnRemove(RemoveForce force, bool triggerEffect) 
	{ 
		// Nearby force only fades it out, with no zoom, no blast and no score.
		if (force == RemoveForce.nearby)
		{
			// 消除
			FadeOut(16, true);
			return;
		}
		FadeOut(16, true);
		ZoomOut(16, true);
		if (triggerEffect)
		{
			TriggerEffect(force);
		}
		// Stored in m_score, which DoGameScore adds to the map.
		m_score = Const.SCORE_RED_PENGUIN;
	}
	
	// 触发效果
	public override void TriggerEffect(RemoveForce force) 
	{ 
		MAP().m_audioPenguinCry.pitch = Random.Range(0.8f, 1.1f);
		MAP().m_audioPenguinCry.Play();
		MAP().m_audioBlast.pitch = Random.Range(0.9f, 1.0f);
		MAP().m_audioBlast.Play();
		// 产生爆炸效果粒子
		GameObject objBlast = GameObject.Instantiate(MAP().m_prefabBlastAreaPS, MAP().transform, true) as GameObject;
		objBlast.transform.position = transform.position;
		// 周边消除
		GridPosView posView = GetPosView();
		MAP().RemoveStuffArea(RemoveForce.windglasses, posView, 2, true);
		MAP().HoldUpDown (Const.STUFF_FALL_HOLD);
	}
}
