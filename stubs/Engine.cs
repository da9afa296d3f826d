// A plain stand-in for Unity: time, input, camera, animator, particles, lines, the nav agent, text,
// scene loading, and Host, the frame loop that the host program drives.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public enum KeyCode
    {
        Space,
        Alpha1,
        Alpha2,
        G,
        M,
        N,
        Q,
        R,
        F1,
        LeftControl
    }

    // the keys and buttons held in this frame, by Unity's KeyCode names (Mouse0..2 for the buttons), and the axes
    public static class Input
    {
        internal static HashSet<string> held = new HashSet<string>(), last = new HashSet<string>();
        internal static IDictionary<string, float> axes = new Dictionary<string, float>();

        public static bool anyKeyDown => held.Any(k => !last.Contains(k));

        public static bool GetKey(KeyCode key) => held.Contains(key.ToString());

        // a name such as "left shift"
        public static bool GetKey(string name) => held.Contains(string.Concat(name.Split(' ').Select(w => char.ToUpper(w[0]) + w.Substring(1))));

        public static bool GetKeyDown(KeyCode key) => Down(key.ToString());
        public static bool GetMouseButton(int button) => held.Contains("Mouse" + button);
        public static bool GetMouseButtonDown(int button) => Down("Mouse" + button);

        static bool Down(string key) => held.Contains(key) && !last.Contains(key);
        static float Key(string key) => held.Contains(key) ? 1 : 0;

        /// <summary>
        /// Horizontal and Vertical jump straight to -1, 0 or 1 from the WASD keys here, while
        /// Unity's default axes ease toward those values.
        /// </summary>
        public static float GetAxis(string name) =>
            name == "Horizontal" ? Key("D") - Key("A") :
            name == "Vertical" ? Key("W") - Key("S") :
            axes.TryGetValue(name.Replace(" ", ""), out var v) ? v : 0;
    }

    public static class Application
    {
        public static int targetFrameRate = 60;
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        /// <summary>
        /// Draws nothing in this stub; Unity draws the ray as a line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }
    }

    // a plain perspective projection: 60 degrees high on a 1920 x 1080 screen
    public class Camera : Behaviour
    {
        const float Width = 1920, Height = 1080;
        static readonly float tan = MathF.Tan(30 / Mathf.Deg);

        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c);

        public Ray ViewportPointToRay(Vector3 p) =>
            new Ray(transform.position, transform.rotation * new Vector3((2 * p.x - 1) * tan * Width / Height, (2 * p.y - 1) * tan, 1));

        public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(new Vector3(p.x / Width, p.y / Height, 0));

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3((l.x / (l.z * tan * Width / Height) + 1) / 2 * Width, (l.y / (l.z * tan) + 1) / 2 * Height, l.z);
        }
    }

    public struct AnimatorStateInfo
    {
        internal string state;

        public bool IsName(string name) => state == name;
    }

    // parameters, and per layer the states of the controller that the host gives: entered on a trigger
    // for a fixed time, or held while a bool is true
    public class Animator : Behaviour
    {
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        HashSet<string> triggers = new HashSet<string>();
        List<(int layer, string name, string parameter, float seconds)> states = new List<(int, string, string, float)>();
        Dictionary<int, (string name, float left)> current = new Dictionary<int, (string, float)>();

        internal override Component Copy()
        {
            var copy = (Animator)base.Copy();
            copy.floats = new Dictionary<string, float>(floats);
            copy.bools = new Dictionary<string, bool>(bools);
            copy.triggers = new HashSet<string>(triggers);
            copy.states = states.ToList();
            copy.current = new Dictionary<int, (string, float)>(current);
            return copy;
        }

        // the host's controller data; seconds 0 holds the state while the bool is true
        public void AddState(int layer, string name, string parameter, float seconds) => states.Add((layer, name, parameter, seconds));

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0;
        public void SetTrigger(string name) => triggers.Add(name);
        public void ResetTrigger(string name) => triggers.Remove(name);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) =>
            new AnimatorStateInfo { state = current.TryGetValue(layer, out var s) ? s.name : null };

        /// <summary>
        /// Always gives a state whose IsName is false, as this stub has no transitions; Unity
        /// describes the state that a running transition is heading to.
        /// </summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layer) => default;

        internal void Step(float dt)
        {
            foreach (var layer in states.Select(s => s.layer).Distinct())
            {
                current.TryGetValue(layer, out var now);
                var playing = states.FirstOrDefault(s => s.layer == layer && s.name == now.name);
                if (now.name != null && (playing.seconds > 0 ? (now.left -= dt) <= 0 : !GetBool(playing.parameter)))
                {
                    now = default;
                    playing = default;
                }
                if (playing.seconds == 0)
                {
                    var next = states.FirstOrDefault(s => s.layer == layer && s.seconds > 0 && triggers.Remove(s.parameter));
                    if (next.name == null && now.name == null)
                    {
                        next = states.FirstOrDefault(s => s.layer == layer && s.seconds == 0 && GetBool(s.parameter));
                    }
                    now = next.name == null ? now : (next.name, next.seconds);
                }
                current[layer] = now;
            }
        }
    }

    public class ParticleSystem : Component
    {
        public bool enableEmission = true;
        public bool isPlaying { get; private set; }
        public int particleCount { get; private set; }

        /// <summary>
        /// Play only raises the flag, and Emit only adds to a count that never falls; in Unity,
        /// particles age and die, which lowers particleCount.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Emit(int count) => particleCount += count;
    }

    public class LineRenderer : Component
    {
        Vector3[] positions = new Vector3[0];

        internal override Component Copy()
        {
            var copy = (LineRenderer)base.Copy();
            copy.positions = (Vector3[])positions.Clone();
            return copy;
        }

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    // the player loop: the host registers its scenes, loads one, and runs frames from its input
    public static class Host
    {
        public static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };
        public static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> doomed = new List<Object>();
        internal static int? pendingScene;
        static float fixedClock;
        public static int frameCount { get; private set; }

        public static void Load(int index)
        {
            foreach (var g in objects)
            {
                g.destroyed = true;
            }
            objects.Clear();
            Physics.Clear();
            scenes[index]();
        }

        // keeps an object and its children out of the scene, to be instantiated
        public static GameObject Prefab(GameObject root)
        {
            foreach (var t in root.transform.Tree())
            {
                objects.Remove(t.gameObject);
            }
            return root;
        }

        static List<MonoBehaviour> Scripts() =>
            objects.Where(g => g.bornFrame < frameCount && g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        static void Send(string message)
        {
            foreach (var s in Scripts().Where(s => s.started && s.enabled && s))
            {
                s.Send(message);
            }
        }

        // one frame; events are animation events sent to the scripts of objects with a playing Animator
        public static void Frame(IEnumerable<string> held, IDictionary<string, float> axes, IEnumerable<string> events)
        {
            frameCount++;
            Input.last = Input.held;
            Input.held = new HashSet<string>(held);
            Input.axes = axes;
            // Each frame lasts exactly 1/targetFrameRate instead of the measured time Unity uses,
            // so at 60 and timeScale 1, sixty frames advance Time.time by one second.
            Time.unscaledDeltaTime = 1f / Application.targetFrameRate;
            var dt = Time.deltaTime = Time.unscaledDeltaTime * Time.timeScale;
            Time.time += dt;
            foreach (var s in Scripts().Where(s => !s.started && s.enabled))
            {
                s.started = true;
                s.Send("Start");
            }
            for (fixedClock += dt; fixedClock >= Time.fixedDeltaTime; fixedClock -= Time.fixedDeltaTime)
            {
                Time.deltaTime = Time.fixedDeltaTime;
                Send("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = dt;
            Send("Update");
            foreach (var s in Scripts())
            {
                s.StepCoroutines();
            }
            foreach (var a in Object.FindObjectsOfType<Animator>().Where(a => a.enabled))
            {
                a.Step(dt);
                foreach (var e in events)
                {
                    foreach (var s in a.gameObject.components.OfType<MonoBehaviour>().ToList())
                    {
                        s.Send(e);
                    }
                }
            }
            Send("LateUpdate");
            foreach (var o in doomed)
            {
                if (o is GameObject g)
                {
                    foreach (var t in g.transform.Tree())
                    {
                        t.gameObject.destroyed = true;
                        objects.Remove(t.gameObject);
                    }
                    g.transform.parent = null;
                }
                else if (o is Component c)
                {
                    c.gameObject.components.Remove(c);
                    c.destroyed = true;
                }
            }
            doomed.Clear();
            if (pendingScene is int index)
            {
                pendingScene = null;
                Load(index);
            }
        }
    }
}

namespace UnityEngine.AI
{
    public class NavMeshPath
    {
        public Vector3[] corners;
    }

    // no navmesh: the path runs straight to the destination
    public class NavMeshAgent : Behaviour
    {
        Vector3? target;
        /// <summary>
        /// Unused here, because this agent never moves its object; a Unity agent moves its
        /// transform toward destination at this speed.
        /// </summary>
        public float speed;

        public Vector3 destination
        {
            get => target ?? transform.position;
            set => target = value;
        }

        public Vector3 steeringTarget => destination;
        public NavMeshPath path => new NavMeshPath { corners = new[] { transform.position, destination } };
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int index) => Host.pendingScene = index;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text;
    }
}
