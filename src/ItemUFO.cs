/*
 * Animates a UFO that descends on one grid cell, beams up the piece there, flies off and destroys
 * itself. InitUFO must run before Start, because Start plays a sound through the map that InitUFO
 * stores. Update advances a six-state machine once per frame: descend, grow the beam, hold, fade
 * the beam, swing if a piece was caught, then climb away. m_offsetX and m_offsetY place the UFO
 * relative to its target cell, m_light sizes the beam, and m_count counts frames in states 2 and
 * 4.
 */
using System;
using UnityEngine;

public class ItemUFO : MonoBehaviour {
    GridMap m_map;
    GridPosMap m_target;
    int m_state;
    int m_count;
    bool m_catch;
    float m_offsetX;
    float m_offsetY;
    float m_light;

    void Awake() {
        m_state = 0;
        m_count = 0;
        m_catch = false;
        m_offsetX = 0;
        // It starts 15 units above its cell; states 0 and 5 move it between this height and about
        // 0.1.
        m_offsetY = 15f;
        m_light = 0;
    }

    void Start() {
        m_map.m_audioItemUFO_FLY.Play();
    }

    void Update() {
        switch (m_state) {
            case 0: {
                    if (m_offsetY > 0.1f) {
                        // The descent eases out: the step is 8% of the remaining height capped at
                        // 0.25, so from 15 it drops 0.25 per frame until below 3.125, then slows
                        // in proportion.
                        float step = m_offsetY * 0.08f;
                        if (step > 0.25f) {
                            step = 0.25f;
                        }
                        m_offsetY -= step;
                        // The sideways weave's amplitude shrinks with height, so the UFO settles
                        // almost exactly over the cell.
                        m_offsetX = Mathf.Sin(m_offsetY * 0.5f) * (m_offsetY * 0.5f + 0.1f);
                        UpdatePos();
                        UpdateLight(false);
                    } else {
                        m_state = 1;
                        m_map.HoldInput(60);
                        m_map.m_audioItemUFO_TALK.Play();
                    }
                    break;
                }
            case 1: {
                    UpdateLight(true);
                    // The beam grows at most 0.025 per frame and random damping only lowers it, so
                    // this needs at least sixteen frames.
                    if (m_light > 0.39f) {
                        m_state = 2;
                        m_count = 0;
                        // CatchChess sets m_catch, and the hold values passed to the map are
                        // longer when a piece is carried off.
                        CatchChess();
                        m_map.HoldUpDown(m_catch ? 140 : 100);
                        m_map.HoldInput(m_catch ? 120 : 60);
                    }
                    break;
                }
            case 2: {
                    UpdateLight(true);
                    ++m_count;
                    // After 31 frames of beam, a caught piece is removed from the target cell,
                    // converted to view coordinates.
                    if (m_count > 30) {
                        m_state = 3;
                        if (m_catch) {
                            m_map.RemoveStuff(RemoveForce.move, m_map.GridPosMapToView(m_target), true);
                        }
                    }
                    break;
                }
            case 3: {
                    UpdateLight(false);
                    if (m_light < 0.05f) {
                        if (m_catch) {
                            m_state = 4;
                        } else {
                            m_map.m_audioItemUFO_FLY.Play();
                            m_state = 5;
                        }
                        // 30 is the opening swing amplitude used by state 4.
                        m_count = 30;
                    }
                    break;
                }
            case 4: {
                    // The cry starts only while the swing is larger than 6 and neither it nor the
                    // choose sound is playing.
                    if (!m_map.m_audioChoose.isPlaying && !m_map.m_audioItemUFO_AHH.isPlaying &&
                        Mathf.Abs(m_count) > 6) {
                        m_map.m_audioItemUFO_AHH.pitch = UnityEngine.Random.Range(1.0f, 1.5f);
                        m_map.m_audioItemUFO_AHH.Play();
                    }
                    UpdateLight(false);
                    // Each frame the magnitude drops by one and the sign flips: 30, -29, 28, -27
                    // ... 1, 0, so the tilt of count * 0.15 degrees rocks from 4.35 degrees down
                    // to level in thirty frames.
                    if (m_count > 0) {
                        --m_count;
                    } else if (m_count < 0) {
                        ++m_count;
                    }
                    m_count = -m_count;
                    transform.localRotation = Quaternion.AngleAxis(m_count * 0.15f, Vector3.back);
                    if (0 == m_count) {
                        m_map.m_audioItemUFO_FLY.Play();
                        m_state = 5;
                    }
                    break;
                }
            case 5: {
                    if (m_offsetY < 15f) {
                        // The climb eases in: from 0.1 the first step is 0.025, growing with
                        // height until capped at 0.25; the weave has the opposite sign to the
                        // descent.
                        float step = m_offsetY * 0.05f + 0.02f;
                        if (step > 0.25f) {
                            step = 0.25f;
                        }
                        m_offsetY += step;
                        m_offsetX = -Mathf.Sin(m_offsetY * 0.5f) * (m_offsetY * 0.5f + 0.1f);
                        UpdatePos();
                        UpdateLight(false);
                    } else {
                        Destroy(gameObject);
                    }
                    break;
                }
        }
    }

