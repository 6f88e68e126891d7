// Stand-in for Unity's object model: Object (with Unity's null semantics), GameObject, Component, Transform,
// RectTransform, Behaviour, MonoBehaviour, ScriptableObject and the coroutine yield types. The lifecycle runs in Engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string _name;

        public string name
        {
            get => this is Component c && c.gameObject is not null ? c.gameObject._name : _name;
            set { if (this is Component c && c.gameObject is not null) c.gameObject._name = value; else _name = value; }
        }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            if (a is null) return b is null || b.destroyed;
            if (b is null) return a.destroyed;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object o) => o is Object x ? this == x : o is null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => $"{name} ({GetType().FullName})";

        internal Object RawCopy() => (Object)MemberwiseClone();

        public static void Destroy(Object obj, float t = 0f) => Engine.DestroyLater(obj, t);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj, true);
        public static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.gameObject;
            if (g != null) g.transform.Root.gameObject.kept = true;
        }
        public static T Instantiate<T>(T original) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            return (T)Engine.Clone(original);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool self = true, asset, kept;
        public Transform transform { get; internal set; }
        /// <summary>
        /// Any string can be assigned as the tag here; Unity throws a UnityException when the tag
        /// is not defined in its tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene, bool withTransform = true)
        {
            this.name = name;
            if (withTransform) { transform = new RectTransform { gameObject = this }; components.Add(transform); }
            if (inScene) Engine.roots.Add(transform);
        }

        public bool activeSelf => self;
        internal bool ActiveChain => self && (transform.parent is null || transform.parent.gameObject.ActiveChain);
        public bool activeInHierarchy => ActiveChain && !transform.Root.gameObject.asset;

        public void SetActive(bool value)
        {
            if (self == value) return;
            self = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { r.m_Type0, r.m_Type1 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb) Engine.Adopt(mb);
            return c;
        }

        public T GetComponent<T>() { foreach (var c in components) if (c is T t) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in components) if (type.IsInstanceOfType(c)) return c; return null; }
        public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in components) if (c is T t) l.Add(t); return l.ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var a = GetComponentsInChildren<T>(includeInactive);
            return a.Length > 0 ? a[0] : default;
        }

        // Depth first, this object first; objects that are not active are skipped unless includeInactive.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            if (includeInactive || ActiveChain) Collect(transform, l, includeInactive);
            return l.ToArray();
        }

        private static void Collect<T>(Transform t, List<T> l, bool all)
        {
            foreach (var c in t.gameObject.components) if (c is T x) l.Add(x);
            foreach (var ch in t.children) if (all || ch.gameObject.self) Collect(ch, l, all);
        }

        // Active objects of the loaded scene and the kept ones, depth first in root order.
        public static GameObject Find(string name)
        {
            foreach (var r in Engine.roots.ToArray())
            {
                var g = Engine.FindActive(r, name);
                if (g != null) return g;
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; if (this is MonoBehaviour mb) Engine.RefreshOne(mb); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, on, started;

        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Invocation(this, methodName, Engine.now + time));

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine { routine = routine, owner = this };
            Engine.coroutines.Add(co);
            Engine.Step(co);
            return co;
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only the constructor runs here; Unity's CreateInstance also calls the new object's Awake
        /// and OnEnable.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    // Positions are kept as local offsets, scaled by the parents' scale; rotation only turns directions (z axis).
    public class Transform : Component
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }

        internal Transform Root => parentT is null ? this : parentT.Root;
        internal List<Transform> Siblings => parentT is not null ? parentT.children : Engine.roots.Contains(this) ? Engine.roots : null;
        internal Vector3 lossyScale => parentT is null ? localScale : Mul(parentT.lossyScale, localScale);

        private static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        private static float Div(float a, float b) => b == 0f ? 0f : a / b;
        private static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z));

        public Vector3 position
        {
            get => parentT is null ? localPosition : parentT.position + Mul(parentT.lossyScale, localPosition);
            set => localPosition = parentT is null ? value : Div(value - parentT.position, parentT.lossyScale);
        }

        public Vector3 eulerAngles
        {
            // Angles are added axis by axis and never wrapped, so a parent at 350 and a child at
            // 20 give 370; Unity composes the rotations and reports eulerAngles within 0 to 360.
            get => parentT is null ? localEulerAngles : parentT.eulerAngles + localEulerAngles;
            set => localEulerAngles = parentT is null ? value : value - parentT.eulerAngles;
        }

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public int childCount => children.Count;
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException; Unity throws a
        /// UnityException saying the child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) => children[index];

        // Direct child by name, or a path of names separated by '/'; inactive children are found too.
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t is null) return null;
            }
            return t;
        }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            if (ReferenceEquals(p, parentT)) return;
            Vector3 wp = position, ws = lossyScale, we = eulerAngles;
            Siblings?.Remove(this);
            parentT = p;
            if (p is not null) p.children.Add(this);
            else if (!gameObject.asset) Engine.roots.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                localScale = p is null ? ws : Div(ws, p.lossyScale);
                eulerAngles = we;
            }
            Engine.Refresh(gameObject);
        }

        public int GetSiblingIndex() => Math.Max(0, Siblings?.IndexOf(this) ?? 0);

        public void SetSiblingIndex(int index)
        {
            var s = Siblings;
            if (s is null) return;
            s.Remove(this);
            s.Insert(Math.Clamp(index, 0, s.Count), this);
        }

        /// <summary>
        /// The angles are simply added to localEulerAngles, which matches Unity's Rotate only for a
        /// turn about a single axis, since Unity composes the rotations.
        /// </summary>
        public void Rotate(Vector3 eulers) => localEulerAngles += eulers;

        public void LookAt(Vector3 worldPosition)
        {
            var d = worldPosition - position;
            eulerAngles = new Vector3(-MathF.Atan2(d.y, MathF.Sqrt(d.x * d.x + d.z * d.z)) * Mathf.Rad2Deg, MathF.Atan2(d.x, d.z) * Mathf.Rad2Deg, 0f);
        }

        public Vector3 InverseTransformDirection(Vector3 direction)
        {
            float a = -eulerAngles.z / Mathf.Rad2Deg, c = MathF.Cos(a), s = MathF.Sin(a);
            return new Vector3(direction.x * c - direction.y * s, direction.x * s + direction.y * c, direction.z);
        }
    }

    // Every GameObject here has a RectTransform; anchors sit at the parent's pivot, so anchoredPosition is the local x/y.
    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector2 offsetMin
        {
            get => new Vector2(anchoredPosition.x - sizeDelta.x * pivot.x, anchoredPosition.y - sizeDelta.y * pivot.y);
            set
            {
                Vector2 o = new Vector2(value.x - offsetMin.x, value.y - offsetMin.y);
                sizeDelta = new Vector2(sizeDelta.x - o.x, sizeDelta.y - o.y);
                anchoredPosition = new Vector2(anchoredPosition.x + o.x * (1 - pivot.x), anchoredPosition.y + o.y * (1 - pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get => new Vector2(anchoredPosition.x + sizeDelta.x * (1 - pivot.x), anchoredPosition.y + sizeDelta.y * (1 - pivot.y));
            set
            {
                Vector2 o = new Vector2(value.x - offsetMax.x, value.y - offsetMax.y);
                sizeDelta = new Vector2(sizeDelta.x + o.x, sizeDelta.y + o.y);
                anchoredPosition = new Vector2(anchoredPosition.x + o.x * pivot.x, anchoredPosition.y + o.y * pivot.y);
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        internal int frame;          // resumes in a later frame than this one
        internal double until;       // and not before this time
        internal Coroutine waitFor;
        internal AsyncOperation op;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
