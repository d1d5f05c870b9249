// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, ScriptableObject, coroutines): a plain stand-in, not an engine. It keeps Unity's
// null rules and message order; the frame loop and scene handling live in Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName ?? string.Empty; set => objectName = value; }

        /// <summary>A destroyed object is false, as a missing one is.</summary>
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        /// <summary>
        /// Compares references only in this stub, so a destroyed object does not Equals null; in
        /// Unity Equals follows the same null rules as ==.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name;

        /// <summary>Deferred to the end of the frame, or t seconds of scaled time later.</summary>
        public static void Destroy(Object obj, float t = 0f) => Host.Destroy(obj, t);
        public static void DontDestroyOnLoad(Object target) => Host.DontDestroyOnLoad(target);

        public static T Instantiate<T>(T original) where T : Object => Host.Instantiate(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Host.Instantiate(original, null, null, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Host.Instantiate(original, position, rotation, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            Host.Instantiate(original, position, rotation, parent);

        /// <summary>The first component of type T on an active object, in creation order.</summary>
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Host.Live.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().Where(c => c).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool dontDestroy;
        Transform transformComponent;

        public string tag = "Untagged";
        public int layer;
        public bool isStatic;

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            bool rect = types.Contains(typeof(RectTransform));
            transformComponent = rect ? new RectTransform() : new Transform();
            transformComponent.go = this;
            components.Add(transformComponent);
            Host.Register(this);
            foreach (Type t in types)
                if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }

        public Transform transform => transformComponent;
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => activeSelfFlag && (transformComponent.parent == null || transformComponent.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == activeSelfFlag) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            if (was && !activeInHierarchy) Host.Deactivated(this);
            else if (!was && activeInHierarchy) Host.Activated(this);
        }

        /// <summary>
        /// Only compares the strings in this stub; Unity logs an error when the tag is not defined.
        /// </summary>
        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform)) { ToRect(); return transformComponent; }
            if (typeof(UI.Graphic).IsAssignableFrom(type) || typeof(UI.Selectable).IsAssignableFrom(type)) ToRect();
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            Serialization.FillNulls(c);
            Host.Added(c);
            return c;
        }

        /// <summary>UI components sit on a RectTransform, as Unity turns the Transform into one.</summary>
        void ToRect()
        {
            if (transformComponent is RectTransform) return;
            var rect = new RectTransform();
            rect.CopyFrom(transformComponent);
            rect.go = this;
            components[components.IndexOf(transformComponent)] = rect;
            transformComponent = rect;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Descendants(this, includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        static IEnumerable<GameObject> Descendants(GameObject g, bool includeInactive)
        {
            if (!includeInactive && !g.activeInHierarchy) yield break;
            yield return g;
            foreach (Transform child in g.transform.children.ToArray())
                foreach (GameObject d in Descendants(child.gameObject, includeInactive))
                    yield return d;
        }

        /// <summary>Calls the named method on every MonoBehaviour of this object that has it.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour) Messages.Call(c, methodName, value, true);
        }

        /// <summary>The first active object of that name (the host finds objects this way too).</summary>
        public static GameObject Find(string name) => Host.Live.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go.CompareTag(t);
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;
        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (value == enabledFlag) return;
                enabledFlag = value;
                Host.EnabledChanged(this);
            }
        }
        internal void SetEnabledQuietly(bool value) => enabledFlag = value;
        public bool isActiveAndEnabled => enabledFlag && go != null && go.activeInHierarchy && !destroyed;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public MonoBehaviour() { Host.behaviours.Add(this); }

        /// <summary>Runs to the first yield at once. On an inactive object nothing runs, as in Unity.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.activeInHierarchy || destroyed)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            coroutines.Add(c);
            Host.coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (ReferenceEquals(c.routine, routine)) c.Stop();
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray()) c.Stop();
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only fills the serialized fields in this stub; Unity also calls the new object's Awake
        /// and OnEnable.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var o = (T)Activator.CreateInstance(typeof(T), true);
            Serialization.FillNulls(o);
            return o;
        }
    }

    public class YieldInstruction { }

    /// <summary>Counts scaled time from the moment it is yielded, so one instance can be reused.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        double resumeScaled = double.NegativeInfinity, resumeUnscaled = double.NegativeInfinity;
        int resumeFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        // A wait ends on the first frame at or past its time; the margin absorbs rounding of 0.02 s frames.
        internal bool Ready => !done && Time.frameCount >= resumeFrame && Time.Scaled + 1e-6 >= resumeScaled
                               && Time.Unscaled + 1e-6 >= resumeUnscaled;

        internal void Step()
        {
            if (done) return;
            bool more;
            try { more = routine.MoveNext(); }
            catch { Stop(); throw; }
            if (!more) { Stop(); return; }
            resumeFrame = Time.frameCount + 1;
            resumeScaled = resumeUnscaled = double.NegativeInfinity;
            // Only the two timed waits are honoured in this stub; anything else yielded, including
            // a Coroutine, resumes on the next frame, while Unity waits for a yielded coroutine to
            // finish.
            switch (routine.Current)
            {
                case WaitForSeconds w: resumeScaled = Time.Scaled + w.seconds; break;
                case WaitForSecondsRealtime r: resumeUnscaled = Time.Unscaled + r.seconds; break;
            }
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }
    }
}
