/*
 * Stretches a particle line along one axis for thirteen frames, then stops the particles,
 * schedules destruction after five seconds and shrinks the line until then. Init picks the axis:
 * true stretches local z, false stretches local x, and false is the default if Init is never
 * called.
 */
using UnityEngine;

public class BlastLine : MonoBehaviour {
    private int state;
    private int count;
    private bool m_arrowDir;

    // Update is called once per frame
    private void Update() {
        switch (state) {
            case 0:
                count++;
                // On the thirteenth frame the scale below is still set, to 39, before shrinking
                // starts on the next frame.
                if (count > 12) {
                    state = 1;

                    var ps = GetComponent<ParticleSystem>();
                    ps.Stop();
                    Destroy(gameObject, 5.0f);
                }

                if (m_arrowDir) {
                    transform.localScale = new Vector3(1f, 1f, count * 3f);
                }
                else {
                    transform.localScale = new Vector3(count * 3f, 1f, 1f);
                }

                break;

            case 1:
                // Height shrinks faster than the other two axes, so the line thins out as it
                // fades.
                transform.localScale = new Vector3(transform.localScale.x * 0.97f, transform.localScale.y * 0.92f,
                    transform.localScale.z * 0.97f);
                break;
        }
    }

    public void Init(bool arrowDir) {
        m_arrowDir = arrowDir;
    }
}
