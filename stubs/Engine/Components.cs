// Stand-in of the engine's built-in components, written for this project: plain state holders
// with no renderer, physics or audio device behind them (only the members src/ calls). Cameras do
// the projection math so that screen points, rays and raycasts agree.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        public static Camera main
        {
            // Unlike Unity, which gives null when no enabled camera is tagged MainCamera, this
            // stub falls back to the first enabled camera.
            get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? allCameras.FirstOrDefault(); }
        }
        public static Camera[] allCameras
        {
            get { return Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Camera>().Where(c => c.enabled).ToArray(); }
        }
        public static int allCamerasCount { get { return allCameras.Length; } }

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture { get; set; }
        float? aspectValue;
        public float aspect
        {
            get { return aspectValue ?? (rect.width * Screen.width) / Math.Max(1f, rect.height * Screen.height); }
            set { aspectValue = value; }
        }
        public void ResetAspect() { aspectValue = null; }

        // Viewport (0..1) and camera-space helpers.
        Vector2 ScreenToViewport(Vector3 p)
        {
            return new Vector2((p.x - rect.x * Screen.width) / Math.Max(1f, rect.width * Screen.width), (p.y - rect.y * Screen.height) / Math.Max(1f, rect.height * Screen.height));
        }
        float HalfHeightAt(float distance)
        {
            return orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0);
        }

        public Ray ViewportPointToRay(Vector3 v)
        {
            float hx = (v.x - 0.5f) * 2f, hy = (v.y - 0.5f) * 2f;
            if (orthographic)
            {
                Vector3 local = new Vector3(hx * orthographicSize * aspect, hy * orthographicSize, nearClipPlane);
                return new Ray(transform.TransformPoint(Unscaled(local)), transform.forward);
            }
            float h = HalfHeightAt(1f);
            Vector3 dir = new Vector3(hx * h * aspect, hy * h, 1f);
            return new Ray(transform.position, transform.rotation * dir.normalized);
        }
        Vector3 Unscaled(Vector3 local)
        {
            Vector3 s = transform.lossyScale;
            return new Vector3(s.x == 0 ? local.x : local.x / s.x, s.y == 0 ? local.y : local.y / s.y, s.z == 0 ? local.z : local.z / s.z);
        }
        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector2 v = ScreenToViewport(p);
            return ViewportPointToRay(new Vector3(v.x, v.y, 0));
        }
        public Vector3 WorldToViewportPoint(Vector3 world)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            float h = HalfHeightAt(local.z);
            if (h == 0) h = 1e-6f;
            return new Vector3(local.x / (h * aspect) * 0.5f + 0.5f, local.y / h * 0.5f + 0.5f, local.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 v = WorldToViewportPoint(world);
            return new Vector3(rect.x * Screen.width + v.x * rect.width * Screen.width, rect.y * Screen.height + v.y * rect.height * Screen.height, v.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = HalfHeightAt(v.z);
            Vector3 local = new Vector3((v.x - 0.5f) * 2f * h * aspect, (v.y - 0.5f) * 2f * h, v.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector2 v = ScreenToViewport(p);
            return ViewportToWorldPoint(new Vector3(v.x, v.y, p.z));
        }
        /// <summary>
        /// Empty, whereas Unity renders the camera into its target.
        /// </summary>
        public void Render() { }
    }

    public partial class Renderer : Component
    {
        bool enabledValue = true;
        Material[] mats = { new Material() };
        public bool enabled { get { return enabledValue; } set { enabledValue = value; } }
        /// <summary>
        /// material and sharedMaterial share one slot here. Unlike Unity, reading material makes no
        /// per-renderer copy, so a change reaches every renderer using that material.
        /// </summary>
        public Material material { get { return mats[0]; } set { mats[0] = value; } }
        public Material sharedMaterial { get { return mats[0]; } set { mats[0] = value; } }
        /// <summary>
        /// The arrays are copied, but the materials in them are the same objects, unlike Unity's
        /// materials getter, which copies them for this renderer.
        /// </summary>
        public Material[] materials { get { return (Material[])mats.Clone(); } set { mats = (Material[])value.Clone(); } }
        public Material[] sharedMaterials { get { return (Material[])mats.Clone(); } set { mats = (Material[])value.Clone(); } }
        /// <summary>
        /// Bounds come from the transform's position and scale, not from a mesh as in Unity.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
        /// <summary>
        /// True whenever the renderer is enabled and active, whereas Unity requires some camera to
        /// actually draw it.
        /// </summary>
        public bool isVisible { get { return enabledValue && gameObject.activeInHierarchy; } }
        public int sortingOrder { get; set; }
    }
    public partial class MeshRenderer : Renderer { }
    public partial class SkinnedMeshRenderer : Renderer
    {
        readonly Dictionary<int, float> blendShapes = new Dictionary<int, float>();
        public float GetBlendShapeWeight(int index) { return blendShapes.TryGetValue(index, out float w) ? w : 0f; }
        public void SetBlendShapeWeight(int index, float value) { blendShapes[index] = value; }
    }
    public partial class ParticleSystemRenderer : Renderer
    {
        public Material trailMaterial { get; set; }
    }

    public partial class Collider : Component
    {
        bool enabledValue = true;
        public bool enabled { get { return enabledValue; } set { enabledValue = value; } }
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
        public PhysicMaterial material { get; set; }
    }
    public partial class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
    }

    public partial class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public float speed { get; set; } = 1f;
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }
        // The stand-in's animators have no states to move between.
        public void SetTrigger(string name) { }
        public void Play(string stateName, int layer = -1, float normalizedTime = 0) { }
    }

    public partial class AudioClip : Object
    {
        public float length { get; internal set; }
        public int samples { get; internal set; }
        public int channels { get; internal set; } = 1;
        public int frequency { get; internal set; } = 44100;
        float[] data = new float[0];
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = (float)lengthSamples / Math.Max(1, frequency), data = new float[lengthSamples * channels] };
        }
        public bool SetData(float[] samplesData, int offsetSamples)
        {
            Array.Copy(samplesData, 0, data, offsetSamples * channels, Math.Min(samplesData.Length, data.Length - offsetSamples * channels));
            return true;
        }
        public bool GetData(float[] samplesData, int offsetSamples)
        {
            Array.Copy(data, offsetSamples * channels, samplesData, 0, Math.Min(samplesData.Length, data.Length - offsetSamples * channels));
            return true;
        }
    }
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, MPEG = 13, OGGVORBIS = 14, WAV = 20 }

    /// <summary>Plays nothing, but keeps its state: clip, time (advanced by the frames while playing), volume, isPlaying.</summary>
    public partial class AudioSource : Behaviour
    {
        float timeValue;
        float startedAt;
        bool playing;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying
        {
            get
            {
                if (playing && !loop && clip != null && time >= clip.length) playing = false;
                return playing;
            }
        }
        public float time
        {
            get
            {
                if (!playing) return timeValue;
                float t = timeValue + (Time.unscaledTime - startedAt) * pitch;
                if (clip != null && clip.length > 0) t = loop ? t % clip.length : Math.Min(t, clip.length);
                return t;
            }
            set { timeValue = value; startedAt = Time.unscaledTime; }
        }
        public void Play() { timeValue = playing ? 0 : timeValue; startedAt = Time.unscaledTime; playing = true; }
        public void Stop() { playing = false; timeValue = 0; }
        public void Pause() { timeValue = time; playing = false; }
    }

    public partial class ParticleSystem : Component
    {
        bool playing = true;
        public bool isPlaying { get { return playing; } }
        public void Play(bool withChildren = true) { playing = true; }
        public void Stop(bool withChildren = true) { playing = false; }
        public void Pause(bool withChildren = true) { playing = false; }
        public void Clear(bool withChildren = true) { }
        /// <summary>
        /// Empty, whereas Unity advances the particle simulation by t.
        /// </summary>
        public void Simulate(float t, bool withChildren = true, bool restart = true) { }
        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public NoiseModule noise { get { return new NoiseModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }
        internal float gravityModifierValue, simulationSpeedValue = 1f, rateValue = 10f, shapeRadius = 1f;
        internal bool emissionEnabled = true, noiseEnabled;
        internal Vector3 shapeScale = Vector3.one, shapePosition;

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float simulationSpeed { get { return ps.simulationSpeedValue; } set { ps.simulationSpeedValue = value; } }
            /// <summary>
            /// Only the constant of a MinMaxCurve is kept, while Unity also holds curves.
            /// </summary>
            public MinMaxCurve gravityModifier { get { return ps.gravityModifierValue; } set { ps.gravityModifierValue = value.constant; } }
        }
        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get { return ps.emissionEnabled; } set { ps.emissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return ps.rateValue; } set { ps.rateValue = value.constant; } }
        }
        public struct NoiseModule
        {
            readonly ParticleSystem ps;
            internal NoiseModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get { return ps.noiseEnabled; } set { ps.noiseEnabled = value; } }
        }
        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            public float radius { get { return ps.shapeRadius; } set { ps.shapeRadius = value; } }
            public Vector3 scale { get { return ps.shapeScale; } set { ps.shapeScale = value; } }
            public Vector3 position { get { return ps.shapePosition; } set { ps.shapePosition = value; } }
        }
        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float v) { return new MinMaxCurve(v); }
        }
    }

    public partial class Texture2D : Texture
    {
        Color32[] pixels;
        public int anisoLevel { get; set; }
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color32[width * height]; }
        /// <summary>
        /// The format and mipChain arguments are ignored, while Unity creates the texture in that
        /// format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        internal Texture2D() : this(2, 2) { }
        /// <summary>Keeps the bytes and reads the size from a PNG or JPEG header; no pixels are decoded.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            encoded = data;
            if (data[0] == 0x89 && data[1] == 0x50)
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            else if (data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 8 < data.Length;)
                {
                    if (data[i] != 0xFF) { i++; continue; }
                    byte marker = data[i + 1];
                    int len = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3) { height = (data[i + 5] << 8) | data[i + 6]; width = (data[i + 7] << 8) | data[i + 8]; break; }
                    i += 2 + len;
                }
            }
            else return false;
            pixels = new Color32[width * height];
            return true;
        }
        internal byte[] encoded;
        /// <summary>
        /// Empty, whereas Unity uploads changed pixels to the GPU.
        /// </summary>
        public void Apply(bool updateMipmaps = true) { }
        public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }
        public byte[] GetRawTextureData()
        {
            var bytes = new byte[pixels.Length * 4];
            for (int i = 0; i < pixels.Length; i++) { bytes[i * 4] = pixels[i].r; bytes[i * 4 + 1] = pixels[i].g; bytes[i * 4 + 2] = pixels[i].b; bytes[i * 4 + 3] = pixels[i].a; }
            return bytes;
        }
    }
    public partial class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        internal RenderTexture() { }
        public bool Create() { return true; }
        public void Release() { }
    }
    public partial class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        /// <summary>Poses the object as the clip does at the time; the stand-in's clips are blank, so nothing changes.</summary>
        public void SampleAnimation(GameObject go, float time) { }
    }
}
