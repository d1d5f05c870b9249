// Stand-in for Unity's engine services: Time, Application, Screen, PlayerPrefs (kept in a file
// under the persistent data folder), JsonUtility (handed on to Newtonsoft.Json), Debug,
// SceneManager, the inspector attributes, and the serialization rules Unity applies to fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Time
    {
        // Kept in double, so frames of 0.02 s add up to whole seconds without drift.
        static double scaled, unscaled;
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float time => (float)scaled;
        public static float unscaledTime => (float)unscaled;
        internal static double Scaled => scaled;
        internal static double Unscaled => unscaled;
        /// <summary>
        /// Advances only once per frame in this stub; Unity's realtimeSinceStartup reads the clock,
        /// so it also moves within a frame.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount { get; private set; }

        internal static void Advance(float frame)
        {
            frameCount++;
            unscaled += frame;
            deltaTime = frame * timeScale;
            scaled += (double)frame * timeScale;
        }

        internal static void Restart()
        {
            timeScale = 1f;
            deltaTime = 0f;
            scaled = unscaled = 0;
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static string dataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH");

        /// <summary>A setting: GAME_DATA_PATH, else the folder "save" under the current directory.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (string.IsNullOrEmpty(dataPath)) dataPath = Path.Combine(Directory.GetCurrentDirectory(), "save");
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            // Unity's persistentDataPath is read-only.
            set { dataPath = value; }
        }

        /// <summary>What the device reports; the stand-in's device is on a local network.</summary>
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed, writable field in this stub; Unity's Screen.height is read-only and reports the
        /// actual screen.
        /// </summary>
        public static int height = 1080;
    }

    /// <summary>Key-value settings kept as JSON in prefs.json under the persistent data folder.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;

        static Dictionary<string, object> Values
        {
            get
            {
                string file = FilePath;
                if (values == null || loadedFrom != file)
                {
                    loadedFrom = file;
                    values = File.Exists(file)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file))
                        : new Dictionary<string, object>();
                }
                return values;
            }
        }

        static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.json");

        static void Set(string key, object value)
        {
            Values[key] = value;
            // Written to disk on every set in this stub; Unity keeps the changes in memory until
            // PlayerPrefs.Save or quit.
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        /// <summary>
        /// A stored string is converted here, and throws if it is not a number; Unity's GetInt
        /// returns the default for a key that holds another type.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out object v) ? System.Convert.ToInt32(v) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) =>
            Values.TryGetValue(key, out object v) ? System.Convert.ToSingle(v) : defaultValue;
    }

    /// <summary>Handed on to Newtonsoft.Json with Unity's field rules (public or [SerializeField] fields).</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, settings);
        public static void FromJsonOverwrite(string json, object objectToOverwrite) =>
            JsonConvert.PopulateObject(json, objectToOverwrite, settings);

        class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                Serialization.Fields(objectType).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }
    }

    public static class Debug
    {
        /// <summary>Where log lines go; the host may point it elsewhere.</summary>
        public static TextWriter Output = Console.Out;

        public static void Log(object message) => Output.WriteLine(message);
        public static void LogWarning(object message) => Output.WriteLine("warning: " + message);
        public static void LogError(object message) => Output.WriteLine("error: " + message);
        public static void LogException(Exception e)
        {
            Host.Errors.Add(e);
            Output.WriteLine("exception: " + e);
        }
        /// <summary>
        /// Draws nothing in this stub; Unity draws the line in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f) { }
    }

    public class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public sealed class MultilineAttribute : PropertyAttribute { }
    public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    public sealed class ExecuteInEditMode : Attribute { }

    /// <summary>Unity's rules for which fields are serialized, copied by Instantiate and never null.</summary>
    internal static class Serialization
    {
        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
        /// <summary>
        /// Nesting stops after this depth in this stub; Unity's serialization depth limit is 10
        /// levels.
        /// </summary>
        const int MaxDepth = 7;

        internal static FieldInfo[] Fields(Type type)
        {
            lock (fields)
            {
                if (fields.TryGetValue(type, out FieldInfo[] f)) return f;
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((fi.IsPublic || fi.IsDefined(typeof(SerializeField))) && !fi.IsDefined(typeof(NonSerializedAttribute)) && !fi.IsInitOnly
                            && IsSerializable(fi.FieldType))
                            list.Add(fi);
                return fields[type] = list.ToArray();
            }
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializable(t.GetElementType());
            if (IsList(t)) return IsSerializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsPointer) return false;
            if (t.IsValueType && t.Namespace == "UnityEngine") return true;
            if (t.IsGenericType && !typeof(Events.UnityEventBase).IsAssignableFrom(t)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static bool IsComposite(Type t) => !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
                                           && !(t.IsValueType && t.Namespace == "UnityEngine") && IsSerializable(t);

        /// <summary>Serialized arrays and lists start empty, strings empty, [Serializable] classes new.</summary>
        internal static void FillNulls(object target, int depth = 0)
        {
            if (depth > MaxDepth) return;
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                Type t = f.FieldType;
                object v = f.GetValue(target);
                if (v == null)
                {
                    if (t == typeof(string)) v = string.Empty;
                    else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (IsList(t) || (IsComposite(t) && !t.IsValueType && depth < MaxDepth)) v = Activator.CreateInstance(t, true);
                    else continue;
                    f.SetValue(target, v);
                }
                if (t.IsArray || IsList(t))
                {
                    var list = (IList)v;
                    for (int i = 0; i < list.Count; i++)
                        if (list[i] != null && IsComposite(list[i].GetType()))
                        {
                            object e = list[i];
                            FillNulls(e, depth + 1);
                            list[i] = e;
                        }
                }
                else if (IsComposite(t))
                {
                    FillNulls(v, depth + 1);
                    if (t.IsValueType) f.SetValue(target, v);
                }
            }
        }

        internal static void CopyFields(object from, object to, Dictionary<object, object> map, int depth = 0)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
                f.SetValue(to, Clone(f.GetValue(from), map, depth));
        }

        static object Clone(object v, Dictionary<object, object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out object copy) ? copy : o;
                case string _: return v;
                // A copy gets a new, empty event in this stub, unlike Unity's Instantiate, which
                // copies the persistent listeners.
                case Events.UnityEventBase _: return Activator.CreateInstance(v.GetType(), true);
                case Array a:
                    Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(Clone(a.GetValue(i), map, depth + 1), i);
                    return na;
                case IList l when IsList(v.GetType()):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object e in l) nl.Add(Clone(e, map, depth + 1));
                    return nl;
            }
            Type t = v.GetType();
            if (!IsComposite(t) || depth > MaxDepth) return v;
            object n = t.IsValueType ? v : Activator.CreateInstance(t, true);
            CopyFields(v, n, map, depth + 1);
            return n;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Has no isDone, progress or completed event in this stub, and is declared in
    /// UnityEngine.SceneManagement, while Unity's AsyncOperation lives in UnityEngine.
    /// </summary>
    public class AsyncOperation { }

    public static class SceneManager
    {
        /// <summary>The scene the host registered under that index is loaded at the end of the frame.</summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            Host.RequestLoad(sceneBuildIndex);
            return new AsyncOperation();
        }
    }
}
