/*
 * Static helpers shared by the scenes: spawning Fade overlays, bitmap-font drawing and sprites,
 * stepping scenes by build index, recursive colour, layer and sorting changes over a hierarchy,
 * and saving, loading and scaling PNGs. Init must run before the font sprites or the fade and font
 * textures are used; GameScene calls it in Awake.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;

public class GameSupport : MonoBehaviour
{
    static Material m_materialFont;

    public static Texture2D m_textureFade = null;
    static Texture2D m_textureFont;

    static Sprite[] m_fontSprites;

    const int m_validFontNum = 68;

    public static void Fade(FadeStyle style, int duration, Color color, GameScene scene = null, string ID = null)
    {
        // Loads the prefab from Resources on every call; if it is missing, nothing is spawned and
        // no callback ever comes.
        GameObject go = Resources.Load("Prefabs/_Support/Fade") as GameObject;
        if (go != null)
        {
            GameObject child = Instantiate(go, null, true);
            Fade fade = child.GetComponent<Fade>();
            fade.SetStyle(style, duration, color, scene, ID);
        }
    }

    public static void Init()
    {
        // Each asset is loaded only once, so repeated calls from every scene's Awake cost little.
        if (m_textureFade == null)
        {
            m_textureFade = Resources.Load("Textures/UI/Fade") as Texture2D;
        }

        if (m_materialFont == null)
        {
            m_materialFont = Resources.Load("Materials/Font") as Material;
        }

        if (m_textureFont == null)
        {
            m_textureFont = Resources.Load("Textures/UI/Font") as Texture2D;
        }

        if (m_fontSprites == null)
        {
            m_fontSprites = new Sprite[m_validFontNum];
            // Cells are square, one tenth of the texture height. Glyph i sits in column i/10 and
            // row i%10 counted from the top, so i=12 gives a rect at (delta, 7*delta), because
            // texture y grows upward.
            int delta = m_textureFont.height / 10;
            for (int i = 0; i < m_validFontNum; i++)
            {
                int x = i / 10;
                int y = i % 10;
                m_fontSprites[i] = Sprite.Create(m_textureFont, new Rect(x * delta, (9 - y) * delta, delta, delta), new Vector2(0.5f, 0.5f));
            }
        }
    }

    public static void LoadPrevScene()
    {
        // Scenes are stepped by build index, so their order in the build settings defines previous
        // and next.
        int index = SceneManager.GetActiveScene().buildIndex;
        SceneManager.LoadSceneAsync(index - 1);
    }

    public static void LoadNextScene()
    {
        int index = SceneManager.GetActiveScene().buildIndex;
        SceneManager.LoadSceneAsync(index + 1);
    }

    public static void ReloadScene()
    {
        Scene scene = SceneManager.GetActiveScene();
        SceneManager.LoadSceneAsync(scene.buildIndex);
    }

    public static void DrawTexture(Rect rect, Texture texture, Color color)
    {
        if (texture == null)
        {
            return;
        }

        // Draws the whole texture (UV 0 to 1) with no border, tinted by color, through the font
        // material; a null texture is ignored.
        Graphics.DrawTexture(rect, texture, new Rect(0, 0, 1, 1), 0, 0, 0, 0, color, m_materialFont);
    }

    public static void DrawTexture(Rect rect, Texture texture, Rect rectSrc, Color color)
    {
        if (texture == null)
        {
            return;
        }

        Graphics.DrawTexture(rect, texture, rectSrc, 0, 0, 0, 0, color, m_materialFont);
    }

    public static void DrawFade(Color color)
    {
        // Covers the full screen with the fade texture; nothing is drawn if Init has not loaded
        // it.
        DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_textureFade, color);
    }

    public static void SetColor(GameObject obj, Color color)
    {
        if (obj == null)
        {
            return;
        }

        Renderer render = obj.GetComponent<Renderer>();
        if (render)
        {
            render.material.color = color;
        }
    }

    public static void SetColorTree(GameObject obj, Color color)
    {
        if (obj == null)
        {
            return;
        }
        Renderer render = obj.GetComponent<Renderer>();
        if (render)
        {
            render.material.color = color;
        }
        // Recurses depth-first, so every descendant gets the same colour; objects without a
        // Renderer are skipped but their children are still visited.
        for (int i = 0; i < obj.transform.childCount; i++)
        {
            SetColorTree(obj.transform.GetChild(i).gameObject, color);
        }
    }

    public static void SetLayerTree(GameObject obj, int layer)
    {
		obj.layer = layer;
        for (int i = 0; i < obj.transform.childCount; i++)
        {
            SetLayerTree(obj.transform.GetChild(i).gameObject, layer);
        }
    }

    public static void ChangeSortingOrderTree(GameObject obj, int delta)
    {
        // There is no Renderer check here, so every object in the tree must have one.
        Renderer renderer = obj.GetComponent<Renderer>();
        renderer.sortingOrder += delta;

        for (int i = 0; i < obj.transform.childCount; i++)
        {
            ChangeSortingOrderTree(obj.transform.GetChild(i).gameObject, delta);
        }
    }

    public static void DrawText(Rect rect, string text, Color color)
    {
        // Uppercasing maps letters onto the glyphs the font holds. Each character advances 0.825
        // of the cell width, so glyphs overlap slightly, and skipped characters such as spaces
        // still leave a gap.
        text = text.ToUpper();
        for (int i = 0; i < text.Length; i++)
        {
            DrawFont(rect, text[i], color);
            rect.x += rect.width * 0.825f;
        }
    }

    public static void DrawFont(Rect rect, char ch, Color color)
    {
        // Only '!' (33) to 'c' (99) can be drawn. For example, 'A' (65) gives n=32, column 3 and
        // row 2, so its source rect starts at UV (0.375, 0.7).
        if (ch <= ' ' || ch >= 'd')
        {
            return;
        }
        int offsetASCII = '!';

        int n = ch - offsetASCII;
        int idX = n / 10;
        int idY = n % 10;

        DrawTexture(rect, m_textureFont, new Rect(idX * 0.125f, (9 - idY) * 0.1f, 0.125f, 0.1f), color);
    }

    public static Sprite GetFontSprite(int ch)
    {
        // Accepts 33 to 99, so n runs from 0 to 66 and stays within the 68 sprites that Init
        // builds.
        if (ch <= 32 || ch >= 100)
        {
            return null;
        }
        int offsetASCII = '!';

        int n = ch - offsetASCII;

        return m_fontSprites[n];
    }

    public static void SaveTextureToPNG(Texture2D texture, string fileName)
    {
        // PNG化
        byte[] bytes = texture.EncodeToPNG();

        // Files are kept under the persistent data path with .png appended, the same path that
        // LoadTextureFromPNG reads.
        fileName = Application.persistentDataPath + "/" + fileName + ".png";
        // 保存
        File.WriteAllBytes(fileName, bytes);
    }

    public static Texture2D LoadTextureFromPNG(string fileName)
    {
        fileName = Application.persistentDataPath + "/" + fileName + ".png";

        // Returns null for an empty file, data that cannot be decoded, or any I/O error; errors
        // are logged, not thrown.
        try
        {
            byte[] bytes = File.ReadAllBytes(fileName);
            if (bytes.Length > 0)
            {
                //仮サイズにファイルから読みとったデータを使用してTexture作る
                Texture2D tex = new Texture2D(128, 128);
                //実サイズはTextureに投げたら解析して上のtexサイズが変わる
                if (tex.LoadImage(bytes))
                {
                    return tex;
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.Log("[ERROR] " + e.ToString());
        }
        return null;
    }

    public static Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
    {
        // Fills each target pixel by bilinear sampling at its normalised coordinate, without
        // mipmaps; the source must be CPU-readable, and Apply uploads the pixels once at the end.
        Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, false);

        for (int i = 0; i < result.height; ++i)
        {
            for (int j = 0; j < result.width; ++j)
            {
                result.SetPixel(j, i, source.GetPixelBilinear((float)j / result.width, (float)i / result.height));
            }
        }

        result.Apply();

        return result;
    }

    // テクスチャを交換
    public static void SetSprite(GameObject go, Sprite sprite)
    {
        // Does nothing when the object has no SpriteRenderer.
        SpriteRenderer sr = go.GetComponent<SpriteRenderer>();

        if (sr != null)
        {
            sr.sprite = sprite;
        }
    }
    
}
