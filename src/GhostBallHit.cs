using UnityEngine;

public class GhostBallHit : MonoBehaviour {
    private int count = 120;

    // Update is called once per frame
    private void Update() {
        if (count >= 0) {
            count--;
        }
        else {
            Destroy(gameObject, 2.0f);
        }
    }
}
