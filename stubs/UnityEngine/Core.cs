// Stand-in for the Unity engine's core types: time, maths, colour, random numbers, player
// preferences, logging, application facts, resources, audio, rendering components, input,
// animator and JSON. Unity itself cannot be had here; this holds only what the project calls.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityStandIn;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public static class Time
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float timeScale = 1f;
        /// <summary>
        /// Counts from the first use of Time in this stub, not from the start of the game as in
        /// Unity.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0f) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public override string ToString() { return $"({x:0.0}, {y:0.0}, {z:0.0})"; }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public static Quaternion identity { get { return new Quaternion { w = 1 }; } }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1); } }
        public static Color black { get { return new Color(0, 0, 0); } }
        public static Color clear { get { return new Color(0, 0, 0, 0); } }
        public static Color yellow { get { return new Color(1, 0.92f, 0.016f); } }
    }

    public static class Random
    {
        private static System.Random generator = new System.Random();
        public static void InitState(int seed) { generator = new System.Random(seed); }
        public static float value { get { return (float)generator.NextDouble(); } }
        public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }
        /// <summary>
        /// NextDouble never gives 1, so max itself never comes back here, while Unity's float Range
        /// can return either end.
        /// </summary>
        public static float Range(float min, float max) { return min + value * (max - min); }
        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do { v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); }
                while (v.x * v.x + v.y * v.y + v.z * v.z > 1f);
                return v;
            }
        }
    }

    /// <summary>Kept in memory and saved as JSON under persistentDataPath on every change.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;
        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, object>();
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            // A key stored as a float is converted here, with rounding, where Unity's GetInt gives
            // defaultValue for a key of another type.
            return Values.TryGetValue(key, out object v) ? Convert.ToInt32(v) : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out object v) ? Convert.ToSingle(v) : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
        }

        public static void DeleteAll()
        {
            values = new Dictionary<string, object>();
            if (File.Exists(FilePath)) File.Delete(FilePath);
        }
    }

    /// <summary>Writes to the console's error stream, so a host's own output stays apart.</summary>
    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { Console.Error.WriteLine("Exception: " + e); }
    }

    public enum RuntimePlatform
    {
        OSXEditor, OSXPlayer, WindowsPlayer, OSXDashboardPlayer, WindowsEditor, IPhonePlayer, Android,
        LinuxPlayer, LinuxEditor, WebGLPlayer, WSAPlayerX86, WSAPlayerX64, WSAPlayerARM, TizenPlayer,
        PSP2, PS4, PSM, XboxOne, SamsungTVPlayer, WiiU, tvOS, Switch
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    /// <summary>A desktop player. persistentDataPath can be pointed elsewhere with UNITY_PERSISTENT_DATA_PATH.</summary>
    public static class Application
    {
        /// <summary>
        /// Always LinuxPlayer in this stub, whatever machine runs it; Unity reports the platform
        /// actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static string persistentDataPath
        {
            get { return Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? Path.Combine(AppContext.BaseDirectory, "persistent"); }
        }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        /// <summary>
        /// Fixed strings here; in Unity, identifier and version come from the project's player
        /// settings.
        /// </summary>
        public static string identifier { get { return "com.example.hexmerge"; } }
        public static string version { get { return "1.0.0"; } }
        /// <summary>
        /// Always reports a local network, even though StandInHttp fails every host but loopback;
        /// Unity reports the device's real reachability.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static void Quit() { Engine.QuitRequested = true; }
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    /// <summary>
    /// Loads from the Resources folder beside the built assembly: a file loads as an asset named after
    /// it, a .txt file as a TextAsset, and LoadAll on a folder returns the assets in it.
    /// </summary>
    public static class Resources
    {
        private static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        private static Object LoadFile(string file, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            if (type == typeof(TextAsset) || (type == typeof(Object) && file.EndsWith(".txt")))
                return new TextAsset { name = name, text = File.ReadAllText(file) };
            // With no type asked, every file that is not .txt loads as an empty Sprite carrying
            // only its name, whereas Unity returns the asset as what it is.
            var asset = (Object)Activator.CreateInstance(type == typeof(Object) ? typeof(Sprite) : type);
            asset.name = name;
            return asset;
        }

        private static string FindFile(string path)
        {
            string full = Path.Combine(Root, path);
            string folder = Path.GetDirectoryName(full);
            if (!Directory.Exists(folder)) return null;
            return Directory.GetFiles(folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full));
        }

        public static Object Load(string path) { return Load<Object>(path); }

        public static T Load<T>(string path) where T : Object
        {
            string file = FindFile(path);
            return file == null ? null : (T)LoadFile(file, typeof(T));
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string folder = Path.Combine(Root, path);
            if (!Directory.Exists(folder)) return new T[0];
            // Every file in the folder is made into a T, whatever it holds, while Unity's
            // LoadAll<T> returns only the assets of type T.
            return Directory.GetFiles(folder).OrderBy(f => f).Select(f => (T)LoadFile(f, typeof(T))).ToArray();
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }
        public int timesPlayed { get; private set; }
        /// <summary>
        /// No sound is played, and isPlaying stays true until Stop even for a clip that does not
        /// loop; in Unity it turns false when such a clip ends.
        /// </summary>
        public void Play() { isPlaying = true; timesPlayed++; }
        public void Stop() { isPlaying = false; }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Camera : Behaviour { }

    public enum KeyCode { None, Escape, Return, Space }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public TouchPhase phase;
    }

    /// <summary>Keys come from UnityStandIn.Engine.PressKey, held down for one frame; there are no touches.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static int touchCount { get { return 0; } }
        public static Touch GetTouch(int index) { throw new ArgumentOutOfRangeException(nameof(index)); }
    }

    /// <summary>
    /// Holds parameters; there are no animation clips, so a scene says with Drive what setting a
    /// parameter does (a fade panel's alpha reaching 1 on "FadeOut", say).
    /// </summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, Action<bool>> drivers = new Dictionary<string, Action<bool>>();

        public void Drive(string parameter, Action<bool> effect) { drivers[parameter] = effect; }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
            if (drivers.TryGetValue(name, out Action<bool> effect)) effect(value);
        }

        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
    }

    /// <summary>Present only so Android-only branches compile; the platform is never Android here.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { throw new PlatformNotSupportedException(className); }
        protected AndroidJavaObject() { }
        public T Call<T>(string method, params object[] args) { throw new PlatformNotSupportedException(method); }
        public T GetStatic<T>(string field) { throw new PlatformNotSupportedException(field); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { throw new PlatformNotSupportedException(className); }
    }

    /// <summary>Hands on to Newtonsoft.Json: public fields by name; empty text gives null.</summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

        public static T FromJson<T>(string json)
        {
            return string.IsNullOrWhiteSpace(json) ? default(T) : JsonConvert.DeserializeObject<T>(json, settings);
        }

        public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj); }
    }

    public class AssetBundle : Object
    {
        public byte[] bytes { get; private set; }
        public static AssetBundle LoadFromMemory(byte[] binary) { return new AssetBundle { bytes = binary }; }
        public void Unload(bool unloadAllLoadedObjects) { bytes = null; }
    }
}
