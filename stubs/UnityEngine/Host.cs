// The engine stand-in's own small host API and lifecycle: registered scenes, object lifetime,
// messages in Unity's order (Awake and OnEnable when an object first becomes active, Start before
// the first Update), Instantiate's copy rules and a frame loop of fixed length:
// Start -> physics -> Update -> coroutines -> LateUpdate -> deferred destroys -> pending scene load.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>Unscaled length of one frame, in seconds.</summary>
        public const float FrameLength = 0.02f;

        internal static readonly List<GameObject> Live = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        /// <summary>Every MonoBehaviour made, in creation order, for the Update and LateUpdate passes.</summary>
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly List<Component> pendingStart = new List<Component>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<(Object obj, float at)> timedDestroy = new List<(Object, float)>();
        static readonly HashSet<Component> awoken = new HashSet<Component>(), enabledCalled = new HashSet<Component>(), started = new HashSet<Component>();
        static bool building;
        static int? pendingScene;

        /// <summary>Exceptions thrown by game code during messages, caught and logged as Unity does.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        public static IReadOnlyList<GameObject> Objects => Live;

        public static void RegisterScene(int index, Action build) => scenes[index] = build;

        internal static void RequestLoad(int index) => pendingScene = index;

        /// <summary>Unloads every object not kept by DontDestroyOnLoad, builds the scene, then wakes it.</summary>
        public static void LoadScene(int index)
        {
            pendingScene = null;
            foreach (GameObject g in Live.Where(g => g.transform.parent == null && !g.dontDestroy).ToList()) DestroyNow(g);
            int first = Live.Count;
            building = true;
            // A scene index never passed to RegisterScene throws KeyNotFoundException here, after
            // the old scene's objects are already destroyed. Unity instead logs an error and
            // leaves the current scene loaded.
            try { scenes[index](); }
            finally { building = false; }
            foreach (GameObject g in Live.Skip(first).ToList())
                foreach (Component c in g.components.ToList())
                    if (!g.destroyed && g.activeInHierarchy) Wake(c);
        }

        /// <summary>Ends the play session: every object goes, kept ones too, and time starts again.</summary>
        public static void Reset()
        {
            foreach (GameObject g in Live.Where(g => g.transform.parent == null).ToList()) DestroyNow(g);
            coroutines.Clear(); pendingStart.Clear(); pendingDestroy.Clear(); timedDestroy.Clear();
            awoken.Clear(); enabledCalled.Clear(); started.Clear(); Errors.Clear();
            behaviours.RemoveAll(b => b.destroyed);
            Physics.Prune();
            pendingScene = null;
            Time.Restart();
        }

        /// <summary>Advances frames until the given unscaled time has passed.</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameLength));
            for (int i = 0; i < frames; i++) Frame();
        }

        public static void Frame()
        {
            Time.Advance(FrameLength);
            for (int i = 0; i < pendingStart.Count; i++)
            {
                Component c = pendingStart[i];
                if (c.destroyed) { pendingStart.RemoveAt(i--); continue; }
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                pendingStart.RemoveAt(i--);
                started.Add(c);
                Messages.Call(c, "Start");
            }
            // Physics advances once per frame, by that frame's whole delta. Unity steps physics at
            // a fixed timestep, which can run zero or several times in one frame.
            Physics.Step(Time.deltaTime);
            CallAll("Update");
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.Ready) continue;
                try { c.Step(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            coroutines.RemoveAll(c => c.done);
            CallAll("LateUpdate");
            foreach (var t in timedDestroy.Where(t => Time.time >= t.at).ToList())
            {
                timedDestroy.Remove(t);
                pendingDestroy.Add(t.obj);
            }
            foreach (Object o in pendingDestroy.ToList()) DestroyNow(o);
            pendingDestroy.Clear();
            if (pendingScene.HasValue) LoadScene(pendingScene.Value);
        }

        static void CallAll(string message)
        {
            behaviours.RemoveAll(b => b.destroyed);
            Dictionary<Type, MethodInfo> methods = Messages.Of(message);
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                MethodInfo m = Messages.Find(methods, b.GetType(), message);
                if (m != null && !b.destroyed && b.enabled && started.Contains(b) && b.gameObject.activeInHierarchy)
                    Messages.Invoke(b, m, null);
            }
        }

        internal static void Register(GameObject g) => Live.Add(g);

        internal static void Added(Component c)
        {
            if (!building && c.gameObject.activeInHierarchy) Wake(c);
        }

        static void Wake(Component c)
        {
            if (c.destroyed || !c.gameObject.activeInHierarchy) return;
            if (awoken.Add(c))
            {
                Serialization.FillNulls(c);
                Messages.Call(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !c.destroyed && c.gameObject.activeInHierarchy && enabledCalled.Add(c))
                Messages.Call(c, "OnEnable");
            if (c is MonoBehaviour && !started.Contains(c) && !pendingStart.Contains(c)) pendingStart.Add(c);
        }

        internal static void Activated(GameObject g)
        {
            if (building) return;
            foreach (GameObject d in Tree(g, true))
                foreach (Component c in d.components.ToArray())
                    if (d.activeInHierarchy) Wake(c);
        }

        internal static void Deactivated(GameObject g)
        {
            if (building) return;
            foreach (GameObject d in Tree(g, true))
                foreach (Component c in d.components.ToArray())
                {
                    if (enabledCalled.Remove(c)) Messages.Call(c, "OnDisable");
                    if (c is MonoBehaviour m) m.StopAllCoroutines();
                }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (building || !awoken.Contains(b) || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Wake(b);
            else if (enabledCalled.Remove(b)) Messages.Call(b, "OnDisable");
        }

        /// <summary>The object and the descendants that share its active state (activeSelf children).</summary>
        static IEnumerable<GameObject> Tree(GameObject g, bool onlyActiveSelf)
        {
            yield return g;
            foreach (Transform child in g.transform.children.ToArray())
                if (!onlyActiveSelf || child.gameObject.activeSelf)
                    foreach (GameObject d in Tree(child.gameObject, onlyActiveSelf)) yield return d;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.gameObject;
            if (g != null && g.transform.parent == null) g.dontDestroy = true;
        }

        internal static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            if (t > 0) timedDestroy.Add((obj, Time.time + t));
            else if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (!obj) return;
            switch (obj)
            {
                case GameObject g:
                    if (g.activeInHierarchy) Deactivated(g);
                    foreach (GameObject d in Tree(g, false).ToList())
                    {
                        foreach (Component c in d.components.ToArray()) Remove(c);
                        d.destroyed = true;
                        Live.Remove(d);
                    }
                    g.transform.parent?.children.Remove(g.transform);
                    break;
                // Destroying a Transform is ignored without a message, where Unity refuses it with
                // a logged error.
                case Transform _:
                    break;
                case Component c:
                    if (enabledCalled.Remove(c)) Messages.Call(c, "OnDisable");
                    Remove(c);
                    c.gameObject.components.Remove(c);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        static void Remove(Component c)
        {
            if (c is MonoBehaviour m) m.StopAllCoroutines();
            if (awoken.Remove(c)) Messages.Call(c, "OnDestroy");
            enabledCalled.Remove(c); started.Remove(c); pendingStart.Remove(c);
            c.destroyed = true;
        }

        /// <summary>
        /// Copies like Unity: a new instance of each component with its serialized fields, references
        /// inside the copied hierarchy pointed at the copies; the copy wakes at once when active.
        /// </summary>
        internal static T Instantiate<T>(T original, Vector3? position, Quaternion? rotation, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject
                                ?? throw new NotSupportedException("Instantiate of " + original);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            bool wasBuilding = building;
            building = true;
            GameObject copy;
            try
            {
                copy = CloneTree(source, map);
                copy.name = source.name + "(Clone)";
                foreach (var pair in map)
                    if (pair.Key is Component from && !(from is Transform))
                        Serialization.CopyFields(from, pair.Value, map);
                if (parent != null) copy.transform.SetParent(parent, position.HasValue);
                if (position.HasValue) copy.transform.position = position.Value;
                if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            }
            finally { building = wasBuilding; }
            if (!building && copy.activeInHierarchy) Activated(copy);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var g = new GameObject(source.name) { tag = source.tag, layer = source.layer, isStatic = source.isStatic };
            g.activeSelfFlag = source.activeSelf;
            if (source.transform is RectTransform sr)
            {
                var r = (RectTransform)g.AddComponent(typeof(RectTransform));
                // Of a RectTransform's layout, only the anchors and sizeDelta are copied, and its
                // other settings keep their defaults. Unity copies every RectTransform property.
                r.anchorMin = sr.anchorMin; r.anchorMax = sr.anchorMax; r.sizeDelta = sr.sizeDelta;
            }
            g.transform.localPosition = source.transform.localPosition;
            g.transform.localRotation = source.transform.localRotation;
            g.transform.localScale = source.transform.localScale;
            map[source] = g;
            map[source.transform] = g.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.go = g;
                if (c is Behaviour b) ((Behaviour)copy).SetEnabledQuietly(b.enabled);
                g.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(g.transform, false);
            return g;
        }
    }

    /// <summary>Finds message methods (Awake, Update, OnTriggerEnter...) by name, of any visibility.</summary>
    internal static class Messages
    {
        static readonly Dictionary<string, Dictionary<Type, MethodInfo>> cache = new Dictionary<string, Dictionary<Type, MethodInfo>>();

        internal static Dictionary<Type, MethodInfo> Of(string name)
        {
            if (!cache.TryGetValue(name, out var methods)) cache[name] = methods = new Dictionary<Type, MethodInfo>();
            return methods;
        }

        internal static MethodInfo Find(Dictionary<Type, MethodInfo> methods, Type type, string name)
        {
            if (methods.TryGetValue(type, out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name && x.GetParameters().Length <= 1)
                     .OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
            return methods[type] = m;
        }

        internal static void Call(Component c, string name, object arg = null, bool convert = false)
        {
            MethodInfo m = Find(Of(name), c.GetType(), name);
            if (m == null) return;
            ParameterInfo[] ps = m.GetParameters();
            Invoke(c, m, ps.Length == 0 ? null : new[] { convert ? Convert(arg, ps[0].ParameterType) : arg });
        }

        /// <summary>An exception thrown by the game is logged, as Unity does, and play goes on.</summary>
        internal static void Invoke(Component c, MethodInfo m, object[] args)
        {
            try { m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        /// <summary>A typed value (text from the host) as the parameter's type; none gives the type's default.</summary>
        internal static object Convert(object value, Type type)
        {
            if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            string s = value.ToString();
            if (type.IsEnum) return Enum.Parse(type, s, true);
            if (type == typeof(Vector3))
            {
                float[] v = s.Split(',').Select(x => float.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                return new Vector3(v[0], v[1], v[2]);
            }
            return System.Convert.ChangeType(s, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
