// Stand-in for Unity's audio, animation, particles, renderers, materials and textures: plain state, nothing is heard or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        public float volume = 1f;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Play and Stop only flip the flag, so isPlaying stays true until Stop is called; in Unity
        /// it turns false once the clip finishes.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip c, float volumeScale = 1f) { Debug.Log("PlayOneShot " + (c == null ? "none" : c.name)); }
    }

    public struct AnimatorStateInfo
    {
        // With no controller, as in Unity, no state name matches.
        public bool IsName(string name) { return false; }
    }

    public sealed class Animator : Behaviour
    {
        public float speed = 1f;
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) { bools[name] = value; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return new AnimatorStateInfo(); }
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        /// <summary>
        /// Clear marks the system as stopped here, unlike Unity, where Clear only removes live
        /// particles and a playing system keeps isPlaying true.
        /// </summary>
        public void Clear() { isPlaying = false; }
    }

    public class Texture : Object { }

    public sealed class Texture2D : Texture
    {
        internal byte[] png;
        public byte[] EncodeToPNG() { return png; }
    }

    public sealed class Sprite : Object { }

    public class Material : Object
    {
        public Texture mainTexture;
        public Vector2 mainTextureScale = new Vector2(1, 1);
        public Material() { }
        public Material(Material source) { mainTexture = source.mainTexture; mainTextureScale = source.mainTextureScale; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material shared;
        public Material sharedMaterial { get { return shared; } set { shared = value; } }
        public Material material
        {
            // Unity gives each renderer its own copy of the shared material on first access; here
            // material and sharedMaterial are the same object, so edits through one show through
            // the other.
            get { if (shared == null) shared = new Material(); return shared; }
            set { shared = value; }
        }
    }

    public sealed class MeshRenderer : Renderer { }
    public sealed class SkinnedMeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public sealed class TextMesh : Component
    {
        public string text = "";
    }

    /// <summary>
    /// Android's Java bridge: each call is written to Debug.Log and answers a default value or a new bridge object;
    /// a java.io.File made with a path answers exists from the disk.
    /// </summary>
    public class AndroidJavaObject
    {
        protected readonly string className;
        readonly string filePath;
        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            if (className == "java.io.File" && args.Length == 1) filePath = args[0] as string;
            Debug.Log("AndroidJavaObject " + className + Args(args));
        }
        protected static string Args(object[] args) { return "(" + string.Join(", ", args) + ")"; }
        protected T Answer<T>(string kind, string method, object[] args)
        {
            Debug.Log(kind + " " + className + "." + method + Args(args));
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(className + "." + method);
            if (typeof(T) == typeof(string)) return (T)(object)method;
            if (filePath != null && method == "exists") return (T)(object)System.IO.File.Exists(filePath);
            return default(T);
        }
        public void Call(string method, params object[] args) { Answer<object>("Call", method, args); }
        public T Call<T>(string method, params object[] args) { return Answer<T>("Call", method, args); }
        public T GetStatic<T>(string field) { return Answer<T>("GetStatic", field, new object[0]); }
        public T CallStatic<T>(string method, params object[] args) { return Answer<T>("CallStatic", method, args); }
    }

    public sealed class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string name, IDictionary<string, object> data)
        {
            var parts = new List<string>();
            foreach (var p in data) parts.Add(p.Key + "=" + p.Value);
            Debug.Log("Analytics " + name + " {" + string.Join(", ", parts) + "}");
            return AnalyticsResult.Ok;
        }
    }
}
