// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour): plain objects whose messages EngineHost sends as the engine would.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. A destroyed object compares equal to null and converts to false.
    /// </summary>
    public class Object
    {
        private static int _nextId;
        private readonly int _id = ++_nextId;
        private string _name;
        internal bool _destroyed;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object obj) => !IsNull(obj);

        public override bool Equals(object other) => other is Object obj ? this == obj : other == null && IsNull(this);

        public override int GetHashCode() => _id;

        public override string ToString() => name + " (" + GetType().FullName + ")";

        private static bool IsNull(Object obj) => ReferenceEquals(obj, null) || obj._destroyed;

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original is Material material)
            {
                return (T)(Object)new Material(material) { name = material.name + "(Clone)" };
            }
            return (T)Serializer.Instantiate(original, parent);
        }

        /// <summary>
        /// Destroys the object at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj) => EngineHost.Destroy(obj);

        /// <summary>
        /// The live components of a type on active objects of the loaded scenes.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Component => FindObjectsOfType<T>(false);

        /// <summary>
        /// The same, with those on inactive objects when asked for.
        /// </summary>
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Component
        {
            List<T> found = new List<T>();
            EngineHost.Roots().ForEach(root => found.AddRange(root.GetComponentsInChildren<T>(includeInactive)));
            return found.ToArray();
        }
    }

    /// <summary>
    /// A scene object: a transform, a list of components and an active flag.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _isPrefab;
        internal int _scene = EngineHost.SceneForNewObjects;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            EngineHost.CheckMainThread();
            this.name = name;
            bool isRect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            transform = (Transform)Attach(isRect ? typeof(RectTransform) : typeof(Transform));
            EngineHost.Register(this);
            foreach (Type type in components)
            {
                if (type != typeof(RectTransform) && type != typeof(Transform))
                {
                    AddComponent(type);
                }
            }
        }

        public Transform transform { get; }

        public int layer { get; set; }

        public string tag { get; set; } = "Untagged";

        public bool CompareTag(string tag) => this.tag == tag;

        public Scene scene => new Scene(transform.root.gameObject._scene);

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get { return _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf != value)
            {
                _activeSelf = value;
                EngineHost.Refresh(this);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// Adds a component and those it requires; it is awoken at once on an active object, with its
        /// serialized fields filled as the inspector would.
        /// </summary>
        public Component AddComponent(Type type)
        {
            Component component = Attach(type);
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type requiredType in required._types)
                {
                    if (GetComponent(requiredType) == null)
                    {
                        AddComponent(requiredType);
                    }
                }
            }
            Serializer.FillDefaults(component, 0);
            EngineHost.Refresh(this);
            return component;
        }

        internal Component Attach(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component._gameObject = this;
            _components.Add(component);
            EngineHost.Register(component);
            return component;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in _components)
            {
                if (!component._destroyed && type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in _components)
            {
                if (!component._destroyed && component is T found)
                {
                    return found;
                }
            }
            return default;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component component in _components)
            {
                if (!component._destroyed && component is T item)
                {
                    found.Add(item);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        /// <summary>
        /// This object's and its descendants' components, depth first; inactive objects are left out
        /// unless asked for.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>();
            return found.Length > 0 ? found[0] : default;
        }

        private static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy)
            {
                return;
            }
            found.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t._children.ToArray())
            {
                Collect(child, includeInactive, found);
            }
        }
    }

    /// <summary>
    /// Anything attached to a GameObject.
    /// </summary>
    public class Component : Object
    {
        internal GameObject _gameObject;

        /// <summary>
        /// The object it is on; as in the engine, a destroyed component throws when asked for it.
        /// </summary>
        public GameObject gameObject => _destroyed ? throw new System.InvalidOperationException(GetType().Name + " has been destroyed") : _gameObject;

        public Transform transform => _gameObject.transform;

        public override string name
        {
            get { return _gameObject.name; }
            set { _gameObject.name = value; }
        }

        public bool CompareTag(string tag) => _gameObject.CompareTag(tag);

        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();

        public T[] GetComponentsInParent<T>()
        {
            List<T> found = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
            {
                found.AddRange(t.gameObject.GetComponents<T>());
            }
            return found.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();
    }

    /// <summary>
    /// A component that can be switched on and off.
    /// </summary>
    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled != value)
                {
                    m_Enabled = value;
                    EngineHost.Refresh(gameObject);
                }
            }
        }

        public bool isActiveAndEnabled => m_Enabled && !_destroyed && gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Base of every script: EngineHost sends it Awake, OnEnable, Start, Update and the rest by name.
    /// </summary>
    public partial class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _onEnabled;
        internal bool _started;
    }
}