    public void InitUFO(GridMap map, GridPosMap pos) {
        m_map = map;
        m_target = pos;
        UpdatePos();
        UpdateLight(false);
        m_map.HoldInput(90);
    }

    void UpdatePos() {
        float fX = m_target.x * Const.GRID_SIZE;
        // Grid rows grow downward, so y is negated before the fixed 1.92 lift and both offsets are
        // added.
        float fY = -m_target.y * Const.GRID_SIZE + 1.92f;
        transform.position = new Vector3(fX + m_offsetX, fY + m_offsetY, 0);
    }

    /// <summary>
    /// While off, m_light decays by 5% per frame and the trail stays visible until it drops to
    /// 0.05, so the beam fades out; only the inner light strictly follows on.
    /// </summary>
    void UpdateLight(bool on) {
        var lightTrail = transform.GetChild(0).gameObject;
        var lightLight = lightTrail.transform.GetChild(0).gameObject;
        lightLight.SetActive(on);
        if (on) {
            if (m_light < 0.4f) {
                m_light += 0.025f;
            }
            m_light *= UnityEngine.Random.Range(0.98f, 1.0f);
        } else {
            m_light *= 0.95f;
            if (m_light > 0.05f) {
                on = true;
            }
        }
        // The beam is four times wider than tall, e.g. m_light 0.4 scales it to 1.6 by 0.4.
        lightTrail.transform.localScale = new Vector3(m_light * 4, m_light, 1);
        lightTrail.SetActive(on);
    }

    private void CatchChess() {
        var target = m_map.GetPosStuff(StuffLayer.chess, m_target);
        if (null != target) {
            if (target.m_type == StuffType.chess || target.m_type == StuffType.ghost) {
                // A jailed piece is removed at once and is never caught.
                if (target.InJail()) {
                    m_map.RemoveStuff(RemoveForce.move, target.GetPosView(), false);
                } else {
                    if (target.m_type == StuffType.chess) {
                        var ch = target.GetComponent<ChessBasic>();
                        // Only an ordinary non-sweet piece is carried up, rising, shrinking and
                        // fading while scoring; m_catch then makes state 2 remove it and state 4
                        // swing. Sweet pieces and ghosts are removed here, so the UFO leaves
                        // without swinging.
                        if (!ch.IsSweetChess()) {
                            m_catch = true;
                            target.SetMove(GridDir.up, 30, 1);
                            target.ZoomOut(30, false);
                            target.FadeOut(30, false);
                            target.DoGameScore();
                            return;
                        }
                    }
                    m_map.RemoveStuff(RemoveForce.move, target.GetPosView(), true);
                }
            }
        }
    }
}
