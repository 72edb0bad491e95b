/*
 * Runs a decorative bubble that rises at a random fixed speed while swaying side to side. At the
 * water surface it hands a ripple to the assigned WaterSim and destroys itself. Awake picks size,
 * tint, position offset and speed once. m_waterSim must be assigned before the first Update.
 */
using UnityEngine;

public class Bubble : MonoBehaviour {
    public WaterSim m_waterSim;

    private float m_scale;
    private float m_speed;
    private float m_rotateSpeed;
    private float m_swingSpeed;
    private int m_swingStep;
    private int m_swingStepN;
    private int m_swing = 1;

    private void Awake() {
        m_scale = Random.Range(0.2f, 0.4f);
        transform.localScale = new Vector3(m_scale, m_scale, m_scale);
        transform.position = new Vector3(transform.position.x + Random.Range(-0.5f, 0.5f),
            transform.position.y + Random.Range(-0.5f, 0.5f),
            transform.position.z);

        var bubble = GetComponent<Renderer>();
        bubble.material.color = new Color(Random.Range(0.7f, 1f), Random.Range(0.7f, 1f), Random.Range(0.7f, 1f),
            Random.Range(0.8f, 1f));
        m_speed = Random.Range(0.05f, 0.15f);
    }

    // Update is called once per frame
    private void Update() {
        // Movement
        if (m_swingStep <= 0) {
            // The phase length comes from the previous m_swingStepN, giving N to N+2 frames
            // because the int Range excludes its upper bound. On the first call N is 0, so that
            // phase lasts 0 to 2 frames.
            m_swingStep = Random.Range(m_swingStepN, m_swingStepN + 3);
            m_swing = -m_swing;
            m_swingStepN = Random.Range(6, 12);
            // The side speed is at most half the rise speed, its sign follows m_swing, and it
            // decays by 0.9 each frame.
            m_swingSpeed = Random.Range(0.01f, m_speed * 0.5f) * m_swing;
            m_rotateSpeed = Random.Range(-0.5f, 0.5f);
        }

        m_swingStep--;
        m_swingSpeed *= 0.9f;
        transform.position = new Vector3(transform.position.x + m_swingSpeed, transform.position.y + m_speed,
            transform.position.z);
        transform.Rotate(0f, 0f, m_rotateSpeed);

        // Destroy when reach water top
        if (transform.position.y >= m_waterSim.transform.position.y + 16f * 0.104f) {
            // A bubble directly above the sim's origin maps to column 12, and each GRID_SIZE of
            // offset moves twelve columns. The width passed is 3 or 4, because m_scale*6 truncates
            // to 1 or 2.
            float x = (transform.position.x - m_waterSim.transform.position.x) / Const.GRID_SIZE * 12f + 12f;
            m_waterSim.AddEnergy((int) x, (int) (m_scale * 6f) + 2, m_speed * 0.15f);
            Destroy(gameObject);
        }
    }
}
