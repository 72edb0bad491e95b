/*
 * Flies a ball from one grid cell to another and acts on the chess it finds there. While alive, it
 * renews the map's fall and sweet holds every frame. On arrival with a target, it plays a hit
 * sound and effect and may leave grass. It then either puts glasses on the target and drops it to
 * trigger, or removes it with the ghost force. Init must run before the first Update.
 */
using UnityEngine;

public class GhostBall : MonoBehaviour {
    // init from
    private GridPosView m_target;

    private int m_deltaStep;
    private float m_deltaX;
    private float m_deltaY;
    public int m_glasses;
    private bool m_bringGrass;

    private GridMap m_map;
    private bool m_alive = true;

    private int m_fade;

    // Update is called once per frame
    private void Update() {
        if (m_deltaStep > 0) {
            m_deltaStep--;
            transform.position = new Vector3(transform.position.x + m_deltaX, transform.position.y + m_deltaY,
                transform.position.z);
        }

        if (m_alive) {
            // These holds are renewed every frame the ball is alive, so the board keeps waiting
            // for the whole flight.
            m_map.HoldUpDown(Const.GHOST_FALL_HOLD);
            m_map.HoldSweet(Const.SWEET_HOLD);

            if (m_fade < 10) {
                m_fade++;
            }

            Chess target = m_map.GetPosChess(m_target);
            if (target) {
                // The step count reaches 0 only after the flight ends, and m_alive is cleared on
                // the hit, so the hit runs once.
                if (m_deltaStep == 0) {
                    m_map.m_audioGhostHit.pitch = Random.Range(0.8f, 1.0f);
                    m_map.m_audioGhostHit.Play();

                    if (m_bringGrass) {
                        m_bringGrass = false;
                        m_map.CreateStuff("GRAS", m_target);
                    }

                    GameObject ballPs = Instantiate(m_map.m_prefabGhostBallPS, m_map.transform, true);
                    if (ballPs) {
                        ballPs.transform.position = target.transform.position;
                    }

                    // A jailed target, or a ball without glasses, removes the target instead.
                    if (m_glasses > 0 && !target.InJail()) {
                        int sunType = m_glasses;
                        if (sunType == 1 || sunType == 2) {
                            // Sunglasses take a random direction, because Range(1, 3) yields 1 or
                            // 2. Windglasses stay 3.
                            sunType = Random.Range(1, 3);
                        }

                        ((ChessBasic) target).PutOnGlasses(sunType);

                        target.FadeIn(Const.CHESS_FADEIN);
                        target.SetMove(GridDir.down, 25, 0f);
                        target.TriggerEffectAfterMove();
                    }
                    else {
                        m_map.RemoveStuff(RemoveForce.ghost, m_target);
                    }

                    m_map.HoldUpDown(28);
                    m_alive = false;
                }
            }
            else {
                // If the target cell holds no chess, the ball dies without any effect.
                m_alive = false;
            }
        }
        else {
            // After death, the ball counts the fade back down while shrinking by 0.9 per frame,
            // and is destroyed when the count hits zero. All three axes use the x scale.
            m_fade--;
            transform.localScale = new Vector3(transform.localScale.x * 0.9f, transform.localScale.x * 0.9f,
                transform.localScale.x * 0.9f);
            if (m_fade == 0) {
                Destroy(gameObject);
            }
        }

        var ghostball = GetComponent<Renderer>();
        // Alpha peaks at 10/12 because the fade counter stops at 10.
        ghostball.material.color = new Color(1f, 1f, 1f, m_fade / 12f);
    }

    public void Init(GridMap map, GridPosMap from, GridPosMap to, int glasses) {
        m_map = map;
        m_glasses = glasses;
        if (m_map) {
            m_target = m_map.GridPosMapToView(to);

            const int STEP_C = 45;
            m_deltaStep = Random.Range(STEP_C - 3, STEP_C + 4); // 42~48
            // Per-frame step sized so the ball covers the whole cell distance in m_deltaStep
            // frames. Map y is subtracted the other way round, so a larger map y moves the ball
            // down in world space.
            m_deltaX = (to.x - from.x) * (Const.GRID_SIZE * 1) / m_deltaStep;
            m_deltaY = (from.y - to.y) * (Const.GRID_SIZE * 1) / m_deltaStep;

            float dirAngle;
            if (m_deltaY == 0f) {
                dirAngle = m_deltaX < 0f ? -90 : 90;
            }
            else {
                // Turns the sprite to face its travel. Straight down gives 0 degrees, straight up
                // 180, right 90 and left -90.
                dirAngle = Mathf.Atan(-m_deltaX / m_deltaY) / Mathf.PI * 180f;
                if (m_deltaY > 0f) {
                    dirAngle += 180f;
                }
            }

            transform.Rotate(0f, 0f, dirAngle);

            var ball = GetComponent<Renderer>();
            ball.material.color = new Color(1f, 1f, 1f, 0f);
        }
    }

    public void BringGrass() {
        m_bringGrass = true;
    }
}
