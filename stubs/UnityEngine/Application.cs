// Stand-in for Unity's device and player services: Time, Application, Screen, Input, PlayerPrefs, JsonUtility, Resources, QualitySettings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        internal const float frameTime = 0.02f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        internal static void Reset() { time = 0f; deltaTime = 0f; timeScale = 1f; fixedDeltaTime = 0.02f; }
        /// <summary>
        /// Unity measures real frame time, but here each frame adds a fixed 0.02 s times timeScale,
        /// so at timeScale 0.5 every frame moves time on by 0.01.
        /// </summary>
        internal static void BeginFrame()
        {
            deltaTime = frameTime * timeScale;
            time += deltaTime;
        }
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate = -1;
        public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// Under the system temp folder, created on each read, rather than a per-application
        /// platform folder as in Unity.
        /// </summary>
        static string dataPath = Path.Combine(Path.GetTempPath(), "unity-persistent");
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(dataPath); return dataPath; }
            internal set { dataPath = value; }
        }
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static bool mouseDown;
        public static Vector3 mousePosition { get; internal set; }
        public static Touch[] touches { get; internal set; } = new Touch[0];
        public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0f; }
        /// <summary>
        /// Only button 0 is reported, and it stays pressed until the host sets it again, while in
        /// Unity other buttons work and a press counts for one frame.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        internal static void Reset() { axes.Clear(); mouseDown = false; mousePosition = Vector3.zero; touches = new Touch[0]; }
    }

    /// <summary>Keys and integer values kept in one file under persistentDataPath, written by Save.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, int> values;
        static string loadedFrom;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, int> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath)
                        ? File.ReadAllLines(FilePath).Select(l => l.Split('=')).Where(p => p.Length == 2).ToDictionary(p => p[0], p => int.Parse(p[1]))
                        : new Dictionary<string, int>();
                }
                return values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out int v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void DeleteAll() { Values.Clear(); }
        /// <summary>
        /// Only Save writes the file here; Unity also writes PlayerPrefs when the application
        /// quits.
        /// </summary>
        public static void Save() { File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + p.Value)); }
    }

    /// <summary>Hands on to Newtonsoft.Json for public and [SerializeField] fields; malformed text throws ArgumentException.</summary>
    public static class JsonUtility
    {
        static readonly Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly()
        };

        class FieldsOnly : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override List<System.Reflection.MemberInfo> GetSerializableMembers(Type objectType)
            {
                return objectType.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                    .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField), false)).Cast<System.Reflection.MemberInfo>().ToList();
            }
            protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(System.Reflection.MemberInfo member, Newtonsoft.Json.MemberSerialization ms)
            {
                var p = base.CreateProperty(member, ms);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        public static string ToJson(object obj) { return Newtonsoft.Json.JsonConvert.SerializeObject(obj, settings); }
        public static T FromJson<T>(string json)
        {
            try { return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json, settings); }
            catch (Newtonsoft.Json.JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            if (Engine.resources.TryGetValue(path, out Object o)) return o;
            // A path not registered falls back only to a .png beside the program, read as a
            // Texture2D, where Unity loads any asset type.
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
            return File.Exists(file) ? new Texture2D { name = Path.GetFileName(path), png = File.ReadAllBytes(file) } : null;
        }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
    }

    public static class QualitySettings
    {
        public static int level { get; private set; } = 2;
        public static void SetQualityLevel(int index) { level = index; }
        /// <summary>
        /// applyExpensiveChanges is ignored; only the level number is kept.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
    }
}
