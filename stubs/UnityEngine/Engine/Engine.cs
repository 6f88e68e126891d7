// Stand-in for Unity's player loop: the frame loop (fixed 1/30 s steps), the MonoBehaviour lifecycle found by name,
// coroutines, Invoke timers, Destroy at the end of the frame, Instantiate's deep copy, plus Time, Input and Screen.
// Engine is the handle that the start (example/) and the tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal const float Dt = 1f / 30f;
        internal static double now;
        internal static int frame;
        internal static bool building;
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        private static readonly List<(Object obj, double due)> doomed = new List<(Object, double)>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal sealed record Invocation(MonoBehaviour target, string method, double due);

        /// <summary>Raised at the end of every Frame(), after destroys and a pending scene load.</summary>
        public static event Action FrameEnded;

        /// <summary>The live root objects: the loaded scene's and the DontDestroyOnLoad ones.</summary>
        public static IEnumerable<GameObject> Roots => roots.Select(t => t.gameObject).ToArray();

        /// <summary>One frame: Start, Update, coroutines, Invoke timers, LateUpdate, then destroys and a pending scene load.</summary>
        public static void Frame()
        {
            frame++;
            now += Dt;
            Input.NextFrame();
            foreach (var mb in live.ToArray())
                if (mb.on && !mb.started && !mb.destroyed) { mb.started = true; Call(mb, "Start"); }
            foreach (var mb in live.ToArray())
                if (mb.on && mb.started && !mb.destroyed) Call(mb, "Update");
            foreach (var co in coroutines.ToArray())
                if (!co.done && Ready(co)) Step(co);
            coroutines.RemoveAll(c => c.done);
            foreach (var inv in invokes.ToArray())
            {
                if (inv.due > now + 1e-6) continue;
                invokes.Remove(inv);
                if (inv.target.destroyed) continue;
                if (Find(inv.target.GetType(), inv.method, 0) == null)
                    Debug.LogError($"Trying to Invoke method: {inv.target.GetType().Name}.{inv.method} couldn't be called.");
                else Call(inv.target, inv.method);
            }
            foreach (var mb in live.ToArray())
                if (mb.on && mb.started && !mb.destroyed) Call(mb, "LateUpdate");
            foreach (var d in doomed.ToArray())
                if (d.due <= now + 1e-6) { doomed.Remove(d); DestroyNow(d.obj, true); }
            live.RemoveAll(m => m.destroyed);
            SceneManagement.SceneManager.LoadPending();
            FrameEnded?.Invoke();
        }

        /// <summary>Runs frames until that much game time has passed.</summary>
        public static void Run(float seconds)
        {
            double end = now + seconds;
            while (now < end - 1e-6) Frame();
        }

        /// <summary>OnApplicationQuit on every live (active and enabled) behaviour.</summary>
        public static void Quit() { foreach (var mb in live.ToArray()) if (mb.on && !mb.destroyed) Call(mb, "OnApplicationQuit"); }

        /// <summary>OnApplicationPause(paused) on every live (active and enabled) behaviour.</summary>
        public static void Pause(bool paused) { foreach (var mb in live.ToArray()) if (mb.on && !mb.destroyed) Call(mb, "OnApplicationPause", paused); }

        /// <summary>For tests: destroys every scene and kept object at once without callbacks (prefabs stay), clears time,
        /// timers, coroutines, a pending load, sceneLoaded subscribers and input, and reloads PlayerPrefs from GAME_DATA_DIR.</summary>
        public static void Reset()
        {
            foreach (var r in roots.ToArray()) Mark(r);
            roots.Clear(); live.Clear(); pendingAwake.Clear(); coroutines.Clear(); invokes.Clear(); doomed.Clear();
            now = 0; frame = 0; building = false;
            SceneManagement.SceneManager.Clear();
            Input.Clear();
            PlayerPrefs.Reload();
        }

        /// <summary>A GameObject that is an asset: not in the scene, no lifecycle calls, not found by Find; Instantiate
        /// makes live copies. With a parent it is created straight under it: part of the asset when the parent is one,
        /// else a plain scene object (its components then wake as AddComponent's do).</summary>
        public static GameObject Prefab(string name, Transform parent = null)
        {
            var g = new GameObject(name, false) { asset = parent is null };
            if (parent is not null) g.transform.SetParent(parent, false);
            return g;
        }

        /// <summary>Sets Input.mousePosition and button 0; the next Frame() reports the press/release edges.</summary>
        public static void SetMouse(Vector3 position, bool pressed) { Input.mousePosition = position; Input.pressed = pressed; }

        // ---- lifecycle ----

        internal static void Adopt(MonoBehaviour mb)
        {
            live.Add(mb);
            if (building) pendingAwake.Add(mb); else RefreshOne(mb);
        }

        // Builder done: Awake/OnEnable in the order the components were added, then settle everything else.
        internal static void EndBuild()
        {
            building = false;
            var p = pendingAwake.ToArray();
            pendingAwake.Clear();
            foreach (var mb in p) RefreshOne(mb);
            foreach (var r in roots.ToArray()) Refresh(r.gameObject);
        }

        internal static void Refresh(GameObject g)
        {
            if (building) return;
            var l = new List<MonoBehaviour>();
            Subtree(g.transform, t => l.AddRange(t.gameObject.components.OfType<MonoBehaviour>()));
            foreach (var mb in l) RefreshOne(mb);
        }

        // Awake the first time the object is active; OnEnable/OnDisable when "active and enabled" changes.
        internal static void RefreshOne(MonoBehaviour mb)
        {
            if (building || mb.destroyed) return;
            bool act = mb.gameObject.activeInHierarchy;
            if (act && !mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
                if (mb.destroyed) return;
                act = mb.gameObject.activeInHierarchy;
            }
            bool want = act && mb.awoken && mb.enabled;
            if (want != mb.on) { mb.on = want; Call(mb, want ? "OnEnable" : "OnDisable"); }
            if (!act) foreach (var co in coroutines) if (co.owner == (object)mb) co.done = true;
        }

        internal static void Subtree(Transform t, Action<Transform> f)
        {
            f(t);
            foreach (var c in t.children.ToArray()) Subtree(c, f);
        }

        internal static GameObject FindActive(Transform t, string name)
        {
            if (!t.gameObject.self) return null;
            if (t.name == name) return t.gameObject;
            foreach (var c in t.children) { var g = FindActive(c, name); if (g != null) return g; }
            return null;
        }

        internal static MethodInfo Find(Type t, string name, int argc)
        {
            if (methods.TryGetValue((t, name, argc), out var m)) return m;
            for (var b = t; m == null && b != null && b != typeof(MonoBehaviour); b = b.BaseType)
                m = b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc);
            return methods[(t, name, argc)] = m;
        }

        // Calls a message method if the script has one; an exception is logged, as Unity does, and the loop carries on.
        internal static void Call(MonoBehaviour mb, string name, params object[] args)
        {
            var m = Find(mb.GetType(), name, args.Length);
            if (m == null) return;
            try
            {
                var r = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
                if (r is IEnumerator e && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e);
            }
            catch (Exception e) { LogException(e); }
        }

        internal static void LogException(Exception e) => Debug.LogError($"{e.GetType().Name}: {e.Message}\n" + string.Join("\n",
            (e.StackTrace ?? "").Split('\n').Where(l => !l.Contains(" System.Reflection.") && !l.Contains(" UnityEngine.Engine."))));

        // ---- coroutines ----

        private static bool Ready(Coroutine co)
        {
            if (co.owner.destroyed) { co.done = true; return false; }
            if (co.waitFor != null) return co.waitFor.done;
            if (co.op != null) return co.op.isDone;
            return frame > co.frame && now >= co.until - 1e-6;
        }

        internal static void Step(Coroutine co)
        {
            co.waitFor = null; co.op = null; co.until = 0; co.frame = frame;
            try
            {
                if (!co.routine.MoveNext()) { Finish(co); return; }
            }
            catch (Exception e) { LogException(e); Finish(co); return; }
            // Only these four kinds of yield get special waits. Any other value, null included,
            // makes Ready wait for a later frame. So a yielded WaitForEndOfFrame costs a whole
            // frame here, unlike Unity, which resumes it at the end of the same frame.
            switch (co.routine.Current)
            {
                case WaitForSeconds w: co.until = now + w.seconds; break;
                case Coroutine c: co.waitFor = c; break;
                case AsyncOperation op: co.op = op; break;
                case IEnumerator e: co.waitFor = co.owner.StartCoroutine(e); break;
            }
        }

        // A coroutine waiting on this one goes on in the same frame.
        private static void Finish(Coroutine co)
        {
            co.done = true;
            foreach (var w in coroutines.ToArray()) if (w.waitFor == co && !w.done && !w.owner.destroyed) Step(w);
        }

        // ---- destroy ----

        internal static void DestroyLater(Object obj, float t)
        {
            if (obj is not null) doomed.Add((obj, now + t));
        }

        internal static void DestroyNow(Object obj, bool callbacks)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject g)
            {
                var l = new List<MonoBehaviour>();
                Subtree(g.transform, t => l.AddRange(t.gameObject.components.OfType<MonoBehaviour>()));
                if (callbacks)
                {
                    foreach (var mb in l) if (mb.on && !mb.destroyed) { mb.on = false; Call(mb, "OnDisable"); }
                    foreach (var mb in l) if (mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
                }
                if (g.destroyed) return;
                g.transform.Siblings?.Remove(g.transform);
                g.transform.parentT = null;
                Mark(g.transform);
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && callbacks)
                {
                    if (mb.on) { mb.on = false; Call(mb, "OnDisable"); }
                    if (mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        private static void Mark(Transform root) => Subtree(root, t =>
        {
            t.gameObject.destroyed = true;
            foreach (var c in t.gameObject.components) c.destroyed = true;
        });

        // ---- Instantiate ----

        internal static Object Clone(Object original)
        {
            var g = original as GameObject ?? (original as Component)?.gameObject;
            if (g is null)
            {
                var o = original.RawCopy();
                o.destroyed = false;
                return o;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var src = new List<Transform>();
            Subtree(g.transform, t => src.Add(t));
            foreach (var t in src)
            {
                var s = t.gameObject;
                var d = new GameObject(s.name, false, false) { self = s.self, tag = s.tag };
                map[s] = d;
                foreach (var c in s.components)
                {
                    var k = (Component)c.RawCopy();
                    k.gameObject = d;
                    if (k is Transform kt) { d.transform = kt; kt.children = new List<Transform>(); }
                    if (k is MonoBehaviour m) { m.awoken = m.on = m.started = false; }
                    d.components.Add(k);
                    map[c] = k;
                }
            }
            foreach (var t in src)
            {
                var d = (Transform)map[t];
                d.parentT = t == g.transform ? null : (Transform)map[t.parentT];
                d.parentT?.children.Add(d);
            }
            foreach (var k in map.Values.OfType<Component>().Where(k => k is not Transform))
                for (var ty = k.GetType(); ty != typeof(Component) && ty != typeof(Behaviour) && ty != typeof(MonoBehaviour) && ty != typeof(Transform); ty = ty.BaseType)
                    foreach (var f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.FieldType.IsValueType && f.FieldType != typeof(string)) f.SetValue(k, Remap(f.GetValue(k), map));
            var root = (GameObject)map[g];
            root.name = g.name + "(Clone)";
            roots.Add(root.transform);
            foreach (var mb in map.Values.OfType<MonoBehaviour>()) live.Add(mb);
            if (building) pendingAwake.AddRange(map.Values.OfType<MonoBehaviour>());
            else Refresh(root);
            return map[original];
        }

        // References into the copied hierarchy point at the copies; arrays and lists are new; other objects are shared.
        private static object Remap(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case Object o: return map.TryGetValue(o, out var r) ? r : o;
                case Array a when a.Rank == 1:
                    var na = (Array)a.Clone();
                    if (!a.GetType().GetElementType().IsValueType)
                        for (int i = 0; i < na.Length; i++) na.SetValue(Remap(na.GetValue(i), map), i);
                    return na;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) nl.Add(Remap(x, map));
                    return nl;
                // Any other reference, such as an instance of a [Serializable] class held in a
                // field, stays shared between the original and the copy. Unity's Instantiate
                // differs: it gives the copy its own instance.
                default: return v;
            }
        }
    }

    public static class Time
    {
        /// <summary>
        /// Always the fixed step Dt of 1/30 s, unlike Unity, where it is the measured length of the
        /// last frame. Time.time is likewise game time: it starts at 0, returns to 0 on Reset, and
        /// grows by 1/30 s per Frame(). So 90 frames make 3 s whatever the wall clock does.
        /// </summary>
        public static float deltaTime => Engine.Dt;
        public static float time => (float)Engine.now;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 800 by 480 here, unlike Unity, which reports the real screen or window size. A
        /// threshold such as ZoomMap's 16000f / Screen.width therefore always comes to 20 pixels.
        /// </summary>
        public static int width => 800;
        public static int height => 480;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    // Mouse only (button 0), set by Engine.SetMouse; there are no touches.
    public static class Input
    {
        internal static bool pressed, held, down, up;
        public static Vector3 mousePosition { get; internal set; }
        /// <summary>
        /// Always 0, and touches is always an empty array, unlike Unity on a touch screen. Scripts
        /// here only ever take their mouse path.
        /// </summary>
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        /// <summary>
        /// Returns 0 for every name. Unity instead reads the named axis from the input settings and
        /// throws for a name that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => 0f;

        internal static void NextFrame() { down = pressed && !held; up = !pressed && held; held = pressed; }
        internal static void Clear() { pressed = held = down = up = false; mousePosition = default; }
    }
}
