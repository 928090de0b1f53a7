// Stand-in of the engine's core services, written for this project: Application, Time, Screen,
// Debug, Random, PlayerPrefs, JsonUtility, the script attributes and the asset types. Assets are
// plain: a TextAsset reads its file from the project's Resources folder, art is a blank
// placeholder named after its path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Fixed at LinuxPlayer in this stub, where Unity reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isMobilePlatform { get { return false; } }
        /// <summary>
        /// Always true here, while Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static string version { get { return "1.0"; } }
        public static event Action quitting;
        public static readonly List<string> openedUrls = new List<string>();

        /// <summary>The project's data folder (src/, where Resources and StreamingAssets lie); the setting ENGINE_DATA_PATH overrides it. Always a full path, as the engine's are.</summary>
        public static string dataPath
        {
            get
            {
                // Unlike Unity, whose dataPath is the Assets folder or the player's data folder,
                // this stub takes ENGINE_DATA_PATH, else a src folder holding Catalogue.csproj
                // above the app or working directory, else the working directory.
                string set = Environment.GetEnvironmentVariable("ENGINE_DATA_PATH");
                if (!string.IsNullOrEmpty(set)) return Path.GetFullPath(set);
                foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                    for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                        if (File.Exists(Path.Combine(dir.FullName, "src", "Catalogue.csproj"))) return Path.Combine(dir.FullName, "src");
                return Directory.GetCurrentDirectory();
            }
        }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("ENGINE_PERSISTENT_PATH");
                // Unity picks a per-product folder in the user's data; this stub uses
                // ENGINE_PERSISTENT_PATH or a temp subfolder, creating it on each read.
                path = Path.GetFullPath(string.IsNullOrEmpty(path) ? Path.Combine(Path.GetTempPath(), "catalogue-persistent") : path);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void OpenURL(string url)
        {
            // Records and prints the URL, and nothing is opened, where Unity hands it to the
            // system's browser.
            openedUrls.Add(url);
            Console.WriteLine("[OpenURL] " + url);
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public static class Time
    {
        static float scale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get { return scale; } set { scale = Math.Max(0, value); } }
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumParticleDeltaTime { get; set; } = 0.03f;

        internal static void Advance()
        {
            // Unlike Unity, which measures real frame time, each frame advances by a fixed
            // 1/targetFrameRate, or 1/60 with no rate set; for example, 30 gives about 0.0333 s.
            float step = Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 60f;
            step = Math.Min(step, maximumDeltaTime);
            unscaledDeltaTime = step;
            deltaTime = step * scale;
            unscaledTime += step;
            time += deltaTime;
            frameCount++;
        }
        internal static void ResetState()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0;
            frameCount = 0;
            scale = 1;
        }
    }

    public static class Screen
    {
        static int w = 1920, h = 1080;
        public static int width { get { return w; } }
        public static int height { get { return h; } }
        public static Rect safeArea { get { return new Rect(0, 0, w, h); } }
        public static void SetResolution(int width, int height, bool fullscreen) { w = width; h = height; }
    }


    public static class Debug
    {
        /// <summary>Every line logged, for a reader of the run (the player prints them too).</summary>
        public static readonly List<string> lines = new List<string>();
        static void Write(string prefix, object message)
        {
            string line = prefix + (message == null ? "Null" : message.ToString());
            lines.Add(line);
            Console.WriteLine(line);
        }
        public static void Log(object message) { Write("", message); }
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogWarning(object message) { Write("[Warning] ", message); }
        public static void LogWarning(object message, Object context) { Write("[Warning] ", message); }
        public static void LogError(object message) { Write("[Error] ", message); }
        public static void LogError(object message, Object context) { Write("[Error] ", message); }
        public static void LogException(Exception e) { Write("[Exception] ", e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }
    }

    public static class Random
    {
        /// <summary>
        /// Seeded with 1, so every run draws the same sequence, unlike Unity, which seeds at random
        /// on start.
        /// </summary>
        static System.Random rng = new System.Random(1);
        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live in memory for the run only, and nothing is written to disk as Unity does.
        /// </summary>
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value; }
    }

    /// <summary>Hands on to System.Text.Json with public fields, as the engine's serializer reads them.</summary>
    public static class JsonUtility
    {
        /// <summary>
        /// Unlike Unity's JsonUtility, System.Text.Json here also writes public properties and
        /// skips private [SerializeField] fields.
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = false };
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
        public static object FromJson(string json, Type type) { return JsonSerializer.Deserialize(json, type, options); }
        public static string ToJson(object obj, bool prettyPrint = false)
        {
            return JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? new JsonSerializerOptions(options) { WriteIndented = true } : options);
        }
    }

    public static class QualitySettings
    {
        static int level = 3;
        public static void IncreaseLevel(bool applyExpensiveChanges = false) { level = Math.Min(5, level + 1); }
        public static void DecreaseLevel(bool applyExpensiveChanges = false) { level = Math.Max(0, level - 1); }
    }

    // ---- Attributes the scripts carry ----
    public enum RuntimeInitializeLoadType { AfterSceneLoad = 0, BeforeSceneLoad = 1 }
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; }
        public RuntimeInitializeOnLoadMethodAttribute() : this(RuntimeInitializeLoadType.AfterSceneLoad) { }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
    }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type[] types;
        public RequireComponent(Type type) { types = new[] { type }; }
        public RequireComponent(Type type, Type type2) { types = new[] { type, type2 }; }
    }

    // ---- Assets ----
    public partial class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return data; } }
    }

    public static partial class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(GameObject)); }
        public static Object Load(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            if (loaded.TryGetValue(key, out Object o) && o) return o;
            o = Make(path, type);
            if (o != null) loaded[key] = o;
            return o;
        }

        static Object Make(string path, Type type)
        {
            string file = Path.Combine(Application.dataPath, "Resources", path);
            if (type == typeof(TextAsset))
            {
                foreach (string ext in new[] { ".json", ".txt", ".bytes" })
                    if (File.Exists(file + ext)) return new TextAsset(File.ReadAllBytes(file + ext)) { name = Path.GetFileName(path) };
                return null;
            }
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                // A GameObject comes back even when no file exists at the path, where Unity's Load
                // returns null.
                var go = new GameObject(Path.GetFileName(path), true, true);
                go.resourcePath = path;
                ApplyPrefabFile(go, file + ".prefab.json");
                return go;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                var prefab = (GameObject)Load(path, typeof(GameObject));
                return prefab.GetComponent(type);
            }
            if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = Path.GetFileName(path);
            return asset;
        }

        /// <summary>
        /// Always empty here, unlike Unity, which returns every matching asset under the path.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
        internal static void ResetState() { loaded.Clear(); }
    }

    public partial class Texture : Object
    {
        public virtual int width { get; set; } = 2;
        public virtual int height { get; set; } = 2;
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public partial class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
        public Rect rect { get; internal set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            // Pivot and pixelsPerUnit are ignored in this stub.
            return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
        }
    }
    public partial class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Material() { }
        public Material(Material source) { if (source != null) { shader = source.shader; name = source.name; foreach (var p in source.props) props[p.Key] = p.Value; } }
        public Material(Shader shader) { this.shader = shader; }
        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public void SetColor(string name, Color value) { props[name] = value; }
        public Color GetColor(string name) { return props.TryGetValue(name, out object v) ? (Color)v : Color.white; }
        public void SetFloat(string name, float value) { props[name] = value; }
        public float GetFloat(string name) { return props.TryGetValue(name, out object v) ? (float)v : 0f; }
        public void SetInt(string name, int value) { props[name] = value; }
        public void SetTexture(string name, Texture value) { props[name] = value; }
        public Texture GetTexture(string name) { return props.TryGetValue(name, out object v) ? (Texture)v : null; }
        public void SetVector(string name, Vector4 value) { props[name] = value; }
        // The stand-in's plain shader has a main colour; other properties are there once set.
        public bool HasProperty(string name) { return name == "_Color" || props.ContainsKey(name); }
    }
    public partial class Shader : Object
    {
        /// <summary>
        /// Never null: any name gives a new Shader, where Unity returns null for an unknown shader.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }
    public partial class Mesh : Object
    {
        public Bounds bounds { get; set; }
    }
    public partial class PhysicMaterial : Object { }
}
