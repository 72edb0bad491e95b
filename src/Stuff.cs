/*
 * Base class for grid blocks. Update runs the portal, fade, zoom, move, jump, shake and focus
 * animations each frame, in that order, and then the subclass hook DoLogicUpdate. Each animation
 * is a countdown that a setter starts and its Update method steps. The portal sequence drives
 * SetMove, the fades and the zooms, a landing jump starts a move, and an ended move triggers a
 * shake. IsMoving, built from the move, jump and portal state, gates dragging, falling, floating
 * and focus. SetData must run before anything that uses MAP() or grid positions.
 */
using UnityEngine;

// 基础方块
public abstract class Stuff : MonoBehaviour
{
	// 参数
	public	StuffType	m_type	  = StuffType.unknown; // 数据类型
	protected int		m_subType = -1;				  // 子类型
	protected bool		m_canForceDown = true;      // 是否可以被重力移动
	protected bool      m_canForceLinePass = true;   // 是否可以被光波通过
	protected bool      m_canDrag = true;           // 是否可以被拖动
	protected bool      m_canFall = true;           // 是否可以下落
	protected bool      m_canFloat = true;			// 是否可以上浮
	protected bool      m_canStopLaser = false;      // 是否可以阻止激光
	protected bool      m_canGrassFall = false;      // 是否可以掉落草丛
	protected bool      m_canGrassPass = false;      // 是否可以通过草丛
	/// <summary>
	/// uint.MaxValue means unassigned; SetData builds an id only while it holds this value, and
	/// SetUUID overrides it.
	/// </summary>
	private uint		m_uuid = uint.MaxValue;		// 唯一id
	private string		m_name;                     // 名称
	private bool		m_bringGrass = false;		// 带动水草

	public int			m_score = 0;                //计分

	protected float		m_scale = 1.0f;				// 本身缩放比例
	protected float     m_degree;					// 本身旋转角度
	/// <summary>
	/// -1 when unfocused; otherwise the renderer's sorting order saved before focus raised it.
	/// </summary>
	private int			m_sortLayer = -1;			// 排序值

	protected bool      m_triggleAfterMove = false; // 是否在移动之后触发效果

	// 数据相关
	public GridData m_data = null; // 所属数据
	private GridDir m_moveDir = GridDir.center;	// 移动方向

	// 装饰物体
	protected GameObject m_addOn1 = null; // 装饰物体1
	protected GameObject m_addOn2 = null; // 装饰物体2
	protected GameObject m_under  = null; // 地基物体

	// 淡入淡出时用
	private int m_fadeStep = 0;
	private int m_fadeCnt  = 0;
	private bool m_fadeDestroy = true;

	// 选中/放开动画
	protected bool m_enableShake = true;	// 开启震动
	protected bool m_isFoucs = false;		// 被选中的状态
	private int m_focusCnt = 0;			    // 方块选中时用

	// 跳跃动画参数
	private int m_jumpCnt = 0;   // 计时
	private float m_jumpX = 0.0f; // 临时位置
	private float m_jumpY = 0.0f; // 临时位置
	private float m_jumpD = 0.0f; // 临时位置
	private float m_jumpDX = 0.0f; // 每次位置变化增量
	private float m_jumpDY = 0.0f; // 每次位置变化增量
	private float m_jumpDD = 0.0f; // 每次角度变化增量
	private int m_jumpLayer = 0; // 跳起前的Layer

	// 移动动画参数
	private int m_moveCnt  = 0;   // 移动次数
	private float m_moveStep = 0.0f; // 移动步长
	/// <summary>
	/// Frames left before the landing shake; set to step + 1, so the shake fires the frame after
	/// movement ends.
	/// </summary>
	private int m_moveDelay = 0;  // 移动后停顿

	// 传送门动画参数
	private Portal m_portal = null; // 传送数据
	/// <summary>
	/// The states run 0 leave through the entry, 1 wait for that move, 2 pause, 3 reappear at the
	/// exit, and 4 wait for arrival, after which m_portal is cleared.
	/// </summary>
	private int m_portalState = 0; // 传送状态
	private int m_portalSpeed = 0; // 传送动画时间
	private int m_portalDelay = 0; // 传送到达后停顿
	
