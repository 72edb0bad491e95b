/*
 * Finds match-three runs on a working copy of the board and tests whether any swap could make one.
 * SetMap sizes the grid and the caller fills in each SweetData.chess. Analyze then marks
 * horizontal and vertical runs of three or more still pieces of the same type, and GetSweetType
 * turns each cell's run lengths and key flag into a sweet kind. HasRemoveChance reuses Analyze: it
 * swaps pieces only in m_data, analyzes, then undoes the swap. It calls Clean between attempts
 * because Analyze skips any cell that already carries run values.
 */
using UnityEngine;

public struct SweetData {
	public Chess chess;
	public int scanX, scanY;
	public bool key;
	public int valueX, valueY;
	public bool grass;

	/// <summary>
	/// Reset also drops the piece reference, while Clean keeps it so the same board can be analyzed
	/// again.
	/// </summary>
	public void Reset() {
		chess = null;
		Clean();
	}
	public void Clean() {
		scanX = 0;
		scanY = 0;
		key = false;
		valueX = 0;
		valueY = 0;
		grass = false;
	}
	public bool IsSweet() {
		return (valueX>=3) || (valueY>=3);
	}
	/// <summary>
	/// Without a key, any run of 3 or more is a plain sweet. A key cell gives sweet5 for a run of 5
	/// or more, sweetX where a row run and a column run of 3+ cross, and sweet4 otherwise, for
	/// example a key cell in a row of 4.
	/// </summary>
	public SweetType GetSweetType() {
		SweetType st = SweetType.none;
		if( (valueX>=3) || (valueY>=3) ) {
			st = SweetType.sweet;
			if( key ) {
				if( (valueX>=5) || (valueY>=5) ) {
					st = SweetType.sweet5;
				} else if( (valueX>=3) && (valueY>=3) ) {
					st = SweetType.sweetX;
				} else {
					st = SweetType.sweet4;
				}
			}
		}
		return st;
	}
}

public class SweetAnalyzer {
	public SweetData[,] m_data;
	private GridMap m_map;

	// undo
	private bool m_undo;
	private GridPosView m_undoPos;
	private GridDir m_undoDir;

	public void SetMap( GridMap map ) {
		m_map = map;
		m_data = new SweetData[m_map.m_boardRange, m_map.m_boardRange];
	}

	public void Reset() {
		if( null==m_map ) return;

		m_undo = false;
		for(int j = 0; j < m_map.m_boardRange; j++) {
			for(int i = 0; i < m_map.m_boardRange; i++) {
				m_data [i, j].Reset ();
			}
		}
	}

	public void Clean() {
		if( null==m_map ) return;

		for(int j = 0; j < m_map.m_boardRange; j++) {
			for(int i = 0; i < m_map.m_boardRange; i++) {
				m_data [i, j].Clean ();
			}
		}
	}

