/*
 * Animates a slowly shifting blue and red backdrop on this object's quad. Awake builds a square
 * mesh, a 32x32 colour grid and a matching texture. Every Update jitters each cell's colour, pulls
 * the channels back toward set ranges and uploads the texture again. Every sixth Update, Smooth
 * blurs the grid. m_color holds the working colours and m_tex mirrors them, so the changes Smooth
 * makes appear on screen at the next Update.
 */
using UnityEngine;

public class GalaxySim : MonoBehaviour {
	private const int n = 32;
	private Color[,] m_color;
	private Texture2D m_tex;
	/// <summary>
	/// Counts Updates since the last Smooth.
	/// </summary>
	private int cnt;

	void Awake() {
        CreateMesh ();
	}

	void Update()
	{	
		int x, y;
		for (y = 0; y < n; y++) {
			for (x = 0; x < n; x++) {
				float r = m_color [x, y].r;
				float g = m_color [x, y].g;
				float b = m_color [x, y].b;

				r += Random.Range (-0.003f, 0.003f);
				g += Random.Range (-0.003f, 0.003f);
				b += Random.Range (-0.003f, 0.003f);

				// These checks keep each channel near a target. Red stays non-negative and drops
				// whenever it is above blue. Green drifts toward a quarter of red. Blue rises
				// while below 0.2 and falls while above a cap that grows with the row, for example
				// 0.16 at row 0 and 0.78 at row 31, so higher rows can become a brighter blue.
				if (r < 0.0f) r = 0.0f;
				if (r > b) r -= 0.003f;
				if (g < 0.0f) g = 0.0f;
				if (g > r*0.25f) g -= 0.003f;
				if (b < 0.2f) b += 0.003f;
				if (b > (y+8)*0.02f) b -= 0.003f;

				m_color [x, y].r = r;
				m_color [x, y].g = g;
				m_color [x, y].b = b;
				m_tex.SetPixel (x, y, m_color [x, y]);
			}
		}
		m_tex.Apply (false);

		MeshRenderer syncMesh = gameObject.GetComponent<MeshRenderer>();
		syncMesh.material.mainTexture = m_tex;

		cnt++;
		// Because cnt counts 1 to 6 before it resets, Smooth runs on every sixth frame.
		if (cnt > 5) {
			cnt = 0;
			Smooth ();
		}
	}

	/// <summary>
	/// Replaces each inner cell with the mean of its four neighbours, not counting the cell itself.
	/// The work is done in place, so cells later in the scan already read smoothed values. Edge
	/// cells use their three neighbours, and the four corners are never changed.
	/// </summary>
	void Smooth() {
		int x, y;
		for (y = 1; y < n-1; y++) {
			for (x = 1; x < n-1; x++) {
				m_color [x, y].r = (m_color [x, y-1].r + m_color [x, y+1].r + m_color [x-1, y].r + m_color [x+1, y].r) / 4.0f;
				m_color [x, y].g = (m_color [x, y-1].g + m_color [x, y+1].g + m_color [x-1, y].g + m_color [x+1, y].g) / 4.0f;
				m_color [x, y].b = (m_color [x, y-1].b + m_color [x, y+1].b + m_color [x-1, y].b + m_color [x+1, y].b) / 4.0f;
			}
		}
		for (y = 1; y < n-1; y++) {
			m_color [0, y].r = (m_color [0, y-1].r + m_color [0, y+1].r + m_color [1, y].r) / 3.0f;
			m_color [0, y].g = (m_color [0, y-1].g + m_color [0, y+1].g + m_color [1, y].g) / 3.0f;
			m_color [0, y].b = (m_color [0, y-1].b + m_color [0, y+1].b + m_color [1, y].b) / 3.0f;

			m_color [n-1, y].r = (m_color [n-1, y-1].r + m_color [n-1, y+1].r + m_color [n-2, y].r) / 3.0f;
			m_color [n-1, y].g = (m_color [n-1, y-1].g + m_color [n-1, y+1].g + m_color [n-2, y].g) / 3.0f;
			m_color [n-1, y].b = (m_color [n-1, y-1].b + m_color [n-1, y+1].b + m_color [n-2, y].b) / 3.0f;
		}
		for (x = 1; x < n-1; x++) {
			m_color [x, 0].r = (m_color [x, 1].r + m_color [x-1, 0].r + m_color [x+1, 0].r) / 3.0f;
			m_color [x, 0].g = (m_color [x, 1].g + m_color [x-1, 0].g + m_color [x+1, 0].g) / 3.0f;
			m_color [x, 0].b = (m_color [x, 1].b + m_color [x-1, 0].b + m_color [x+1, 0].b) / 3.0f;

			m_color [x, n-1].r = (m_color [x, n-2].r + m_color [x-1, n-1].r + m_color [x+1, n-1].r) / 3.0f;
			m_color [x, n-1].g = (m_color [x, n-2].g + m_color [x-1, n-1].g + m_color [x+1, n-1].g) / 3.0f;
			m_color [x, n-1].b = (m_color [x, n-2].b + m_color [x-1, n-1].b + m_color [x+1, n-1].b) / 3.0f;
		}
	}

	void CreateMesh()
	{
		Vector3[] vertices = new Vector3[4];
		Vector2[] uv = new Vector2[4];
		int[]       triangles = new int[6];

		// Half-size of the quad is 16 * 0.64 = 10.24 units, giving a square 20.48 units wide.
		// Triangles 0,1,2 and 1,3,2 cover it, and the texture spans 0 to 1 on both axes.
		float x = 16 * 0.64f;
		float y = x;
		vertices [0] = new Vector3 (-x, -y);
		vertices [1] = new Vector3 ( x, -y);
		vertices [2] = new Vector3 (-x,  y);
		vertices [3] = new Vector3 ( x,  y);
		uv [0] = new Vector2 (0, 0);
		uv [1] = new Vector2 (1, 0);
		uv [2] = new Vector2 (0, 1);
		uv [3] = new Vector2 (1, 1);
		triangles[0] = 0;
		triangles[1] = 1;
		triangles[2] = 2;
		triangles[3] = 1;
		triangles[4] = 3;
		triangles[5] = 2;

		MeshFilter syncMesh = gameObject.GetComponent<MeshFilter>();
		syncMesh.mesh.vertices = vertices;
		syncMesh.mesh.uv = uv;
		syncMesh.mesh.triangles = triangles;


		m_color = new Color[n,n];
		m_tex = new Texture2D (n, n, TextureFormat.RGB24, false);

		int i, j;
		for (j = 0; j < n; j++) {
			for (i = 0; i < n; i++) {
				// Starting gradient: red grows with distance from column 8 (0.2 at column 0), blue
				// grows with the row from 0.075 to 0.85, red never falls below 0.35 of blue, and
				// green is a quarter of red.
				float r = Mathf.Abs (i - 8) * 0.025f;
				float b = (j + 3) * 0.025f;
				if (r < b * 0.35f) r = b * 0.35f;

				m_color [i, j] = new Color (r, r * 0.25f, b, 1.0f);
				m_tex.SetPixel (i, j, m_color [i,j]);
			}
		}
		m_tex.Apply (false);

		MeshRenderer mr = gameObject.GetComponent<MeshRenderer>();
		mr.material.mainTexture = m_tex;
		// Clamp and bilinear filtering blend the 32x32 cells into a smooth gradient without the
		// edges wrapping into each other.
		mr.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
		mr.material.mainTexture.filterMode = FilterMode.Bilinear;
	}
}