	// 摇动参数
	private float m_shake = 0.0f; // 摇动量
	
	// 缩放动画参数
	private int  m_zoomStep = 0;   // 缩放次数
	/// <summary>
	/// Negative while zooming in, counting up to 0; positive while zooming out, counting down to 0.
	/// </summary>
	private int  m_zoomCnt  = 0;   // 缩放计时
	private bool m_zoomBig  = true;// 是否放大

	protected Stuff() 
	{
	}
	
	void Update() 
	{
		// 传送门动画
		UpdatePortal();
		// 淡入淡出动画
		UpdateFade();
		// 缩放动画
		UpdateZoom();
		// 位置动画
		UpdateMove();
		// 跳跃动画
		UpdateJump();
		// 摇动动画
		UpdateShake();
		// 选择动画
		UpdateFocus();
		// 执行逻辑
		DoLogicUpdate();
	}
	
	// 设置/获取名称
	public void SetName(string name) { m_name = name; }
	public string GetName() { return m_name; }
	
	public void SetUUID(uint uuid) 
	{ 
		m_uuid = uuid; 
	}
	
	/// <summary>
	/// 设置子类型
	/// </summary>
	/// <param name="subType">Sub type.</param>
	public void SetSubType(int subType)
	{
		m_subType = subType;
	}
	
	public uint GetUUID() 
	{ 
		return m_uuid;
	}
	
	/// <summary>
	/// 获取子类型
	/// </summary>
	/// <returns>The sub type.</returns>
	public int GetSubType()
	{ 
		return m_subType;
	}

	/// <summary>
	/// Returns null until SetData has attached grid data.
	/// </summary>
	public GridMap MAP() 
	{ 
		if (m_data == null)
		{
			return null;
		}
		return m_data.MAP();
	}
	
	public GridPosMap GetPosMap() { return m_data.GetPosMap(); }
	public GridPosView GetPosView() { return m_data.GetPosView(); }
	
	// 设置所属的网格数据
	public void SetData(GridData data, int layer) 
	{ 
		m_data = data;
		if (m_uuid == uint.MaxValue) 
		{
			GridMap map = MAP();
			GridPosMap pos = GetPosMap();
			// Packs the step (12 bits), layer (4), x (8) and y (8) into 32 bits; step 3, layer 1
			// and pos (5,7) give 0x00310507. Larger values keep only their low bits.
			m_uuid  = (uint)((map.GetPlayerStep()&0xFFF) << 20);
			m_uuid += (uint)((layer&0xF) << 16);
			m_uuid += (uint)((pos.x&0xFF) << 8);
			m_uuid += (uint)((pos.y&0xFF) << 0);
		}
	}
	
	// 设置本身旋转值(需要带入以前保持)
	public void SetDegree(float degree) 
	{ 
		m_degree = degree;
		// UpdateShake rebuilds the rotation absolutely from m_degree, so the stored value is what
		// survives a shake.
		transform.Rotate(0.0f, 0.0f, degree);
	}
	
	/// <summary>
	/// 设置装饰物
	/// </summary>
	/// <param name="obj">Object.</param>
	public void SetAddOn1(GameObject obj)
	{
		m_addOn1 = obj;
	}
	
	// 同步数据上的动画时序
	public void SyncDataFrameCount()
	{
		if (m_data != null)
		{
			m_data.SyncFrameCount();
		}
	}

	// 触发时效果延迟一个step(用于缩放等等)
	public void TriggerEffectAfterMove()
	{
		m_triggleAfterMove = true;
	}

	public bool CanGrassFall()      { return m_canGrassFall; }
	public bool CanGrassPass()      { return m_canGrassPass; }

	public bool InJail() { return m_data.InCAGE() || m_data.InJELLY(); }
	public bool InJELLY()	{ return m_data.InJELLY(); }
	public bool InGRASS()	{ return m_data.InGRASS(); }

	// 带动水草
	public void BringGrass()
	{
		m_bringGrass = true;
	}
	
	public void DoBringGrass()
	{
		// One-shot: the flag is cleared first, so the grass is created once, at the cell the block
		// reached when its move ended.
		if (m_bringGrass)
		{
			m_bringGrass = false;
			MAP().CreateStuff("GRAS", GetPosView());
		}
	}