	public bool Analyze() {
		if( null==m_map ) return false;

		bool find = false;
		int i, j, k, count, scan;
		Chess ch, ch2;
		bool key;
		bool grass;

		scan = 0;
		// These are the cell of the last swap and its neighbour; a run that covers either one gets
		// its key there.
		GridPosView hintPos = m_map.m_exchangePos;
		GridPosView hintTarg = m_map.GetNextPos (hintPos, m_map.m_exchangeDir);

		// --- AnalyzeX ---
		for (j = 0; j < m_map.m_boardRange; j++) {
			// Starts stop two cells from the edge because a run needs three cells. Cells already
			// in a row run are skipped, so each run is recorded only once, from its leftmost cell.
			for (i = 0; i < m_map.m_boardRange - 2; i++) {
				if( m_data [i, j].valueX > 0 ) {
					continue;
				}
				ch = m_data [i, j].chess;
				key = false;
				if(ch) {
					if( ! ch.CanRemove( RemoveForce.move ) ) continue;	// skip...
					if( ch.IsGhostChess() ) continue;	// skip...
					if( ! ch.IsMoving() ) {
						count = 1;
						// A run grows to at most 9 cells and ends at an empty, moving or
						// different-type cell.
						for (k = 1; k < 9; k++) {
							if (i + k >= m_map.m_boardRange)
								break;
							ch2 = m_data [i + k, j].chess;
							if(ch2==null)
								break;
							if(ch2.IsMoving())
								break;
							if (!ch.IsSameTypeChess (ch2))
								break;
							count++;
						}
						if (count >= 3) {
							// Both passes share scan, so every row run and column run gets its own
							// id, counting up from 1.
							scan++;
							grass = false;
							find = true;
							for (k = 0; k < count; k++) {
								// Grass on any cell of a run spreads to the whole run. Only the
								// first hinted cell gets the key; a run of 4 or more with no
								// hinted cell puts the key on its first cell instead.
								if (m_data [i + k, j].grass) {
									grass = true;
								}
								m_data [i + k, j].scanX = scan;
								m_data [i + k, j].valueX = count;
								if (hintPos.IsEqual (i + k, j) || hintTarg.IsEqual(i+k, j)) {
									if (!key) {
										m_data [i + k, j].key = true;
									}
									key = true;
								}
							}
							if (grass) {
								for (k = 0; k < count; k++) {
									m_data [i + k, j].grass = true;
								}
							}
							if (count > 3 && !key) {
								m_data [i, j].key = true;
							}
						}
					}
				}
			}
		}

		// --- AnalyzeY ---
		for (i = 0; i < m_map.m_boardRange; i++) {
			for (j = 0; j < m_map.m_boardRange - 2; j++) {
				if( m_data [i, j].valueY > 0 ) {
					continue;
				}
				ch = m_data [i, j].chess;
				key = false;
				if(ch) {
					if( ! ch.CanRemove( RemoveForce.move ) ) continue;	// skip...
					if( ch.IsGhostChess() ) continue;	// skip...
					if( ! ch.IsMoving() ) {
						count = 1;
						for (k = 1; k < 9; k++) {
							if (j + k >= m_map.m_boardRange)
								break;
							ch2 = m_data [i, j + k].chess;
							if(ch2==null)
								break;
							if(ch2.IsMoving())
								break;
							if (!ch.IsSameTypeChess (ch2))
								break;
							count++;
						}
						if (count >= 3) {
							scan++;
							grass = false;
							find = true;
							for (k = 0; k < count; k++) {
								if (m_data [i, j + k].grass) {
									grass = true;
								}
								m_data [i, j + k].scanY = scan;
								m_data [i, j + k].valueY = count;
								if (hintPos.IsEqual (i, j + k) || hintTarg.IsEqual(i, j+k)) {
									if (!key) {
										m_data [i, j + k].key = true;
									}
									key = true;
								}
							}
							if (grass) {
								for (k = 0; k < count; k++) {
									m_data [i, j + k].grass = true;
								}
							}
							if (count > 3 && !key) {
								m_data [i, j].key = true;
							}
						}
					}
				}
			}
		}

		// check matrix...
		for (j = 0; j < m_map.m_boardRange; j++) {
			for (i = 0; i < m_map.m_boardRange; i++) {
				// Cells whose runs are at most 3 long in both directions lose the key. Where runs
				// of 3+ cross, the key is cleared from both runs and moved to the crossing cell,
				// so an L made of two 3-runs keys only its corner.
				if (m_data [i, j].valueX <= 3 && m_data [i, j].valueY <= 3) {
					m_data [i, j].key = false;
				}
				if (m_data [i, j].valueX >= 3 && m_data [i, j].valueY >= 3) {
					RemoveKeyByScan (m_data[i, j].scanX, m_data[i, j].scanY);
					m_data [i, j].key = true;
				}
			}
		}

		return find;
	}

	/// <summary>
	/// Clears the key on every cell that belongs to row run scanX or column run scanY.
	/// </summary>
	private void RemoveKeyByScan( int scanX, int scanY ) {
		for (int j = 0; j < m_map.m_boardRange; j++) {
			for (int i = 0; i < m_map.m_boardRange; i++) {
				if( m_data[i, j].scanX==scanX || m_data[i, j].scanY==scanY ) {
					m_data [i, j].key = false;
				}
			}
		}
	}

