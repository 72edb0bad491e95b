// Stand-in for the Unity player's core: the scene build list and switching, the frame loop that sends Awake, Start,
// Update and OnDestroy, deferred Destroy, DontDestroyOnLoad and the log. Not a Unity type: the host (player/) drives it.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> s_roots = new List<GameObject>();
        static readonly HashSet<GameObject> s_keep = new HashSet<GameObject>();
        static readonly List<Object> s_destroy = new List<Object>();
        static readonly List<KeyValuePair<Object, int>> s_timers = new List<KeyValuePair<Object, int>>();
        static readonly List<Action> s_later = new List<Action>();
        static readonly Dictionary<string, MethodInfo> s_messages = new Dictionary<string, MethodInfo>();
        static readonly List<KeyValuePair<string, Action>> s_scenes = new List<KeyValuePair<string, Action>>();
        static bool s_building;
        static int s_pendingScene = -1;

        internal static int s_activeScene = -1;

        /// <summary>Every line logged so far (Debug.Log and the stand-ins).</summary>
        public static readonly List<string> log = new List<string>();

        public static IEnumerable<GameObject> roots { get { return s_roots.ToArray(); } }

        public static int frameCount { get; private set; }

        /// <summary>Adds a scene to the build list; build makes its objects when it loads.</summary>
        public static void AddScene(string name, Action build)
        {
            s_scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        internal static int SceneIndex(string name)
        {
            return s_scenes.FindIndex(s => s.Key == name);
        }

        internal static string SceneName(int index)
        {
            return index >= 0 && index < s_scenes.Count ? s_scenes[index].Key : null;
        }

        /// <summary>A detached object, like a prefab: it never gets messages; Instantiate copies it.</summary>
        public static GameObject Prefab(string name)
        {
            GameObject go = new GameObject(name, true);
            go.m_asset = true;
            return go;
        }

        /// <summary>Runs the action at the start of the next frame (SDK callbacks).</summary>
        public static void Later(Action action) { s_later.Add(action); }

        /// <summary>Loads a scene of the build list, the first unless told.</summary>
        public static void Start(int index = 0)
        {
            s_pendingScene = index;
            SwitchScene();
        }

        /// <summary>
        /// Only Start and Update go out each frame; Unity's LateUpdate, FixedUpdate, OnEnable and
        /// OnDisable are never sent.
        /// </summary>
        public static void Frame()
        {
            frameCount++;
            Action[] later = s_later.ToArray();
            s_later.Clear();
            foreach (Action action in later) action();

            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject root in s_roots.ToArray()) Collect(root, list);
            foreach (MonoBehaviour b in list)
            {
                if (!b.m_started && Live(b))
                {
                    b.m_started = true;
                    Send(b, "Start");
                }
            }
            foreach (MonoBehaviour b in list)
            {
                if (b.m_started && Live(b)) Send(b, "Update");
            }
            AudioSource.Tick();
            for (int i = s_timers.Count - 1; i >= 0; i--)
            {
                KeyValuePair<Object, int> t = s_timers[i];
                if (t.Value <= 1) { s_timers.RemoveAt(i); s_destroy.Add(t.Key); }
                else s_timers[i] = new KeyValuePair<Object, int>(t.Key, t.Value - 1);
            }
            DestroyPending();
            Input.EndFrame();
            if (s_pendingScene >= 0) SwitchScene();
        }

        /// <summary>Leaves: every object gets OnDestroy and the preferences are written.</summary>
        public static void Quit()
        {
            // No OnApplicationQuit is sent before the OnDestroy calls, unlike Unity.
            foreach (GameObject root in s_roots.ToArray()) DestroyNow(root);
            s_roots.Clear();
            s_keep.Clear();
            PlayerPrefs.Save();
        }

        /// <summary>Forgets everything: objects, scenes, timers, the log and the loaded preferences.</summary>
        public static void Reset()
        {
            s_roots.Clear();
            s_keep.Clear();
            s_destroy.Clear();
            s_timers.Clear();
            s_later.Clear();
            s_scenes.Clear();
            log.Clear();
            s_pendingScene = -1;
            s_activeScene = -1;
            frameCount = 0;
            Input.EndFrame();
            AudioSource.s_playing.Clear();
            Resources.s_assets.Clear();
            PlayerPrefs.s_prefs = null;
        }

        internal static void RequestScene(int index)
        {
            if (index >= 0 && index < s_scenes.Count) s_pendingScene = index;
        }

        static void SwitchScene()
        {
            int index = s_pendingScene;
            s_pendingScene = -1;
            foreach (GameObject root in s_roots.ToArray())
            {
                if (!s_keep.Contains(root)) DestroyNow(root);
            }
            s_activeScene = index;
            s_building = true;
            try
            {
                s_scenes[index].Value();
            }
            finally
            {
                s_building = false;
            }
            foreach (GameObject root in s_roots.ToArray()) Awaken(root);
        }

        static bool Live(MonoBehaviour b)
        {
            return !b.m_destroyed && b.gameObject.activeInHierarchy;
        }

        static void Collect(GameObject go, List<MonoBehaviour> list)
        {
            if (go.m_destroyed || !go.m_activeSelf) return;
            foreach (Component c in go.m_components)
            {
                if (c is MonoBehaviour b && b.m_awoken) list.Add(b);
            }
            foreach (Transform child in go.transform.m_children.ToArray()) Collect(child.gameObject, list);
        }

        internal static void AddRoot(GameObject go)
        {
            if (!s_roots.Contains(go)) s_roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            s_roots.Remove(go);
        }

        /// <summary>Sends Awake to every behaviour of an active tree that has not had it.</summary>
        internal static void Awaken(GameObject go)
        {
            if (s_building || go.isAsset || !go.activeInHierarchy) return;
            AwakenTree(go);
        }

        static void AwakenTree(GameObject go)
        {
            if (!go.m_activeSelf || go.m_destroyed) return;
            foreach (Component c in go.m_components.ToArray())
            {
                if (c is MonoBehaviour b && !b.m_awoken)
                {
                    b.m_awoken = true;
                    Send(b, "Awake");
                }
            }
            foreach (Transform child in go.transform.m_children.ToArray()) AwakenTree(child.gameObject);
        }

        internal static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null)) return;
            // The delay is counted in whole frames of Time.deltaTime, rounded up, not in elapsed
            // time as in Unity: 0.5 s at 0.02 s per frame gives 25 frames, and 0 destroys at the
            // end of this frame.
            int frames = (int)Math.Ceiling(t / Time.deltaTime);
            if (frames <= 0) s_destroy.Add(obj);
            else s_timers.Add(new KeyValuePair<Object, int>(obj, frames));
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (go != null) s_keep.Add(go.transform.root.gameObject);
        }

        static void DestroyPending()
        {
            while (s_destroy.Count > 0)
            {
                Object[] list = s_destroy.ToArray();
                s_destroy.Clear();
                foreach (Object obj in list)
                {
                    // A destroyed component gets no OnDestroy here, unlike Unity, which sends it
                    // to a behaviour that has had Awake.
                    if (obj is Component c && !(obj is Transform)) { c.m_gameObject.m_components.Remove(c); c.m_destroyed = true; }
                    else if (obj is GameObject go) DestroyNow(go);
                }
            }
        }

        static void DestroyNow(GameObject go)
        {
            if (go.m_destroyed) return;
            Transform t = go.transform;
            if (t.m_parent != null) t.m_parent.m_children.Remove(t);
            s_roots.Remove(go);
            s_keep.Remove(go);
            DestroyTree(go);
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_components)
            {
                if (c is MonoBehaviour b && b.m_awoken && !b.m_destroyed) Send(b, "OnDestroy");
            }
            go.m_destroyed = true;
            foreach (Component c in go.m_components) c.m_destroyed = true;
            foreach (Transform child in go.transform.m_children.ToArray()) DestroyTree(child.gameObject);
        }

        /// <summary>Calls a message method found on the most derived class that declares it, private ones included.
        /// An exception is logged, as the player does, and the frame goes on.</summary>
        static void Send(MonoBehaviour b, string message)
        {
            Type type = b.GetType();
            string key = type.FullName + "." + message;
            if (!s_messages.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                s_messages[key] = method;
            }
            if (method == null) return;
            try
            {
                method.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log("[EXCEPTION] " + type.Name + "." + message + ": " + e.InnerException);
            }
        }
    }
}
