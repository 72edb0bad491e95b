/*
 * Runs the win panel. It fades the whole tree in by 0.04 alpha per frame and keeps children 2 to 4
 * spinning. Once fully visible, it counts the shown score up toward m_map.m_score on the six
 * CharObj digits under child 0. It also advances child 1's star sprite as each GetStarVal
 * threshold is passed.
 */
using UnityEngine;

public class GameWin : MonoBehaviour {
    public GridMap m_map;
    public Sprite[] m_spStar;

    private CharObj[] m_score;
    private float m_alpha;
    private int m_scoreDis;
    private int m_star;

    private void Awake() {
        // init title text
        var titleText = transform.GetChild(0).gameObject;
        m_score = new CharObj[6];
        for (int k = 0; k < 6; k++) {
            m_score[k] = titleText.transform.GetChild(k).gameObject.GetComponent<CharObj>();
            // The six digits are spaced 1.1 units apart and centred on the title, from -2.75 to
            // 2.75.
            m_score[k].transform.localPosition = new Vector3((k - 2.5f) * 1.1f, m_score[k].transform.localPosition.y,
                m_score[k].transform.localPosition.z);
            m_score[k].SetChar('0');
        }

        GameSupport.SetColorTree(gameObject, new Color(1f, 1f, 1f, m_alpha));
    }

    // Update is called once per frame
    private void Update() {
        // Update Mark
        transform.GetChild(2).gameObject.transform.Rotate(0f, 0f, -3f);
        transform.GetChild(3).gameObject.transform.Rotate(0f, 0f, -2f);
        transform.GetChild(4).gameObject.transform.Rotate(0f, 0f, 1f);

        if (m_alpha < 1f) {
            m_alpha += 0.04f;
            GameSupport.SetColorTree(gameObject, new Color(1f, 1f, 1f, m_alpha));
        }
        else {
            // Update text
            if (m_scoreDis < m_map.m_score) {
                UpdateScore();
            }

            if (m_star < Const.GAME_STAR_NUM) {
                UpdateStar();
            }
        }
    }

    private void UpdateScore() {
        // Each step is a twentieth of the remaining gap plus one, so the count never stalls and
        // never overshoots. For example, going from 0 toward 1000, the first step is 51.
        m_scoreDis += (m_map.m_score - m_scoreDis) / 20 + 1;

        string str = m_scoreDis.ToString();
        for (int k = 0; k < 6; k++) {
            if (k >= str.Length) {
                break;
            }

            // Digits fill from the right. Unused leading slots keep '0', and a number longer than
            // six digits shows only its lowest six.
            m_score[6 - 1 - k].SetChar(str[str.Length - 1 - k]);
        }

        m_map.m_audioScore.volume = 1f;
        if (!m_map.m_audioScore.isPlaying) {
            m_map.m_audioScore.Play();
        }
    }

    private void UpdateStar() {
        // At most one star is added per frame. m_spStar needs GAME_STAR_NUM+1 entries because the
        // index is read after the increment.
        if (m_scoreDis >= m_map.GetStarVal(m_star)) {
            m_star++;
            SpriteRenderer star = transform.GetChild(1).gameObject.GetComponent<SpriteRenderer>();
            star.sprite = m_spStar[m_star];
        }
    }
}
