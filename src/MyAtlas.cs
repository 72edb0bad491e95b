/*
 * Makes the inspector-assigned atlas available statically; GetGameAtlas returns null until an
 * instance's Awake has run.
 */
using UnityEngine;
using UnityEngine.U2D;

public class MyAtlas : MonoBehaviour
{
    public SpriteAtlas m_atlasGame;

    static SpriteAtlas _atlasGame;

    private void Awake()
    {
        _atlasGame = m_atlasGame;
    }

    public static SpriteAtlas GetGameAtlas()
    {
        return _atlasGame;
    }
}
