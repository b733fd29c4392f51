// Stand-in for the engine's player loop: the frame loop at a fixed 1/60 s of game time, script
// messages found by name, coroutines, end-of-frame destroys and level loads. The player program
// (stubs/Player) and the tests drive it through Engine.Frame().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        static readonly List<GameObject> _roots = new List<GameObject>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> _pendingDestroys = new List<KeyValuePair<Object, float>>();
        static readonly List<Behaviour> _toStart = new List<Behaviour>();
        static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
        static readonly List<Action> _endOfFrame = new List<Action>();

        /// <summary>Raised when Application.Quit is called.</summary>
        public static event Action Quitting;
        public static bool QuitRequested { get; private set; }

        /// <summary>Everything that does a frame step's work beside the scripts (physics, UI).</summary>
        internal static event Action FixedStep;
        internal static event Action BeforeUpdate;
        internal static event Action Rendering;

        internal static IEnumerable<GameObject> AllSceneObjects()
        {
            foreach (var r in _roots.ToArray())
                foreach (var go in Walk(r)) yield return go;
        }

        internal static IEnumerable<GameObject> Walk(GameObject go)
        {
            if (go.IsDestroyed) yield break;
            yield return go;
            foreach (var c in go.transform.Children.ToArray())
                foreach (var g in Walk(c.gameObject)) yield return g;
        }

        internal static IEnumerable<GameObject> Roots { get { return _roots.ToArray(); } }
        internal static void AddRoot(GameObject go) { if (!go.IsTemplate && !_roots.Contains(go)) _roots.Add(go); }
        internal static void RemoveRoot(GameObject go) { _roots.Remove(go); }

        /// <summary>Finds an object by name or by a path such as "Head/Main Camera" (inactive ones
        /// too when asked), searching from each root.</summary>
        public static GameObject FindByPath(string path, bool includeInactive)
        {
            if (string.IsNullOrEmpty(path)) return null;
            path = path.TrimStart('/');
            var parts = path.Split('/');
            foreach (var go in AllSceneObjects())
            {
                if (go.name != parts[0] || (!includeInactive && !go.activeInHierarchy)) continue;
                var t = parts.Length == 1 ? go.transform : go.transform.Find(string.Join("/", parts, 1, parts.Length - 1));
                if (t != null && (includeInactive || t.gameObject.activeInHierarchy)) return t.gameObject;
            }
            return null;
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo m;
            if (_methods.TryGetValue(key, out m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name && !x.IsAbstract)
                     .OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
            _methods[key] = m;
            return m;
        }

        /// <summary>Calls a message on one component, if it has it; a coroutine message starts.</summary>
        internal static void Send(Component c, string message, object arg = null, bool hasArg = false)
        {
            var m = FindMethod(c.GetType(), message);
            if (m == null) return;
            var ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : ps.Select(p => Default(p.ParameterType)).ToArray();
            if (args != null && (hasArg || arg != null)) args[0] = arg;
            try
            {
                var r = m.Invoke(c, args);
                if (r is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException);
            }
        }

        static object Default(Type t) { return t.IsValueType ? Activator.CreateInstance(t) : null; }

        /// <summary>Sends a message to every live script in the loaded levels.</summary>
        public static void Broadcast(string message, object arg = null)
        {
            foreach (var go in AllSceneObjects().ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.Components.ToArray())
                    if (c is MonoBehaviour b && b.enabled && !b.IsDestroyed && b.Awoken) Send(b, message, arg, arg != null);
            }
        }

        // ---- lifecycle ----

        internal static Component CreateComponent(Type type, GameObject go)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            if (type.Assembly != typeof(Object).Assembly) SceneFile.EmptyLists(c);
            c.Attach(go);
            return c;
        }

        internal static void OnComponentAdded(Component c)
        {
            foreach (RequireComponent rc in c.GetType().GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (t != null && c.gameObject.GetComponent(t) == null) c.gameObject.AddComponent(t);
            if (c is Behaviour b && c.gameObject.activeInHierarchy) Wake(b);
        }

        static void Wake(Behaviour b)
        {
            if (b.IsDestroyed) return;
            if (!b.Awoken)
            {
                b.Awoken = true;
                Send(b, "Awake");
                if (!b.Started) _toStart.Add(b);
            }
            if (b.enabled && !b.IsDestroyed && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
        }

        internal static void OnActivityChanged(GameObject go, bool active)
        {
            foreach (var g in Walk(go).ToArray())
            {
                if (g != go && !g.activeSelf) continue;
                foreach (var c in g.Components.ToArray())
                {
                    if (!(c is Behaviour b)) continue;
                    if (active) Wake(b);
                    else if (b.Awoken && b.enabled)
                    {
                        Send(b, "OnDisable");
                        StopCoroutines(b as MonoBehaviour);
                    }
                }
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            // The coroutine's first part runs even when its object is inactive, and it is dropped
            // at the next RunCoroutines pass; Unity refuses to start it and logs an error.
            var co = new Coroutine(owner, routine);
            if (routine == null) { co.Done = true; return co; }
            _coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            if (owner == null) return;
            foreach (var c in _coroutines.Where(c => c.Owner == (object)owner).ToArray())
            {
                c.Done = true;
                _coroutines.Remove(c);
            }
        }

        static void Step(Coroutine co)
        {
            while (!co.Done)
            {
                if (co.Owner.IsDestroyed) { co.Done = true; break; }
                var top = co.Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); co.Done = true; break; }
                if (!moved)
                {
                    co.Stack.Pop();
                    if (co.Stack.Count == 0) { co.Done = true; break; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { co.Stack.Push(nested); continue; }
                if (y is WaitForSeconds w) co.Waiting = Time.time + w.Seconds;
                else co.Waiting = y;
                return;
            }
            _coroutines.Remove(co);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            var w = co.Waiting;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is float until) return Time.time >= until - 1e-5f;
            if (w is Coroutine other) return other.Done;
            if (w is AsyncOperation op) return op.isDone;
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in _coroutines.ToArray())
            {
                if (co.Done || !_coroutines.Contains(co)) continue;
                if (co.Owner.IsDestroyed || !co.Owner.gameObject.activeInHierarchy) { co.Done = true; _coroutines.Remove(co); continue; }
                if (Ready(co, endOfFrame)) Step(co);
            }
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            _pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        // destroyed before its first frame: it never starts
        static bool Doomed(Behaviour b)
        {
            return _pendingDestroys.Any(d => (d.Key == (Object)b || d.Key == (Object)b.gameObject) && d.Value <= Time.time + 1e-5f);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.IsDestroyed) return;
            if (obj is GameObject go)
            {
                foreach (var g in Walk(go).Reverse().ToArray())
                {
                    foreach (var c in g.Components.ToArray()) DestroyComponent(c);
                    g.IsDestroyed = true;
                }
                var p = go.transform.parent;
                if (p != null) p.Children.Remove(go.transform);
                _roots.Remove(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.Components.Remove(c);
            }
            else obj.IsDestroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.IsDestroyed) return;
            if (c is Behaviour b && b.Awoken)
            {
                if (b.enabled && c.gameObject.activeInHierarchy) Send(b, "OnDisable");
                Send(b, "OnDestroy");
            }
            if (c is MonoBehaviour mb) StopCoroutines(mb);
            c.IsDestroyed = true;
        }

        // ---- the frame ----

        /// <summary>Runs one frame of 1/60 s of unscaled time.</summary>
        public static void Frame()
        {
            // Every frame advances game time by exactly 1/60 s, however long the frame really
            // took; Unity measures the real time between frames.
            Time.Advance(FrameTime);
            foreach (var b in _toStart.ToArray())
            {
                if (b.IsDestroyed || b.Started) { _toStart.Remove(b); continue; }
                if (!b.isActiveAndEnabled) continue; // starts when it is first enabled
                _toStart.Remove(b);
                if (Doomed(b)) continue;
                b.Started = true;
                Send(b, "Start");
            }
            // FixedUpdate and the physics step run exactly once per frame while time runs, at the
            // frame's 1/60 s; Unity runs them on their own fixed timestep, zero or several times
            // in a frame.
            if (Time.timeScale > 0f)
            {
                Broadcast("FixedUpdate");
                FixedStep?.Invoke();
            }
            BeforeUpdate?.Invoke();
            Broadcast("Update");
            RunCoroutines(false);
            Broadcast("LateUpdate");
            Broadcast("OnGUI");
            Rendering?.Invoke();
            RunCoroutines(true);
            foreach (var a in _endOfFrame.ToArray()) { _endOfFrame.Remove(a); a(); }
            foreach (var d in _pendingDestroys.ToArray())
            {
                if (d.Value > Time.time + 1e-5f) continue;
                _pendingDestroys.Remove(d);
                if (d.Key) DestroyNow(d.Key);
            }
            Input.EndFrame();
        }

        /// <summary>Runs frames until that much game time has passed (unscaled when time is stopped).</summary>
        public static void Run(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        internal static void AtEndOfFrame(Action a) { _endOfFrame.Add(a); }

        internal static void RequestQuit()
        {
            if (QuitRequested) return;
            Broadcast("OnApplicationQuit");
            QuitRequested = true;
            Quitting?.Invoke();
        }

        /// <summary>Forgets every object and the frame state, as a fresh start of the player.</summary>
        public static void Reset()
        {
            foreach (var r in _roots.ToArray()) DestroyNow(r);
            _roots.Clear(); _coroutines.Clear(); _pendingDestroys.Clear(); _toStart.Clear(); _endOfFrame.Clear();
            QuitRequested = false;
            Time.Reset();
            Random.Reset();
            Input.EndFrame();
            Application.ResetLevels();
        }

        // ---- level change ----

        internal static void UnloadLevel()
        {
            foreach (var r in _roots.ToArray())
                if (!r.Persistent) DestroyNow(r);
        }

        // ---- instantiate ----

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original is GameObject go) return CloneTree(go, position, rotation);
            if (original is Component c)
            {
                var copy = CloneTree(c.gameObject, position, rotation);
                int index = c.gameObject.Components.IndexOf(c);
                return copy.Components[index];
            }
            if (original is ScriptableCopy sc) return sc.Copy();
            // Any other object comes back itself rather than a copy; Unity's Instantiate copies a
            // ScriptableObject, for one.
            return original;
        }

        static GameObject CloneTree(GameObject source, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<object, object>();
            var copy = CopyObjects(source, null, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component sc && !(sc is Transform)) SceneFile.CopyFields(sc, (Component)pair.Value, map);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            if (copy.activeInHierarchy) OnActivityChanged(copy, true);
            return copy;
        }

        static GameObject CopyObjects(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, false);
            go.IsTemplate = false;
            go.tag = source.tag; go.layer = source.layer;
            go.SetActiveSilently(source.activeSelf);
            map[source] = go;
            if (source.transform is RectTransform srt)
            {
                var rt = (RectTransform)go.AddComponent(typeof(RectTransform));
                rt.anchorMin = srt.anchorMin; rt.anchorMax = srt.anchorMax; rt.pivot = srt.pivot; rt.sizeDelta = srt.sizeDelta;
            }
            var t = go.transform;
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            map[source.transform] = t;
            if (parent == null) AddRoot(go); else { t.SetParentSilently(parent); }
            foreach (var c in source.Components.Skip(1))
            {
                var nc = CreateComponent(c.GetType(), go);
                go.Components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in source.transform.Children.ToArray()) CopyObjects(child.gameObject, t, map);
            return go;
        }
    }

    /// <summary>An asset that Instantiate copies as a whole (materials and the like).</summary>
    public interface ScriptableCopy { Object Copy(); }
}
