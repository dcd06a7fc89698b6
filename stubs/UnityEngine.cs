// Stand-in for the Unity engine (UnityEngine): not the engine, but a plain host that runs the game's
// scripts as Unity runs them. It keeps the object model (GameObject, Component, Transform), the life
// cycle (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy), coroutines and Invoke, a
// frame loop that the host program drives (Host.Frame), scenes built by code that the host registers,
// 2D box triggers, touches, PlayerPrefs kept in a file, and the plain parts the scripts touch. Nothing
// is drawn and nothing is heard: what a player would see is printed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    // ---------------------------------------------------------------- object model

    public class Object
    {
        private static int _nextId;
        [NonSerialized] private readonly int _id = ++_nextId;
        [NonSerialized] internal bool _destroyed;
        [NonSerialized] private string _name;

        public virtual string name { get { return _name; } set { _name = value; } }

        public int GetInstanceID() { return _id; }

        internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o._destroyed; }

        public static implicit operator bool(Object o) { return Alive(o); }

        public static bool operator ==(Object a, Object b)
        {
            bool aliveA = Alive(a), aliveB = Alive(b);
            if (!aliveA || !aliveB) return aliveA == aliveB;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !Alive(this); }

        public override int GetHashCode() { return _id; }

        /// <summary>
        /// Gives only the name, unlike Unity, whose Object.ToString adds the type in parentheses
        /// after it.
        /// </summary>
        public override string ToString() { return name; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        public static Object Instantiate(Object original)
        {
            if (original is GameObject go) return Host.Clone(go);
            if (original is Component c)
            {
                var clone = Host.Clone(c.gameObject);
                return clone.GetComponents<Component>()[Array.IndexOf(c.gameObject.GetComponents<Component>(), c)];
            }
            // Unity can also instantiate other objects, such as materials; here anything but a
            // GameObject or a Component throws.
            throw new ArgumentException("Only GameObjects and Components can be instantiated here");
        }

        /// <summary>
        /// Destroys at once, calling OnDisable and OnDestroy before returning, unlike Unity, which
        /// delays the destruction until after the current Update loop and also has an overload with
        /// a delay.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!Alive(obj)) return;
            if (obj is GameObject go) Host.DestroyTree(go);
            else if (obj is Component c) Host.DestroyComponent(c);
            else obj._destroyed = true;
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            var go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go == null) return;
            while (go.transform.parent != null) go = go.transform.parent.gameObject;
            // The whole root tree is kept even when this is called on a child; Unity honours
            // DontDestroyOnLoad only for root objects and warns otherwise.
            go._keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in Host.Live.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                var found = go.GetComponent<T>();
                if (found != null) return found;
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _keepOnLoad;
        internal readonly int _order;
        private static int _created;

        public Transform transform { get; private set; }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public GameObject gameObject { get { return this; } }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            _order = ++_created;
            transform = new Transform();
            transform._gameObject = this;
            _components.Add(transform);
            Host.Live.Add(this);
        }

        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get { return Alive(this) && _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            Host.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.m_Type) == null) AddComponent(req.m_Type);
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component._gameObject = this;
            _components.Add(component);
            if (activeInHierarchy) Host.Activate(component);
            return component;
        }

        public Component GetComponent(Type type)
        {
            return _components.FirstOrDefault(c => Alive(c) && type.IsInstanceOfType(c));
        }

        public T GetComponent<T>()
        {
            foreach (var c in _components) if (Alive(c) && c is T t) return t;
            return default(T);
        }

        public T[] GetComponents<T>() { return _components.Where(c => Alive(c)).OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default(T);
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in transform)
            {
                var found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public T GetComponentInParent<T>()
        {
            // Parents that are inactive are searched too; Unity's GetComponentInParent skips
            // components on inactive objects by default.
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // An unknown tag just gives an empty array here; Unity throws for a tag that is not
            // defined.
            return Host.Live.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject _gameObject;

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject.transform; } }
        public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }

        public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        [NonSerialized] internal bool _awoken;
        [NonSerialized] internal bool _enableCalled;
        [NonSerialized] internal bool _started;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (!Alive(this) || !gameObject.activeInHierarchy || !_awoken) return;
                if (value && !_enableCalled) { _enableCalled = true; Host.Send(this, "OnEnable"); }
                else if (!value && _enableCalled) { _enableCalled = false; Host.Send(this, "OnDisable"); }
            }
        }

        public bool isActiveAndEnabled { get { return Alive(this) && _enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Unity refuses, with an error, to start a coroutine on an inactive object; here the
        /// routine runs to its first yield anyway and is dropped at the next frame's coroutine
        /// step.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(this, routine);
            Host.Coroutines.Add(co);
            co.Step();
            return co;
        }

        public void Invoke(string methodName, float time)
        {
            Host.Invokes.Add(new Host.PendingInvoke { Owner = this, Method = methodName, Due = Time.timeAsDouble + time });
        }

        public void CancelInvoke() { Host.Invokes.RemoveAll(i => i.Owner == this); }

        public void CancelInvoke(string methodName) { Host.Invokes.RemoveAll(i => i.Owner == this && i.Method == methodName); }
    }

    public class Transform : Component, IEnumerable
    {
        private Vector3 _localPosition;
        private Transform _parent;
        private readonly List<Transform> _children = new List<Transform>();

        public Vector3 localScale { get; set; } = Vector3.one;
        /// <summary>
        /// Stored as given and never combined with the parent's, unlike Unity, where rotation is
        /// the world rotation derived through the parents.
        /// </summary>
        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }

        /// <summary>World position: the parent's world position plus the local one.</summary>
        public Vector3 position
        {
            // Only the parent's position is added; the parent's rotation and scale are ignored,
            // where Unity applies them, so SetParent also keeps only the position. Example: a
            // parent at (2,0,0) with scale 2 and a child at local (1,0,0) gives (3,0,0) here and
            // (4,0,0) in Unity.
            get { return _parent == null ? _localPosition : _parent.position + _localPosition; }
            set { _localPosition = _parent == null ? value : value - _parent.position; }
        }

        public Vector3 lossyScale
        {
            get
            {
                var s = localScale;
                for (var p = _parent; p != null; p = p._parent) s = Vector3.Scale(s, p.localScale);
                return s;
            }
        }

        /// <summary>Setting the parent keeps the world position, as Unity does.</summary>
        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            if (newParent == _parent) return;
            bool was = gameObject.activeInHierarchy;
            var world = position;
            if (_parent != null) _parent._children.Remove(this);
            _parent = newParent;
            if (_parent != null) _parent._children.Add(this);
            if (worldPositionStays) position = world;
            Host.ActiveChanged(gameObject, was);
        }

        internal void Detach() { if (_parent != null) _parent._children.Remove(this); _parent = null; }

        public int childCount { get { return _children.Count; } }

        public Transform GetChild(int index) { return _children[index]; }

        public IEnumerator GetEnumerator() { return _children.ToList().GetEnumerator(); }

        /// <summary>
        /// relativeTo is ignored and the move is always along world axes; Unity's default,
        /// Space.Self, moves along the object's rotated axes.
        /// </summary>
        public void Translate(Vector3 translation, Space relativeTo = Space.Self) { position = position + translation; }
    }

    public enum Space { World, Self }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type;
        public RequireComponent(Type requiredComponent) { m_Type = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    // ---------------------------------------------------------------- the host: life cycle, frames, scenes

    /// <summary>
    /// The host program's side of the engine: it registers a builder per scene, loads the first scene
    /// and runs frames of a given length. Everything the scripts do happens inside these calls.
    /// </summary>
    public static class Host
    {
        internal static readonly List<GameObject> Live = new List<GameObject>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> Invokes = new List<PendingInvoke>();
        internal static readonly List<AsyncOperation> Loads = new List<AsyncOperation>();
        internal static readonly List<Action> NextFrame = new List<Action>();
        private static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly HashSet<(BoxCollider2D, BoxCollider2D)> Touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();
        private static string _pendingLoad;
        private static bool _building;
        private static bool _inFrame;

        internal class PendingInvoke
        {
            public MonoBehaviour Owner;
            public string Method;
            public double Due;
        }

        /// <summary>The scene that stands now.</summary>
        public static string CurrentScene { get; private set; }

        /// <summary>Raised after a scene has been built and woken.</summary>
        public static event Action<string> SceneLoaded;

        public static void RegisterScene(string sceneName, Action build) { Scenes[sceneName] = build; }

        /// <summary>Loads a scene at once outside a frame, or at the end of the running frame.</summary>
        public static void LoadScene(string sceneName)
        {
            if (!Scenes.ContainsKey(sceneName)) throw new ArgumentException("No scene registered as " + sceneName);
            if (_inFrame) _pendingLoad = sceneName;
            else DoLoad(sceneName);
        }

        /// <summary>Puts a touch that begins at this screen position into the next frame.</summary>
        public static void Touch(Vector2 screenPosition)
        {
            Input._next.Add(new Touch { fingerId = Input._next.Count, phase = TouchPhase.Began, position = screenPosition });
        }

        /// <summary>Runs frames of frameLength seconds until the given game time has gone by.</summary>
        public static void Run(float seconds, float frameLength = 1f / 60f)
        {
            int frames = (int)Math.Round(seconds / frameLength);
            for (int i = 0; i < frames; i++) Frame(frameLength);
        }

        /// <summary>One frame: what services queued for it, Start, triggers, Update, coroutines and Invoke, Animator events, LateUpdate, rendering.</summary>
        public static void Frame(float frameLength)
        {
            Time.deltaTime = frameLength * Time.timeScale;
            Time.timeAsDouble += Time.deltaTime;
            Time.frameCount++;
            Input._current = Input._next.ToArray();
            Input._next.Clear();
            _inFrame = true;
            try
            {
                var queued = NextFrame.ToArray();
                NextFrame.Clear();
                foreach (var action in queued) action();
                foreach (var b in Behaviours()) if (!b._started && b.isActiveAndEnabled) { b._started = true; Send(b, "Start"); }
                StepTriggers();
                foreach (var b in Behaviours()) if (b._started && b.isActiveAndEnabled) Send(b, "Update");
                StepCoroutines();
                foreach (var a in Behaviours().OfType<Animator>().ToArray()) a.StepEvents();
                foreach (var b in Behaviours()) if (b._started && b.isActiveAndEnabled) Send(b, "LateUpdate");
                var cam = Camera.main;
                if (cam != null)
                {
                    var source = new RenderTexture();
                    foreach (var b in cam.GetComponents<MonoBehaviour>()) if (b.isActiveAndEnabled) Send(b, "OnRenderImage", source, new RenderTexture());
                }
            }
            finally
            {
                _inFrame = false;
                Input._current = new Touch[0];
            }
            foreach (var op in Loads.ToArray())
            {
                if (op.progress < 0.9f) op.progress = 0.9f;
                else if (op.allowSceneActivation && _pendingLoad == null) { Loads.Remove(op); _pendingLoad = op.SceneName; op.Done(); }
            }
            if (_pendingLoad != null)
            {
                var sceneName = _pendingLoad;
                _pendingLoad = null;
                DoLoad(sceneName);
            }
        }

        private static void DoLoad(string sceneName)
        {
            foreach (var go in Live.ToArray()) if (Object.Alive(go) && go.transform.parent == null && !go._keepOnLoad) DestroyTree(go);
            _building = true;
            try { Scenes[sceneName](); }
            finally { _building = false; }
            CurrentScene = sceneName;
            foreach (var go in Live.ToArray()) if (go.transform.parent == null && go.activeInHierarchy) Wake(go);
            SceneLoaded?.Invoke(sceneName);
        }

        private static IEnumerable<Behaviour> Behaviours()
        {
            return Live.ToArray().SelectMany(g => g._components.ToArray()).OfType<Behaviour>().Where(b => Object.Alive(b));
        }

        internal static void Activate(Component c)
        {
            if (_building || !Object.Alive(c)) return;
            if (c is Behaviour b)
            {
                if (!b._awoken) { b._awoken = true; Send(b, "Awake"); }
                if (Object.Alive(b) && b.enabled && !b._enableCalled && b.gameObject.activeInHierarchy) { b._enableCalled = true; Send(b, "OnEnable"); }
            }
        }

        private static void Wake(GameObject go)
        {
            foreach (var c in go._components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                Activate(c);
            }
            foreach (Transform child in go.transform) if (child.gameObject.activeInHierarchy) Wake(child.gameObject);
        }

        private static void Sleep(GameObject go)
        {
            foreach (var b in go._components.OfType<Behaviour>().ToArray())
            {
                if (b._enableCalled) { b._enableCalled = false; Send(b, "OnDisable"); }
            }
            Coroutines.RemoveAll(co => co.Owner.gameObject == go);
            foreach (Transform child in go.transform) if (child.gameObject._activeSelf) Sleep(child.gameObject);
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (was == now) return;
            if (now) Wake(go);
            else Sleep(go);
        }

        internal static void DestroyTree(GameObject go)
        {
            if (go.activeInHierarchy) Sleep(go);
            DestroyParts(go);
            go.transform.Detach();
        }

        private static void DestroyParts(GameObject go)
        {
            foreach (Transform child in go.transform) DestroyParts(child.gameObject);
            foreach (var c in go._components.ToArray())
            {
                if (c is Behaviour b && b._awoken) Send(b, "OnDestroy");
                c._destroyed = true;
            }
            go._destroyed = true;
            Live.Remove(go);
            Coroutines.RemoveAll(co => co.Owner.gameObject == go);
            Invokes.RemoveAll(i => i.Owner.gameObject == go);
        }

        internal static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (b._enableCalled) { b._enableCalled = false; Send(b, "OnDisable"); }
                if (b._awoken) Send(b, "OnDestroy");
            }
            c._destroyed = true;
            c.gameObject._components.Remove(c);
            Coroutines.RemoveAll(co => co.Owner == c);
            Invokes.RemoveAll(i => i.Owner == c);
        }

        // --- messages

        private static MethodInfo Find(Type type, string method)
        {
            var key = (type, method);
            if (!Methods.TryGetValue(key, out var found))
            {
                for (var t = type; t != null && found == null; t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == method);
                }
                Methods[key] = found;
            }
            return found;
        }

        /// <summary>Calls a message such as Update on one component, if its class has it.</summary>
        internal static bool Send(Component target, string method, params object[] args)
        {
            var m = Find(target.GetType(), method);
            if (m == null) return false;
            var parameters = m.GetParameters();
            try
            {
                m.Invoke(target, parameters.Length == 0 ? null : args.Take(parameters.Length).ToArray());
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            return true;
        }

        /// <summary>Calls a method by name on every script of an object, as SendMessage and animation events do.</summary>
        internal static void SendToScripts(GameObject go, string method, params object[] args)
        {
            foreach (var script in go._components.OfType<MonoBehaviour>().ToArray()) if (Object.Alive(script)) Send(script, method, args);
        }

        // --- coroutines and Invoke

        private static void StepCoroutines()
        {
            foreach (var co in Coroutines.ToArray())
            {
                if (!Coroutines.Contains(co)) continue;
                if (!Object.Alive(co.Owner) || !co.Owner.gameObject.activeInHierarchy) { Coroutines.Remove(co); continue; }
                if (co.Ready()) co.Step();
            }
            var due = Invokes.Where(i => i.Due <= Time.timeAsDouble + 1e-6).ToList();
            foreach (var invoke in due)
            {
                Invokes.Remove(invoke);
                if (Object.Alive(invoke.Owner)) Send(invoke.Owner, invoke.Method);
            }
        }

        // --- 2D triggers

        private static void StepTriggers()
        {
            var colliders = Live.ToArray().Where(g => g.activeInHierarchy)
                .SelectMany(g => g._components.OfType<BoxCollider2D>()).Where(c => c.enabled).ToArray();
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                var a = colliders[i].bounds;
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    var b = colliders[j].bounds;
                    // In Unity, overlapping colliders raise trigger messages only when one is a
                    // trigger, one carries a Rigidbody2D and the layer matrix allows the pair.
                    // Here any two enabled boxes on active objects whose interiors overlap raise
                    // them. Boxes that only share an edge do not count: boxes spanning x 0..1 and
                    // 1..2 fail because 1 < 1 is false.
                    if (a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y)
                    {
                        var pair = colliders[i].GetInstanceID() < colliders[j].GetInstanceID() ? (colliders[i], colliders[j]) : (colliders[j], colliders[i]);
                        now.Add(pair);
                    }
                }
            }
            foreach (var pair in Touching.ToArray())
            {
                if (now.Contains(pair)) continue;
                Touching.Remove(pair);
                if (Usable(pair.Item1) && Usable(pair.Item2)) Pair(pair, "OnTriggerExit2D");
            }
            foreach (var pair in now)
            {
                if (Touching.Contains(pair) || !Usable(pair.Item1) || !Usable(pair.Item2)) continue;
                Touching.Add(pair);
                Pair(pair, "OnTriggerEnter2D");
            }
        }

        private static bool Usable(BoxCollider2D c) { return Object.Alive(c) && c.enabled && c.gameObject.activeInHierarchy; }

        private static void Pair((BoxCollider2D, BoxCollider2D) pair, string message)
        {
            SendToScripts(pair.Item1.gameObject, message, pair.Item2);
            if (Usable(pair.Item1) && Usable(pair.Item2)) SendToScripts(pair.Item2.gameObject, message, pair.Item1);
        }

        // --- Instantiate

        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            bool wasBuilding = _building;
            _building = true;
            GameObject clone;
            try { clone = CloneTree(original, map, pairs); }
            finally { _building = wasBuilding; }
            clone.name = original.name + "(Clone)";
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            if (clone.activeInHierarchy) Wake(clone);
            return clone;
        }

        private static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var clone = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            clone._activeSelf = original._activeSelf;
            clone.transform.localPosition = original.transform.localPosition;
            clone.transform.localScale = original.transform.localScale;
            clone.transform.rotation = original.transform.rotation;
            map[original] = clone;
            map[original.transform] = clone.transform;
            foreach (var c in original._components)
            {
                if (c is Transform || !Object.Alive(c)) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy._gameObject = clone;
                clone._components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in original.transform)
            {
                var childClone = CloneTree(child.gameObject, map, pairs);
                childClone.transform.SetParent(clone.transform, false);
            }
            return clone;
        }

        /// <summary>
        /// Copies what Unity would serialize: every field of an engine part, the public and
        /// [SerializeField] fields of a script. References into the original point at the clone's parts.
        /// </summary>
        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            bool engine = from.GetType().Assembly == typeof(Host).Assembly && !(from is MonoBehaviour);
            for (var t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField)) || engine || t == typeof(Behaviour);
                    if (!serialized) continue;
                    // Unlike Unity's serializer, readonly fields and generic dictionaries are
                    // copied too. An instance of a plain class is shared between the original and
                    // the clone instead of being copied: Remap rebuilds only Unity objects,
                    // arrays, generic lists and generic dictionaries.
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            if (value is IDictionary dict && value.GetType().IsGenericType)
            {
                var copy = (IDictionary)Activator.CreateInstance(value.GetType());
                foreach (DictionaryEntry e in dict) copy[e.Key] = Remap(e.Value, map);
                return copy;
            }
            return value;
        }
    }

    // ---------------------------------------------------------------- coroutines and yields

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        private readonly IEnumerator _routine;
        private Func<bool> _ready = () => true;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { Owner = owner; _routine = routine; }

        internal bool Ready() { return _ready(); }

        internal void Step()
        {
            if (!_routine.MoveNext()) { Host.Coroutines.Remove(this); return; }
            var current = _routine.Current;
            int frame = Time.frameCount;
            if (current is WaitForSeconds wait)
            {
                double due = Time.timeAsDouble + wait.Seconds;
                _ready = () => Time.timeAsDouble + 1e-6 >= due;
            }
            else if (current is WWW www) _ready = () => www.isDone;
            else if (current is AsyncOperation op) _ready = () => op.isDone;
            else if (current is Coroutine inner) _ready = () => !Host.Coroutines.Contains(inner);
            else _ready = () => Time.frameCount > frame;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string SceneName;
        public float progress { get; internal set; }
        public bool isDone { get; private set; }
        public bool allowSceneActivation { get; set; } = true;

        internal void Done() { progress = 1f; isDone = true; }
    }

    // ---------------------------------------------------------------- application, time, input, prefs

    public enum RuntimePlatform
    {
        OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, OSXDashboardPlayer, WindowsWebPlayer, WindowsEditor,
        IPhonePlayer, Android, LinuxPlayer, WP8Player
    }

    public static class Application
    {
        private static string _persistentDataPath;

        /// <summary>
        /// Settable here so a host can pose as any platform, and it defaults to LinuxPlayer;
        /// Unity's Application.platform is read-only.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate { get; set; }

        /// <summary>Where PlayerPrefs and the game's own files live; a run or a test may set it before the game first uses it.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (_persistentDataPath == null)
                {
                    _persistentDataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
                        ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-player");
                }
                Directory.CreateDirectory(_persistentDataPath);
                return _persistentDataPath;
            }
            // Settable here, unlike Unity. Setting it drops the cached PlayerPrefs, so the next
            // read loads PlayerPrefs.json from the new folder.
            set { _persistentDataPath = value; PlayerPrefs._values = null; }
        }

        public static void OpenURL(string url) { Console.WriteLine("[open url] " + url); }

        public static void LoadLevel(string name) { Host.LoadScene(name); }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            // Nothing loads in the background. The first frame end after this call lifts progress
            // to 0.9. The next frame end marks the operation done and loads the scene, provided
            // allowSceneActivation is true and no other load is pending.
            var op = new AsyncOperation { SceneName = name };
            Host.Loads.Add(op);
            return op;
        }
    }

    public static class Time
    {
        internal static double timeAsDouble;
        public static float deltaTime { get; internal set; }
        public static float time { get { return (float)timeAsDouble; } }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here; in Unity the screen size is read-only and comes from the display.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static Touch[] _current = new Touch[0];
        internal static readonly List<Touch> _next = new List<Touch>();

        public static Touch[] touches { get { return (Touch[])_current.Clone(); } }
        public static int touchCount { get { return _current.Length; } }
        public static Touch GetTouch(int index) { return _current[index]; }
    }

    /// <summary>Kept in PlayerPrefs.json under Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, JsonElement> _values;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                }
                return _values;
            }
        }

        private static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            // The file is rewritten at every change, where Unity writes PlayerPrefs out on quit or
            // on PlayerPrefs.Save.
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value); }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }

        public static void SetString(string key, string value) { Set(key, value); }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteAll()
        {
            Values.Clear();
            File.WriteAllText(FilePath, "{}");
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Always true here; in Unity only development builds and the editor report true.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        public static void Log(object message) { Console.WriteLine("[log] " + message); }
        public static void LogError(object message) { Console.WriteLine("[error] " + message); }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public static class AudioListener
    {
        public static bool pause { get; set; }
        public static float volume { get; set; } = 1f;
    }

    // ---------------------------------------------------------------- math

    public static class Mathf
    {
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Min(float a, float b) { return Math.Min(a, b); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp(t, 0f, 1f); }
    }

    public static class Random
    {
        private static System.Random _random = new System.Random();

        /// <summary>
        /// Reseeds System.Random, so a seed repeats its own sequence here, but not the numbers that
        /// Unity's generator gives for that seed.
        /// </summary>
        public static int seed { set { _random = new System.Random(value); } }

        /// <summary>Between 0 and 1, both included.</summary>
        public static float value { get { return (float)(_random.Next(0, 16777217) / 16777216.0); } }

        /// <summary>min included, max excluded; min when the range is empty.</summary>
        public static int Range(int min, int max) { return max <= min ? min : _random.Next(min, max); }

        /// <summary>Both ends included, in either order.</summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static Vector2 right { get { return new Vector2(1, 0); } }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator *(float d, Vector2 a) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public override string ToString() { return "(" + x.ToString("0.00") + ", " + y.ToString("0.00") + ")"; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) : this(x, y, 0) { }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp(t, 0, 1); return a + (b - a) * t; }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
        public override string ToString() { return "(" + x.ToString("0.00") + ", " + y.ToString("0.00") + ", " + z.ToString("0.00") + ")"; }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public static Quaternion identity { get { return new Quaternion { w = 1 }; } }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        public static Color white { get { return new Color(1, 1, 1, 1); } }
    }

    public struct LayerMask
    {
        public int value { get; set; }
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents { get { return size / 2f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
    }

    // ---------------------------------------------------------------- plain parts

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        /// <summary>The box in world space: position plus offset, size times scale.</summary>
        public override Bounds bounds
        {
            get
            {
                // Rotation is ignored; in Unity the bounds of a rotated box grow to enclose it.
                var scale = transform.lossyScale;
                var center = transform.position + new Vector3(offset.x * scale.x, offset.y * scale.y, 0);
                return new Bounds(center, new Vector3(size.x * Math.Abs(scale.x), size.y * Math.Abs(scale.y), 0));
            }
        }
    }

    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public bool isKinematic;
        public Vector2 velocity;
        public float angularVelocity;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            // No physics runs: velocity never moves the object and there is no gravity. The force
            // is added to velocity as it is, whatever the mode, where Unity divides by mass and,
            // for Force, scales by the time step.
            if (!isKinematic) velocity += force;
        }

        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (!isKinematic) angularVelocity += torque;
        }
    }

    public class Renderer : Component
    {
        private bool _enabled = true;
        private Material _material;
        public bool enabled { get { return _enabled; } set { _enabled = value; } }
        public string sortingLayerName;
        public int sortingOrder;
        public Material material
        {
            get { return _material ?? (_material = new Material(Shader.Find("Sprites/Default"))); }
            set { _material = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TrailRenderer : Renderer { }

    public class Sprite : Object
    {
        public Sprite() { name = "Sprite"; }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here; Unity's Shader.Find returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        public Shader shader { get; private set; }
        public Material(Shader shader) { this.shader = shader; }
        public void SetFloat(string property, float value) { _floats[property] = value; }
        public float GetFloat(string property) { return _floats.TryGetValue(property, out var v) ? v : 0f; }
        public void SetColor(string property, Color value) { _colors[property] = value; }
        public Color GetColor(string property) { return _colors.TryGetValue(property, out var v) ? v : default(Color); }
    }

    public class RenderTexture : Object { }

    public static class Graphics
    {
        private static Material _last;

        /// <summary>Nothing is drawn: a blit through a material prints once, when the picture starts to change.</summary>
        public static void Blit(RenderTexture source, RenderTexture dest) { _last = null; }

        public static void Blit(RenderTexture source, RenderTexture dest, Material mat)
        {
            if (mat != _last) Console.WriteLine("[screen] drawn through " + mat.shader.name);
            _last = mat;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>The first active camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in Host.Live.ToArray())
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    var cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled) return cam;
                }
                return null;
            }
        }
    }

    public class CanvasGroup : Component
    {
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }

        /// <summary>Nothing is drawn, so there are no particles to remove; Clear does not stop the system.</summary>
        public void Clear() { }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        private double _endsAt;
        public AudioClip clip;
        public float pitch = 1f;

        public bool isPlaying { get { return _endsAt > Time.timeAsDouble; } }

        public void Play()
        {
            if (AudioListener.pause || clip == null) return;
            Console.WriteLine("[sound] " + clip.name);
            _endsAt = Time.timeAsDouble + clip.length / Math.Abs(pitch);
        }

        public void Stop() { _endsAt = 0; }
    }

    public class StateMachineBehaviour
    {
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
    }

    /// <summary>
    /// Keeps its parameters. The scene may attach animation events to a trigger or to a bool turning
    /// true: the Animator then calls that method on its object's scripts after the event's delay, as a
    /// clip's event does. It enters its state machine on start.
    /// </summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        private readonly List<(string parameter, string method, float delay)> _events = new List<(string, string, float)>();
        private readonly List<(double due, string method)> _pending = new List<(double, string)>();
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        public float speed = 1f;

        /// <summary>Scene side: the clip started by parameter raises method after delay seconds.</summary>
        public void AddEvent(string parameter, string method, float delay)
        {
            _events.Add((parameter, method, delay));
        }

        private void Start()
        {
            foreach (var b in behaviours) b.OnStateMachineEnter(this, 0);
        }

        private void Raise(string parameter)
        {
            foreach (var e in _events) if (e.parameter == parameter) _pending.Add((Time.timeAsDouble + e.delay, e.method));
        }

        internal void StepEvents()
        {
            if (!isActiveAndEnabled) return;
            foreach (var e in _pending.Where(p => p.due <= Time.timeAsDouble + 1e-6).ToList())
            {
                _pending.Remove(e);
                Host.SendToScripts(gameObject, e.method);
            }
        }

        /// <summary>A trigger starts a clip, which is printed as what a player would see.</summary>
        public void SetTrigger(string name)
        {
            // The trigger stays true and GetBool reports it; Unity resets a trigger once a
            // transition consumes it.
            _parameters[name] = true;
            Console.WriteLine("[" + this.name + "] " + name);
            Raise(name);
        }

        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            _parameters[name] = value;
            if (value && !was) Raise(name);
        }

        public bool GetBool(string name) { return _parameters.TryGetValue(name, out var v) && v is bool b && b; }

        public void SetFloat(string name, float value) { _parameters[name] = value; }

        public float GetFloat(string name) { return _parameters.TryGetValue(name, out var v) && v is float f ? f : 0f; }

        public void SetInteger(string name, int value) { _parameters[name] = value; }

    }

    // ---------------------------------------------------------------- web requests

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { Fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }

    /// <summary>POSTs the form, url-encoded, with HttpClient; done once the answer or the failure is in.</summary>
    public class WWW
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private readonly Task<(string text, string error)> _request;

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            _request = Post(url, form);
        }

        public string url { get; private set; }
        public bool isDone { get { return _request.IsCompleted; } }
        public string text { get { return isDone ? _request.Result.text : null; } }
        public string error { get { return isDone ? _request.Result.error : null; } }

        private static async Task<(string, string)> Post(string url, WWWForm form)
        {
            try
            {
                using (var response = await Client.PostAsync(url, new FormUrlEncodedContent(form.Fields)).ConfigureAwait(false))
                {
                    var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (response.IsSuccessStatusCode) return (body, null);
                    return (body, (int)response.StatusCode + " " + response.ReasonPhrase);
                }
            }
            catch (Exception e)
            {
                return (string.Empty, e.Message);
            }
        }
    }
}
