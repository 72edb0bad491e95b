// Stand-in for UnityEngine's object model: Object (null semantics, Instantiate, Destroy), GameObject, Component,
// Transform, Behaviour, MonoBehaviour and the [Space] attribute.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_destroyed;

        public string name { get; set; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other) { return other is Object o ? this == o : false; }

        public override int GetHashCode() { return base.GetHashCode(); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Instantiate(original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            // Only a GameObject or a Component can be copied here. Any other Object, such as a
            // Material, fails this cast, while Unity's Instantiate copies those too.
            GameObject source = original is Component c ? c.gameObject : (GameObject)(Object)original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            }
            Transform t = clone.transform;
            Transform s = source.transform;
            if (worldPositionStays)
            {
                Vector3 position = s.position;
                Quaternion rotation = s.rotation;
                Vector3 scale = s.lossyScale;
                t.SetParent(parent, false);
                t.position = position;
                t.rotation = rotation;
                Vector3 ps = parent != null ? parent.lossyScale : Vector3.one;
                t.localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            else
            {
                t.SetParent(parent, false);
            }
            Engine.Awaken(clone);
            return (T)map[original];
        }

        static float Div(float a, float b) { return b == 0 ? a : a / b; }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            // Every object in the copied tree gets (Clone) after its name in this stub. Unity adds
            // it only to the root of the copy and leaves the children's names as they were.
            GameObject clone = new GameObject(source.name + "(Clone)", true);
            clone.m_activeSelf = source.m_activeSelf;
            clone.layer = source.layer;
            map[source] = clone;
            Transform st = source.transform;
            Transform ct = clone.transform;
            map[st] = ct;
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localScale = st.localScale;
            foreach (Component from in source.m_components)
            {
                if (from is Transform) continue;
                Component to = clone.AddComponentOfType(from.GetType(), false);
                map[from] = to;
            }
            foreach (Transform child in st.m_children)
            {
                GameObject c = CloneTree(child.gameObject, map);
                c.transform.SetParent(ct, false);
            }
            return clone;
        }

        /// <summary>Copies what Unity serializes: public fields of plain, engine and object types, and arrays and lists of them.
        /// References into the cloned tree point at the clone; other fields keep their initial values.</summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type type = from.GetType(); type != typeof(MonoBehaviour) && type != typeof(Component) && type != null; type = type.BaseType)
            {
                // The engine's own components keep all their state; the game's keep their public fields.
                bool engine = type.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // A private field marked [SerializeField] is not copied in this stub, and
                    // neither is a field holding a [Serializable] class or a struct from outside
                    // UnityEngine. Unity copies all of these when it instantiates.
                    if (field.IsInitOnly || (!engine && !(field.IsPublic && Serialized(field.FieldType)))) continue;
                    field.SetValue(to, CopyValue(field.GetValue(from), map));
                }
            }
            to.OnCloned(from);
        }

        static bool Serialized(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Serialized(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsValueType && t.Namespace == "UnityEngine");
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is System.Collections.IList list && value.GetType().IsGenericType)
            {
                System.Collections.IList copy = (System.Collections.IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            return value;
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }

        public static void DontDestroyOnLoad(Object target) { Engine.DontDestroyOnLoad(target); }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public readonly float height;

        public SpaceAttribute(float height) { this.height = height; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_asset;
        readonly Transform m_transform;

        public int layer { get; set; }

        /// <summary>A new object stands at the root of the scene being played.</summary>
        public GameObject(string name) : this(name, false)
        {
            Engine.AddRoot(this);
        }

        internal GameObject(string name, bool detached)
        {
            this.name = name;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
        }

        public Transform transform { get { return m_transform; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.m_parent)
                {
                    if (!t.m_gameObject.m_activeSelf) return false;
                }
                return true;
            }
        }

        internal bool isAsset { get { return m_transform.root.m_gameObject.m_asset; } }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            if (value) Engine.Awaken(this);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
            {
                if (c is T t) return t;
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponentOfType(typeof(T), true);
        }

        internal Component AddComponentOfType(Type type, bool awake)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            // The component keeps the name it had when it was added, so renaming the GameObject
            // later leaves it unchanged. In Unity a component's name is always its GameObject's
            // name.
            c.name = name;
            m_components.Add(c);
            if (awake) Engine.Awaken(this);
            return c;
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }

        public Transform transform { get { return m_gameObject.transform; } }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }

        internal virtual void OnCloned(Component source) { }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_started;
    }

    public class Transform : Component
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get { return m_parent; } }

        public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }

        public int childCount { get { return m_children.Count; } }

        public Transform GetChild(int index) { return m_children[index]; }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 position = this.position;
            if (m_parent != null) m_parent.m_children.Remove(this);
            else Engine.RemoveRoot(m_gameObject);
            m_parent = parent;
            if (parent != null) parent.m_children.Add(this);
            else if (!m_gameObject.m_asset) Engine.AddRoot(m_gameObject);
            // Only the world position is kept when worldPositionStays is true. Unity also keeps
            // the world rotation and scale.
            if (worldPositionStays) this.position = position;
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
            set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = localScale;
                for (Transform t = m_parent; t != null; t = t.m_parent) s = new Vector3(s.x * t.localScale.x, s.y * t.localScale.y, s.z * t.localScale.z);
                return s;
            }
        }

        public Vector3 position
        {
            get { return m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); }
            set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 s = localScale;
            Vector3 local = localRotation * new Vector3(p.x * s.x, p.y * s.y, p.z * s.z) + localPosition;
            return m_parent == null ? local : m_parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (m_parent != null) p = m_parent.InverseTransformPoint(p);
            Vector3 r = Quaternion.Inverse(localRotation) * (p - localPosition);
            Vector3 s = localScale;
            return new Vector3(s.x == 0 ? 0 : r.x / s.x, s.y == 0 ? 0 : r.y / s.y, s.z == 0 ? 0 : r.z / s.z);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        public void Rotate(Vector3 eulers) { Rotate(eulers.x, eulers.y, eulers.z); }
    }
}