    public bool CanForceDown()      { return m_canForceDown; }
    public bool CanForceLinePass()  { return m_canForceLinePass; }
    public bool CanStopLaser()      { return m_canStopLaser; }
	/// <summary>
	/// Being in a cage or jelly cell blocks dragging, falling and floating whatever the flags say.
	/// </summary>
	public bool CanDrag()           { return m_canDrag && !InJail(); }
	public bool CanFall()           { return m_canFall && !InJail(); }
	public bool CanFloat()          { return m_canFloat && !InJail(); }
	public bool IsReadyToDrag()     { return CanDrag()  && !IsMoving(); }
	public bool IsReadyToFall()     { return CanFall()  && !IsMoving(); }
	public bool IsReadyToFloat()    { return CanFloat() && !IsMoving(); }
	public virtual bool IsMoving()
	{
		return m_moveCnt > 0 || m_jumpCnt > 0 || m_portal != null;
	}
	public bool IsFalling()
	{
		return ((m_moveDir == GridDir.down) ||
		        (m_moveDir == GridDir.down_left) ||
		        (m_moveDir == GridDir.down_right));
	}
	public bool IsFloating()
	{
		return ((m_moveDir == GridDir.up) ||
		        (m_moveDir == GridDir.up_left) ||
		        (m_moveDir == GridDir.up_right));
	}
	// 是否在水中
	public bool InWater()
	{
		GridMap map = MAP();
		if (map)
		{
			GridPosView pos = GetPosView();
			int waterGrid = map.GetWaterGridView();
			// Rows whose view y is at or beyond the water row count as in water; a block with no
			// map never is.
			return (pos.y >= waterGrid);
		}
		return false;
	}

	public bool IsSameType(Stuff another)
	{
		// A null argument gives false, and a matching type with a different subtype is not a
		// match.
		if (another && 
			(m_type == another.m_type) &&
			(m_subType == another.m_subType))
		{
			return true;
		}
		return false;
	}

	// 是不是ghost
	public bool IsGhostChess()
	{
		return m_type == StuffType.ghost;
	}
	
	// 统计得分
	public void DoGameScore()
	{
		MAP().AddNameCount (this);
		MAP().AddScore (m_score);
		Debug.Log (this + " (" + GetName() + ") +" + m_score);
	}
	
	// 逻辑更新
	public virtual void DoLogicUpdate() {}
	
	// 从方格中移除
	public virtual bool RemoveFromGrid(RemoveForce force)		{ return true; }
    // 是否可以消除
    public virtual bool CanRemove(RemoveForce force)			{ return false; }
	// 消除效果
	public abstract void OnRemove(RemoveForce force, bool triggerEffect);
	// 触发效果
	public virtual void TriggerEffect(RemoveForce force)		{}
	// 消除一步
	public virtual void DoSingleStep() {}

	// 淡入效果
	public void FadeIn(int step)
	{
		m_fadeStep = step;
		// Starts fully transparent and counts up from -step; with step 16, alpha reaches 0.5 after
		// 8 frames.
		m_fadeCnt  = -step;
		GameSupport.SetColorTree(gameObject, new Color(1, 1, 1, 0));
	}
	// 淡出效果
	public void FadeOut(int step, bool destroy)
	{
		// Shares its counters with FadeIn, so either call replaces a fade in progress. Alpha falls
		// from (step-1)/step on the first frame to 0.
		m_fadeStep    = step;
		m_fadeCnt     = step;
		m_fadeDestroy = destroy;
	}
	// 更新淡入淡出动画
	protected void UpdateFade()
	{
		if (m_fadeCnt == 0)
		{
			return;
		}
		float v;
		bool destroy = false;
		if (m_fadeCnt < 0)
		{
			m_fadeCnt++;
			v = (float)(m_fadeStep + m_fadeCnt) / m_fadeStep;
		}
		else
		{
			m_fadeCnt--;
			// The object is destroyed only after the final alpha of 0 is applied, on the frame the
			// count reaches zero.
			if ((m_fadeCnt <= 0) && m_fadeDestroy)
			{
				destroy = true;
			}
			v = (float)m_fadeCnt / m_fadeStep;
		}
        GameSupport.SetColorTree(gameObject, new Color(1.0f, 1.0f, 1.0f, v));
		if (destroy)
		{
			Destroy(gameObject);
		}
	}

