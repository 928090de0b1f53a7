// Stand-in of the game engine's player loop, written for this project: the frame loop, the
// script life cycle, coroutines, Invoke, Destroy, SendMessage, cloning and the placeholders that
// stand in for scene and prefab files (see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<KeyValuePair<float, Object>> timedDestroy = new List<KeyValuePair<float, Object>>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeCall> invokes = new List<InvokeCall>();
        static readonly Dictionary<string, MethodInfo[]> methodCache = new Dictionary<string, MethodInfo[]>();
        internal static readonly List<Action> endOfFrame = new List<Action>();
        static int suspendLifeCycle;

        class InvokeCall { public MonoBehaviour target; public string method; public float time; public float repeat; }

        public static IEnumerable<GameObject> SceneObjects()
        {
            var list = new List<GameObject>();
            foreach (GameObject root in roots.ToArray()) Walk(root, list);
            return list;
        }
        static void Walk(GameObject go, List<GameObject> list)
        {
            if (go.destroyed) return;
            list.Add(go);
            foreach (Transform c in go.transform.children.ToArray()) Walk(c.gameObject, list);
        }
        public static IEnumerable<GameObject> Roots() { return roots.Where(r => !r.destroyed).ToArray(); }

        // ---- Start-up ----
        public static IEnumerable<Type> ScriptTypes()
        {
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && a != typeof(Engine).Assembly && !a.FullName.StartsWith("System") && !a.FullName.StartsWith("Microsoft") && !a.FullName.StartsWith("xunit"))
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } });
        }
        public static Type FindScriptType(string fullName)
        {
            return ScriptTypes().FirstOrDefault(t => t.FullName == fullName);
        }

        /// <summary>Starts the scripts as the engine does: the before-scene-load hooks, the first scene, the after-scene-load hooks.</summary>
        public static void Boot(string firstScene)
        {
            RunHooks(RuntimeInitializeLoadType.BeforeSceneLoad);
            SceneManagement.SceneManager.LoadNow(firstScene);
            RunHooks(RuntimeInitializeLoadType.AfterSceneLoad);
        }
        static void RunHooks(RuntimeInitializeLoadType when)
        {
            foreach (Type t in ScriptTypes())
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (a != null && a.loadType == when) Call(() => m.Invoke(null, null));
                }
        }

        /// <summary>Drops every object and timer, as a fresh start of the player does (used between tests).</summary>
        public static void Reset()
        {
            foreach (GameObject r in roots.ToArray()) DestroyNow(r);
            roots.Clear(); behaviours.Clear(); pendingDestroy.Clear(); timedDestroy.Clear();
            coroutines.Clear(); invokes.Clear(); endOfFrame.Clear();
            mouseDownOn = null;
            SceneManagement.SceneManager.ResetState();
            Resources.ResetState();
            Input.ResetState();
            Time.ResetState();
        }

        // ---- Frame loop ----
        public static void Step()
        {
            // Unlike Unity's loop, Step runs no FixedUpdate or physics step; timed destroys,
            // Start, Update, Invoke, coroutines, LateUpdate, end-of-frame work and the destroy
            // queue follow in that order.
            Time.Advance();
            Input.BeginFrame();
            SendMouseEvents();

            foreach (var pair in timedDestroy.ToArray())
                if (pair.Key <= Time.time) { timedDestroy.Remove(pair); DestroyNow(pair.Value); }

            foreach (MonoBehaviour b in behaviours.ToArray())
                if (!b.started && !b.destroyed && b.isActiveAndEnabled) { b.started = true; CallMessage(b, "Start"); }
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.started && !b.destroyed && b.isActiveAndEnabled) CallMessage(b, "Update");

            foreach (InvokeCall call in invokes.ToArray())
            {
                if (call.time > Time.time) continue;
                if (call.target.destroyed) { invokes.Remove(call); continue; }
                if (call.repeat >= 0) call.time += Math.Max(call.repeat, 0.0001f); else invokes.Remove(call);
                MonoBehaviour target = call.target;
                MethodInfo m = FindMethod(target.GetType(), call.method, 0);
                if (m != null) Call(() => m.Invoke(target, null));
            }

            ResumeCoroutines(false);
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.started && !b.destroyed && b.isActiveAndEnabled) CallMessage(b, "LateUpdate");
            ResumeCoroutines(true);
            foreach (Action a in endOfFrame.ToArray()) { endOfFrame.Remove(a); Call(a); }

            FlushDestroy();
            SceneManagement.SceneManager.ProcessPending();
            Input.EndFrame();
        }

        public static void Frames(int n) { for (int i = 0; i < n; i++) Step(); }

        // The mouse messages the engine sends to the scripts of the collider under the finger.
        static GameObject mouseDownOn;
        static void SendMouseEvents()
        {
            // The object under the pointer is whatever Physics.underFinger names, not a camera
            // raycast as in Unity. Only OnMouseDown, OnMouseDrag, OnMouseUp and OnMouseUpAsButton
            // are sent, while Unity also sends OnMouseEnter, OnMouseOver and OnMouseExit.
            GameObject under = Physics.underFinger != null && Physics.underFinger.activeInHierarchy && Physics.underFinger.GetComponent<Collider>() != null ? Physics.underFinger : null;
            if (Input.GetMouseButtonDown(0) && under != null) { mouseDownOn = under; under.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver); }
            else if (Input.GetMouseButton(0) && mouseDownOn != null && mouseDownOn.activeInHierarchy) mouseDownOn.SendMessage("OnMouseDrag", SendMessageOptions.DontRequireReceiver);
            if (Input.GetMouseButtonUp(0) && mouseDownOn != null)
            {
                GameObject down = mouseDownOn;
                mouseDownOn = null;
                if (!down.activeInHierarchy) return;
                down.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
                if (down == under) down.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
            }
        }

        internal static void SendToAll(string message, object value)
        {
            foreach (GameObject go in SceneObjects().ToArray())
                if (go.activeInHierarchy) go.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
        }

        // ---- Components and life cycle ----
        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go.destroyed) return null;
            if (type == typeof(Transform) || type.IsAbstract) return null;
            if (type == typeof(RectTransform)) return ReplaceTransform(go);
            foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
                foreach (Type rt in req.types)
                    if (rt != null && go.components.All(c => !rt.IsInstanceOfType(c))) AddComponent(go, rt);

            var c = (Component)Activator.CreateInstance(type, true);
            c.AttachTo(go);
            go.components.Add(c);
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                if (suspendLifeCycle == 0 && go.activeInHierarchy) Activate(mb);
            }
            return c;
        }

        static RectTransform ReplaceTransform(GameObject go)
        {
            if (go.components[0] is RectTransform rt0) return rt0;
            Transform old = go.transform;
            var rt = new RectTransform();
            rt.AttachTo(go);
            rt.localPosition = old.localPosition; rt.localRotation = old.localRotation; rt.localScale = old.localScale;
            Transform p = old.parent;
            int index = old.GetSiblingIndex();
            foreach (Transform child in old.children.ToArray()) child.SetParentInternal(rt);
            if (p != null) { old.SetParentInternal(null); rt.SetParentInternal(p); rt.SetSiblingIndex(index); }
            go.components[0] = rt;
            old.destroyed = true;
            return rt;
        }

        internal static Component AddPlaceholderComponent(GameObject go, Type type)
        {
            Type concrete = type;
            if (go.resourcePath != null)
            {
                Type script = FindScriptType(go.resourcePath.Replace('/', '.'));
                if (script != null && type.IsAssignableFrom(script)) concrete = script;
            }
            if (concrete.IsInterface || concrete.IsAbstract)
            {
                if (type == typeof(Collider)) concrete = typeof(BoxCollider);
                else if (type == typeof(Renderer)) concrete = typeof(MeshRenderer);
                else if (type == typeof(Component) || type == typeof(Object)) concrete = typeof(Transform);
                else return null;
            }
            if (concrete == typeof(Transform)) return go.transform;
            if (!typeof(Component).IsAssignableFrom(concrete)) return null;
            return AddComponent(go, concrete);
        }

        internal static Transform MakePlaceholderChild(Transform parent, string name)
        {
            var go = new GameObject(name, parent.gameObject.isAsset, true, parent);
            if (parent is RectTransform) ReplaceTransform(go);
            return go.transform;
        }

        static void Activate(MonoBehaviour b)
        {
            if (!b.awoken) { b.awoken = true; CallMessage(b, "Awake"); }
            if (b.enabledValue && !b.enableCalled && !b.destroyed && b.gameObject.activeInHierarchy) { b.enableCalled = true; CallMessage(b, "OnEnable"); }
        }
        static void Deactivate(MonoBehaviour b)
        {
            if (b.enableCalled) { b.enableCalled = false; CallMessage(b, "OnDisable"); }
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || b.owner == null || !b.owner.activeInHierarchy || suspendLifeCycle > 0) return;
            if (b.enabledValue) Activate(mb); else Deactivate(mb);
        }

        internal static void OnActiveChanged(GameObject go, bool wasActive)
        {
            if (go.isAsset || suspendLifeCycle > 0) return;
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            foreach (GameObject g in ActiveChangeSet(go, now))
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (mb.destroyed) continue;
                    if (now) Activate(mb);
                    else { Deactivate(mb); StopCoroutines(mb); }
                }
        }
        static List<GameObject> ActiveChangeSet(GameObject go, bool nowActive)
        {
            var list = new List<GameObject>();
            void Add(GameObject g)
            {
                if (!g.activeSelfValue) return;
                list.Add(g);
                foreach (Transform c in g.transform.children.ToArray()) Add(c.gameObject);
            }
            list.Add(go);
            foreach (Transform c in go.transform.children.ToArray()) Add(c.gameObject);
            return list;
        }

        // ---- Destroy ----
        internal static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null)) return;
            if (t > 0) timedDestroy.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
            else if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }
        static void FlushDestroy()
        {
            while (pendingDestroy.Count > 0)
            {
                Object o = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyNow(o);
            }
        }
        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                bool active = go.activeInHierarchy;
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb)
                    {
                        if (active) Deactivate(mb);
                        if (mb.awoken) CallMessage(mb, "OnDestroy");
                        StopCoroutines(mb);
                        behaviours.Remove(mb);
                    }
                    c.destroyed = true;
                }
                go.transform.SetParentInternal(null);
                roots.Remove(go);
                go.destroyed = true;
            }
            else if (obj is Transform tr)
            {
                DestroyNow(tr.gameObject);
            }
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb)
                {
                    if (mb.gameObject != null && mb.gameObject.activeInHierarchy) Deactivate(mb);
                    if (mb.awoken) CallMessage(mb, "OnDestroy");
                    StopCoroutines(mb);
                    behaviours.Remove(mb);
                }
                comp.owner?.components.Remove(comp);
                comp.destroyed = true;
            }
            else obj.destroyed = true;
        }

        // ---- Cloning (Instantiate) ----
        internal static Object Clone(Object original, Transform parent)
        {
            if (original is GameObject g) return CloneGameObject(g, parent);
            if (original is Component c)
            {
                GameObject copy = CloneGameObject(c.gameObject, parent);
                int index = c.gameObject.components.IndexOf(c);
                return copy.components[index];
            }
            // Objects other than GameObjects and components come back as the same instance,
            // whereas Unity's Instantiate returns a copy, as of a material.
            return original;
        }

        static GameObject CloneGameObject(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            suspendLifeCycle++;
            GameObject copy;
            try
            {
                copy = CopyTree(original, parent, map);
                copy.name = original.name + "(Clone)";
                foreach (var pair in map)
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            }
            finally { suspendLifeCycle--; }
            if (copy.activeInHierarchy) OnActiveChanged(copy, false);
            return copy;
        }

        static GameObject CopyTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name, false, original.placeholder, parent);
            copy.resourcePath = original.resourcePath;
            copy.activeSelfValue = original.activeSelfValue;
            copy.tag = original.tag; copy.layer = original.layer;
            map[original] = copy;
            if (original.transform is RectTransform ort)
            {
                var rt = ReplaceTransform(copy);
                rt.sizeDelta = ort.sizeDelta; rt.anchorMin = ort.anchorMin; rt.anchorMax = ort.anchorMax; rt.pivot = ort.pivot;
            }
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            map[original.transform] = copy.transform;
            foreach (Component c in original.components.Skip(1))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.AttachTo(copy);
                copy.components.Add(nc);
                if (nc is Behaviour nb) nb.enabledValue = ((Behaviour)c).enabledValue;
                if (nc is MonoBehaviour mb) behaviours.Add(mb);
                map[c] = nc;
            }
            foreach (Transform child in original.transform.children.ToArray()) CopyTree(child.gameObject, copy.transform, map);
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            // Every instance field, private or not, is copied shallowly, so lists and arrays are
            // shared between original and clone. Unity copies only serialized fields and gives the
            // clone its own serialized arrays and lists.
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(from);
                    if (v is Object o && !ReferenceEquals(o, null) && map.TryGetValue(o, out Object mapped)) v = mapped;
                    f.SetValue(to, v);
                }
        }

        // ---- Messages ----
        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            return FindMethods(type, name).FirstOrDefault(m => m.GetParameters().Length == args);
        }
        static MethodInfo[] FindMethods(Type type, string name)
        {
            string key = type.AssemblyQualifiedName + "::" + name;
            if (!methodCache.TryGetValue(key, out MethodInfo[] found))
            {
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length <= 1 && !list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition() || SameSignature(x, m)))
                            list.Add(m);
                found = list.ToArray();
                methodCache[key] = found;
            }
            return found;
        }
        static bool SameSignature(MethodInfo a, MethodInfo b)
        {
            return a.GetParameters().Select(p => p.ParameterType).SequenceEqual(b.GetParameters().Select(p => p.ParameterType));
        }

        static void CallMessage(MonoBehaviour b, string name)
        {
            MethodInfo m = FindMethod(b.GetType(), name, 0);
            if (m == null) return;
            object result = null;
            Call(() => result = m.Invoke(b, null));
            if (result is IEnumerator routine && name == "Start") StartCoroutine(b, routine);
        }

        internal static void SendMessage(GameObject go, string name, object value, SendMessageOptions options, bool broadcast)
        {
            bool received = false;
            var targets = broadcast ? go.GetComponentsInChildren<MonoBehaviour>(false) : go.components.OfType<MonoBehaviour>().ToArray();
            if (go.activeInHierarchy)
                foreach (MonoBehaviour b in targets)
                {
                    if (b.destroyed) continue;
                    MethodInfo[] ms = FindMethods(b.GetType(), name);
                    MethodInfo m = (value != null ? ms.FirstOrDefault(x => x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType.IsInstanceOfType(value)) : null)
                        ?? ms.FirstOrDefault(x => x.GetParameters().Length == 0)
                        ?? ms.FirstOrDefault(x => x.GetParameters().Length == 1 && value == null);
                    if (m == null) continue;
                    received = true;
                    object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
                    Call(() => m.Invoke(b, args));
                }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        internal static void Call(Action a)
        {
            try { a(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---- Invoke ----
        internal static void Invoke(MonoBehaviour b, string method, float time, float repeat)
        {
            invokes.Add(new InvokeCall { target = b, method = method, time = Time.time + time, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour b, string method)
        {
            invokes.RemoveAll(c => c.target == b && (method == null || c.method == method));
        }

        // ---- Coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine)
        {
            var c = new Coroutine(b, routine);
            b.coroutines.Add(c);
            coroutines.Add(c);
            c.Advance();
            if (c.done) Finish(c);
            return c;
        }
        static void Finish(Coroutine c)
        {
            coroutines.Remove(c);
            c.owner.coroutines.Remove(c);
        }
        static void StopCoroutines(MonoBehaviour b)
        {
            foreach (Coroutine c in b.coroutines.ToArray()) { c.stopped = true; Finish(c); }
        }
        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.stopped || c.owner.destroyed) { c.done = true; Finish(c); continue; }
                if (c.waitsForEndOfFrame != endOfFrame) continue;
                if (c.started == Time.frameCount && !endOfFrame) continue;
                if (!c.Ready()) continue;
                c.Advance();
                if (c.done) Finish(c);
            }
        }
    }

    public partial class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        readonly Stack<int> pushedAt = new Stack<int>();
        internal bool stopped, done, waitsForEndOfFrame;
        internal int started;
        object waitingOn;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
            started = Time.frameCount;
        }

        internal bool Ready()
        {
            switch (waitingOn)
            {
                case null: return true;
                case WaitForSeconds w: return Time.time >= w.until;
                case AsyncOperation op: return op.isDone;
                case Coroutine other: return other.done || other.stopped;
                // Any other yielded value, such as a fixed-update wait, resumes on the next frame,
                // where Unity would wait for its own condition.
                default: return true;
            }
        }

        internal void Advance()
        {
            while (true)
            {
                if (stopped || stack.Count == 0) { done = true; return; }
                IEnumerator top = stack.Peek();
                bool more = false;
                Engine.Call(() => more = top.MoveNext());
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { done = true; return; }
                    // As the engine does, a nested routine that ends in the step that began it
                    // resumes its parent on the next frame.
                    if (pushedAt.Pop() == Time.frameCount) { waitingOn = null; waitsForEndOfFrame = false; started = Time.frameCount; return; }
                    continue;
                }
                object y = top.Current;
                waitsForEndOfFrame = y is WaitForEndOfFrame;
                if (y is IEnumerator nested) { stack.Push(nested); pushedAt.Push(Time.frameCount); continue; }
                if (y is WaitForSeconds w) w.until = Time.time + w.seconds;
                waitingOn = y;
                started = Time.frameCount;
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        internal float until;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public partial class AsyncOperation : YieldInstruction
    {
        internal bool finished;
        public virtual bool isDone { get { return finished; } }
        public virtual float progress { get { return finished ? 1f : 0f; } }
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;
        internal void Complete()
        {
            finished = true;
            completed?.Invoke(this);
        }
    }
}
