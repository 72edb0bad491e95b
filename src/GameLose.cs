using UnityEngine;

/// <summary>
/// Loss screen that fades in from fully transparent.
/// </summary>
public class GameLose : MonoBehaviour {
    // Start is called before the first frame update
    private void Start() {
        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        // Start forces alpha to zero so the fade always begins from clear.
        sprite.material.color = new Color(1f, 1f, 1f, 0f);
    }

    // Update is called once per frame
    private void Update() {
        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        float alpha = sprite.material.color.a;
        if (alpha < 1f) {
            // Alpha grows 0.04 per frame, so full opacity takes about 25 frames; it may end
            // slightly above 1.
            alpha += 0.04f;
        }

        sprite.material.color = new Color(1f, 1f, 1f, alpha);
    }
}
