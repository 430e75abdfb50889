// Stand-in for the Unity engine, which is not here: plain objects, components, an active state, a
// hierarchy, a deep-copying Instantiate, and Update and coroutines run by Frame.Step. Not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, null) || a.destroyed ? ReferenceEquals(b, null) || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var map = new Dictionary<object, object>();
            var copy = CopyObject(original, map);
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Transform || !(pair.Key is Component)) continue;
                // Every instance field is copied, private ones too, and references to copied
                // objects are remapped to their copies. Unity clones only serialized fields.
                for (var t = pair.Key.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(pair.Value, CopyValue(f.GetValue(pair.Key), map));
            }
            copy.transform.parent = parent;
            return copy;
        }

        static GameObject CopyObject(GameObject original, Dictionary<object, object> map)
        {
            var copy = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf };
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            foreach (var c in original.components.Where(c => !(c is Transform)))
                map[c] = copy.AddComponent(c.GetType());
            foreach (var child in original.transform.children)
                CopyObject(child.gameObject, map).transform.parent = copy.transform;
            return copy;
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value is Object && map.TryGetValue(value, out var mapped)) return mapped;
            if (!(value is IList list) || !value.GetType().IsGenericType) return value;
            var copy = (IList)Activator.CreateInstance(value.GetType());
            foreach (var item in list) copy.Add(CopyValue(item, map));
            return copy;
        }

        /// <summary>
        /// Removal takes effect at once here, while Unity destroys at the end of the frame.
        /// </summary>
        public static void Destroy(Object o)
        {
            if (o is Component c)
            {
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else if (o is GameObject g)
            {
                g.transform.parent = null;
                foreach (var child in g.transform.children.ToList()) Destroy(child.gameObject);
                foreach (var comp in g.components.ToList()) Destroy(comp);
                g.destroyed = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            // Only behaviours are searched, so asking for a Transform or another plain component
            // gives null, unlike Unity, which would find it.
            return Frame.behaviours.OfType<T>().FirstOrDefault(b => !b.destroyed && (b as Component).gameObject.activeInHierarchy);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public GameObject gameObject => this;
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        /// <summary>
        /// SetActive only flips the flag here, while Unity also calls OnEnable or OnDisable.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }
        public bool CompareTag(string tag) => this.tag == tag;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// No Awake, OnEnable or Start is called here, unlike Unity, which calls Awake and OnEnable
        /// when the component is added to an active object.
        /// </summary>
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            if (c is MonoBehaviour b) Frame.behaviours.Add(b);
            return c;
        }

        public void SendMessage(string method)
        {
            foreach (var c in components.ToList())
                c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(c, null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.GetComponent<T>() is T found) return found;
            return default;
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];

        public Transform parent
        {
            get => _parent;
            // Reparenting keeps localPosition here, so the world position moves. Unity's parent
            // setter keeps the world position instead.
            set
            {
                _parent?.children.Remove(this);
                _parent = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            // Positions only add up along the parent chain, while Unity also applies the parents'
            // rotation and scale.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }
    }

    public class Coroutine { }

    public class MonoBehaviour : Component
    {
        readonly List<IEnumerator> routines = new List<IEnumerator>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext()) routines.Add(routine);
            return new Coroutine();
        }

        public void StopCoroutine(IEnumerator routine) { routines.Remove(routine); }

        /// <summary>
        /// Each live routine advances one step per Frame.Step, whatever it yields. A yielded wait
        /// or a nested routine is not waited on, unlike Unity.
        /// </summary>
        internal void StepCoroutines()
        {
            foreach (var r in routines.ToList())
                if (routines.Contains(r) && !r.MoveNext()) routines.Remove(r);
        }
    }

    /// <summary>Stand-in only: what the engine's player loop does each frame, for the host and the tests.</summary>
    public static class Frame
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly Dictionary<Type, MethodInfo> updates = new Dictionary<Type, MethodInfo>();

        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            behaviours.RemoveAll(b => b.destroyed || b.gameObject.destroyed);
            var live = behaviours.Where(b => b.gameObject.activeInHierarchy).ToList();
            foreach (var b in live)
            {
                var type = b.GetType();
                if (!updates.TryGetValue(type, out var update))
                    updates[type] = update = type.GetMethod("Update", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (!b.destroyed && b.gameObject.activeInHierarchy) update?.Invoke(b, null);
            }
            foreach (var b in live)
                if (!b.destroyed && b.gameObject.activeInHierarchy) b.StepCoroutines();
        }

        /// <summary>Destroys every object, so that a new scene starts empty.</summary>
        public static void Clear()
        {
            foreach (var b in behaviours.ToList()) Object.Destroy(b.gameObject);
            behaviours.Clear();
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static void InitState(int seed) { random = new System.Random(seed); }
        public static int Range(int min, int max) => random.Next(min, max);
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
        public static float value => (float)random.NextDouble();
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Clamp(float value, float min, float max) => Math.Min(Math.Max(value, min), max);
        public static int Clamp(int value, int min, int max) => Math.Min(Math.Max(value, min), max);
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);
    }

    public static class Application
    {
        public static string version => Assembly.GetEntryAssembly()?.GetName().Version?.ToString(3);
        public static string persistentDataPath = AppContext.BaseDirectory;
        public static string streamingAssetsPath => System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static void Quit() { Environment.Exit(0); }
    }

    public class HideInInspector : Attribute { }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>Straight lines between the keys, held flat before the first and after the last.</summary>
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

        /// <summary>
        /// Unity shapes each segment with the keys' tangents, which this stub ignores.
        /// </summary>
        public float Evaluate(float time)
        {
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time);
            return keys[keys.Length - 1].value;
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 left => new Vector3(-1, 0, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public Vector3 normalized
        {
            get
            {
                float length = (float)Math.Sqrt(x * x + y * y + z * z);
                return length > 0 ? this * (1 / length) : zero;
            }
        }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
        public static Color blue => new Color(0, 0, 1);
        public static Color white => new Color(1, 1, 1);
        public static Color black => new Color(0, 0, 0);
        public static Color magenta => new Color(1, 0, 1);
        public static Color yellow => new Color(1, 0.92f, 0.016f);
    }
}
