/*
 * Fades this object's material colour over a fixed number of frames. SetStyle sets the colour,
 * frame count, scene and ID, then each Update steps the alpha. When the count runs out, it
 * notifies the scene with the ID and destroys fade_in objects.
 */
using UnityEngine;

public class Fade : MonoBehaviour
{
    FadeStyle m_style;
    int m_count;
    int m_range;
    Color m_color;
    GameScene m_scene;
    string m_id;

    public void SetStyle(FadeStyle style, int duration, Color color, GameScene scene, string ID)
    {
        m_style = style;
        m_count = duration;
        m_range = duration;
        m_color = color;
        m_scene = scene;
        m_id = ID;

        // fade_in starts opaque and clears; fade_out starts clear and becomes opaque.
        switch (m_style)
        {
            case FadeStyle.fade_in:
                m_color.a = 1;
                break;
            case FadeStyle.fade_out:
                m_color.a = 0;
                break;
        }
        Renderer renderer = GetComponent<Renderer>();
        renderer.material.color = m_color;
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Counts down one per frame. With duration 30, fade_in gives alpha 29/30 after the first
        // frame and reaches 0 on frame 30.
        if (m_count > 0)
        {
            m_count--;
        }
        else if (m_count == 0)
        {
            // Runs once, because setting m_count to -1 sends later frames to the idle branch. A
            // duration of 0 ends here on the first Update, so nothing is divided by zero.
            if (m_scene != null)
            {
                m_scene.OnFadeOver(m_id);

            }
            switch(m_style)
            {
                case FadeStyle.fade_in:
                    Destroy(gameObject);
                    break;
            }
            m_count = -1;
            return;
        }
        else
        {
            m_count = -1;
            return;
        }
        float value = 0;
        switch (m_style)
        {
            case FadeStyle.fade_in:
                value = (float)m_count / m_range;
                break;
            case FadeStyle.fade_out:
                value = (float)(m_range - m_count) / m_range;
                break;
        }
        m_color.a = value;
        Renderer renderer = GetComponent<Renderer>();
        renderer.material.color = m_color;
    }
}
