/*
 * Lays out a nine-slice frame from the nine children of child 0, at 100 pixels per unit, so the
 * box spans w by h pixels. Corners move outward, edge pieces stretch along their edge, and the
 * centre stretches both ways. Awake fills m_grid by column x and row y from child index y*3+x,
 * then sizes the box to 1056 by 1630.
 */
using UnityEngine;

public class InfoBox : MonoBehaviour {
    private GameObject[,] m_grid;

    private void Awake() {
        GameObject wall = transform.GetChild(0).gameObject;

        m_grid = new GameObject[3, 3];
        for (int y = 0; y < 3; y++) {
            for (int x = 0; x < 3; x++) {
                m_grid[x, y] = wall.transform.GetChild(y * 3 + x).gameObject;
            }
        }

        MakeSize(1056, 1630);
    }

    public void MakeSize(int w, int h) {
        const int REAL_W = 100 + 16 + 16;
        const int REAL_h = 105 + 29 + 29;

        // w / 2 is integer division. For 1056 this gives 528-132+2 = 398, so corners sit at ±3.98
        // units. For h = 1630 they sit at ±6.53.
        float wax = w / 2 - REAL_W + 2;
        float hax = h / 2 - REAL_h + 1;
        wax = wax / 100f;
        hax = hax / 100f;

        m_grid[0, 0].transform.localPosition = new Vector3(-wax, hax, 0f);
        m_grid[2, 0].transform.localPosition = new Vector3(wax, hax, 0f);
        m_grid[0, 2].transform.localPosition = new Vector3(-wax, -hax, 0f);
        m_grid[2, 2].transform.localPosition = new Vector3(wax, -hax, 0f);
        m_grid[1, 0].transform.localPosition = new Vector3(0f, hax, 0f);
        m_grid[1, 2].transform.localPosition = new Vector3(0f, -hax, 0f);
        m_grid[0, 1].transform.localPosition = new Vector3(-wax, 0f, 0f);
        m_grid[2, 1].transform.localPosition = new Vector3(wax, 0f, 0f);

        // Stretch factor is the leftover size in piece widths. (1056-396)/132 = 5, and
        // (1630-489)/163 = 7.
        wax = (w - REAL_W * 3) / (float) REAL_W;
        hax = (h - REAL_h * 3) / (float) REAL_h;
        m_grid[1, 0].transform.localScale = new Vector3(wax, 1f, 1f);
        m_grid[1, 2].transform.localScale = new Vector3(wax, 1f, 1f);
        m_grid[0, 1].transform.localScale = new Vector3(1f, hax, 1f);
        m_grid[2, 1].transform.localScale = new Vector3(1f, hax, 1f);
        m_grid[1, 1].transform.localScale = new Vector3(wax, hax, 1f);
    }
}
