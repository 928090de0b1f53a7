// Stand-in of the engine's input and physics queries, written for this project. The player's
// commands (tap, drag, key, type) queue what happens on each coming frame; Physics.Raycast
// answers with the collider of the object under the finger, which a tap names, as a scene would.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
        static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly Queue<Action> frames = new Queue<Action>();
        static readonly List<Touch> touchList = new List<Touch>();

        public static Vector3 mousePosition { get; private set; }
        public static string inputString { get; private set; } = "";
        /// <summary>
        /// The stub stores this flag and nothing reads it, unlike Unity, where true makes touches
        /// also drive the mouse queries.
        /// </summary>
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static int touchCount { get { return touchList.Count; } }
        public static Touch[] touches { get { return touchList.ToArray(); } }
        public static Touch GetTouch(int index) { return touchList[index]; }

        public static bool GetMouseButton(int button) { return held[button]; }
        public static bool GetMouseButtonDown(int button) { return down[button]; }
        public static bool GetMouseButtonUp(int button) { return up[button]; }
        public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKey(string name) { return GetKey(KeyByName(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyByName(name)); }
        /// <summary>
        /// The stub reads the button name as a key name, unlike Unity, which looks the name up
        /// among the virtual buttons set in the Input Manager.
        /// </summary>
        public static bool GetButton(string name) { return GetKey(name); }
        /// <summary>
        /// An axis that is not set gives 0 in this stub, unlike Unity, which throws for an axis
        /// that is not set up.
        /// </summary>
        public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0f; }
        public static float GetAxisRaw(string name) { return GetAxis(name); } // axes are not smoothed here

        public static KeyCode KeyByName(string name)
        {
            if (Enum.TryParse(name, true, out KeyCode k)) return k;
            if (name.Length == 1 && char.IsLetterOrDigit(name[0])) return (KeyCode)char.ToLowerInvariant(name[0]);
            // "joystick button 3" and "joystick 2 button 3": 20 buttons a joystick from JoystickButton0.
            string[] w = name.Split(' ');
            if (w[0] == "joystick" && w.Length >= 3 && w[w.Length - 2] == "button" && int.TryParse(w[w.Length - 1], out int b))
                return (KeyCode)((int)KeyCode.JoystickButton0 + (w.Length == 4 && int.TryParse(w[1], out int j) ? j * 20 : 0) + b);
            // An unknown key name gives KeyCode.None here, so GetKey and GetKeyDown return false,
            // unlike Unity, which throws an ArgumentException.
            return KeyCode.None;
        }

        // ---- Queued input (the player's commands and tests) ----
        /// <summary>Presses the mouse on the object at path (it becomes what is under the finger), releases it on the next frame.</summary>
        public static void QueueTap(GameObject target)
        {
            Vector2 p = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
            frames.Enqueue(() => { Physics.underFinger = target; mousePosition = p; held[0] = true; down[0] = true; });
            frames.Enqueue(() => { held[0] = false; up[0] = true; });
            frames.Enqueue(() => { Physics.underFinger = null; });
        }
        /// <summary>Presses on the object, moves by (dx, dy) pixels over a few frames, then releases.</summary>
        public static void QueueDrag(GameObject target, float dx, float dy, int steps = 5)
        {
            Vector2 start = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
            frames.Enqueue(() => { Physics.underFinger = target; mousePosition = start; held[0] = true; down[0] = true; });
            for (int i = 1; i <= steps; i++)
            {
                Vector2 p = start + new Vector2(dx, dy) * ((float)i / steps);
                frames.Enqueue(() => { mousePosition = p; axes["Mouse X"] = dx / steps; axes["Mouse Y"] = dy / steps; });
            }
            frames.Enqueue(() => { axes.Remove("Mouse X"); axes.Remove("Mouse Y"); held[0] = false; up[0] = true; });
            frames.Enqueue(() => { Physics.underFinger = null; });
        }
        public static void QueueKey(KeyCode key)
        {
            frames.Enqueue(() => { keysHeld.Add(key); keysDown.Add(key); });
            frames.Enqueue(() => { keysHeld.Remove(key); keysUp.Add(key); });
        }
        public static void QueueText(string text)
        {
            foreach (char c in text) frames.Enqueue(() => inputString = c.ToString());
        }
        public static void SetAxis(string name, float value) { axes[name] = value; }
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && keysHeld.Add(key)) keysDown.Add(key);
            if (!pressed && keysHeld.Remove(key)) keysUp.Add(key);
        }
        public static void SetTouches(params Touch[] list) { touchList.Clear(); touchList.AddRange(list); }
        public static int QueuedFrames { get { return frames.Count; } }

        internal static void BeginFrame()
        {
            Array.Clear(down, 0, 3); Array.Clear(up, 0, 3);
            keysDown.Clear(); keysUp.Clear();
            inputString = "";
            if (frames.Count > 0) frames.Dequeue()();
            Event.SendKeys(keysDown, inputString);
        }
        internal static void EndFrame() { Event.SendRepaint(); }
        internal static void ResetState()
        {
            Array.Clear(held, 0, 3); Array.Clear(down, 0, 3); Array.Clear(up, 0, 3);
            keysHeld.Clear(); keysDown.Clear(); keysUp.Clear(); axes.Clear(); frames.Clear(); touchList.Clear();
            inputString = "";
            Physics.underFinger = null;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        CapsLock = 301, RightShift = 303, LeftShift = 304, Mouse0 = 323, JoystickButton0 = 330
    }

    public struct LayerMask
    {
        int mask;
        public int value { get { return mask; } set { mask = value; } }
        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public static bool autoSimulation { get; set; } = true;
        public static bool autoSyncTransforms { get; set; }
        /// <summary>What is under the finger: the object a tap or drag names.</summary>
        public static GameObject underFinger;

        /// <summary>
        /// The body is empty, unlike Unity, which advances the physics world by the step.
        /// </summary>
        public static void Simulate(float step) { }

        /// <summary>
        /// The stub tests no geometry, unlike Unity's cast against the scene's colliders: only the
        /// object under the finger can be hit, at a point and distance made up from its depth along
        /// the ray.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            GameObject go = Camera.UnderFinger(ray, underFinger);
            if (go == null || !go.activeInHierarchy || ((1 << go.layer) & layerMask) == 0) return false;
            Collider c = go.GetComponent<Collider>();
            if (c == null || !c.enabled) return false;
            float along = Vector3.Dot(go.transform.position - ray.origin, ray.direction);
            float max = float.IsInfinity(maxDistance) ? 1000f : maxDistance;
            float d = along < 1f ? max * 0.5f : Mathf.Min(along, max * 0.5f); // an object at or behind the camera: mid-ray, where the camera sees it
            hitInfo = new RaycastHit { collider = c, point = ray.origin + ray.direction * d, normal = -ray.direction, distance = d };
            return true;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            // The stub gives at most one hit, unlike Unity, which returns every collider the ray
            // crosses.
            return Raycast(ray, out RaycastHit hit, maxDistance, layerMask) ? new[] { hit } : new RaycastHit[0];
        }
    }
}
