// A plain stand-in for the Unity engine, the host that the game's scripts run in; the engine itself
// is not rebuilt. It holds only what the scripts, the example and the tests use, with real state and
// math: the scene, the frame loop (Engine.Frame), sphere triggers and raycasts, coroutines, input by
// axis name, time and level loading. Rotations stay in the screen plane.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public float magnitude => (float)System.Math.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this * (1f / magnitude) : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        // As in the engine, vectors nearer than 1e-5 are equal.
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object other) => other is Vector3 v && this == v;
        public override int GetHashCode() => 0;
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public float r, g, b;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
        }
    }

    public static class Mathf
    {
        public static float Min(float a, float b) => a < b ? a : b;
    }

    public static class Random
    {
        static readonly System.Random s_Random = new System.Random();

        public static int Range(int min, int max) => s_Random.Next(min, max);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Input
    {
        // The host sets what is held, by axis or button name; a name not set reads 0.
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static float GetAxis(string name) => axes.TryGetValue(name, out float value) ? value : 0f;
        public static bool GetButton(string name) => GetAxis(name) != 0f;
    }

    public static class Application
    {
        internal static string s_LevelToLoad;

        public static string loadedLevelName { get; internal set; } = "";

        // The load happens at the end of the frame.
        public static void LoadLevel(string name) => s_LevelToLoad = name;
    }

    public class Object
    {
        public string name;

        // The copy keeps the original's local position, under the new parent.
        public static GameObject Instantiate(GameObject original, Transform parent) => Copy(original, parent);

        // The copy keeps the original's rotation.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Copy(original, null);
            copy.transform.localPosition = position;
            return copy;
        }

        // The object and its children go at the end of the frame.
        public static void Destroy(GameObject obj) => obj.m_Doomed = true;

        public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).m_Kept = true;

        public static T[] FindObjectsOfType<T>() where T : Component => Engine.s_Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.m_Components.OfType<T>()).ToArray();

        /// <summary>
        /// Copies the object and its children with their components' field values; references into
        /// the copied hierarchy then point at the copies.
        /// </summary>
        static GameObject Copy(GameObject original, Transform parent)
        {
            Dictionary<object, object> copies = new Dictionary<object, object>();
            GameObject root = CopyTree(original, copies);
            foreach (object copy in copies.Values)
            {
                for (System.Type t = copy.GetType(); t != null; t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = field.GetValue(copy);
                        if (value != null && copies.ContainsKey(value))
                        {
                            field.SetValue(copy, copies[value]);
                        }
                    }
                }
            }
            root.name = original.name + "(Clone)";
            root.transform.m_Parent = parent;
            return root;
        }

        static GameObject CopyTree(GameObject original, Dictionary<object, object> copies)
        {
            GameObject copy = (GameObject)original.MemberwiseClone();
            copies[original] = copy;
            copy.m_Components = original.m_Components.Select(c => (Component)(copies[c] = c.MemberwiseClone())).ToList();
            Engine.s_Objects.Add(copy);
            foreach (GameObject child in Engine.s_Objects.FindAll(g => g.transform.m_Parent == original.transform))
            {
                CopyTree(child, copies);
            }
            return copy;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        internal List<Component> m_Components = new List<Component>();
        internal bool m_Kept;
        internal bool m_Doomed;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.s_Objects.Add(this);
        }

        public bool active { get; set; } = true;

        internal bool activeInHierarchy => active && (transform.m_Parent == null || transform.m_Parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => active = value;

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            m_Components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => m_Components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        // The rotation, as the up axis.
        public Vector3 up = Vector3.up;
        internal Transform m_Parent;

        public Vector3 position
        {
            get => m_Parent == null ? localPosition : m_Parent.position + localPosition;
            set => localPosition = m_Parent == null ? value : value - m_Parent.position;
        }

        public Vector3 right => new Vector3(up.y, -up.x, 0);

        // A new parent keeps the world position.
        public Transform parent
        {
            get => m_Parent;
            set
            {
                Vector3 world = position;
                m_Parent = value;
                position = world;
            }
        }

        public Transform Find(string name) => Engine.s_Objects.Find(g => g.transform.m_Parent == this && g.name == name)?.transform;
    }

    public class MonoBehaviour : Component
    {
        internal bool m_Awoken;
        internal bool m_Started;

        // Runs at once up to its first yield.
        public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);
    }

    public class WaitForSeconds
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) => m_Seconds = seconds;
    }

    public class Camera : Component
    {
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera");
    }

    // Colliders are spheres here.
    public class Collider : Component
    {
        public bool isTrigger;

        internal float Radius => this is SphereCollider sphere ? sphere.radius : 0f;

        public Vector3 ClosestPoint(Vector3 point)
        {
            Vector3 offset = point - transform.position;
            return offset.magnitude <= Radius ? point : transform.position + offset.normalized * Radius;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public struct RaycastHit
    {
        public float distance;
    }

    public static class Physics
    {
        // The nearest collider that the ray enters within maxDistance; one that holds the origin is not hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit { distance = maxDistance };
            bool found = false;
            Vector3 d = direction.normalized;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                Vector3 toCentre = c.transform.position - origin;
                float along = toCentre.x * d.x + toCentre.y * d.y + toCentre.z * d.z;
                float aside = toCentre.magnitude * toCentre.magnitude - along * along;
                float enter = along - (float)System.Math.Sqrt(c.Radius * c.Radius - aside);
                if (aside <= c.Radius * c.Radius && enter >= 0 && enter <= hit.distance)
                {
                    hit.distance = enter;
                    found = true;
                }
            }
            return found;
        }
    }

    // A value, so that each renderer has its own, as renderer.material gives.
    public struct Material
    {
        public Color color;
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class LineRenderer : Component
    {
        Vector3 m_Start;
        Vector3 m_End;

        public void SetPosition(int index, Vector3 position)
        {
            if (index == 0)
            {
                m_Start = position;
            }
            else
            {
                m_End = position;
            }
        }

        public Vector3 GetPosition(int index) => index == 0 ? m_Start : m_End;
    }

    public class AudioSource : Component
    {
        // Every sound lasts one second.
        float m_PlayingUntil = -1f;

        public void Play() => m_PlayingUntil = Time.time + 1f;
        public bool isPlaying => Time.time < m_PlayingUntil;
    }

    /// <summary>
    /// The host's part: the scene's objects and the frame loop that sends the scripts their messages.
    /// </summary>
    public static class Engine
    {
        internal static List<GameObject> s_Objects = new List<GameObject>();
        static List<(MonoBehaviour owner, IEnumerator routine, float due)> s_Coroutines = new List<(MonoBehaviour, IEnumerator, float)>();
        static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

        // Empties the scene and clears time, input and the level, for a fresh start.
        public static void Reset()
        {
            s_Objects.Clear();
            s_Coroutines.Clear();
            s_Touching.Clear();
            Input.axes.Clear();
            Time.time = 0;
            Time.frameCount = 0;
            Application.loadedLevelName = "";
            Application.s_LevelToLoad = null;
        }

        /// <summary>
        /// One frame: Awake and Start for new scripts, FixedUpdate, triggers, Update, due coroutines,
        /// OnGUI once per GUI event (a layout and a repaint), then what Destroy or a level load removes.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            MonoBehaviour[] scripts = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (MonoBehaviour script in scripts.Where(s => !s.m_Awoken))
            {
                script.m_Awoken = true;
                Send(script, "Awake");
            }
            foreach (MonoBehaviour script in scripts.Where(s => !s.m_Started))
            {
                script.m_Started = true;
                Send(script, "Start");
            }
            SendAll(scripts, "FixedUpdate");
            Triggers();
            SendAll(scripts, "Update");
            foreach (var waiting in s_Coroutines.Where(c => c.due <= Time.time && c.owner.gameObject.activeInHierarchy).ToArray())
            {
                s_Coroutines.Remove(waiting);
                Resume(waiting.owner, waiting.routine);
            }
            SendAll(scripts, "OnGUI");
            SendAll(scripts, "OnGUI");

            if (Application.s_LevelToLoad != null)
            {
                // A load ends every root object that DontDestroyOnLoad does not keep.
                s_Objects.FindAll(g => g.transform.m_Parent == null && !g.m_Kept).ForEach(g => g.m_Doomed = true);
                Application.loadedLevelName = Application.s_LevelToLoad;
                Application.s_LevelToLoad = null;
            }
            s_Objects.RemoveAll(Gone);
            s_Coroutines.RemoveAll(c => Gone(c.owner.gameObject));
        }

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                s_Coroutines.Add((owner, routine, Time.time + ((routine.Current as WaitForSeconds)?.m_Seconds ?? 0f)));
            }
        }

        static bool Gone(GameObject g) => g.m_Doomed || (g.transform.m_Parent != null && Gone(g.transform.m_Parent.gameObject));

        // Two spheres that overlap, one a trigger: OnTriggerEnter on the first frame, then OnTriggerStay.
        static void Triggers()
        {
            Collider[] colliders = Object.FindObjectsOfType<Collider>();
            HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i];
                    Collider b = colliders[j];
                    if ((a.isTrigger || b.isTrigger) && (a.transform.position - b.transform.position).magnitude < a.Radius + b.Radius)
                    {
                        string message = s_Touching.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
                        touching.Add((a, b));
                        SendAll(a.gameObject.m_Components.OfType<MonoBehaviour>(), message, b);
                        SendAll(b.gameObject.m_Components.OfType<MonoBehaviour>(), message, a);
                    }
                }
            }
            s_Touching = touching;
        }

        static void SendAll(IEnumerable<MonoBehaviour> scripts, string message, params object[] args)
        {
            foreach (MonoBehaviour script in scripts.ToArray())
            {
                Send(script, message, args);
            }
        }

        // Messages are the scripts' own methods, found by name, and go only to active objects.
        static void Send(MonoBehaviour script, string message, params object[] args)
        {
            MethodInfo method = script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null && script.gameObject.activeInHierarchy)
            {
                method.Invoke(script, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
        }
    }
}
