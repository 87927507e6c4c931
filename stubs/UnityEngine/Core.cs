// Stand-in for the Unity engine (a host, not rebuilt): logging, application, player prefs, JSON, attributes and plain types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public interface ILogger
    {
        void Log(string tag, object message);
        void LogWarning(string tag, object message);
        void LogError(string tag, object message);
    }

    public class Logger : ILogger
    {
        public void Log(string tag, object message) => Console.WriteLine(tag + ": " + message);

        public void LogWarning(string tag, object message) => Console.WriteLine("Warning: " + tag + ": " + message);

        public void LogError(string tag, object message) => Console.WriteLine("Error: " + tag + ": " + message);
    }

    public static class Debug
    {
        public static ILogger unityLogger { get; } = new Logger();

        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

        public static void LogError(object message) => Console.WriteLine("Error: " + message);

        public static void LogException(Exception exception) => Console.WriteLine(exception);
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        IPhonePlayer
    }

    public static class Application
    {
        public static event Action quitting;

        public static string persistentDataPath =>
            Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-app");

        /// <summary>
        /// Fixed at LinuxPlayer, unlike Unity, which reports the platform it runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        /// <summary>
        /// Only raises quitting, unlike a Unity player, where Quit also ends the application;
        /// stopping is left to whoever handles the event.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string file;

        static Dictionary<string, string> Values
        {
            get
            {
                var path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (path != file)
                {
                    file = path;
                    values = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        /// <summary>
        /// A value stored with SetString still reads here if it parses as an int, unlike Unity,
        /// which keeps the types apart and returns the default.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;

        public static void SetInt(string key, int value) => SetString(key, value.ToString());

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? v : defaultValue;

        /// <summary>
        /// Changes stay in memory until Save, and unlike Unity nothing saves them on quit.
        /// </summary>
        public static void SetString(string key, string value) => Values[key] = value;

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key) => Values.Remove(key);

        /// <summary>Writes the prefs to PlayerPrefs.json under persistentDataPath.</summary>
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonConvert.SerializeObject(Values));
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldResolver() };

        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, settings);

        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);

        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite, settings);

        /// <summary>The fields Unity serializes: public or [SerializeField], not static, not [NonSerialized], down the class hierarchy.</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute))) yield return f;
        }

        class FieldResolver : DefaultContractResolver
        {
            /// <summary>
            /// Fields that hold a UnityEngine.Object are skipped, and nested classes need no
            /// [Serializable] mark, unlike Unity's JsonUtility, which writes object references as
            /// instance IDs and skips unmarked classes.
            /// </summary>
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                SerializedFields(objectType).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType)).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenu : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultExecutionOrder : Attribute
    {
        /// <summary>
        /// The order is ignored, unlike Unity, which uses it to order the scripts' Awake, OnEnable
        /// and Update calls.
        /// </summary>
        public DefaultExecutionOrder(int order) { }
    }

    public struct Vector2 { public float x, y; }

    public struct Vector3 { public float x, y, z; }

    public struct Color { public float r, g, b, a; }

    public class AnimationCurve { }

    public class TextAsset : Object { }

    public class Material : Object { }

    public class Shader : Object { }

    public class Sprite : Object { }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; }

        public int height { get; }
    }

    public enum AudioType { WAV = 20 }

    public class AudioClip : Object
    {
        public int channels { get; internal set; }

        public int frequency { get; internal set; }

        public int samples { get; internal set; }
    }

    public class AudioSource : Behaviour { }

    public class Animation : Behaviour { }

    public class Animator : Behaviour { }

    public class Collider : Component { }

    public class Collider2D : Behaviour { }

    public class Rigidbody : Component { }

    public class Rigidbody2D : Component { }

    public class Renderer : Component { }

    public class ParticleSystem : Component { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        /// <summary>Listeners set in the inspector; none are, here.</summary>
        public int GetPersistentEventCount() => 0;
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);

        public void RemoveListener(UnityAction call) => calls.Remove(call);

        public void Invoke() => calls.ToList().ForEach(c => c());
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => calls.Add(call);

        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);

        public void Invoke(T0 arg0) => calls.ToList().ForEach(c => c(arg0));
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour { }

    public class Button : Behaviour { }

    public class Image : Behaviour { }

    public class RawImage : Behaviour { }

    public class Slider : Behaviour { }

    public class ScrollRect : Behaviour { }

    public class Mask : Behaviour { }
}

namespace UnityEngine.Video
{
    public class VideoClip : Object { }

    public class VideoPlayer : Behaviour { }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour { }
}
