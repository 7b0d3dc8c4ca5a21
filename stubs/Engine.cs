// A plain stand-in for the Unity engine, not Unity: a scene of GameObjects and components, a frame
// loop with Start, Update, coroutines and invokes, 2D contacts, and prefabs from Resources/*.json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;

        public string name { get; set; }

        public override string ToString() => name;

        public static implicit operator bool(Object target) => target is not null && !target._destroyed;

        /// <summary>
        /// Destroy takes effect at once here, so the component or object is gone from the scene and
        /// from GetComponent straight away, unlike Unity, which destroys at the end of the current
        /// frame.
        /// </summary>
        public static void Destroy(Object target)
        {
            if (!target) return;
            target._destroyed = true;
            if (target is Component component)
            {
                component.gameObject._components.Remove(component);
                return;
            }
            var gameObject = (GameObject)target;
            Engine._scene.Remove(gameObject);
            gameObject.transform._parent?._children.Remove(gameObject.transform);
            gameObject._components.ForEach(each => each._destroyed = true);
            foreach (Transform child in gameObject.transform._children.ToArray()) Destroy(child.gameObject);
        }

        /// <summary>
        /// The copy is rebuilt from the JSON read by Resources.Load, not from the object's current
        /// state, unlike Unity's Instantiate, which clones the object as it is.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            GameObject copy = Build(original._prefab, null);
            copy.SetActive(true);
            return copy;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => Engine._scene.Where(each => each.activeInHierarchy).SelectMany(each => each._components).OfType<T>().ToArray();

        private static GameObject Build(JsonElement data, Transform parent)
        {
            var gameObject = new GameObject(data.GetProperty("name").GetString()) { activeSelf = parent != null };
            gameObject.transform.SetParent(parent);
            if (data.TryGetProperty("localScale", out JsonElement scale)) gameObject.transform.localScale = new Vector3(scale[0].GetSingle(), scale[1].GetSingle(), 1);
            if (data.TryGetProperty("children", out JsonElement children))
            {
                foreach (JsonElement child in children.EnumerateArray()) Build(child, gameObject.transform);
            }
            if (!data.TryGetProperty("components", out JsonElement components)) return gameObject;
            foreach (JsonProperty component in components.EnumerateObject())
            {
                Component added = gameObject.AddComponent(AppDomain.CurrentDomain.GetAssemblies().Select(each => each.GetType(component.Name)).First(type => type != null));
                foreach (JsonProperty field in component.Value.EnumerateObject())
                {
                    Engine.SetField(added, field.Name, Value(gameObject.transform, Engine.Field(added.GetType(), field.Name).FieldType, field.Value));
                }
            }
            return gameObject;
        }

        private static object Value(Transform owner, Type type, JsonElement value)
        {
            if (value.ValueKind == JsonValueKind.Number) return Convert.ChangeType(value.GetDouble(), type);
            if (value.ValueKind != JsonValueKind.String) return value.GetBoolean();
            if (!typeof(Object).IsAssignableFrom(type)) return value.GetString();
            foreach (string part in value.GetString().Split('/')) owner = owner._children.First(child => child.name == part);
            return type == typeof(GameObject) ? owner.gameObject : owner.gameObject.GetComponent(type);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal JsonElement _prefab;

        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)AddComponent(typeof(Transform));
            Engine._scene.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf { get; internal set; } = true;

        internal bool activeInHierarchy => activeSelf && !_destroyed && (!transform._parent || transform._parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            component.name = name;
            _components.Add(component);
            if (component is MonoBehaviour behaviour && activeInHierarchy) behaviour.Wake();
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        internal Component GetComponent(Type type) => _components.FirstOrDefault(type.IsInstanceOfType);

        public void SetActive(bool value)
        {
            activeSelf = value;
            if (!activeInHierarchy) return;
            // Activation only sends Awake, once per behaviour; OnEnable and OnDisable are never
            // sent here, unlike Unity.
            foreach (MonoBehaviour behaviour in _components.OfType<MonoBehaviour>().ToArray()) behaviour.Wake();
            foreach (Transform child in transform._children.ToArray()) child.gameObject.SetActive(child.gameObject.activeSelf);
        }

        /// <summary>
        /// Calls the method, private ones too, on each MonoBehaviour here: so the host fires a clip's
        /// animation events.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            // A method that no behaviour has is silently skipped here, while Unity's SendMessage
            // by default requires a receiver and logs an error.
            foreach (MonoBehaviour behaviour in _components.OfType<MonoBehaviour>().ToArray()) behaviour.Message(methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Vector3 position
        {
            // World position adds only the parents' positions; parent scale and rotation are
            // ignored, unlike Unity.
            get => _parent ? _parent.position + localPosition : localPosition;
            set => localPosition = _parent ? value - _parent.position : value;
        }

        public void SetParent(Transform parent)
        {
            Vector3 world = position;
            _parent?._children.Remove(this);
            _parent = parent;
            parent?._children.Add(this);
            position = world;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool _awoken;
        internal bool _started;

        /// <summary>
        /// This returns nothing, where Unity's StartCoroutine returns a Coroutine; the first step
        /// still runs at once, as in Unity.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Run(new Engine.Routine { _owner = this, _steps = routine });

        public void StopAllCoroutines() => Engine._routines.RemoveAll(routine => routine._owner == this && routine._steps != null);

        public void Invoke(string methodName, float time) => Engine._routines.Add(new Engine.Routine { _owner = this, _method = methodName, _time = Engine._now + time, _frame = Time.frameCount });

        public static void print(object message) => Debug.Log(message);

        internal void Wake()
        {
            if (_awoken) return;
            _awoken = true;
            Message("Awake");
        }

        internal void Message(string methodName, object value = null)
        {
            MethodInfo method = Engine.Member(GetType(), type => type.GetMethod(methodName, Engine.Declared));
            method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : new[] { value }, null);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            var prefab = new GameObject(path) { _prefab = JsonDocument.Parse(File.ReadAllText(file)).RootElement };
            Engine._scene.Remove(prefab);
            return prefab as T;
        }
    }

    /// <summary>
    /// The host's side: the frame loop, an empty scene, and the Inspector's serialized fields.
    /// </summary>
    public static class Engine
    {
        internal const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        internal static readonly List<GameObject> _scene = new List<GameObject>();
        internal static readonly List<Routine> _routines = new List<Routine>();
        internal static float _now;
        private static HashSet<(Collider2D, Collider2D)> _touching = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>
        /// A coroutine, or with no steps an Invoke, due once its time has come in a later frame.
        /// </summary>
        internal class Routine
        {
            internal MonoBehaviour _owner;
            internal IEnumerator _steps;
            internal string _method;
            internal float _time;
            internal int _frame;
        }

        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.frameCount++;
            _now += deltaTime;
            MonoBehaviour[] behaviours = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (MonoBehaviour behaviour in behaviours.Where(each => each && !each._started))
            {
                behaviour._started = true;
                behaviour.Message("Start");
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(each => each)) behaviour.Message("Update");
            foreach (Routine routine in _routines.ToArray())
            {
                if (routine._frame == Time.frameCount || routine._time > _now || !_routines.Remove(routine) || !routine._owner) continue;
                if (routine._steps == null) routine._owner.Message(routine._method);
                else Run(routine);
            }
            Contacts();
        }

        public static void Reset()
        {
            _scene.Clear();
            _routines.Clear();
            _touching.Clear();
            _now = Time.deltaTime = Time.frameCount = 0;
        }

        public static void SetField(object target, string name, object value) => Field(target.GetType(), name).SetValue(target, value);

        /// <summary>
        /// Adds a component with its serialized fields set, as a scene holds it.
        /// </summary>
        public static T AddComponent<T>(GameObject gameObject, params (string name, object value)[] fields) where T : Component
        {
            T component = gameObject.AddComponent<T>();
            foreach ((string name, object value) in fields) SetField(component, name, value);
            return component;
        }

        internal static FieldInfo Field(Type type, string name) => Member(type, each => each.GetField(name, Declared));

        internal static T Member<T>(Type type, Func<Type, T> find) where T : class
        {
            for (; type != null; type = type.BaseType)
            {
                if (find(type) is T member) return member;
            }
            return null;
        }

        internal static void Run(Routine routine)
        {
            if (!routine._steps.MoveNext()) return;
            routine._time = _now + ((routine._steps.Current as WaitForSeconds)?._seconds ?? 0);
            routine._frame = Time.frameCount;
            _routines.Add(routine);
        }

        private static void Contacts()
        {
            Collider2D[] colliders = Object.FindObjectsOfType<Collider2D>().Where(each => each.enabled).ToArray();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            foreach (Collider2D first in colliders)
            {
                foreach (Collider2D second in colliders.SkipWhile(each => each != first).Skip(1))
                {
                    // Only the Enter messages are sent, never Stay or Exit, and colliders touch
                    // with no Rigidbody2D, which Unity requires for contacts; the Collision2D
                    // passed carries no data.
                    if (first.gameObject == second.gameObject || !first.Overlaps(second) || !touching.Add((first, second)) || _touching.Contains((first, second))) continue;
                    bool trigger = first.isTrigger || second.isTrigger;
                    first.gameObject.SendMessage(trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", trigger ? second : new Collision2D());
                    second.gameObject.SendMessage(trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", trigger ? first : new Collision2D());
                }
            }
            _touching = touching;
        }
    }
}
