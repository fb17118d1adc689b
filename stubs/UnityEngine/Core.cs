// Stand-in for the Unity engine (UnityEngine): objects, the GameObject/Transform tree, components,
// messages and the player loop that the host drives. Not Unity's code: written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string _name;

        public virtual string name { get => _name; set => _name = value; }

        /// <summary>Unity's equality: a destroyed object equals null.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o == null);
        public override bool Equals(object o) => ReferenceEquals(this, o) || (o is null && destroyed);
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object
        {
            var clone = (T)Cloner.Clone(original, parent);
            Component c = clone as Component;
            Transform t = c != null ? c.transform : (clone as GameObject)?.transform;
            t.position = position;
            t.rotation = rotation;
            return clone;
        }

        /// <summary>
        /// The object is marked destroyed at once and OnDestroy is never sent; Unity waits until
        /// the end of the current frame to destroy it and calls OnDestroy.
        /// </summary>
        public static void Destroy(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy && !Engine.tearingDown) go.transform.SendDisable();
                go.transform._parent?.children.Remove(go.transform);
                go.transform._parent = null;
                foreach (var t in go.transform.SelfAndDescendants().ToList())
                {
                    foreach (var c in t.gameObject.components) c.destroyed = true;
                    t.gameObject.destroyed = true;
                    Engine.objects.Remove(t.gameObject);
                }
            }
            else if (o is Component comp)
            {
                // A destroyed component gets no OnDisable here, unlike Unity, which sends
                // OnDisable to an enabled Behaviour before destroying it.
                comp.gameObject.components.Remove(comp);
                comp.destroyed = true;
            }
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal Transform _transform;
        [NonSerialized] internal bool _activeSelf = true;
        public string tag = "Untagged";

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            Engine.objects.Add(this);
            _transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(_transform);
            foreach (var t in types) if (t != typeof(RectTransform)) AddComponent(t);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (_transform.parent is null || _transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (was == activeInHierarchy) return;
            if (value) _transform.SendEnable(); else _transform.SendDisable();
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            Serialization.FillDefaults(c);
            Attach(c);
            if (c is MonoBehaviour mb) Engine.behaviours.Add(mb);
            if (activeInHierarchy && !Engine.building) Engine.Wake(c);
            return c;
        }

        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => _transform.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => _transform.GetComponentsInChildren<T>();
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject _gameObject;
        public GameObject gameObject { get => _gameObject; internal set => _gameObject = value; }
        public Transform transform => _gameObject._transform;
        public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }
        public override string name { get => _gameObject.name; set => _gameObject.name = value; }

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => transform.ActiveSelfAndDescendants().SelectMany(t => t.gameObject.components).Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
    }

    public class Transform : Component
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        /// <summary>
        /// rotation and localEulerAngles are two separate fields, and neither one updates the other
        /// or any position; in Unity they are two views of one orientation, and rotation is given
        /// in world space.
        /// </summary>
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localEulerAngles;

        public Transform parent => _parent;

        public Vector3 lossyScale => _parent is null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        /// <summary>World position follows the parents' positions and scales; rotation is not applied.</summary>
        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition);
            set
            {
                if (_parent is null) { localPosition = value; return; }
                Vector3 s = _parent.lossyScale, d = value - _parent.position;
                localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
            }
        }

        /// <summary>Keeps the world position, as Unity's SetParent does by default.</summary>
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, _parent)) return;
            Vector3 world = position;
            bool was = gameObject.activeInHierarchy;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            if (worldPositionStays) position = world;
            bool now = gameObject.activeInHierarchy;
            if (was != now) { if (now) SendEnable(); else SendDisable(); }
        }

        /// <summary>Finds a child by path ("a/b"), inactive children included.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part && !c.destroyed);
                if (t is null) return null;
            }
            return t;
        }

        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;
            foreach (var c in children.ToList())
                foreach (var d in c.SelfAndDescendants()) yield return d;
        }

        internal IEnumerable<Transform> ActiveSelfAndDescendants() =>
            gameObject.activeInHierarchy ? SelfAndDescendants().Where(t => t.gameObject.activeInHierarchy) : Enumerable.Empty<Transform>();

        internal void SendEnable()
        {
            foreach (var c in gameObject.components.ToList())
                if (!Engine.building) Engine.Wake(c);
            foreach (var child in children.ToList())
                if (child.gameObject.activeSelf) child.SendEnable();
        }

        internal void SendDisable()
        {
            foreach (var c in gameObject.components.ToList())
                if (c is Behaviour b && b.awoken && b.enabled) Messages.Send(b, "OnDisable");
            foreach (var child in children.ToList())
                if (child.gameObject.activeSelf) child.SendDisable();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;
        /// <summary>
        /// The rect is always centred, as if the pivot were at the middle and sizeDelta were the
        /// full size; in Unity, rect comes from the pivot, the anchors and sizeDelta.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y);
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool awoken, started;
        [NonSerialized] bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (!gameObject.activeInHierarchy || Engine.building) return;
                if (value) Engine.Wake(this); else if (awoken) Messages.Send(this, "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string method, float time) => Engine.invokes.Add(new Engine.Invocation { target = this, method = method, time = Time.time + time, rate = -1f });
        public void InvokeRepeating(string method, float time, float repeatRate) => Engine.invokes.Add(new Engine.Invocation { target = this, method = method, time = Time.time + time, rate = repeatRate });
        public void CancelInvoke() => Engine.invokes.RemoveAll(i => ReferenceEquals(i.target, this));
        public void CancelInvoke(string method) => Engine.invokes.RemoveAll(i => ReferenceEquals(i.target, this) && i.method == method);
    }

    /// <summary>Calls Unity's message methods (private or public) by name, as Unity does.</summary>
    public static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        public static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && !x.IsGenericMethod);
            return cache[(type, name)] = m;
        }

        public static void Send(Component c, string name, params object[] args)
        {
            var m = Find(c.GetType(), name);
            if (m == null) return;
            // An exception thrown by a message leaves the player loop here; Unity logs it and goes
            // on calling the other scripts.
            try { m.Invoke(c, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        /// <summary>Sends a message to every enabled MonoBehaviour of an object.</summary>
        public static void SendToObject(GameObject go, string name, params object[] args)
        {
            foreach (var c in go.components.ToList())
                if (c is MonoBehaviour b && !b.destroyed && b.enabled && b.awoken) Send(b, name, args);
        }
    }

    /// <summary>The player loop the host runs: scene objects, Awake/OnEnable/Start/Update, Invoke, triggers, per-frame hooks.</summary>
    public static class Engine
    {
        public class Invocation { public MonoBehaviour target; public string method; public float time, rate; }

        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        /// <summary>Per-frame work of other stand-ins (tweens, agents), run after Update.</summary>
        public static readonly List<Action> frameHooks = new List<Action>();
        /// <summary>Run when the scene is torn down: the other stand-ins drop what belonged to it.</summary>
        public static readonly List<Action> resetHooks = new List<Action>();
        /// <summary>While true, new components get no messages (the host builds the scene, then calls Awaken).</summary>
        public static bool building;
        internal static bool tearingDown;
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>Destroys every object and resets time, input and the other stand-ins' state.</summary>
        public static void Reset()
        {
            TearDown();
            behaviours.Clear();
            touching.Clear();
            Time.time = 0f;
            Time.deltaTime = 0f;
            Input.Clear();
        }

        /// <summary>Destroys every object without messages, as a scene unload.</summary>
        public static void TearDown()
        {
            tearingDown = true;
            foreach (var go in objects.Where(o => o.transform.parent is null).ToList()) Object.Destroy(go);
            objects.Clear();
            invokes.Clear();
            foreach (var h in resetHooks) h();
            tearingDown = false;
        }

        /// <summary>Awake and OnEnable for every active object, in the order the objects were made.</summary>
        public static void Awaken()
        {
            building = false;
            foreach (var go in objects.ToList())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (var c in go.components.ToList()) Wake(c);
        }

        internal static void Wake(Component c)
        {
            if (!(c is Behaviour b) || b.destroyed || !b.gameObject.activeInHierarchy) return;
            if (!b.awoken) { b.awoken = true; Messages.Send(b, "Awake"); }
            if (b.enabled && b.gameObject.activeInHierarchy && !b.destroyed) Messages.Send(b, "OnEnable");
        }

        static bool Live(MonoBehaviour b) => !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy;

        /// <summary>One frame: Start where due, Update, hooks, Invoke, trigger contacts.</summary>
        public static void Step(float dt)
        {
            Time.deltaTime = dt;
            Time.time += dt;
            SceneManagement.SceneManager.LoadPending();
            for (int pass = 0; pass < 10; pass++)
            {
                var due = behaviours.Where(b => !b.started && Live(b)).ToList();
                if (due.Count == 0) break;
                foreach (var b in due) if (!b.started && Live(b)) { b.started = true; Messages.Send(b, "Start"); }
            }
            foreach (var b in behaviours.ToList()) if (b.started && Live(b)) Messages.Send(b, "Update");
            foreach (var h in frameHooks.ToList()) h();
            foreach (var inv in invokes.OrderBy(i => i.time).ToList())
            {
                if (inv.time > Time.time || !invokes.Contains(inv)) continue;
                if (inv.rate > 0f) inv.time += inv.rate; else invokes.Remove(inv);
                if (inv.target.destroyed) { invokes.Remove(inv); continue; }
                Messages.Send(inv.target, inv.method);
            }
            // Trigger contacts are checked once each Step, after Update, hooks and Invoke; no
            // FixedUpdate, LateUpdate, OnTriggerStay or OnTriggerExit is sent. In Unity, trigger
            // messages come from the physics step before Update.
            Triggers();
            behaviours.RemoveAll(b => b.destroyed);
            Input.EndFrame();
        }

        static void Triggers()
        {
            var cols = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider>()).Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    // Two colliders count as touching when their bounds overlap and at least one
                    // of them is a trigger; no Rigidbody is needed here, unlike Unity.
                    if (!(a.isTrigger || b.isTrigger) || !a.bounds.Intersects(b.bounds)) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    Messages.SendToObject(a.gameObject, "OnTriggerEnter", b);
                    Messages.SendToObject(b.gameObject, "OnTriggerEnter", a);
                }
            touching = now;
        }

        /// <summary>Sends a message to every live MonoBehaviour (OnApplicationQuit, OnApplicationPause).</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (var b in behaviours.ToList()) if (Live(b)) Messages.Send(b, message, args);
        }

        public static IEnumerable<T> FindAll<T>() => objects.Where(o => !o.destroyed).SelectMany(o => o.components).Where(c => !c.destroyed).OfType<T>();
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    /// <summary>Fills fields the way Unity's serializer does for a new component, and copies them for Instantiate.</summary>
    static class Serialization
    {
        static bool StubType(Type t) => t.Assembly == typeof(Object).Assembly;

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
#pragma warning disable SYSLIB0050
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly) continue;
#pragma warning restore SYSLIB0050
                    if (StubType(t) || f.IsPublic || f.IsDefined(typeof(SerializeField))) yield return f;
                }
        }

        static bool SerializableClass(Type t) => t.IsClass && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
            && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsArray && t.Assembly != typeof(object).Assembly;

        /// <summary>Null List, array and [Serializable] class fields get empty instances.</summary>
        internal static void FillDefaults(object o, int depth = 0)
        {
            if (depth > 7) return;
            foreach (var f in Fields(o.GetType()))
            {
                if (f.GetValue(o) != null) continue;
                Type t = f.FieldType;
                if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(t));
                else if (SerializableClass(t) && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    var v = Activator.CreateInstance(t);
                    FillDefaults(v, depth + 1);
                    f.SetValue(o, v);
                }
            }
        }

        internal static object Copy(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object uo: return map.TryGetValue(uo, out var m) ? m : uo;
                case string _: return v;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), map), i);
                    return arr;
            }
            Type t = v.GetType();
            if (t.IsValueType) return v;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) list.Add(Copy(e, map));
                return list;
            }
            if (SerializableClass(t))
            {
                var n = Activator.CreateInstance(t);
                CopyFields(v, n, map);
                return n;
            }
            return NotCopied;
        }

        static readonly object NotCopied = new object();

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(from.GetType()))
            {
                var v = Copy(f.GetValue(from), map);
                if (!ReferenceEquals(v, NotCopied)) f.SetValue(to, v);
            }
        }
    }

    /// <summary>Instantiate: clones a GameObject tree with its components.</summary>
    static class Cloner
    {
        internal static Object Clone(Object original, Transform parent)
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            bool wasBuilding = Engine.building;
            Engine.building = true;
            GameObject copy = CloneTree(src.transform, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component c) Serialization.CopyFields(c, pair.Value, map);
            Engine.building = wasBuilding;
            copy.transform.SetParent(parent, false);
            if (parent is null) copy.transform.localPosition = src.transform.position;
            if (!Engine.building && copy.activeInHierarchy) copy.transform.SendEnable();
            return original is GameObject ? copy : map[original];
        }

        static GameObject CloneTree(Transform src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.gameObject.name + (src.parent is null ? "(Clone)" : ""), src is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.tag = src.gameObject.tag;
            go._activeSelf = src.gameObject.activeSelf;
            map[src.gameObject] = go;
            map[src] = go.transform;
            foreach (var c in src.gameObject.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = go.AddComponent(c.GetType());
                if (c is Behaviour b) ((Behaviour)n).enabled = b.enabled;
                map[c] = n;
            }
            foreach (var child in src.children)
            {
                if (child.destroyed) continue;
                var cgo = CloneTree(child, map);
                cgo.transform._parent = go.transform;
                go.transform.children.Add(cgo.transform);
            }
            return go;
        }
    }
}