	// 设置选中与否
	// 放在最上
	public void SetFocus(bool focus)
	{
		m_isFoucs = focus;
		if (focus)
		{
			Renderer r = GetComponent<Renderer>();
			if (r)
			{
				m_sortLayer = r.sortingOrder;
				// A very large sorting order draws the focused block above the others; the saved
				// value is restored when focus is dropped.
				r.sortingOrder = 99999999;
			}
			if (InWater())
			{
				// Spawns 1 to 4 bubbles, because integer Random.Range excludes its upper bound.
				int v = Random.Range(1, 5);
				GridPosMap pos = GetPosMap();
				for (int i=0; i<v; i++)
				{
					MAP().CreateBubble(pos);
				}
			}
		}
		else if (m_sortLayer >= 0)
		{
			// Reached only when an order was saved, so repeated unfocus calls do nothing.
			Renderer r = GetComponent<Renderer>();
			if (r)
			{
				r.sortingOrder = m_sortLayer;
			}
			m_sortLayer = -1;
		}
	}
	// 更新选中动画
	protected void UpdateFocus()
	{
		// Any movement cancels focus every frame, so a block cannot stay highlighted while it
		// moves.
		if (IsMoving())
		{
			SetFocus(false);
			return;
		}
		float scale;
		if (m_isFoucs)
		{
			m_focusCnt++;
			if (m_focusCnt >= 20)
			{
				m_focusCnt = 0;
			}
			// A 0→10→0 triangle over 20 frames; a count of 15 gives 5, which scales to m_scale +
			// 0.125.
			int cnt = (m_focusCnt > 10) ? (20 - m_focusCnt) : m_focusCnt;
            scale = m_scale + 0.25f * cnt / 10.0f;
		}
		else
		{
			m_focusCnt = 0;
			// Eases back by closing 20% of the gap to m_scale each frame; 1.25 becomes 1.2.
			scale = (transform.localScale.x - m_scale) * 0.8f + m_scale;
		}
		transform.localScale = new Vector3(scale, scale, transform.localScale.z);
	}
	
	// 充当鱼跳跃
	public void SetJumpFrom(GridPosView from, int step)
	{
		GridPosView posView = GetPosView();
		// The offset to the current cell, with view y flipped to world y; the block is put back at
		// the origin cell and walks forward from there.
		float x = (posView.x - from.x) * Const.GRID_SIZE;
		float y = (from.y - posView.y) * Const.GRID_SIZE;
		m_jumpCnt = step;
		m_jumpDX = x / step;
		m_jumpDY = y / step;
		// The sine phase runs from 0 to π over the jump, so the arc rises and then returns to the
		// straight line.
		m_jumpDD = Mathf.PI / step;
		m_jumpX  = transform.position.x - x;
		m_jumpY  = transform.position.y - y;
		m_jumpD  = 0.0f;
		transform.position = new Vector3(m_jumpX, m_jumpY, transform.position.z);
		m_jumpLayer = gameObject.layer;
		gameObject.layer = m_jumpLayer + 1;
		if (m_addOn1)
		{
			m_addOn1.gameObject.layer = m_jumpLayer + 1;
		}
	}
	// 更新跳跃动画
	protected void UpdateJump()
	{
		if (m_jumpCnt > 0)
		{
			m_jumpCnt--;
			// On landing it plays the sound, restores the layer and starts a 12-frame downward
			// move with range 0. That move does not change position but keeps IsMoving true and
			// ends with the landing shake.
			if (m_jumpCnt == 0)
			{
				MAP().m_audioJump.pitch = Random.Range (0.9f, 1.0f);
				MAP().m_audioJump.Play ();

				m_data.ResetFrameCount ();

				GameSupport.SetLayerTree(gameObject, m_jumpLayer);
				SetMove(GridDir.down, 12, 0.0f);
				SetShake(Random.Range (100, 120));
			}
			m_jumpX += m_jumpDX;
			m_jumpY += m_jumpDY;
			m_jumpD += m_jumpDD;
			float y = m_jumpY + Mathf.Sin (m_jumpD) * Const.GRID_SIZE * 3.0f;
			transform.position = new Vector3 (m_jumpX, y, transform.position.z);

			// 减慢节拍
			MAP().HoldUpDown(3);
            if (m_jumpCnt > 2)
            {
                MAP().HoldSweet(2);
            }
		}
	}
	
