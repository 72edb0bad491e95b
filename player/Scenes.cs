// The player's scene building: the build list, each scene's objects made in code when it loads (art is a blank
// placeholder), the Resources the game loads, and the frame, tap, drag and show commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PlayerHost
{
    public static partial class Scenes
    {
        public const string GameSceneName = "4) GAME";

        static readonly Dictionary<GameObject, Camera> s_cameraOf = new Dictionary<GameObject, Camera>();
        static Texture2D s_blank;

        /// <summary>The five scenes in build order, and the Resources the game loads by path.</summary>
        public static void Register()
        {
            Engine.AddScene("0) FIRST", BuildFirst);
            Engine.AddScene("1) LOGO", BuildLogo);
            Engine.AddScene("2) TITLE", BuildTitle);
            Engine.AddScene("3) LEVEL", BuildLevel);
            Engine.AddScene(GameSceneName, BuildGame);

            GameObject fade = Engine.Prefab("Fade");
            fade.AddComponent<Fade>();
            fade.AddComponent<SpriteRenderer>().sprite = Blank("Fade");
            Resources.Add("Prefabs/_Support/Fade", fade);
            // A glyph sheet 8 cells wide and 10 high.
            Resources.Add("Textures/UI/Font", new Texture2D(256, 320) { name = "Font" });
        }

        static void BuildFirst()
        {
            Obj("Black").AddComponent<Black>();
            Obj("CommandLine").AddComponent<CommandLine>();
            Obj("MyGameDataAnalysis").AddComponent<MyGameDataAnalysis>();
        }

        static void BuildLogo()
        {
            Obj("GameLogo").AddComponent<GameLogo>();
        }

        // ---- building helpers ----

        /// <summary>A scene object, or a child at a local position.</summary>
        public static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0)
        {
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = new Vector3(x, y, 0);
            return go;
        }

        /// <summary>An object with a SpriteRenderer showing a blank placeholder sprite named after what it stands for.</summary>
        public static GameObject SpriteObj(string name, GameObject parent = null, float x = 0, float y = 0)
        {
            GameObject go = Obj(name, parent, x, y);
            go.AddComponent<SpriteRenderer>().sprite = Blank(name);
            return go;
        }

        public static Sprite Blank(string name)
        {
            if (s_blank == null) s_blank = new Texture2D(128, 128) { name = "Blank" };
            Sprite sprite = Sprite.Create(s_blank, new Rect(0, 0, 128, 128), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        /// <summary>An orthographic camera at (x, y, -10); objects registered with it show their screen points through it.</summary>
        public static Camera Cam(string name, float size = 10.24f, float x = 0, float y = 0)
        {
            GameObject go = Obj(name);
            go.transform.localPosition = new Vector3(x, y, -10);
            Camera cam = go.AddComponent<Camera>();
            cam.orthographicSize = size;
            return cam;
        }

        public static void Seen(GameObject go, Camera cam) { s_cameraOf[go] = cam; }

        public static AudioSource Audio(GameObject go, float seconds = 0.5f)
        {
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = AudioClip.Create(go.name, seconds);
            return source;
        }

        // ---- commands ----

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++) Engine.Frame();
        }

        public static void Tap(float x, float y)
        {
            Input.SetMouse(x, y, true, false);
            Engine.Frame();
            Input.SetMouse(x, y, false, true);
            Engine.Frame();
        }

        public static void Drag(float x1, float y1, float x2, float y2)
        {
            Input.SetMouse(x1, y1, true, false);
            Engine.Frame();
            Input.SetMouse(x2, y2, false, false);
            Engine.Frame();
            Input.SetMouse(x2, y2, false, true);
            Engine.Frame();
        }

        /// <summary>The active scene and every active object: path, world and screen point, sprite, alpha, text.</summary>
        public static string Show()
        {
            StringBuilder sb = new StringBuilder();
            Scene scene = SceneManager.GetActiveScene();
            sb.AppendLine("scene " + scene.buildIndex + " " + scene.name + ", frame " + Engine.frameCount);
            foreach (GameObject root in Engine.roots) Show(root, "", sb);
            return sb.ToString();
        }

        static void Show(GameObject go, string path, StringBuilder sb)
        {
            if (!go.activeSelf) return;
            path = path + "/" + go.name;
            Vector3 p = go.transform.position;
            sb.Append(path).Append(string.Format(CultureInfo.InvariantCulture, " world=({0:F2}, {1:F2})", p.x, p.y));
            Camera cam = CameraOf(go);
            if (cam != null)
            {
                Vector3 s = cam.WorldToScreenPoint(p);
                sb.Append(string.Format(CultureInfo.InvariantCulture, " screen=({0:F0}, {1:F0})", s.x, s.y));
            }
            Renderer r = go.GetComponent<Renderer>();
            if (r != null)
            {
                if (r is SpriteRenderer sr && sr.sprite != null) sb.Append(" sprite=" + sr.sprite.name + Glyph(sr.sprite));
                sb.Append(string.Format(CultureInfo.InvariantCulture, " alpha={0:F2}", r.sharedMaterial.color.a));
            }
            UnityEngine.UI.Text text = go.GetComponent<UnityEngine.UI.Text>();
            if (text != null && !string.IsNullOrEmpty(text.text)) sb.Append(" text=\"" + text.text + "\"");
            sb.AppendLine();
            for (int i = 0; i < go.transform.childCount; i++) Show(go.transform.GetChild(i).gameObject, path, sb);
        }

        /// <summary>The character a font-sheet sprite shows (8 columns of 10 cells from '!', rows from the top).</summary>
        static string Glyph(Sprite sprite)
        {
            if (sprite.texture == null || sprite.texture.name != "Font") return "";
            int cell = sprite.texture.height / 10;
            Rect r = sprite.textureRect;
            return "'" + (char)('!' + (int)(r.x / cell) * 10 + 9 - (int)(r.y / cell)) + "'";
        }

        static Camera CameraOf(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (s_cameraOf.TryGetValue(t.gameObject, out Camera cam) && cam) return cam;
            }
            foreach (GameObject root in Engine.roots)
            {
                Camera cam = root.GetComponent<Camera>();
                if (cam != null) return cam;
            }
            return null;
        }
    }
}
