/*
 * Two integer grid-coordinate structs, one for map positions and one for view positions, each
 * compared by x and y.
 */
using UnityEngine;

public struct GridPosMap {
	public int x, y;

	public void Clean() {
		x = 0;
		y = 0;
	}

	public bool IsEqual( GridPosMap pos ) {
		return this.x==pos.x && this.y==pos.y;
	}
}

public struct GridPosView {
	public int x, y;

	public bool IsEqual( int ix, int iy ) {
		return this.x==ix && this.y==iy;
	}
}
