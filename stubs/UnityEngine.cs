// A plain stand-in for the Unity engine, which no registry serves: only the members that the
// scripts in src/ call, written from how they use them, and Engine, the host's frame loop and
// keys. It is not a renderer and not a physics engine; art is a blank placeholder (a name).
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
        public virtual string name { get; set; }

        /// <summary>Copies a GameObject with its children and components; fields that point
        /// into the copied hierarchy point at the copies.</summary>
        public static GameObject Instantiate(GameObject original)
        {
            var copies = new Dictionary<Object, Object>();
            GameObject root = Copy(original, null, copies);
            root.name += "(Clone)";
            foreach (Component component in copies.Values.OfType<Component>())
                foreach (FieldInfo field in Engine.Fields(component.GetType()))
                    if (field.GetValue(component) is Object value && copies.TryGetValue(value, out Object copy))
                        field.SetValue(component, copy);
            return root;
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Instantiate(original);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(original.name) { tag = original.tag, active = original.active };
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            copy.transform.position = original.transform.position;
            copy.transform.rotation = original.transform.rotation;
            copy.transform.SetParent(parent);
            foreach (Component component in original.components.Skip(1))
            {
                // Components are copied member by member, so a list field is shared between the
                // original and its copy, and Awake is not called on the copies. Unity instead
                // gives each clone its own deserialized copies of serialized fields and calls
                // Awake on the clone's active scripts.
                Component clone = component.Clone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour behaviour) behaviour.started = false;
                copy.components.Add(clone);
                copies[component] = clone;
            }
            foreach (GameObject child in Engine.objects.Where(o => o.transform.parent == original.transform).ToList())
                Copy(child, copy.transform, copies);
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        static int created;
        internal readonly int order = created++;
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        public string tag = "Untagged";
        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>A new object joins the loaded scene.</summary>
        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Engine.objects.Add(this);
        }

        /// <summary>
        /// Only the flag changes. Unity also calls OnEnable or OnDisable, and Awake on the first
        /// activation; this stub runs no callbacks here.
        /// </summary>
        public void SetActive(bool value) => active = value;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>Runs Awake and, as the engine's serializer does, gives the public and
        /// [SerializeField] string fields "" and list fields an empty list.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            foreach (FieldInfo field in Engine.Fields(typeof(T)))
                if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && field.GetValue(component) == null)
                {
                    if (field.FieldType == typeof(string)) field.SetValue(component, "");
                    else if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                        field.SetValue(component, Activator.CreateInstance(field.FieldType));
                }
            // Awake runs even when the object is inactive, and OnEnable never runs. Unity defers
            // Awake on an inactive object until it becomes active, and calls OnEnable after Awake.
            Engine.Call(component, "Awake");
            return component;
        }

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal Component Clone() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component { public bool enabled = true; }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>Runs the routine up to its first yield at once.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy) return null;
            var coroutine = new Coroutine { owner = this, routine = routine };
            Engine.Step(coroutine);
            if (!coroutine.done) Engine.coroutines.Add(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) => routine.done = true;

        public static void print(object message) => Debug.Log(message);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal int frame;
        internal double until;
    }

    public sealed class WaitForFixedUpdate { }

    public sealed class WaitForSeconds { internal readonly float seconds; public WaitForSeconds(float seconds) => this.seconds = seconds; }

    /// <summary>World positions only: a child does not follow its parent.</summary>
    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation;
        public Transform parent { get; private set; }
        public void SetParent(Transform parent) => this.parent = parent;
        public void Rotate(float x, float y, float z) => rotation.euler += new Vector3(x, y, z);
    }

    public class Collider2D : Behaviour { public bool isTrigger; }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// No sound plays, and isPlaying stays true until Stop is called, whereas in Unity it turns
        /// false once a clip finishes.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    /// <summary>
    /// The trigger is ignored here, while Unity sets it on the Animator's controller.
    /// </summary>
    public class Animator : Behaviour { public void SetTrigger(string name) { } }

    public class Sprite : Object { public Sprite(string name) => this.name = name; }

    public class SpriteRenderer : Behaviour { public Sprite sprite; }

    public static class Physics2D
    {
        /// <summary>The enabled collider on an active object whose unit cell holds the point;
        /// where several do, the lowest z, then the newest.</summary>
        public static Collider2D OverlapPoint(Vector3 point) => OverlapPointAll(point).FirstOrDefault();

        /// <summary>Every such collider, in that order.</summary>
        public static Collider2D[] OverlapPointAll(Vector3 point) => Engine.objects
            .Where(o => o.activeInHierarchy && Math.Abs(o.transform.position.x - point.x) <= 0.5f && Math.Abs(o.transform.position.y - point.y) <= 0.5f)
            .Select(o => o.GetComponent<Collider2D>()).Where(c => c != null && c.enabled)
            .OrderBy(c => c.transform.position.z).ThenByDescending(c => c.gameObject.order).ToArray();
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
        float magnitude => MathF.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object other) => other is Vector3 v && this == v;
        public override int GetHashCode() => 0;
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            float distance = (target - current).magnitude;
            return distance <= maxDistanceDelta ? target : current + (target - current) * (maxDistanceDelta / distance);
        }
    }

    /// <summary>Keeps Euler angles only.</summary>
    public struct Quaternion
    {
        internal Vector3 euler;
        public static Quaternion identity => default;
        public static Quaternion Euler(float x, float y, float z) => new Quaternion { euler = new Vector3(x, y, z) };
    }

    public static class Mathf { public static int RoundToInt(float f) => (int)Math.Round(f); }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    /// <summary>
    /// Messages go to standard error rather than to Unity's console and log.
    /// </summary>
    public static class Debug { public static void Log(object message) => Console.Error.WriteLine(message); }

    public static class Application
    {
        public static event Action quitting;
        /// <summary>
        /// Only the quitting event fires and the process keeps running, whereas a built Unity
        /// player shuts down.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    public enum KeyCode { W, A, S, D, E, Q, R, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6 }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    /// <summary>The stand-in's own class for the host: frames, keys and an empty scene.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static string pendingScene;
        static int frame;
        static double time;

        public static void Press(KeyCode key)
        {
            Input.held.Add(key);
            Input.down.Add(key);
        }

        public static void Release(KeyCode key) => Input.held.Remove(key);

        /// <summary>Removes every object, coroutine, key and pending scene load.</summary>
        public static void Clear()
        {
            objects.Clear();
            coroutines.Clear();
            Input.held.Clear();
            Input.down.Clear();
            pendingScene = null;
        }

        /// <summary>One frame of 0.02 s with one fixed step.</summary>
        public static void Frame()
        {
            frame++;
            time += 0.02;
            Each("Start");
            Each("FixedUpdate");
            Resume(c => c.routine.Current is WaitForFixedUpdate);
            Each("Update");
            Resume(c => c.routine.Current is WaitForSeconds ? time >= c.until : !(c.routine.Current is WaitForFixedUpdate) && c.frame < frame);
            Input.down.Clear();
            if (pendingScene != null)
            {
                string scene = pendingScene;
                Clear();
                SceneManagement.SceneManager.Loaded(scene);
            }
        }

        /// <summary>Start runs once for each active behaviour; the others only once it has.</summary>
        static void Each(string method)
        {
            foreach (MonoBehaviour behaviour in objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList())
                if (behaviour.enabled && behaviour.gameObject.activeInHierarchy && behaviour.started == (method != "Start"))
                {
                    behaviour.started = true;
                    Call(behaviour, method);
                }
        }

        /// <summary>A coroutine ends when its object goes inactive.</summary>
        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine coroutine in coroutines.ToList())
                if (!coroutine.done && ready(coroutine))
                {
                    if (coroutine.owner.gameObject.activeInHierarchy) Step(coroutine);
                    else coroutine.done = true;
                }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void Step(Coroutine coroutine)
        {
            coroutine.done = !coroutine.routine.MoveNext();
            coroutine.frame = frame;
            if (coroutine.routine.Current is WaitForSeconds wait) coroutine.until = time + wait.seconds - 1e-6;
        }

        internal static void Call(Component component, string method) => component.GetType()
            .GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
            ?.Invoke(component, BindingFlags.DoNotWrapExceptions, null, null, null);

        internal static IEnumerable<FieldInfo> Fields(Type type) =>
            type == null ? Enumerable.Empty<FieldInfo>() : type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Concat(Fields(type.BaseType));
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Tells the host the name of the scene to build.</summary>
        public static event Action<string> sceneLoaded;

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;

        internal static void Loaded(string sceneName) => sceneLoaded?.Invoke(sceneName);
    }
}

namespace UnityEngine.UI { public class Image : Behaviour { public Sprite sprite; } }

namespace UnityEngine.Tilemaps { public class Tilemap : Behaviour { } }

namespace TMPro { public class TextMeshProUGUI : UnityEngine.Behaviour { public string text; } }
