/*
 * Runs a penguin block with a numbered HP badge and a pulsing glow. A hit with HP above zero
 * replaces it with a penguin named for one less HP in the same cell. A hit from another penguin,
 * or one at HP zero, starts a death sequence that DoLogicUpdate plays frame by frame. The penguin
 * rises with decaying speed, clears neighbouring penguins at frame 12, blasts at 35, and fades and
 * scores at 45. InitData must run before DoLogicUpdate, which colours both add-ons that InitData
 * fetches.
 */
using UnityEngine;

// 企鹅方块class
public class Penguin : Stuff 
{
	public GameObject m_prefabBlast;
	public GameObject m_prefabSmoke;
	public Texture2D m_textureNum;

	/// <summary>
	/// Hit points, which also pick the badge row in InitData. Set to -1 once dying, so the zero-HP
	/// self-removal below cannot fire again.
	/// </summary>
	private int m_hp   = 0;
	/// <summary>
	/// Zero while alive; from 1 it counts the frames of the death sequence.
	/// </summary>
	private int m_deadCnt    = 0;
	private int m_breatheCnt = 0;//呼吸
	private float m_speed    = 0.25f;
	
	void Awake () 
	{ 
		m_type = StuffType.penguin;
		m_canForceDown = false;
	}
	
	// 初始化数据
	public void InitData(int hp) 
	{
		m_hp = hp;
		m_addOn1 = transform.GetChild(0).gameObject;
		m_addOn2 = transform.GetChild(1).gameObject;
		// The texture holds ten equal rows, and hp selects row 9-hp from the bottom; hp 2 gives a
		// rect starting at 7h, so hp must stay within 0..9.
		int w = m_textureNum.width;
		int h = m_textureNum.height/10;
		GameSupport.SetSprite(m_addOn2, Sprite.Create(m_textureNum, new Rect(0, h*(9-hp), w, h), new Vector2(0.5f, 0.5f)));
	}

	/// <summary>
	/// 删除企鹅
	/// </summary>
	/// <param name="pos">Position.</param>
	private void RemovePenguin(GridPosView pos)
	{
		GridData data = MAP().GetPosData(pos);
		if (data != null)
		{
			Stuff stuff = data.GetStuff(Const.LAYER_CHESS);
			// Acts only when the cell's chess-layer stuff is a penguin; a null cell is skipped.
			if (stuff && stuff.m_type == StuffType.penguin)
			{
				data.ResetFrameCount();
				MAP().RemoveStuff (RemoveForce.penguin, pos, true);
			}
		}
	}
	
	// 逻辑更新
	public override void DoLogicUpdate() 
	{
		if (m_deadCnt != 0)
		{
			if (m_breatheCnt < 45)
			{
				m_breatheCnt++;
			}//上升的过程
			if (m_breatheCnt > 45)
			{
				m_breatheCnt--;
			}//后半段
		}
		else
		{
			m_breatheCnt++;
			if (m_breatheCnt > 90)
			{
				m_breatheCnt -= 90;
			}
		}//闪烁的过程
		// Folds the counter into a 0→45→0 triangle, so 60 folds to 30 and v = 0.67. While dying
		// the counter settles at 45, which holds full brightness.
		int breatheCnt = (m_breatheCnt > 45) ? (90 - m_breatheCnt) : m_breatheCnt;
		float v = breatheCnt / 45.0f;
		GameSupport.SetColor(
			m_addOn1,
			new Color(
				v * v,
				v * v,
				v,
				1.0f
				)
			);
		GameSupport.SetColor(m_addOn2, new Color(1.0f, 1.0f, 1.0f, v));
		// A penguin at HP zero clears itself through RemovePenguin when its pulse reaches 30.
		if ((m_hp == 0) && (m_breatheCnt == 30))
		{
			// 删掉企鹅自身
			RemovePenguin(GetPosView());
			return;
		}
		//开始爆炸动画
		if (m_deadCnt > 0)
		{
			//周边清除
			m_deadCnt++;
			if (m_deadCnt == 12)
			{
				GridPosView posView = GetPosView();
				GridPosView pos;
				pos.x = posView.x; pos.y = posView.y-1;
				RemovePenguin(pos);
				pos.y = posView.y+1;
				RemovePenguin(pos);
				pos.x = posView.x-1; pos.y = posView.y;
				RemovePenguin(pos);
				pos.x = posView.x+1;
				RemovePenguin(pos);
            }
			
			// 产生烟雾
			if (m_deadCnt % ((int)((0.30f-m_speed)*20.0f) + 1) == 0)
			{
				GameObject objSmoke = GameObject.Instantiate(m_prefabSmoke, MAP().transform, false) as GameObject;
				objSmoke.transform.position = transform.position;
			}
			
			// 开始消失
			if (m_deadCnt == 45)
			{
				FadeOut(10, true);
				MAP().AddScore(Const.SCORE_PENGUIN);
			}
			if (m_deadCnt == 35) 
			{
				MAP().m_audioPenguinDie.Play();
				m_speed *= 0.35f;
				// 产生爆炸效果
				GameObject objBlast = GameObject.Instantiate(m_prefabBlast, MAP().transform, false) as GameObject;
				objBlast.transform.position = 
					new Vector3(transform.position.x, transform.position.y+0.32f, transform.position.z);
			}
			// 改变位置
			transform.position = 
				new Vector3(transform.position.x, transform.position.y+m_speed, transform.position.z);
			m_speed *= 0.96f;
		}
	}
	
	// 是否可以消除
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
	
	// 消除
	public override void OnRemove(RemoveForce force, bool triggerEffect) 
	{ 
		if (force == RemoveForce.nearby)
		{
			// 消除效果
			FadeOut(16, true);
			return;
		}
		if (m_deadCnt != 0)
		{
			return;
		}
		if (m_hp > 0)
		{
			MAP().m_audioPenguinCry.pitch = Random.Range(0.8f, 1.1f);
			MAP().m_audioPenguinCry.Play();
		}
		// Only a live penguin hit by something other than a penguin shrinks; penguin force or zero
		// HP goes to the death branch.
		if ((m_hp > 0) && (force != RemoveForce.penguin))
		{
			// 变成更小的
			FadeOut(16, true);
			ZoomOut(16, false);
			gameObject.layer++;
			m_addOn1.gameObject.layer++;
			m_addOn2.gameObject.layer++;
			string name = GetName();
			// Replaces the final name character with the lower HP, so a name ending in 3 ends in
			// 2; this relies on a one-digit suffix.
			name = name.Remove(name.Length-1) + (m_hp-1);
			Stuff stuff = MAP().CreateStuff(name, GetPosMap());
			if (stuff)
			{
				Penguin penguin = stuff.GetComponent<Penguin>();
				// Continues the pulse one step ahead and keeps the same UUID, so the replacement
				// stays in phase.
				penguin.m_breatheCnt = m_breatheCnt + 1;
				stuff.SetUUID(GetUUID());
				stuff.SetShake(Random.Range(120, 140));
			}
		}
		else
		{
			// 变成死亡动画
			MAP().m_audioPenguinFly.pitch = Random.Range(0.9f, 1.0f);
			MAP().m_audioPenguinFly.Play();
			m_deadCnt = 1;
			gameObject.layer++;
			m_addOn1.gameObject.layer++;
			Destroy(m_addOn2.gameObject);
			m_addOn2 = null;
			MAP().HoldUpDown(Const.PENGUIN_FALL_HOLD);
			m_hp = -1;
		}

		SyncDataFrameCount();
	}
}