	// 设置位置动画
	public void SetMove(
		GridDir dir,		// 方向
		int     step,		// 需要次数
		float   range = 1.0f)		// 范围步长
	{
		// Only direction values 0..7 are accepted; any other value leaves the current move
		// unchanged.
		if (((int)dir < 0) || ((int)dir > 7)) 
		{
			return;
		}
		m_moveDir = dir;
		m_moveCnt = step;
		// Per-frame step; step 12 with range 0.7 moves 0.7/12 of a grid each frame, or 0.7 of a
		// grid in total.
		m_moveStep = Const.GRID_SIZE / step;
		m_moveStep *= range;
		m_moveDelay = step + 1;
	}
	// 更新位置动画
	protected void UpdateMove()
	{
		if (m_moveDelay > 0)
		{
			m_moveDelay--;
			if (m_moveDelay == 0)
			{
				SetShake (Random.Range(90, 100));
			}
		}
		if (m_moveCnt > 0)
		{
			float x = transform.localPosition.x;
			float y = transform.localPosition.y;
			switch (m_moveDir)
			{
			case GridDir.up:
				y += m_moveStep;
				break;
			case GridDir.up_right:
				x += m_moveStep;
				y += m_moveStep;
				break;
			case GridDir.right:
				x += m_moveStep;
				break;
			case GridDir.down_right:
				x += m_moveStep;
				y -= m_moveStep;
				break;
			case GridDir.down:
				y -= m_moveStep;
				break;
			case GridDir.down_left:
				x -= m_moveStep;
				y -= m_moveStep;
				break;
			case GridDir.left:
				x -= m_moveStep;
				break;
			case GridDir.up_left:
				x -= m_moveStep;
				y += m_moveStep;
				break;
			}
			transform.localPosition = new Vector3(x, y, transform.localPosition.z);
			m_moveCnt--;
			// On arrival it spawns any pending grass, ripples the water if the block ends exactly
			// on the water row, and clears the direction so that IsFalling and IsFloating become
			// false.
			if (m_moveCnt <= 0)
			{
				DoBringGrass();
				GridMap map = MAP();
				if (map)
				{
					GridPosView pos = GetPosView();
					int waterGrid = map.GetWaterGridView();
					if (pos.y == waterGrid)
					{
						map.MakeGridRipple(pos.x);
					}
				}
				m_moveDir = GridDir.center;
			}
		}
	}
	
