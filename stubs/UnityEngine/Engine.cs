// Stand-in for the Unity player itself: object lifetime, messages in Unity's order, coroutines,
// Invoke, Instantiate's copies, scenes and the frame loop, driven by the host one frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs the lifetime and messages of scene objects from the host's Frame calls, each call being
    /// one fixed step. The lists of objects, behaviours, coroutines, invokes and pending
    /// destructions are shared static state, and Reset clears most of it.
    /// </summary>
    public static class Engine
    {
        /// <summary>
        /// Every Frame call is one step of this length, and FixedUpdate runs exactly once in it,
        /// unlike Unity, which runs FixedUpdate zero or more times per rendered frame depending on
        /// elapsed time.
        /// </summary>
        public const float step = 0.02f;
        public static readonly List<string> log = new List<string>();
        public static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };
        public static bool quit;
        static bool building;
        public static event Action onReset;

        internal static int frame;
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<GameObject> built = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly List<Object> doomed = new List<Object>();
        static readonly List<(Object obj, int frame)> timed = new List<(Object, int)>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<(MonoBehaviour owner, string method, int frame)> invokes = new List<(MonoBehaviour, string, int)>();
        static readonly List<(Action action, int frame)> later = new List<(Action, int)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool cloning;
        static int next_scene = -1;
        internal static int loaded_level = -1;

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator it;
            public string name;
            public int wake;
        }

        #region Scenes and prefabs

        public static void AddScene(string name, Action build) => scenes.Add((name, build));
        public static string SceneName(int index) => index >= 0 && index < scenes.Count ? scenes[index].name : "";

        public static void Prefab(string path, GameObject prefab)
        {
            prefab.prefab = true;
            prefabs[path] = prefab;
        }

        internal static GameObject LoadPrefab(string path) => prefabs.TryGetValue(path, out var g) ? g : null;

        // Objects made inside build stay asleep until it ends, so their fields are set before Awake.
        public static void Build(Action build)
        {
            building = true;
            try { build(); }
            finally { building = false; }
            var roots = built.Where(g => g.transform.parent == null && !g.prefab && !g.destroyed).ToList();
            built.Clear();
            foreach (var g in roots) Wake(g);
        }

        public static void LoadLevel(string name)
        {
            int index = scenes.FindIndex(s => s.name == name);
            if (index < 0) Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            else LoadLevel(index);
        }

        public static void LoadLevel(int index) => next_scene = index;

        public static void Load(string name)
        {
            LoadLevel(name);
            EndOfFrame();
        }

        static void LoadScene(int index)
        {
            next_scene = -1;
            foreach (var g in objects.Where(g => g.transform.parent == null && !g.keep).ToList()) Remove(g);
            loaded_level = index;
            Build(scenes[index].build);
        }

        // A fresh run: what is left is torn down as a quitting player does, with OnDisable and OnDestroy.
        public static void Reset()
        {
            foreach (var g in objects.Where(g => g.transform.parent == null).ToList()) Remove(g);
            objects.Clear();
            behaviours.Clear();
            foreach (var list in new IList[] { built, doomed, timed, routines, invokes, later, log }) list.Clear();
            keys.Clear();
            frame = 0;
            loaded_level = next_scene = -1;
            quit = false;
            Random.source = new System.Random(1);
            Physics.gravity = new Vector3(0f, -9.81f, 0f);
            PlayerPrefs.Reload();
            onReset?.Invoke();
        }

        #endregion
        #region Lifetime

        internal static void Created(GameObject g)
        {
            if (cloning) return;
            if (building) built.Add(g);
            else MarkLive(g);
        }

        internal static void Added(Component c)
        {
            var g = c.gameObject;
            if (!g.live) return;
            if (c is MonoBehaviour b)
            {
                behaviours.Add(b);
                if (g.activeInHierarchy) Awaken(b);
            }
        }

        static void MarkLive(GameObject g)
        {
            if (g.live) return;
            g.live = true;
            objects.Add(g);
            behaviours.AddRange(g.components.OfType<MonoBehaviour>());
            foreach (var child in g.transform.children) MarkLive(child.gameObject);
        }

        internal static void Wake(GameObject g)
        {
            MarkLive(g);
            Activate(g);
        }

        static void Activate(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (var b in g.components.OfType<MonoBehaviour>().ToList()) Awaken(b);
            foreach (var child in g.transform.children.ToList())
            {
                if (child.gameObject.active_self) Activate(child.gameObject);
            }
        }

        static void Awaken(MonoBehaviour b)
        {
            if (!b.awoken && !b.destroyed)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.m_Enabled && !b.on && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.on = true;
                Call(b, "OnEnable");
            }
        }

        static void Deactivate(GameObject g)
        {
            foreach (var b in g.components.OfType<MonoBehaviour>().ToList()) Disable(b);
            routines.RemoveAll(r => r.owner.gameObject == g);
            foreach (var child in g.transform.children.ToList())
            {
                if (child.gameObject.active_self) Deactivate(child.gameObject);
            }
        }

        static void Disable(MonoBehaviour b)
        {
            if (!b.on) return;
            b.on = false;
            Call(b, "OnDisable");
        }

        internal static void SetActive(GameObject g, bool value)
        {
            if (g.active_self == value) return;
            bool was = g.activeInHierarchy;
            g.active_self = value;
            if (g.live && was != g.activeInHierarchy) Moved(g, was);
        }

        // A change of activity, the object's own or its parent's, as Unity reports it.
        internal static void Moved(GameObject g, bool was_active)
        {
            if (was_active) Deactivate(g);
            else Activate(g);
        }

        internal static void SetEnabled(Behaviour c, bool value)
        {
            c.m_Enabled = value;
            if (!(c is MonoBehaviour b) || !b.awoken || b.destroyed) return;
            if (value) Awaken(b);
            else Disable(b);
        }

        internal static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            if (t > 0f) timed.Add((obj, frame + Frames(t)));
            else doomed.Add(obj);
        }

        static void Remove(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject g)
            {
                if (g.live && g.activeInHierarchy) Deactivate(g);
                Kill(g);
                g.transform.parent_transform?.children.Remove(g.transform);
            }
            else if (obj is MonoBehaviour b)
            {
                Disable(b);
                if (b.awoken) Call(b, "OnDestroy");
                Forget(b);
            }
            else if (obj is Component c) Forget(c);
            else obj.destroyed = true;
        }

        static void Kill(GameObject g)
        {
            foreach (var child in g.transform.children.ToList()) Kill(child.gameObject);
            foreach (var b in g.components.OfType<MonoBehaviour>().Where(b => b.awoken).ToList()) Call(b, "OnDestroy");
            foreach (var c in g.components) c.destroyed = true;
            behaviours.RemoveAll(b => b.gameObject == g);
            routines.RemoveAll(r => r.owner.gameObject == g);
            g.destroyed = true;
            objects.Remove(g);
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            c.gameObject.components.Remove(c);
            if (c is MonoBehaviour b) behaviours.Remove(b);
            routines.RemoveAll(r => r.owner == c);
        }

        public static IEnumerable<GameObject> Objects() => objects.Where(g => !g.destroyed).ToList();
        public static IEnumerable<T> Live<T>() => Objects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();

        #endregion
        #region Instantiate

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation, Action<GameObject> before_wake = null)
        {
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            cloning = true;
            try { copy = Copy(source, map); }
            finally { cloning = false; }
            foreach (var pair in map.Where(p => p.Key is Component).ToList()) CopyFields(pair.Key, pair.Value, map);
            copy.name = source.name + "(Clone)";
            if (position.HasValue)
            {
                copy.transform.position = position.Value;
                copy.transform.rotation = rotation.Value;
            }
            before_wake?.Invoke(copy);
            if (building) built.Add(copy);
            else Wake(copy);
            return map[original];
        }

        static GameObject Copy(GameObject source, Dictionary<Object, Object> map)
        {
            var g = new GameObject(source.name) { tag = source.tag, layer = source.layer, active_self = source.active_self };
            map[source] = g;
            map[source.transform] = g.transform;
            foreach (var c in source.components.Where(c => !(c is Transform))) map[c] = g.Attach((Component)Activator.CreateInstance(c.GetType()));
            foreach (var child in source.transform.children)
            {
                var t = Copy(child.gameObject, map).transform;
                t.parent_transform = g.transform;
                g.transform.children.Add(t);
            }
            return g;
        }

        // Copies what Unity serializes: public or [SerializeField] fields, Objects remapped into the copy.
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly) continue;
                    object v = CopyValue(f.GetValue(from), map, out bool ok);
                    if (ok) f.SetValue(to, v);
                }
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, out bool ok)
        {
            ok = true;
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var t = v.GetType();
            if (v is Array a)
            {
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, out _), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) list.Add(CopyValue(e, map, out _));
                return list;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System"))
            {
                var copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, copy, map);
                return copy;
            }
            ok = false;
            return null;
        }

        #endregion
        #region Messages

        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault(i => i.Name == name);
            }
            return methods[(type, name)] = m;
        }

        internal static object Call(Component c, string name, params object[] args)
        {
            var m = Method(c.GetType(), name);
            return m == null ? null : Invoke(m, c, args);
        }

        internal static object Invoke(MethodInfo m, object target, object[] args)
        {
            var ps = m.GetParameters();
            var a = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++) a[i] = args != null && i < args.Length ? args[i] : ps[i].HasDefaultValue ? ps[i].DefaultValue : null;
            try { return m.Invoke(target, a); }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        public static void Broadcast(string message, params object[] args)
        {
            foreach (var b in behaviours.Where(b => b.awoken && b.gameObject.activeInHierarchy).ToList())
            {
                if (!b.destroyed) Call(b, message, args);
            }
        }

        internal static void SendTo(GameObject g, string message, params object[] args)
        {
            foreach (var b in g.components.OfType<MonoBehaviour>().Where(b => b.awoken).ToList()) Call(b, message, args);
        }

        public static void PressKey(KeyCode key) => keys.Add(key);

        public static void ApplicationPause(bool paused) => Broadcast("OnApplicationPause", paused);

        #endregion
        #region Coroutines and Invoke

        /// <summary>
        /// Times are rounded up to whole frames, at least one, rather than measured as Unity
        /// measures elapsed time. For example, 0.05 s gives 2.5 steps, which rounds up to 3 frames.
        /// The small subtraction keeps exact multiples such as 0.04 s at 2 frames instead of 3.
        /// </summary>
        static int Frames(float seconds) => Math.Max(1, (int)Math.Ceiling(seconds / step - 1E-04f));

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator it, string name)
        {
            if (it == null) return null;
            var r = new Routine { owner = owner, it = it, name = name };
            if (Step(r)) routines.Add(r);
            return new Coroutine();
        }

        static bool Step(Routine r)
        {
            try
            {
                if (!r.it.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
            // Only WaitForSeconds waits longer than a frame. Any other yielded value waits exactly
            // one frame, including a nested Coroutine, which Unity would instead wait on until it
            // finishes.
            r.wake = frame + (r.it.Current is WaitForSeconds w ? Frames(w.seconds) : 1);
            return true;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name) => routines.RemoveAll(r => r.owner == owner && r.name == name);

        internal static void Invoke(MonoBehaviour owner, string method, float time) => invokes.Add((owner, method, frame + Frames(time)));

        // On the next frame: what a command or a frame asks of a server takes effect after that frame.
        internal static void Later(Action action) => later.Add((action, frame + 1));

        static void RunRoutines()
        {
            foreach (var r in routines.ToList())
            {
                if (frame < r.wake || !routines.Contains(r)) continue;
                if (!Step(r)) routines.Remove(r);
            }
            foreach (var i in invokes.Where(i => i.frame <= frame).ToList())
            {
                invokes.Remove(i);
                if (!i.owner.destroyed) Call(i.owner, i.method);
            }
        }

        #endregion
        #region Frame loop

        public static void Frame()
        {
            var now = later.Where(l => l.frame <= frame).Select(l => l.action).ToList();
            later.RemoveAll(l => l.frame <= frame);
            foreach (var action in now)
            {
                try { action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            foreach (var b in Ready())
            {
                if (b.started) continue;
                b.started = true;
                Call(b, "Start");
            }
            Send("FixedUpdate");
            Physics.Step();
            Send("Update");
            RunRoutines();
            Send("LateUpdate");
            EndOfFrame();
            frame++;
            keys.Clear();
        }

        public static void Wait(float seconds)
        {
            for (int i = Frames(seconds); i > 0 && !quit; i--) Frame();
        }

        static List<MonoBehaviour> Ready() => behaviours.Where(b => b.on && !b.destroyed).ToList();

        static void Send(string message)
        {
            foreach (var b in Ready())
            {
                if (b.started && b.on && !b.destroyed) Call(b, message);
            }
        }

        static void EndOfFrame()
        {
            foreach (var t in timed.Where(t => t.frame <= frame).ToList())
            {
                timed.Remove(t);
                doomed.Add(t.obj);
            }
            while (doomed.Count > 0)
            {
                var now = doomed.ToList();
                doomed.Clear();
                foreach (var obj in now) Remove(obj);
            }
            if (next_scene >= 0) LoadScene(next_scene);
        }

        #endregion

        // Reads a typed value as the host and the other players' stand-in pass them.
        public static object Parse(string text, Type type)
        {
            var c = CultureInfo.InvariantCulture;
            if (type == typeof(string) || type == typeof(object)) return text;
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(Vector3) || type == typeof(Quaternion))
            {
                var p = text.Split(',').Select(s => float.Parse(s, c)).ToArray();
                var v = new Vector3(p[0], p[1], p[2]);
                return type == typeof(Vector3) ? v : Quaternion.Euler(v);
            }
            if (typeof(Component).IsAssignableFrom(type)) return Live<Component>().FirstOrDefault(x => type.IsInstanceOfType(x) && x.name == text);
            if (type == typeof(GameObject)) return Objects().FirstOrDefault(g => g.name == text);
            return Convert.ChangeType(text, type, c);
        }
    }
}
