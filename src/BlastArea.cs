/*
 * Grows this object's scale for thirteen frames, then stops its particle system once and destroys
 * the object five seconds later.
 */
using UnityEngine;

public class BlastArea : MonoBehaviour {
    private int count = 12;
    private float delta = 0.3f;

    // Update is called once per frame
    private void Update() {
        if (count >= 0) {
            count--;

            // The first two frames grow by 0.3 each. After that, each step is 0.9 times the
            // previous one.
            if (count < 10) {
                delta = delta * 0.9f;
            }

            transform.localScale = new Vector3(transform.localScale.x + delta, transform.localScale.y + delta,
                transform.localScale.z + delta);
        }
        else if (count > -100) {
            // Setting count to -100 makes both branches false on later frames, so Stop and Destroy
            // run only once.
            count = -100;
            var ps = GetComponent<ParticleSystem>();
            ps.Stop();

            Destroy(gameObject, 5.0f);
        }
    }
}
