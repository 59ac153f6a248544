// Stand-in for the Unity engine (UnityEngine core): objects, components, behaviours with their
// life cycle, coroutines and Invoke, time, input, player prefs, JSON and the values the game uses.
// Rendering, audio output and animation do nothing; Engine.Frame is the host's frame loop.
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
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string h) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float a, float b) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string t) { } }

    public enum KeyCode { None, Escape, D, Space, Return }
    public enum Space { World, Self }
    public enum ScreenOrientation { Portrait, LandscapeLeft, AutoRotation }
    public enum RuntimePlatform { Android, IPhonePlayer, LinuxPlayer }

    /// <summary>The host's frame loop: time, queued work (network answers), invokes, coroutines, updates.</summary>
    public static class Engine
    {
        /// <summary>
        /// Each frame advances the clock by this fixed step, unlike Unity, where the time between
        /// frames varies.
        /// </summary>
        public static float FrameTime = 0.1f;
        static readonly List<Action> queue = new List<Action>();
        public static event Action OnFrame;

        static readonly List<System.Threading.Tasks.Task> running = new List<System.Threading.Tasks.Task>();

        public static void Post(Action a) { lock (queue) queue.Add(a); }

        /// <summary>Work in flight (a network request): the next frame waits for it, so its answer comes in frame order.</summary>
        public static void Track(System.Threading.Tasks.Task t) { lock (running) running.Add(t); }

        public static void Frame()
        {
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;
            Time.fixedTime = Time.time;
            Time.frameCount++;
            System.Threading.Tasks.Task[] wait;
            lock (running) { wait = running.ToArray(); running.Clear(); }
            try { System.Threading.Tasks.Task.WaitAll(wait); } catch (AggregateException) { }
            List<Action> now;
            lock (queue) { now = new List<Action>(queue); queue.Clear(); }
            foreach (var a in now) try { a(); } catch (Exception e) { Debug.LogError(e); }
            foreach (var b in MonoBehaviour.All.ToArray()) b.Tick();
            OnFrame?.Invoke();
            Input.pressed.Clear();
        }

        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }
    }

    public static class Time
    {
        public static float time, fixedTime, deltaTime, timeScale = 1f;
        /// <summary>
        /// timeScale is never applied, so deltaTime and unscaledDeltaTime are equal, unlike Unity,
        /// where deltaTime is scaled by timeScale.
        /// </summary>
        public static float unscaledDeltaTime { get { return deltaTime; } }
        public static int frameCount;
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        public static void Press(KeyCode k) { pressed.Add(k); }
        public static bool GetKeyDown(KeyCode k) { return pressed.Contains(k); }
    }

    public static class Debug
    {
        public static void Log(object o) { Console.WriteLine(o); }
        public static void LogWarning(object o) { Console.WriteLine(o); }
        public static void LogError(object o) { Console.WriteLine(o); }
    }

    public static class Application
    {
        public static string version = "1.0.0";
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static string persistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(Path.GetTempPath(), "game-data");
        public static bool QuitRequested;
        /// <summary>
        /// Only sets QuitRequested and the program keeps running, unlike a Unity player, which
        /// closes.
        /// </summary>
        public static void Quit() { QuitRequested = true; Debug.Log("Application.Quit"); }
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier = Environment.MachineName;
    }

    public static class Screen
    {
        /// <summary>Set while a component is constructed: as in the engine, its constructor and field
        /// initializers may not read the screen size.</summary>
        internal static bool constructing;
        public static int width { get { return Read(1080); } }
        public static int height { get { return Read(1920); } }
        static int Read(int size)
        {
            if (constructing) throw new InvalidOperationException("The screen size can't be read from a component constructor or field initializer: read it in Awake or Start.");
            return size;
        }
        public static ScreenOrientation orientation;
        public static bool autorotateToPortrait, autorotateToPortraitUpsideDown, autorotateToLandscapeLeft, autorotateToLandscapeRight;
    }

    public static class Random
    {
        static readonly System.Random r = new System.Random();
        public static int Range(int a, int b) { return r.Next(a, b); }
        public static float Range(float a, float b) { return a + (float)r.NextDouble() * (b - a); }
    }

    public static class Mathf
    {
        public static float Clamp01(float v) { return Math.Clamp(v, 0f, 1f); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
    }

    /// <summary>Kept in one JSON file in Application.persistentDataPath, written on each change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }
        static Dictionary<string, object> Data
        {
            get
            {
                if (data == null)
                    data = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
                return data;
            }
        }
        static void Set(string k, object v) { Data[k] = v; Save(); }
        public static void Save() { Directory.CreateDirectory(Application.persistentDataPath); File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data)); }
        public static void Reload() { data = null; }
        public static bool HasKey(string k) { return Data.ContainsKey(k); }
        public static void DeleteKey(string k) { if (Data.Remove(k)) Save(); }
        public static void DeleteAll() { Data.Clear(); Save(); }
        public static void SetString(string k, string v) { Set(k, v); }
        public static void SetInt(string k, int v) { Set(k, (long)v); }
        public static void SetFloat(string k, float v) { Set(k, (double)v); }
        /// <summary>
        /// A key stored by another setter still converts here (an int key read by GetString gives
        /// its digits), unlike Unity, which gives the default on a type mismatch.
        /// </summary>
        public static string GetString(string k, string d = "") { return Data.TryGetValue(k, out var v) && v != null ? v.ToString() : d; }
        public static int GetInt(string k, int d = 0) { return Data.TryGetValue(k, out var v) ? Convert.ToInt32(v) : d; }
        public static float GetFloat(string k, float d = 0) { return Data.TryGetValue(k, out var v) ? Convert.ToSingle(v) : d; }
    }

    /// <summary>Unity's rules: public fields and [SerializeField] fields, no properties; missing keys keep defaults.</summary>
    public static class JsonUtility
    {
        class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t)
            {
                return t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField), true)).Cast<MemberInfo>().ToList();
            }
            protected override JsonProperty CreateProperty(MemberInfo m, MemberSerialization ms)
            {
                var p = base.CreateProperty(m, ms); p.Readable = p.Writable = true; return p;
            }
            protected override JsonObjectContract CreateObjectContract(Type t)
            {
                var c = base.CreateObjectContract(t); c.OnDeserializedCallbacks.Add((o, context) => Fill(o, 0)); return c;
            }
            /// <summary>As the engine does, a [Serializable] class field that the JSON leaves out is created (to its depth limit of 10).</summary>
            void Fill(object o, int depth)
            {
                if (depth >= 10) return;
                foreach (FieldInfo f in GetSerializableMembers(o.GetType()))
                    if (f.GetValue(o) == null && f.FieldType.IsClass && !f.FieldType.IsGenericType && f.FieldType.IsDefined(typeof(SerializableAttribute), false) && f.FieldType.GetConstructor(Type.EmptyTypes) != null)
                    {
                        object created = Activator.CreateInstance(f.FieldType); f.SetValue(o, created); Fill(created, depth + 1);
                    }
            }
        }
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(), Error = (s, e) => e.ErrorContext.Handled = true
        };
        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, settings); }
        public static string ToJson(object o) { return JsonConvert.SerializeObject(o, settings); }
    }

    public class Object
    {
        public string name;
        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject g) return (T)(Object)g.Clone(null);
            if (original is Component c) return (T)(Object)c.gameObject.Clone(null).GetComponent(c.GetType());
            // Any other Object comes back itself, not copied, unlike Unity, which clones every
            // Object.
            return original;
        }
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // The copy's Awake and OnEnable run inside Clone, before it is moved under parent,
            // unlike Unity, where they already see the parent.
            var copy = Instantiate(original);
            (copy as GameObject ?? (copy as Component)?.gameObject)?.transform.SetParent(parent);
            return copy;
        }
        /// <summary>Destroys at the end of the frame, as the engine does.</summary>
        public static void Destroy(Object o, float t = 0)
        {
            // The delay t is ignored, OnDestroy is never called, and a component is removed at
            // once, unlike Unity, which waits t seconds and then to the end of the frame.
            if (o is GameObject g) Engine.Post(g.Destroy);
            else if (o is Component c) c.gameObject.components.Remove(c);
        }
        public static void DontDestroyOnLoad(Object o) { }
        /// <summary>
        /// A component of a destroyed GameObject still counts as true, and == is not overloaded, so
        /// a destroyed object does not equal null as it does in Unity.
        /// </summary>
        public static implicit operator bool(Object o) { return !(o is null) && !(o is GameObject g && g.destroyed); }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true, destroyed;
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string name = "GameObject") : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)))
        {
            foreach (var t in components.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(t);
        }
        internal GameObject(string name, bool rect)
        {
            this.name = name;
            transform = rect ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            All.Add(this);
        }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy { get { return activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            if (was != activeInHierarchy) Propagate(activeInHierarchy);
        }
        internal void Propagate(bool nowActive)
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToArray())
                if (nowActive) b.Activated(); else b.Deactivated();
            foreach (var child in transform.children.ToArray())
                if (child.gameObject.activeSelfFlag) child.gameObject.Propagate(nowActive);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type t)
        {
            var c = Construct(t);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b && activeInHierarchy) b.Activated();
            return c;
        }
        static Component Construct(Type t)
        {
            Screen.constructing = true;
            try { return (Component)Activator.CreateInstance(t, true); }
            finally { Screen.constructing = false; }
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type t) { return components.FirstOrDefault(t.IsInstanceOfType); }
        public T GetComponentInChildren<T>() { return transform.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return transform.GetComponentsInChildren<T>(); }

        /// <summary>
        /// The name is matched whole, unlike Unity, which reads a name with '/' as a path through
        /// the hierarchy.
        /// </summary>
        public static GameObject Find(string name) { return All.FirstOrDefault(g => g.name == name && g.activeInHierarchy); }
        public static GameObject FindGameObjectWithTag(string tag) { return All.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy); }

        /// <summary>Copies the object with its children; references inside the copied tree point at the copies.
        /// A copy's events start with no listeners, as listeners added at run time are not copied.</summary>
        internal GameObject Clone(Transform parent)
        {
            var map = new Dictionary<object, object>();
            var pairs = new List<(Component from, Component to)>();
            var g = CloneTree(parent, map, pairs);
            foreach (var (from, to) in pairs)
                foreach (var f in from.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(f => f.DeclaringType != typeof(MonoBehaviour) && f.DeclaringType != typeof(Component) && !f.IsInitOnly && !IsEvent(f.FieldType)))
                {
                    object v = f.GetValue(from);
                    if (v is Array arr && arr.GetType().GetElementType().IsSubclassOf(typeof(Object)))
                    {
                        var copy = (Array)arr.Clone();
                        for (int i = 0; i < copy.Length; i++) if (copy.GetValue(i) != null && map.TryGetValue(copy.GetValue(i), out var m)) copy.SetValue(m, i);
                        v = copy;
                    }
                    else if (v != null && map.TryGetValue(v, out var mapped)) v = mapped;
                    f.SetValue(to, v);
                }
            if (g.activeInHierarchy) g.Propagate(true);
            return g;
        }
        static bool IsEvent(Type t) { return t != null && (t.Namespace == "UnityEngine.Events" || IsEvent(t.BaseType)); }
        GameObject CloneTree(Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(name, transform is RectTransform) { tag = tag, activeSelfFlag = activeSelfFlag };
            map[this] = g; map[transform] = g.transform;
            if (transform is RectTransform rt) ((RectTransform)g.transform).CopyFrom(rt);
            // Only local position and scale are copied, so rotation and position keep their
            // defaults, unlike Unity, which copies the whole transform.
            g.transform.localPosition = transform.localPosition; g.transform.localScale = transform.localScale;
            if (parent != null) g.transform.SetParent(parent);
            foreach (var c in components.Where(c => !(c is Transform)))
            {
                var copy = Construct(c.GetType());
                copy.gameObject = g;
                g.components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in transform.children.ToArray()) child.gameObject.CloneTree(g.transform, map, pairs);
            return g;
        }
        internal void Destroy()
        {
            if (destroyed) return;
            foreach (var child in transform.children.ToArray()) child.gameObject.Destroy();
            if (activeInHierarchy) foreach (var b in components.OfType<MonoBehaviour>().ToArray()) b.Deactivated();
            destroyed = true;
            transform.SetParent(null);
            All.Remove(this);
            foreach (var b in components.OfType<MonoBehaviour>()) MonoBehaviour.All.Remove(b);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public new string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type t) { return gameObject.GetComponent(t); }
        public T GetComponentInChildren<T>()
        {
            var own = gameObject.GetComponent<T>();
            if (own != null) return own;
            foreach (var c in transform.children) { var x = c.GetComponentInChildren<T>(); if (x != null) return x; }
            return default(T);
        }
        public T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>(gameObject.components.OfType<T>());
            foreach (var c in transform.children) list.AddRange(c.GetComponentsInChildren<T>());
            return list.ToArray();
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentT;
        /// <summary>
        /// position is a field of its own, not worked out from the parent and localPosition as in
        /// Unity, so setting one leaves the other unchanged.
        /// </summary>
        public Vector3 localPosition, position, localEulerAngles;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation, localRotation;
        public Transform parent { get { return parentT; } set { SetParent(value); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int i) { return children[i]; }
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            // worldPositionStays is ignored: local values stay as they are, as with false in
            // Unity.
            if (parentT == p) return;
            bool was = gameObject.activeInHierarchy;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (was != gameObject.activeInHierarchy) gameObject.Propagate(!was);
        }
        public void SetSiblingIndex(int i)
        {
            if (parentT == null) return;
            parentT.children.Remove(this);
            parentT.children.Insert(Math.Clamp(i, 0, parentT.children.Count), this);
        }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public int GetSiblingIndex() { return parentT == null ? 0 : parentT.children.IndexOf(this); }
        /// <summary>
        /// Only direct children are searched and n is not read as a path, unlike Unity's
        /// Transform.Find, which follows '/' through the hierarchy.
        /// </summary>
        public Transform Find(string n) { return children.FirstOrDefault(c => c.name == n); }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition, anchorMin, anchorMax, pivot, offsetMin, offsetMax;
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector3 anchoredPosition3D { get { return new Vector3(anchoredPosition.x, anchoredPosition.y, 0); } set { anchoredPosition = new Vector2(value.x, value.y); } }
        /// <summary>
        /// Built only from sizeDelta with its corner at zero, unlike Unity, where anchors, pivot
        /// and parent size shape the rect.
        /// </summary>
        public Rect rect { get { return new Rect(0, 0, sizeDelta.x, sizeDelta.y); } }
        internal void CopyFrom(RectTransform o) { anchoredPosition = o.anchoredPosition; anchorMin = o.anchorMin; anchorMax = o.anchorMax; sizeDelta = o.sizeDelta; }
        public void SetSizeWithCurrentAnchors(RectTransform.Axis a, float size) { if (a == Axis.Horizontal) sizeDelta.x = size; else sizeDelta.y = size; }
        public enum Axis { Horizontal, Vertical }
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;
        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (this is MonoBehaviour b && gameObject.activeInHierarchy) { if (value) b.Call("OnEnable"); else b.Call("OnDisable"); }
            }
        }
        public bool isActiveAndEnabled { get { return enabledFlag && gameObject.activeInHierarchy; } }
    }

    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction { public readonly float seconds; public WaitForSeconds(float s) { seconds = s; } }
    public class WaitForSecondsRealtime : WaitForSeconds { public WaitForSecondsRealtime(float s) : base(s) { } }
    public class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public class WaitUntil : CustomYieldInstruction { readonly Func<bool> f; public WaitUntil(Func<bool> f) { this.f = f; } public override bool keepWaiting { get { return !f(); } } }

    public class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float waitUntil;
        internal Coroutine waitFor;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        internal static readonly List<MonoBehaviour> All = new List<MonoBehaviour>();
        bool awoken, started;
        readonly List<Coroutine> coroutines = new List<Coroutine>();
        readonly List<(string name, float at)> invokes = new List<(string, float)>();

        internal void Call(string method)
        {
            var m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try { m?.Invoke(this, null); } catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }
        internal void Activated()
        {
            if (!All.Contains(this)) All.Add(this);
            if (!awoken) { awoken = true; Call("Awake"); if (!gameObject.activeInHierarchy) return; }
            if (enabled) Call("OnEnable");
        }
        internal void Deactivated()
        {
            coroutines.Clear();
            if (awoken && enabled) Call("OnDisable");
        }
        internal void Tick()
        {
            if (gameObject == null || gameObject.destroyed) return;
            foreach (var inv in invokes.Where(i => i.at <= Time.time).ToArray())
            {
                invokes.Remove(inv);
                Call(inv.name);
            }
            // A disabled behaviour's coroutines pause here until it is enabled again, unlike
            // Unity, where they keep running.
            if (!isActiveAndEnabled) return;
            if (!started) { started = true; Call("Start"); }
            foreach (var c in coroutines.ToArray()) Step(c);
            coroutines.RemoveAll(c => c.done);
            // LateUpdate and FixedUpdate are never called here, unlike Unity.
            if (isActiveAndEnabled) Call("Update");
        }
        void Step(Coroutine c)
        {
            if (c.done || c.waitUntil > Time.time || (c.waitFor != null && !c.waitFor.done)) return;
            c.waitFor = null;
            while (c.stack.Count > 0)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); } catch (Exception e) { Debug.LogError(e); c.done = true; return; }
                if (!more) { c.stack.Pop(); continue; }
                var y = top.Current;
                // WaitForEndOfFrame and any other yielded value wait one frame, unlike Unity,
                // where WaitForEndOfFrame resumes later in the same frame.
                if (y is WaitForSeconds w) c.waitUntil = Time.time + w.seconds;
                else if (y is Coroutine inner) c.waitFor = inner;
                else if (y is IEnumerator e) { c.stack.Push(e); continue; }
                return;
            }
            c.done = true;
        }
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine();
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }
        public Coroutine StartCoroutine(string method)
        {
            return StartCoroutine((IEnumerator)GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null));
        }
        public void StopCoroutine(Coroutine c) { if (c != null) { c.done = true; coroutines.Remove(c); } }
        public void StopCoroutine(IEnumerator e) { coroutines.RemoveAll(c => c.stack.Contains(e)); }
        public void StopAllCoroutines() { coroutines.Clear(); }
        public void Invoke(string method, float time)
        {
            if (!All.Contains(this)) All.Add(this);
            invokes.Add((method, Time.time + time));
        }
        /// <summary>
        /// rate is ignored and the method runs once, unlike Unity, which repeats it every rate
        /// seconds.
        /// </summary>
        public void InvokeRepeating(string method, float time, float rate) { Invoke(method, time); }
        public void CancelInvoke() { invokes.Clear(); }
        public void CancelInvoke(string method) { invokes.RemoveAll(i => i.name == method); }
        public bool IsInvoking(string method) { return invokes.Any(i => i.name == method); }
        public static void print(object o) { Debug.Log(o); }
    }
}
