// Stand-in for UnityEngine's rendering types: renderers keep what is set, textures keep pixels (PNG through BigGustave),
// the orthographic camera maps screen and world; nothing is drawn.
using System;
using System.IO;
using BigGustave;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
        }
    }

    public class Renderer : Component
    {
        Material m_material = new Material();
        bool m_own;

        public int sortingOrder { get; set; }

        public Material sharedMaterial { get { return m_material; } }

        /// <summary>The first read gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (!m_own) { m_material = new Material(m_material); m_own = true; }
                return m_material;
            }
            set { m_material = value; m_own = true; }
        }

        internal override void OnCloned(Component source) { m_own = false; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public Vector2[] uv { get; set; }
        public int[] triangles { get; set; }
    }

    public class MeshFilter : Component
    {
        Mesh m_mesh;

        public Mesh mesh { get { return m_mesh ?? (m_mesh = new Mesh()); } }

        internal override void OnCloned(Component source) { m_mesh = null; }
    }

    public class ParticleSystem : Component
    {
        /// <summary>Nothing is drawn, so nothing stops.</summary>
        public void Stop() { }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear,
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp,
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] m_pixels;

        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            m_pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) m_pixels[y * width + x] = color;
        }

        public Color GetPixel(int x, int y)
        {
            // Coordinates outside the texture are always clamped here, whatever wrapMode says.
            // Unity repeats them when wrapMode is Repeat, which also changes what GetPixelBilinear
            // returns at the edges.
            x = Math.Clamp(x, 0, width - 1);
            y = Math.Clamp(y, 0, height - 1);
            return m_pixels[y * width + x];
        }

        /// <summary>u, v in 0..1 from the bottom-left corner, clamped at the edges.</summary>
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f;
            float y = v * height - 0.5f;
            int x0 = (int)Math.Floor(x);
            int y0 = (int)Math.Floor(y);
            float fx = x - x0;
            float fy = y - y0;
            Color a = Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
            Color b = Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Lerp(a, b, fy);
        }

        static Color Lerp(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        /// <summary>
        /// Apply does nothing in this stub, where Unity uploads the pixels to the graphics card.
        /// </summary>
        public void Apply(bool updateMipmaps = true) { }

        public byte[] EncodeToPNG()
        {
            PngBuilder builder = PngBuilder.Create(width, height, true);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // PNG rows run top down; texture rows bottom up.
                    Color c = m_pixels[(height - 1 - y) * width + x];
                    builder.SetPixel(new Pixel(Byte(c.r), Byte(c.g), Byte(c.b), Byte(c.a), false), x, y);
                }
            }
            return builder.Save();
        }

        static byte Byte(float f) { return (byte)Math.Round(Math.Clamp(f, 0f, 1f) * 255); }

        /// <summary>Replaces size and pixels with the PNG's; false when the data is no PNG.</summary>
        public bool LoadImage(byte[] data)
        {
            Png png;
            try
            {
                png = Png.Open(new MemoryStream(data));
            }
            catch (Exception)
            {
                return false;
            }
            width = png.Width;
            height = png.Height;
            m_pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Pixel p = png.GetPixel(x, y);
                    m_pixels[(height - 1 - y) * width + x] = new Color(p.R / 255f, p.G / 255f, p.B / 255f, p.A / 255f);
                }
            }
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect textureRect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The pivot argument is dropped, so no pivot can be read back from the sprite. Unity
            // keeps it as the sprite's pivot.
            return new Sprite { texture = texture, textureRect = rect, name = texture != null ? texture.name : null };
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        /// <summary>The viewport, in fractions of the screen.</summary>
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

        Rect PixelRect { get { Rect r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); } }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect p = PixelRect;
            // Only an orthographic camera without rotation is modelled here, because the camera's
            // rotation is ignored. Unity maps points through the camera's full transform.
            float unit = 2 * orthographicSize / p.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x - (p.x + p.width / 2)) * unit, c.y + (position.y - (p.y + p.height / 2)) * unit, c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Rect p = PixelRect;
            float unit = 2 * orthographicSize / p.height;
            Vector3 c = transform.position;
            return new Vector3(p.x + p.width / 2 + (position.x - c.x) / unit, p.y + p.height / 2 + (position.y - c.y) / unit, position.z - c.z);
        }
    }

    public static class Graphics
    {
        /// <summary>Nothing is drawn.</summary>
        public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Color color, Material mat)
        {
        }
    }
}
