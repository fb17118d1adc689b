// Stand-in for the Unity engine (UnityEngine): input, screen, camera, physics, rendering, animation,
// audio, navigation, UI and scene loading, each only as far as the game calls it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>No touches here; mouse button 0 and its position are set by the host a frame at a time.</summary>
    public static class Input
    {
        static bool held, down, up;
        public static Vector3 mousePosition { get; set; }
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;

        public static void SetMouse(Vector3 position, bool pressed)
        {
            mousePosition = position;
            down = pressed && !held;
            up = !pressed && held;
            held = pressed;
        }
        internal static void EndFrame() { down = false; up = false; }
        internal static void Clear() { held = down = up = false; mousePosition = Vector3.zero; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; }

    public static class Screen
    {
        /// <summary>
        /// These are plain fields that the host may set, while Unity's Screen reports the size of
        /// the real display.
        /// </summary>
        public static int width = 1080, height = 1920;
        public static int sleepTimeout;
    }

    public static class Application
    {
        /// <summary>The folder in PERSISTENT_DATA_PATH, else the current folder.</summary>
        public static string persistentDataPath => Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") is string p && p != "" ? p : System.IO.Directory.GetCurrentDirectory();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Handheld
    {
        /// <summary>
        /// Does nothing in this stub; on a phone Unity vibrates the device.
        /// </summary>
        public static void Vibrate() { }
    }

    /// <summary>Looks straight down: screen pixels map to the x/z plane around its position.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main => Engine.FindAll<Camera>().FirstOrDefault(c => c.gameObject.activeInHierarchy && c.tag == "MainCamera");

        float UnitsPerPixel => 2f * orthographicSize / Screen.height;

        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 c = transform.position;
            float u = UnitsPerPixel;
            return new Ray(new Vector3(c.x + (p.x - Screen.width / 2f) * u, c.y, c.z + (p.y - Screen.height / 2f) * u), new Vector3(0f, -1f, 0f));
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 c = transform.position;
            float u = UnitsPerPixel;
            return new Vector3((w.x - c.x) / u + Screen.width / 2f, (w.z - c.z) / u + Screen.height / 2f, c.y - w.y);
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
    }

    public class Collider : Behaviour
    {
        public bool isTrigger;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    /// <summary>A box from center and size, placed by the transform's world position and scale.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector3 abs = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
                return new Bounds(transform.position + Vector3.Scale(s, center), Vector3.Scale(abs, size));
            }
        }
    }

    public class Rigidbody : Component { }

    public static class Physics
    {
        /// <summary>The nearest active box collider the ray meets.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = default;
            float best = float.MaxValue;
            foreach (var c in Engine.FindAll<BoxCollider>())
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy) continue;
                // If the ray starts inside a box, this stub hits it at distance 0, while Unity's
                // raycast does not detect colliders that the ray starts inside.
                if (Intersect(ray, c.bounds, out float d) && d < best)
                {
                    best = d;
                    hit = new RaycastHit { collider = c, point = ray.origin + ray.direction * d };
                }
            }
            return hit.collider != null;
        }

        static bool Intersect(Ray r, Bounds b, out float dist)
        {
            float tmin = 0f, tmax = float.MaxValue;
            float[] o = { r.origin.x, r.origin.y, r.origin.z }, d = { r.direction.x, r.direction.y, r.direction.z };
            float[] lo = { b.min.x, b.min.y, b.min.z }, hi = { b.max.x, b.max.y, b.max.z };
            dist = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
                if (tmin > tmax) return false;
            }
            dist = tmin;
            return true;
        }
    }

    public class Material : Object
    {
        public Material(string name) { this.name = name; }
    }

    public class MaterialPropertyBlock
    {
        internal Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : default;
    }

    public class Renderer : Component
    {
        /// <summary>
        /// A plain field here: reading it gives the shared material, unlike Unity's
        /// renderer.material getter, which makes an instance for this renderer.
        /// </summary>
        public Material material;
        [NonSerialized] Dictionary<string, Color> block = new Dictionary<string, Color>();
        public void GetPropertyBlock(MaterialPropertyBlock dest) => dest.colors = new Dictionary<string, Color>(block);
        public void SetPropertyBlock(MaterialPropertyBlock src) => block = new Dictionary<string, Color>(src.colors);
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) => state == name;
    }

    /// <summary>Holds parameters and the current state; the host plays the controllers' events.</summary>
    public class Animator : Behaviour
    {
        public float speed = 1f;
        [NonSerialized] Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] string state = "idle";
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        public void Play(string stateName) => state = stateName;
        /// <summary>
        /// The layer argument is ignored, and a state set by Play shows at once, while Unity
        /// switches the state at the animator's next update.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { state = state };
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Pause, because no clip ends here, while in Unity it turns
        /// false when a non-looping clip finishes.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;
    }

    public class AudioListener : Behaviour
    {
        public static bool pause;
    }

    public class Canvas : Behaviour
    {
        public float scaleFactor = 1f;
    }
}

namespace UnityEngine.AI
{
    /// <summary>Moves straight towards its destination at speed each frame while enabled and not stopped.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float acceleration = 8f;
        public bool isStopped;
        public Vector3 destination { get; private set; }
        public bool hasPath { get; private set; }

        static NavMeshAgent()
        {
            Engine.frameHooks.Add(() =>
            {
                foreach (var a in Engine.FindAll<NavMeshAgent>().ToList())
                    if (a.hasPath && !a.isStopped && a.enabled && a.gameObject.activeInHierarchy) a.Move();
            });
        }

        /// <summary>
        /// Always reports success and gives a straight-line route, while Unity's agent returns
        /// false when it cannot find a valid path on the nav mesh.
        /// </summary>
        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasPath = true;
            return true;
        }

        public void ResetPath() => hasPath = false;

        void Move()
        {
            // Moves at full speed from the first frame and ignores acceleration, the nav mesh and
            // obstacles, unlike Unity's agent.
            transform.position = Vector3.MoveTowards(transform.position, destination, speed * Time.deltaTime);
            if (transform.position == destination) hasPath = false;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (var l in listeners.ToList()) l(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg) { foreach (var l in listeners.ToList()) l(arg); }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
        public float fillAmount = 1f;
    }

    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    /// <summary>Setting isOn to a new value fires onValueChanged.</summary>
    public class Toggle : Behaviour
    {
        [NonSerialized] public Events.UnityEvent<bool> onValueChanged = new Events.UnityEvent<bool>();
        [SerializeField] bool m_IsOn;
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>No UI raycasts here: no pointer is ever over a UI object.</summary>
    public class EventSystem : Behaviour
    {
        public static EventSystem current { get; } = new EventSystem();
        public bool IsPointerOverGameObject(int pointerId) => false;
    }
}

namespace UnityEngine.Scripting
{
    public class PreserveAttribute : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    /// <summary>LoadScene destroys the scene and has the host build it again at the next frame.</summary>
    public static class SceneManager
    {
        /// <summary>Set by the host: builds the named scene's objects and awakens them.</summary>
        public static Action<string> sceneBuilder;
        public static string activeSceneName = "MainScene";
        static string pending;

        public static Scene GetActiveScene() => new Scene { name = activeSceneName };
        public static void LoadScene(string name) => pending = name;

        internal static void LoadPending()
        {
            if (pending == null) return;
            string name = pending;
            pending = null;
            Engine.TearDown();
            activeSceneName = name;
            sceneBuilder?.Invoke(name);
        }
    }
}