	// 设置传送门动画
	public void SetPortal( 
		Portal portal, // 传送门数据
		int    speed,  // 传送动画速度
		int	   delay   // 传送到达后停顿时间
	) 
	{
		m_portal = portal;
		m_portalState = 0;
		m_portalSpeed = speed;
		m_portalDelay = delay;
	}
	// 更新传送门动画
	protected void UpdatePortal()
	{
		if (m_portal != null) 
		{
			switch ( m_portalState ) 
			{
			case 0:
			{
				// Leaves along the entry direction for 0.7 of a grid; a center direction becomes a
				// zero-range down move, so the block fades and shrinks in place.
				GridDir outDir = m_portal.GetDirIN();
				float range = 0.7f;
				if (outDir == GridDir.center)
				{
					outDir = GridDir.down;
					range = 0.0f;
				}
				SetMove(outDir, m_portalSpeed, range);
				FadeOut(m_portalSpeed, false);
				ZoomOut(m_portalSpeed, false);
				m_portalState = 1;
				break;
			}
			case 1:
				if (m_moveCnt <= 0) 
				{
					if (m_portalDelay > 0) 
					{
						// m_moveStep is reused here as the pause countdown; the next SetMove
						// overwrites it.
						m_moveStep = m_portalDelay;
						m_portalState = 2;
					}
					else 
					{
						m_portalState = 3;
					}
				}
				break;
			case 2:
				m_moveStep -= 1;
				if (m_moveStep <= 0) 
				{
					m_portalState = 3;
				}
				break;
			case 3:
			{
				GridDir dir = m_portal.GetDirOUT();
				float range = 0.7f;
				if (dir == GridDir.center)
				{
					dir = GridDir.down;
					range = 0.0f;
				}
				float x = 0;
				float y = 0;
				// (d+4)&7 turns the exit direction by four of the eight steps. Offsets are set
				// only for the four straight directions, so for a diagonal the block starts on the
				// exit cell itself.
				dir = (GridDir)(((int)dir+4)&7);
				switch (dir)
				{
				case GridDir.up:
					y = -1;
					break;
				case GridDir.right:
					x = -1;
					break;
				case GridDir.down:
					y = 1;
					break;
				case GridDir.left:
					x = 1;
					break;
				}
				x *= Const.GRID_SIZE * range;
				y *= Const.GRID_SIZE * range;
				transform.position = new Vector3(m_portal.m_apos[1,0]*Const.GRID_SIZE+x, -m_portal.m_apos[1,1]*Const.GRID_SIZE+y, transform.position.z);
				SetMove(dir, m_portalSpeed, range);
				FadeIn(m_portalSpeed);
				ZoomIn(m_portalSpeed);
				m_portalState = 4;
				break;
			}
			case 4:
				if (m_moveCnt <= 0) 
				{
					// Clearing m_portal ends the sequence and lets IsMoving turn false.
					m_portal = null;
				}
				break;
			}
		}
	}
	
	// 设置摇动动画
	public void SetShake(float shake)
	{
		shake = Mathf.Abs(shake);
		// A weaker shake never cuts short a stronger one, and a new shake starts with the opposite
		// sign to the current one.
		if (shake > Mathf.Abs(m_shake))
		{
			m_shake = (m_shake < 0.0f) ? shake : -shake;
		}
	}
	// 更新摇动动画
	protected void UpdateShake()
	{
		if (!m_enableShake)
		{
			return;
		}
		float v = Mathf.Abs(m_shake);
		if (v > 0.10f)
		{
			// Each frame the amplitude flips sign and decays by 7.5%, so 100 goes to -92.5 and
			// then 85.6, tilting the block a tenth of that around m_degree.
			m_shake = -m_shake * 0.925f;
			transform.localRotation = Quaternion.AngleAxis(m_degree+m_shake*0.1f, Vector3.forward);
		}
		else if (v > 0.01f)
		{
			// Between 0.01 and 0.10 the shake snaps to rest at m_degree; at 0.01 or below the
			// rotation is left untouched.
			m_shake = 0.0f;
			transform.localRotation = Quaternion.AngleAxis(m_degree, Vector3.forward);
		}
	}
	
	// 设置从零缩放到一动画
	public void ZoomIn(int step) 
	{
		m_zoomStep = step;
		m_zoomCnt  = -step;
		transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
	}
	// 设置缩放消失动画
	public void ZoomOut(int step, bool big) 
	{
		m_zoomStep = step;
		m_zoomCnt  = step;
		m_zoomBig  = big;
	}
	// 更新缩放动画
	protected void UpdateZoom() 
	{
		float scale;
		if (m_zoomCnt < 0)
		{
			m_zoomCnt++;
			scale = (float)(m_zoomStep + m_zoomCnt) / m_zoomStep;
			scale *= m_scale;
			transform.localScale = new Vector3(scale, scale, transform.localScale.z);
		}
		else if (m_zoomCnt > 0)
		{
			m_zoomCnt--;
			transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z-0.001f);
			scale = (float)m_zoomCnt / m_zoomStep;
			if (m_zoomBig)
			{
				// Big mode grows instead, from about 0.75 toward 1.5 times m_scale; halfway
				// through (0.5) it gives 1.125.
				scale = (2.0f-scale)*0.75f;
			}
			scale *= m_scale;
			transform.localScale = new Vector3(scale, scale, transform.localScale.z);
		}
	}
}