	/// <summary>
	/// For each cell, tries the directions from GridDir.up in steps of two while below
	/// GridDir.left. It returns true if both pieces are special or a ghost, or if swapping them
	/// creates a run. On success it returns before Clean, so m_data keeps that trial's run values.
	/// </summary>
	public bool HasRemoveChance() {
		for(int j = 0; j < m_map.m_boardRange; j++) {
			for(int i = 0; i < m_map.m_boardRange; i++) {
				for(GridDir dir = GridDir.up; dir<GridDir.left; dir += 2) {
					GridPosView pos;
					pos.x = i;
					pos.y = j;
					if( BothSweetChess(pos, dir) ) {
						return true;
					}
					ExchangeChess(pos, dir);
					bool need = Analyze ();
					UndoExchangeChess ();
					if (need) {
						return true;
					}
					Clean ();
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Swaps only the m_data references, not the map itself. m_undo is cleared first, so a swap
	/// refused for a fence, an off-board or empty cell, or a piece that can't be dragged leaves
	/// nothing to undo.
	/// </summary>
	public void ExchangeChess( GridPosView pos, GridDir dir ) {
		m_undo = false;

		if( m_map.CanStopByFence (pos, dir) ) {
			return;
		}

		GridPosView npos = GetNextPos( pos, dir );
		Chess ch = GetPosChess( pos );
		Chess ch2 = GetPosChess( npos );
		if(ch && ch2 && ch.CanDrag() && ch2.CanDrag()) {
			m_data[pos.x, pos.y].chess = ch2;	// swap
			m_data[npos.x, npos.y].chess = ch;

			// save for undo...
			m_undo = true;
			m_undoPos = pos;
			m_undoDir = dir;
		}
	}

	/// <summary>
	/// Swapping the same pair again restores it. That call sets m_undo again, which is why it is
	/// reset afterwards.
	/// </summary>
	public void UndoExchangeChess() {
		if( m_undo ) {
			ExchangeChess( m_undoPos, m_undoDir );
			m_undo = false;
		}
	}

	private GridPosView GetNextPos( GridPosView pos, GridDir dir ) {
		switch(dir) {
		case GridDir.up:	pos.y--;	break;
		case GridDir.down:	pos.y++;	break;
		case GridDir.left:	pos.x--;	break;
		case GridDir.right:	pos.x++;	break;
		// An unknown direction gives a position far off the board, so GetPosChess returns null for
		// it.
		default:
			pos.x = -10000;
			pos.y = -10000;
		break;
		}
		
		return pos;
	}

	private bool IsValidPos( GridPosView pos ) {
		return pos.x >= 0
			&& pos.x < m_map.m_boardRange
			&& pos.y >= 0
			&& pos.y < m_map.m_boardRange;
	}

	private Chess GetPosChess( GridPosView pos ) {
		if (IsValidPos (pos)) {
			return m_data [pos.x, pos.y].chess;
		}

		return null;
	}

	public bool IsGhostChess(GridPosView pos) {
		Chess ch = GetPosChess(pos);
		if (ch) {
			return (ch.m_type == StuffType.ghost);
		}

		return false;
	}

	/// <summary>
	/// Returns false if either cell is empty or off the board. Otherwise a ghost on either side is
	/// enough to return true.
	/// </summary>
	public bool BothSweetChess( GridPosView pos, GridDir dir ) {
		GridPosView npos = GetNextPos (pos, dir);

		Chess ch = GetPosChess( pos );
		Chess ch2 = GetPosChess( npos );
		if (ch && ch2) {
			if ( ch.m_type == StuffType.ghost || ch2.m_type == StuffType.ghost ) {
				return true;
			}

			return (ch.IsSweetChess () && ch2.IsSweetChess());
		}

		return false;
	}
}
