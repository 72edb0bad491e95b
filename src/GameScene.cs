/*
 * Base scene. Awake caps the frame rate at 30 and loads GameSupport's shared resources; Fade calls
 * OnFadeOver.
 */
using UnityEngine;

public abstract class GameScene : GameShade
{
    void Awake()
    {
        Application.targetFrameRate = 30;
        Debug.Log(Screen.currentResolution + " | " + Screen.width + "x" + Screen.height);

        GameSupport.Init();
    }

    public virtual void OnFadeOver(string id)
    {

    }
}
