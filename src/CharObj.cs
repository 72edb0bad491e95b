/*
 * Shows one font glyph on this object's SpriteRenderer using GameSupport's font sprites, and moves
 * it horizontally while keeping local y and z.
 */
using UnityEngine;

public class CharObj : MonoBehaviour
{
    public void SetChar(char c)
    {
        SpriteRenderer spriterenderer = GetComponent<SpriteRenderer>();
        spriterenderer.sprite = GameSupport.GetFontSprite(c);
    }

    public void SetPosX(float x)
    {
        transform.localPosition = new Vector3(x, transform.localPosition.y, transform.localPosition.z);
    }
}
