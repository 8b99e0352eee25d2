// Stand-in for the Unity engine (UnityEngine), which is not rebuilt: only the calls that src/ and play/ make.
// No renderer, audio or physics engine: a plain frame loop with a fixed 0.02 s step and boxes for colliders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 up => new(0, 1);
        public static Vector3 down => new(0, -1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
        /// <summary>
        /// Prints only x and y, to one decimal, unlike Unity, whose Vector3 text includes z.
        /// </summary>
        public override string ToString() => $"({x:0.0}, {y:0.0})";
    }

    public struct Quaternion
    {
        public Vector3 eulerAngles;
        public static Quaternion identity => default;
        public static Quaternion Euler(Vector3 euler) => new() { eulerAngles = euler };
        // The game is 2D: a rotation turns a vector about z only.
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            double a = q.eulerAngles.z * Math.PI / 180;
            return new((float)(v.x * Math.Cos(a) - v.y * Math.Sin(a)), (float)(v.x * Math.Sin(a) + v.y * Math.Cos(a)), v.z);
        }
    }

    public struct Color
    {
        public float r, g, b;
        public static Color green => new() { g = 1 };
        public static Color cyan => new() { g = 1, b = 1 };
    }

    public static class Mathf
    {
        public static float Repeat(float t, float length) => t - MathF.Floor(t / length) * length;
        public static int RoundToInt(float f) => (int)MathF.Round(f);
    }

    public static class Random
    {
        static readonly System.Random random = new();
        public static int Range(int min, int max) => random.Next(min, max);
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Time
    {
        public static float time, deltaTime, timeScale = 1;
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        // The host sets these: where the pointer is, whether it is held down, and the keys pressed this frame.
        public static Vector3 mousePosition;
        public static bool mouseHeld;
        public static readonly HashSet<KeyCode> keysDown = new();
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    public class HideInInspector : Attribute { }

    public class Object
    {
        internal bool destroyed;
        internal virtual bool Destroyed => destroyed;
        public virtual string name { get; set; }
        // A destroyed object equals null, as in the engine.
        public static bool operator ==(Object a, Object b) => a is null || a.Destroyed ? b is null || b.Destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var clone = Clone(original, null, original.name + "(Clone)");
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            if (original.activeSelf) clone.SetActive(true);
            return clone;
        }

        // Components are new instances of their types with the public fields copied; the root starts inactive.
        static GameObject Clone(GameObject original, Transform parent, string name)
        {
            var clone = new GameObject(name) { tag = original.tag };
            clone.SetActive(parent != null && original.activeSelf);
            clone.transform.parent = parent;
            clone.transform.localPosition = original.transform.localPosition;
            clone.transform.localRotation = original.transform.localRotation;
            foreach (var component in original.components.Skip(1))
            {
                var copy = clone.Add(component.GetType());
                // Only public instance fields are copied, and references into the original's own
                // hierarchy keep pointing there, unlike Unity, which also copies serialized
                // private fields and redirects such references to the clone.
                foreach (var field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    field.SetValue(copy, field.GetValue(component));
            }
            foreach (var child in original.transform.children) Clone(child.gameObject, clone.transform, child.name);
            return clone;
        }
    }

    public sealed class GameObject : Object
    {
        /// <summary>
        /// Any string is accepted as a tag, unlike Unity, which throws for a tag that is not
        /// defined in the project.
        /// </summary>
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        internal readonly List<Component> components = new();

        public GameObject(string name)
        {
            this.name = name;
            Add(typeof(Transform));
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool CompareTag(string tag) => this.tag == tag;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T AddComponent<T>() where T : Component => (T)Add(typeof(T));

        internal Component Add(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour && activeInHierarchy && !Engine.building) Engine.Activate(behaviour, true);
            return component;
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            var tree = Tree().ToList();
            var before = tree.Select(g => g.activeInHierarchy).ToList();
            activeSelf = value;
            if (Engine.building) return;
            for (int i = 0; i < tree.Count; i++)
                if (before[i] != tree[i].activeInHierarchy)
                    foreach (var behaviour in tree[i].components.OfType<MonoBehaviour>().ToList()) Engine.Activate(behaviour, !before[i]);
        }

        IEnumerable<GameObject> Tree() => transform.children.SelectMany(c => c.gameObject.Tree()).Prepend(this);

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.objects.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        internal override bool Destroyed => gameObject.Destroyed;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public Transform transform => gameObject.transform;
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component { }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new();
        public Vector3 localPosition;
        public Quaternion localRotation;

        public Transform parent
        {
            get => parentTransform;
            set { parentTransform?.children.Remove(this); parentTransform = value; value?.children.Add(this); }
        }
        public Vector3 position
        {
            // Parent rotation and scale are ignored: the world position is the parent's plus the
            // local offset, unlike Unity, which rotates and scales that offset.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }
        public Quaternion rotation
        {
            get => parent == null ? localRotation : Quaternion.Euler(parent.rotation.eulerAngles + localRotation.eulerAngles);
            set => localRotation = parent == null ? value : Quaternion.Euler(value.eulerAngles - parent.rotation.eulerAngles);
        }
        public void Translate(Vector3 translation) => position += rotation * translation;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => Engine.StartCoroutine(this, (IEnumerator)Engine.Call(this, methodName), methodName);
        public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, methodName);
        public void StopAllCoroutines() => Engine.StopCoroutines(this, null);
        public void Invoke(string methodName, float time) => StartCoroutine(InvokeAfter(methodName, time)).invoke = true;

        IEnumerator InvokeAfter(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Engine.Call(this, methodName);
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal string name;
        internal IEnumerator routine;
        internal bool invoke, done;
        internal int frame;
        internal float until;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForFixedUpdate { }

    public class Collider2D : Behaviour
    {
        public Vector3 size = new(1, 1);
        /// <summary>
        /// Every collider is an axis-aligned box that ignores rotation, unlike Unity's colliders,
        /// which turn with their transform.
        /// </summary>
        internal bool Contains(Vector3 p, Vector3 extra = default) =>
            Math.Abs(p.x - transform.position.x) * 2 < size.x + extra.x && Math.Abs(p.y - transform.position.y) * 2 < size.y + extra.y;
    }

    public class Camera : Behaviour
    {
        // Orthographic: orthographicSize is half the height of the world shown.
        public float orthographicSize = 4.8f, pixelWidth = 640, pixelHeight = 960;
        public Vector3 ScreenToWorldPoint(Vector3 p) =>
            transform.position + new Vector3(p.x - pixelWidth / 2, p.y - pixelHeight / 2) * (2 * orthographicSize / pixelHeight);
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        public static Object Load(string path, Type type)
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset { name = path, text = File.ReadAllText(file) } : null;
        }
    }

    public static class PlayerPrefs
    {
        // Kept in a file outside the project, so that a later run sees what an earlier one saved.
        public static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".spaceshooter-prefs");

        static Dictionary<string, int> Read() => File.Exists(path)
            ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key) => Read().GetValueOrDefault(key);

        public static void SetInt(string key, int value)
        {
            var prefs = Read();
            prefs[key] = value;
            File.WriteAllLines(path, prefs.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Application
    {
        public static void LoadLevel(string name) => Engine.pending = name;
    }

    /// <summary>
    /// The engine's loop, which the host drives: scenes are built by builders registered under their names.
    /// </summary>
    public static class Engine
    {
        public const float step = 0.02f;
        public static readonly List<GameObject> objects = new();
        public static string scene, pending;
        internal static bool building;
        static readonly Dictionary<string, Action> builders = new();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new();
        static readonly List<Coroutine> routines = new();
        static HashSet<(Collider2D, Collider2D)> touching = new();
        static GameObject pressed;
        static bool held;
        static int frame;

        public static void Register(string name, Action build) => builders[name] = build;

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - step / 2; t += step) Frame();
        }

        public static void Frame()
        {
            if (pending != null) Load();
            frame++;
            Time.deltaTime = step * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (var b in Behaviours().Where(b => !b.started)) { b.started = true; Send(b, "Start"); }
            if (Time.timeScale > 0)
            {
                Physics();
                Resume(true);
            }
            Mouse();
            foreach (var b in Behaviours().Where(b => b.started)) if (b.gameObject.activeInHierarchy) Send(b, "Update");
            DG.Tweening.DOTween.Update(Time.deltaTime);
            Resume(false);
            Input.keysDown.Clear();
        }

        static void Load()
        {
            foreach (var g in objects) g.destroyed = true;
            objects.Clear();
            routines.Clear();
            touching.Clear();
            DG.Tweening.DOTween.tweens.Clear();
            pressed = null;
            scene = pending;
            pending = null;
            building = true;
            builders[scene]();
            var active = objects.Where(g => g.activeInHierarchy).ToList();
            building = false;
            foreach (var g in active)
                foreach (var b in g.components.OfType<MonoBehaviour>().ToList()) Activate(b, true);
        }

        static List<MonoBehaviour> Behaviours() => objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();

        internal static void Activate(MonoBehaviour b, bool on)
        {
            if (!on)
            {
                StopCoroutines(b, null);
                Send(b, "OnDisable");
                return;
            }
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            Send(b, "OnEnable");
        }

        // Each pair of active colliders that began to overlap since the last step is told to both sides.
        static void Physics()
        {
            // Any two overlapping active colliders trigger each other, and no exit message is ever
            // sent, unlike Unity, which needs a Rigidbody2D and a trigger collider and also sends
            // OnTriggerExit2D.
            var colliders = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider2D>().ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                    if (colliders[i].Contains(colliders[j].transform.position, colliders[j].size)) now.Add((colliders[i], colliders[j]));
            foreach (var (a, b) in now.Except(touching).ToList())
            {
                Trigger(a, b);
                Trigger(b, a);
            }
            touching = now;
        }

        static void Trigger(Collider2D self, Collider2D other)
        {
            if (!self.gameObject.activeInHierarchy || !other.gameObject.activeInHierarchy) return;
            foreach (var b in self.gameObject.components.OfType<MonoBehaviour>().ToList()) Send(b, "OnTriggerEnter2D", other);
        }

        static void Mouse()
        {
            if (Input.mouseHeld && !held)
            {
                var point = Object.FindObjectOfType<Camera>().ScreenToWorldPoint(Input.mousePosition);
                // The press goes to the first active collider in object order that holds the
                // point, unlike Unity, which casts a ray from the camera and takes the nearest
                // hit.
                pressed = Object.FindObjectsOfType<Collider2D>().FirstOrDefault(c => c.Contains(point))?.gameObject;
                SendAll(pressed, "OnMouseDown");
            }
            else if (Input.mouseHeld) SendAll(pressed, "OnMouseDrag");
            else if (held)
            {
                SendAll(pressed, "OnMouseUp");
                pressed = null;
            }
            held = Input.mouseHeld;
        }

        static void SendAll(GameObject g, string message)
        {
            if (g) foreach (var b in g.components.OfType<MonoBehaviour>().ToList()) Send(b, message);
        }

        internal static MethodInfo Find(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out var method))
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (var t = type; method == null && t != null; t = t.BaseType) method = t.GetMethod(name, flags);
                methods[(type, name)] = method;
            }
            return method;
        }

        internal static object Call(object target, string name, params object[] args)
        {
            try
            {
                return Find(target.GetType(), name).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// Sends a message if the behaviour has it; what it throws is printed and the frame goes on.
        /// </summary>
        public static void Send(MonoBehaviour b, string name, params object[] args)
        {
            var method = Find(b.GetType(), name);
            if (method == null) return;
            try
            {
                method.Invoke(b, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        internal static void Report(Exception e) => Console.Error.WriteLine(e);

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            var c = new Coroutine { owner = owner, routine = routine, name = name };
            routines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name)
        {
            foreach (var c in routines)
                if (c.owner == owner && (name == null ? !c.invoke : c.name == name)) c.done = true;
        }

        static void Step(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) c.done = true;
            }
            catch (Exception e)
            {
                c.done = true;
                Report(e);
            }
            c.frame = frame;
            c.until = c.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        }

        // Resumes the coroutines that are due: those waiting for the physics step, or the others.
        static void Resume(bool afterPhysics)
        {
            foreach (var c in routines.ToList())
                if (!c.done && c.frame < frame && (c.routine.Current is WaitForFixedUpdate) == afterPhysics && Time.time >= c.until)
                    Step(c);
            routines.RemoveAll(c => c.done);
        }
    }
}
