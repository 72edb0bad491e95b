/*
 * Holds the state of one map cell: an enabled flag, its view object, one stuff reference per
 * layer, an optional portal, conveyor belt and two fences, plus the frame count used to stop the
 * same cell being cleared twice in one frame. Init must run before any stuff call, because it
 * allocates the layer array. ParseTextMAP fills a cell from level text through the owning GridMap.
 * RemoveStuff and RemoveLayerStuff clear layers from the top down, then reach into this cell and
 * its neighbours through the map to knock out fences.
 */
using UnityEngine;

//===============================================================================
public class GridData
//===============================================================================
{
	public bool m_enable;
	public GameObject m_grid;
	/// <summary>
	/// Owning map; used for frame counts, coordinate conversion, neighbour lookup and object
	/// creation.
	/// </summary>
	private GridMap m_map;
	private GridPosMap m_pos;
	private PortalBase m_portal;
	private ConveyorBelt m_trans;
	private Fence m_fence0;
	private Fence m_fence1;
	/// <summary>
	/// Read by RemoveStuff only when the force is laser, to pick which fences the beam breaks.
	/// </summary>
	public GridDir m_laserDir;

	private Stuff[] m_stuff;
	/// <summary>
	/// Frame count at the last removal on this cell; compared against the map's count to skip
	/// repeat removals within one frame.
	/// </summary>
	private int m_frame;

	public GridData()
	{
	}

	//-----------------------------------------------------
	public void Init(GridMap map, int x, int y)
	{
		m_enable = false;
		m_grid = null;
		m_map = map;
		m_pos.x = x;
		m_pos.y = y;
		m_portal = null;
		m_trans = null;
		m_fence0 = null;
		m_fence1 = null;
		// The array is reused if Init runs again on the same object, so only its contents are
		// cleared.
		if (m_stuff == null) {
			m_stuff = new Stuff[Const.LAYER_TOTAL_NUM];
		}
		for (int i = 0; i < Const.LAYER_TOTAL_NUM; i++) {
			m_stuff[i] = null;
		}
		// Starts equal to the map's current frame, so a forced removal on this cell is skipped
		// until the map's count changes or ResetFrameCount is called.
		m_frame = map.GetFrameCount() ;
	}

	//-----------------------------------------------------
	// 소속된 그리드 맵 반환
	public GridMap MAP()
	{
		return m_map;
	}

	//-----------------------------------------------------
	// 그리드 좌표계 위치 반환
	public GridPosMap GetPosMap()
	{
		return m_pos;
	}

	//-----------------------------------------------------
	// 그리드 좌표계 위치 반환
	public GridPosView GetPosView()
	{
		return m_map.GridPosMapToView(m_pos);
	}

	//-----------------------------------------------------
	// 해당 그리드 활성화 여부 반환
	public bool IsEnable()
	{
		return m_enable;
	}

	//-----------------------------------------------------
	// 해당 레이어에 스터프가 없으면 true 반환
	// 비활성 그리드는 false로 처리함
	public bool IsEmpty(int layer)
	{
		// Disabled cells report not-empty so that nothing can be placed on them.
		if (m_enable == false) {
			return false;
		}
		return GetStuff(layer) == null;
	}

	//-----------------------------------------------------
	// 포탈을 설치하는데 성공하면 true 반환
	// 충돌 처리가 상이하므로 주의
	public bool SetPortal(PortalBase portal)
	{
		// An empty slot takes whatever is passed, including null, which then returns true because
		// null equals null.
		if (m_portal == null) {
			m_portal = portal;
		}
		else if (portal == null) {
			// Passing null clears an existing portal and destroys it, also returning true.
			m_portal.DestroyPortal();
			m_portal = null;
		}
		else {
			Debug.Log("[WARNING] PORTAL CONFLICT IN ("+m_pos.x+","+m_pos.y+")");
			// On a conflict, the new portal wins only when the old one has IO 0 and the new one IO
			// 1; otherwise the incoming portal is destroyed and the result is false.
			if (m_portal.GetIO()==0 && portal.GetIO()==1) {
				m_portal.DestroyPortal();
				m_portal = portal;
			}
			else {
				portal.DestroyPortal();
			}
		}
		return m_portal == portal;
	}

	//-----------------------------------------------------
	public void SetConveyorBelt(ConveyorBelt trans)
	{
		// The previous belt is destroyed even when the same belt is passed in again.
		if (m_trans != null) {
			m_trans.DestroyConveyorBelt();
		}
		if (trans != null) {
			trans.m_data = this;
		}
		m_trans = trans;
	}

	//-----------------------------------------------------
	public ConveyorBelt GetConveyorBelt()
	{
		return m_trans;
	}

	//-----------------------------------------------------
	public void SetStuff(int layer, Stuff stuff)
	{
		// Out-of-range layers are silently ignored; an in-range null just empties the slot.
		if (layer < 0 || layer >= Const.LAYER_TOTAL_NUM) {
			return;
		}
		m_stuff[ layer ] = stuff;
		if (stuff != null) {
			stuff.SetData(this, layer);
			// Placing a hero also moves the frame marker so removals in this frame are not
			// blocked.
			if (stuff.m_type == StuffType.hero) {
				ResetFrameCount();
			}
		}
	}

	//-----------------------------------------------------
	// 해당 레이어에 포함된 스터프 반환
	public Stuff GetStuff(int layer)
	{
		if (layer < 0 || layer >= Const.LAYER_TOTAL_NUM) {
			return null;
		}
		return m_stuff[layer];
	}

	//-----------------------------------------------------
	public void ResetFrameCount()
	{
		// Moves m_frame away from the value recorded at the last removal, so the same-frame
		// equality check in RemoveStuff and RemoveLayerStuff no longer matches.
		m_frame -= 99999;
	}

	//-----------------------------------------------------
	public void SyncFrameCount()
	{
		m_frame = m_map.GetFrameCount();
	}

	//-----------------------------------------------------
	public bool InCAGE()
	{
		// A layer counts only when the stuff on it has the matching type, so a different stuff on
		// that layer reads as false.
		var stuff = m_stuff[Const.LAYER_CAGE];
		if (stuff) {
			return stuff.m_type == StuffType.cage;
		}
		return false;
	}

	//-----------------------------------------------------
	public bool InGRASS()
	{
		var stuff = m_stuff[Const.LAYER_GRASS];
		if (stuff) {
			return stuff.m_type == StuffType.grass;
		}
		return false;
	}

	//-----------------------------------------------------
	public bool CanGrassFall()
	{
		// Layers 5 down to 1 are checked; layer 0 is not consulted. Any stuff that refuses blocks
		// the whole cell.
		for (int i = 5; i >= 1; --i) {
			if (m_stuff[i] && !m_stuff[i].CanGrassFall()) {
				return false;
			}
		}
		return true;
	}

	//-----------------------------------------------------
	public bool CanGrassPass()
	{
		for (int i = 5; i >= 1; --i) {
			if (m_stuff[i] && !m_stuff[i].CanGrassPass()) {
				return false;
			}
		}
		return true;
	}

	//-----------------------------------------------------
	public bool InICE()
	{
		var stuff = m_stuff[Const.LAYER_ICE];
		if (stuff) {
			return stuff.m_type == StuffType.ice;
		}
		return false;
	}

	//-----------------------------------------------------
	public bool InJELLY()
	{
		var stuff = m_stuff[Const.LAYER_JELLY];
		if (stuff) {
			return stuff.m_type == StuffType.jelly;
		}
		return false;
	}

	//-----------------------------------------------------
	public bool InJail()
	{
		return InCAGE() || InJELLY();
	}

	//-----------------------------------------------------
	public void SetFence(Fence fence, int dir)
	{
		if (dir == 0) {
			if (m_fence0 != null) {
				Debug.Log("[ERROR] SetFence(0) - ALREAY HAS ONE");
				return;
			}
			m_fence0 = fence;
		}
		else {
			if (m_fence1 != null) {
				Debug.Log("[ERROR] SetFence(1) - ALREAY HAS ONE");
				return;
			}
			m_fence1 = fence;
		}
	}

	//-----------------------------------------------------
	public void RemoveFence(int dir)
	{
		if (dir == 0) {
			m_fence0 = null;
		}
		else {
			m_fence1 = null;
		}
	}

	//-----------------------------------------------------
	public Fence GetFence(int dir)
	{
		if (dir == 0) {
			return m_fence0;
		}
		else {
			return m_fence1;
		}
	}

	//-----------------------------------------------------
	// 현재 존재하는 스터프 객체 리스트를 버퍼에 복사
	public void BufferStuffsFrom(GridData from)
	{
		// Copies references only and leaves each stuff's back-link pointing at the source cell;
		// SetStuffsFrom later repoints m_data.
		m_enable = true;
		for (int i = 0; i < Const.LAYER_TOTAL_NUM; ++i) {
			m_stuff[i] = from.m_stuff[i];
		}
	}

	//-----------------------------------------------------
	// 버퍼된 스터프에 이동 처리 수행
	public void PortalStuffs(Portal portal)
	{
		for (int i = 0; i < Const.LAYER_TOTAL_NUM; ++i) {
			if (m_stuff[i]) {
				m_stuff[i].SetPortal(portal, Const.PORTAL_SPEED, Const.PORTAL_DELAY);
			}
		}
	}

	//-----------------------------------------------------
	public void MoveStuffs(GridDir dir)
	{
		for (int i = 0; i < Const.LAYER_TOTAL_NUM; ++i) {
			if (m_stuff[i]) {
				m_stuff[i].SetMove(dir, 32, 1.0f);
			}
		}
	}

	//-----------------------------------------------------
	// 버퍼된 스터프를 현재 그리드로 복사
	public void SetStuffsFrom(GridData from)
	{
		for (int i = 0; i < Const.LAYER_TOTAL_NUM; ++i) {
			m_stuff[i] = from.m_stuff[i];
			if (m_stuff[i]) {
				// Only m_data is repointed; the stuff's recorded layer is not refreshed here,
				// unlike SetStuff.
				m_stuff[i].m_data = this;
			}
		}
	}

	//-----------------------------------------------------
	// 버퍼된 스터프를 현재 그리드에서 제거
	public void ClearStuffs()
	{
		for (int i = 0; i < Const.LAYER_TOTAL_NUM; ++i) {
			m_stuff[i] = null;
		}
	}

	//-----------------------------------------------------
	// 라인 통과를 막는 스터프가 있으면 true 반환
	public bool RemoveStuff(RemoveForce force, bool triggerEffect = true)
	{
		var frame = m_map.GetFrameCount();
		if (m_frame == frame) {
			return false;// 해당 프레임에서 이미 체크한 그리드
		}
		bool line_result = false;
		Stuff stuff;
		// The first pass only decides the return value: true if any stuff on layers 5 to 0 blocks
		// a forced line.
		for (int i = 5; i >= 0; --i) {
			stuff = m_stuff[i];
			if (stuff && !stuff.CanForceLinePass()) {
				line_result = true;
				break;
			}
		}
		for (int i = 5; i >= 0; --i) {
			stuff = m_stuff[i];
			if (stuff) {
				// A normal force skips the CanRemove check, so it hits whatever is on top.
				if (force != RemoveForce.normal && !stuff.CanRemove(force)) {
					continue;// 우선순위가 낮은 스터프를 먹어치우지는 않음
				}
				// The frame is marked only once some stuff is actually processed, so a cell whose
				// stuff all refuses can be hit again this frame.
				m_frame = frame;
				// If RemoveFromGrid returns false the stuff keeps its slot but still receives
				// OnRemove and scores.
				if (stuff.RemoveFromGrid(force)) {// 즉시 지워도 괜찮으면
					m_stuff[i] = null;
				}
				stuff.OnRemove(force, triggerEffect);
				stuff.DoGameScore();
				// Stops descending unless the stuff lets removal carry on to the layer beneath it.
				if (!stuff.CanForceDown()) {
					break;// 지우기를 중단하는 경우
				}
			}
		}
		if (force != RemoveForce.normal) {
			if (force == RemoveForce.laser) {
				// A vertical laser breaks dir-0 fences on this cell and the one at y+1; a
				// horizontal one breaks dir-1 fences on this cell and the one at x+1. Other
				// non-normal forces break all four.
				if (m_laserDir == GridDir.up || m_laserDir == GridDir.down) {
					RemoveFence(force, triggerEffect, 0, 0, 0);
					RemoveFence(force, triggerEffect, 0, 1, 0);
				}
				else if (m_laserDir == GridDir.left || m_laserDir == GridDir.right) {
					RemoveFence(force, triggerEffect, 0, 0, 1);
					RemoveFence(force, triggerEffect, 1, 0, 1);
				}
			}
			else {
				RemoveFence(force, triggerEffect, 0, 0, 0);
				RemoveFence(force, triggerEffect, 0, 0, 1);
				RemoveFence(force, triggerEffect, 1, 0, 1);
				RemoveFence(force, triggerEffect, 0, 1, 0);
			}
		}
		return line_result;
	}

	//-----------------------------------------------------
	private void RemoveFence(RemoveForce force, bool triggerEffect, int x, int y, int dir)
	{
		// Offsets are applied in view coordinates; a missing neighbour cell is skipped because
		// GetPosData returns null for it.
		var pos = GetPosView();
		pos.x += x;
		pos.y += y;
		var data = MAP().GetPosData(pos);
		if (data != null) {
			if (dir == 0) {
				if (data.m_fence0 != null && data.m_fence0.CanRemove(force)) {
					data.m_fence0.OnRemove(force, triggerEffect);
				}
			}
			else {
				if (data.m_fence1 != null && data.m_fence1.CanRemove(force)) {
					data.m_fence1.OnRemove(force, triggerEffect);
				}
			}
		}
	}

	//-----------------------------------------------------
	// 특정 스터프를 제거
	public void RemoveLayerStuff(int layer, RemoveForce force, bool triggerEffect)
	{
		var frame = m_map.GetFrameCount() ;
		// Unlike RemoveStuff, a normal force ignores the same-frame guard and always proceeds.
		if (m_frame == frame && force != RemoveForce.normal) {
			return ;// 해당 프레임에서 이미 체크한 그리드
		}
		Stuff stuff = GetStuff(layer);
		if (stuff) {
			if (force != RemoveForce.normal && !stuff.CanRemove(force)) {
				return;// 우선순위가 낮은 스터프를 먹어치우지는 않음
			}
			m_frame = frame;
			if (stuff.RemoveFromGrid(force)) {
				m_stuff[layer] = null;
			}
			stuff.OnRemove(force, triggerEffect);
		}
	}

//================================================
// INTERFACE FOR DATA LOADING
//================================================
	//-----------------------------------------------------
	public void ParseTextMAP(GridPosMap pos, string text)
	{
		text = text.Trim();
		// Empty text makes an enabled cell with a grid object and no stuff; a leading '-' makes a
		// disabled cell with none.
		if (string.IsNullOrEmpty(text)) {
			m_enable = true;
			m_grid = m_map.CreateGrid(pos);
		}
		else if (text[0] == '-') {
			m_enable = false;
			m_grid = null;
		}
		else {
			m_enable = true;
			m_grid = m_map.CreateGrid(pos);
			ParseText(pos, text);
		}
	}

	//-----------------------------------------------------
	public void ParseText(GridPosMap pos, string text)
	{
		// For example, text with two entries separated by '|' creates two stuffs at this position;
		// blank entries are skipped and unrecognised ones are logged.
		var items = text.Split(new[]{ '|' });
		foreach (var item in items) {
			var itm = item.Trim();
			if (!string.IsNullOrEmpty(itm)) {
				if (m_map.CreateStuff(itm, pos) == null) {
					Debug.Log(ValvanixGlobal.debug_line + "UNKNOWN STUFF '" + itm + "'");
				}
			}
		}
	}
}
