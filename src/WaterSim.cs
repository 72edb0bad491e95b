/*
 * Draws a water surface as a strip mesh whose top edge ripples and whose height moves one grid
 * level at a time toward a target. SetGridView sets the clamped target m_exp, Update slides the
 * transform toward it over Const.WATRE_SPEED frames per level, splashing the surface as it goes,
 * and SyncWaterGrid snaps straight to it. Ripples live in two alternating buffers that LiveRipple
 * advances at a rate set by delayStep.
 */
using UnityEngine;

public class WaterSim : MonoBehaviour
{
	private const int detail = 12;
	private const int n = 120;
	private float[,] ripple;
	private int rippleEt;
	private float delay;
	private float delayStep;
	private Vector3[] vertices;
	private Vector2[] uv;
	private int[] indices;
	private bool m_scroll;
	private int m_exp = 0;
	private int m_now = 0;
	private int m_cnt = 0;
	private float displayX;
	private float displayY;

	void Awake() {
		CreateWaterMesh();
		PrepareRipple();
		SyncWaterGrid();
	}
	public void SetScrollFlag(bool flag) {
		m_scroll = flag;
	}
	public void SyncWaterGrid() {
		m_now = m_exp;
		m_cnt = 0;
		// Lower levels place the water higher: level 0 sits one Const.GRID_SIZE below displayY,
		// level 2 three.
		transform.localPosition = new Vector3(displayX, displayY - (m_exp + 1) * Const.GRID_SIZE, 0);
	}
	public void SetDisplayOffset(float x, float y) {
		displayX = x;
		displayY = y;
	}
	public bool IsStill() {
		return m_cnt == 0 && m_now == m_exp;
	}
	void Update() {
		if (m_cnt == 0) {
			if (m_now != m_exp) {
				m_cnt = Const.WATRE_SPEED;
			}
		}
		else {
			m_cnt--;
			float s = 0.21333332f;
			if (m_now < m_exp) {
				s = -s;
			}
			transform.position = new Vector3(transform.position.x, transform.position.y + s, transform.position.z);
			AddEnergy(Random.Range(0, n), 3 + Random.Range(0, 8), Random.Range(-0.1f, 0.1f));
			delayStep = 1.0f;
			if (m_cnt == 0) {
				if (m_now > m_exp) {
					m_now--;
				}
				else if (m_now < m_exp) {
					m_now++;
				}
				if (m_now == m_exp) {
					for (int i = 0; i < n; i += 2) {
						AddEnergy(i, 4 + Random.Range(0, 8), Random.Range(-0.1f, 0.1f));
					}
				}
				else {
					m_cnt = Const.WATRE_SPEED;
				}
			}
		}
		// delayStep jumps to 1 on motion or a grid ripple and decays by 0.5% per frame to a floor
		// of 0.3, so at rest LiveRipple runs on about 3 of every 10 frames.
		if (this.delayStep < 0.3f) this.delayStep = 0.3f; else this.delayStep *= 0.995f;
		this.delay += this.delayStep;
		if (this.delay >= 1.0f) {
			this.delay--;
			LiveRipple();
		}
    }
	public int GetGridView() {
		return m_now;
	}
	public void SetGridView(int _level) {
		// Levels are clamped to 0 to 10, or -2 to 10 while scrolling.
		int s = m_scroll ? -2 : 0;
		if (_level < s) _level = s;
		if (_level > 10) _level = 10;
		m_exp = _level;
	}
	public void IncGridView() {
		SetGridView(m_exp - 1);
	}
	public void DecGridView() {
		SetGridView(m_exp + 1);
	}
	public void AddEnergy(int x, float energy) {
		if (0 <= x && x < n) {
			ripple[this.rippleEt,x + 1] += energy;
		}
	}
	public void AddEnergy(int x, int r, float energy) {
		if (r < 0) r = 1;
		float s = 1.5707964f;
		float d = s / r;
		if (0 <= x && x < n) {
			if (ripple[this.rippleEt, x + 1] < 0.0f) energy = -energy;
		}
		AddEnergy(x, energy);
		float t;
		// Neighbours get energy scaled by sin(π/2 − iπ/(2r)); e.g. r 4 gives 0.92, 0.71 and 0.38
		// at distances 1 to 3, and samples off either end are dropped.
		for (int i = 1; i < r; i++) {
			s -= d;
			t = Mathf.Sin(s) * energy;
			AddEnergy(x - i, t);
			AddEnergy(x + i, t);
		}
	}
	public void MakeGridRipple(int x) {
		// Grid column x maps to sample (x + 1) * 12, e.g. column 2 to sample 36, pushed down with
		// a radius of 8 to 12.
		AddEnergy((x + 1) * detail, 8 + Random.Range(0, 5), -0.15f);
		this.delayStep = 1.0f;
	}
	private void PrepareRipple() {
		this.rippleEt = 0;
		// Each buffer holds 120 samples plus a border slot at each end, so sample x is stored at x
		// + 1.
		this.ripple = new float[2,122];
		for (int i = 0; i < 122; i++) {
			this.ripple[0,i] = 0.0f;
			this.ripple[1,i] = 0.0f;
		}
	}
	private void LiveRipple() {
		int s = rippleEt;
		int n = rippleEt + 1 & 1;
		this.rippleEt = n;
		float f = this.ripple[n,0];
		this.ripple[n,0] = this.ripple[n,121];
		this.ripple[n,121] = f;
		for (int i = 0; i < 120; i++) {
			// The buffer that was current is overwritten with the neighbour average from the other
			// buffer minus 0.985 of its own value, which damps the waves.
			this.ripple[s,i + 1] = (this.ripple[n,i] + this.ripple[n,i + 2]) * 0.5f - this.ripple[s,i + 1] * 0.985f;
		}
		float oy = 1.8560001f;
		for (int i = 0; i < 120; i++) {
			this.vertices[i + 120].y = oy + this.ripple[this.rippleEt,i + 1];
		}
		MeshFilter mf = gameObject.GetComponent<MeshFilter>();
		mf.mesh.vertices = this.vertices;
	}
	private void CreateWaterMesh() {
		float width = 12.799999f;
		float dx = width / 119.0f;
		int i;
		this.vertices = new Vector3[240];
		this.uv = new Vector2[240];
		for (i = 0; i < 120; i++) {
			float px = i * dx - 1.28f;
			this.vertices[i] = new Vector3(px, -14.08f);
			this.vertices[i + 120] = new Vector3(px, 1.92f);
			this.uv[i] = new Vector2(0.0f, 0.0f);
			this.uv[i + 120] = new Vector2(0.0f, 1.0f);
		}
		int k = 0;
		indices = new int[714];
		for (i = 0; i < 119; i++) {
			indices[k+0] = i;
			indices[k+1] = i + 1;
			indices[k+2] = i + 120;
			indices[k+3] = i + 1;
			indices[k+4] = i + 1 + 120;
			indices[k+5] = i + 120;
			k += 6;
		}
		MeshFilter mf = gameObject.GetComponent<MeshFilter>();
		mf.mesh.vertices = this.vertices;
		mf.mesh.uv = this.uv;
		mf.mesh.triangles = this.indices;
		Texture2D bm = new Texture2D(1, 512, TextureFormat.RGBA32, true);
		for (int j = 0; j < 512; j++) {
			float d = j * 0.0005f;
			float p = 0.0f;
			// The top nine rows brighten toward the edge, e.g. row 511 adds 0.36 to each colour
			// channel and reaches alpha 0.92.
			if (j > 502) {
				p = (10 - (512 - j)) * 0.04f;
			}
			bm.SetPixel(0, j, new Color(0.3f + p, 0.7f - d + p, 0.8f - d * 0.5f + p, 0.2f + p * 2));
		}
		bm.Apply(true);
		MeshRenderer mr = gameObject.GetComponent<MeshRenderer>();
		mr.material.mainTexture = bm;
		mr.material.mainTexture.filterMode = FilterMode.Bilinear;
	}
}
