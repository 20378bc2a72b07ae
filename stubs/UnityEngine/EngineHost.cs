// Stand-in for the Unity player loop, and the small host interface that the example and the tests
// drive it through: building scenes, running frames, input, pointer clicks and the log.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// The engine's side of the host: sends the script messages, runs frames of a fixed 1/60 s and
    /// turns the host's input into engine input.
    /// </summary>
    public static class EngineHost
    {
        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<Object> _toDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        private static int _buildDepth;

        /// <summary>
        /// Every line the program logged, in order.
        /// </summary>
        public static List<string> Log { get; } = new List<string>();

        /// <summary>
        /// Destroys every object, as closing the player would, and clears the log and input.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in _objects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            _objects.Clear();
            _behaviours.Clear();
            _toDestroy.Clear();
            Input.Clear();
            Log.Clear();
        }

        /// <summary>
        /// Runs a builder as a scene load would: the objects it makes are awoken and enabled together
        /// once it is done, after their serialized fields are set.
        /// </summary>
        public static void Build(Action builder)
        {
            _buildDepth++;
            try
            {
                builder();
            }
            finally
            {
                _buildDepth--;
            }
            if (_buildDepth == 0)
            {
                foreach (GameObject go in _objects.ToArray())
                {
                    if (go.transform.parent == null)
                    {
                        Refresh(go);
                    }
                }
            }
        }

        /// <summary>
        /// Makes an object an asset that Instantiate copies: its own scripts never run.
        /// </summary>
        public static void MakePrefab(GameObject go) => go._isPrefab = true;

        /// <summary>
        /// The object at a path of names from a root ("Canvas/Controls"), active or not; null when
        /// there is none.
        /// </summary>
        public static GameObject Find(string path)
        {
            string[] names = path.Trim('/').Split('/');
            foreach (GameObject go in _objects)
            {
                if (go.transform.parent == null && !go._destroyed && !go._isPrefab && go.name == names[0])
                {
                    Transform found = go.transform;
                    for (int i = 1; i < names.Length && found != null; i++)
                    {
                        found = FindChild(found, names[i]);
                    }
                    if (found != null)
                    {
                        return found.gameObject;
                    }
                }
            }
            return null;
        }

        private static Transform FindChild(Transform parent, string name)
        {
            foreach (Transform child in parent._children)
            {
                if (child.name == name)
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary>
        /// The scene's root objects, in the order they were made.
        /// </summary>
        public static List<GameObject> Roots()
        {
            return _objects.FindAll(go => go.transform.parent == null && !go._destroyed && !go._isPrefab);
        }

        /// <summary>
        /// Holds a key or named button down from the next frame until it is released.
        /// </summary>
        public static void Press(string name) => Input.Press(name);

        public static void Release(string name) => Input.Release(name);

        /// <summary>
        /// Presses a key or named button for one frame.
        /// </summary>
        public static void Tap(string name)
        {
            Input.Press(name);
            Frame();
            Input.Release(name);
        }

        /// <summary>
        /// A pointer click on an object: the selectable under it (or nothing) becomes the selection,
        /// then the nearest click handler at or above it receives the click.
        /// </summary>
        public static void Click(GameObject target)
        {
            EventSystem eventSystem = EventSystem.current;
            UI.Selectable selectable = target.GetComponentInParent<UI.Selectable>();
            eventSystem.SetSelectedGameObject(selectable != null && selectable.IsInteractable() ? selectable.gameObject : null);
            IPointerClickHandler handler = target.GetComponentInParent<IPointerClickHandler>();
            Call(() => handler?.OnPointerClick(new PointerEventData(eventSystem)));
        }

        /// <summary>
        /// Selects a text field and types text into it.
        /// </summary>
        public static void Type(GameObject field, string text)
        {
            EventSystem.current.SetSelectedGameObject(field);
            TMPro.TMP_InputField input = field.GetComponent<TMPro.TMP_InputField>();
            input.text += text;
        }

        /// <summary>
        /// Runs one frame: Start where due, Update, LateUpdate, then the destructions asked for.
        /// </summary>
        public static void Frame()
        {
            Input.BeginFrame();
            foreach (MonoBehaviour behaviour in _behaviours.ToArray())
            {
                if (behaviour._onEnabled && !behaviour._started)
                {
                    behaviour._started = true;
                    Send(behaviour, "Start");
                }
            }
            SendToEnabled("Update");
            SendToEnabled("LateUpdate");
            foreach (Object obj in _toDestroy.ToArray())
            {
                DestroyNow(obj);
            }
            _toDestroy.Clear();
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Frame();
            }
        }

        private static void SendToEnabled(string message)
        {
            foreach (MonoBehaviour behaviour in _behaviours.ToArray())
            {
                if (behaviour._onEnabled)
                {
                    Send(behaviour, message);
                }
            }
        }

        internal static void Register(GameObject go) => _objects.Add(go);

        internal static void Register(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                _behaviours.Add(behaviour);
            }
        }

        internal static void WriteLog(string level, string message)
        {
            string line = level + ": " + message;
            Log.Add(line);
            Console.WriteLine(line);
        }

        /// <summary>
        /// Runs an engine callback into the program's code; an exception is logged, as the engine does,
        /// and does not stop the frame.
        /// </summary>
        internal static void Call(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
        }

        /// <summary>
        /// Brings the scripts on an object and its children in line with their active and enabled
        /// state: Awake once when first active, then OnEnable or OnDisable.
        /// </summary>
        internal static void Refresh(GameObject go)
        {
            Transform root = go.transform;
            while (root != null && root._parent != null)
            {
                root = root._parent;
            }
            if (_buildDepth > 0 || root == null || root.gameObject._isPrefab)
            {
                return;
            }
            foreach (Component component in go._components.ToArray())
            {
                if (component is MonoBehaviour behaviour && !behaviour._destroyed)
                {
                    if (go.activeInHierarchy && !behaviour._awoken)
                    {
                        behaviour._awoken = true;
                        Send(behaviour, "Awake");
                    }
                    bool shouldBeEnabled = behaviour.isActiveAndEnabled;
                    if (shouldBeEnabled != behaviour._onEnabled)
                    {
                        behaviour._onEnabled = shouldBeEnabled;
                        Send(behaviour, shouldBeEnabled ? "OnEnable" : "OnDisable");
                    }
                }
            }
            foreach (Transform child in go.transform._children.ToArray())
            {
                Refresh(child.gameObject);
            }
        }

        internal static void Destroy(Object obj)
        {
            if (!_toDestroy.Contains(obj))
            {
                _toDestroy.Add(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject go)
            {
                go.SetActive(false);
                DestroyTree(go);
                go.transform._parent?._children.Remove(go.transform);
                go.transform._parent = null;
            }
            else if (obj is Component component)
            {
                if (component is MonoBehaviour behaviour)
                {
                    behaviour._destroyed = true;
                    if (behaviour._onEnabled)
                    {
                        behaviour._onEnabled = false;
                        Send(behaviour, "OnDisable");
                    }
                    DestroyBehaviour(behaviour);
                }
                component._destroyed = true;
                component.gameObject._components.Remove(component);
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform._children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            foreach (Component component in go._components)
            {
                if (component is MonoBehaviour behaviour)
                {
                    DestroyBehaviour(behaviour);
                }
                component._destroyed = true;
            }
            go._destroyed = true;
            _objects.Remove(go);
        }

        private static void DestroyBehaviour(MonoBehaviour behaviour)
        {
            _behaviours.Remove(behaviour);
            if (behaviour._awoken)
            {
                Send(behaviour, "OnDestroy");
            }
        }

        /// <summary>
        /// Calls a message by name, declared (public or not) on the most derived type that has it.
        /// </summary>
        private static void Send(MonoBehaviour behaviour, string message)
        {
            Type type = behaviour.GetType();
            if (!_messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (candidate.Name == message && candidate.GetParameters().Length == 0)
                        {
                            method = candidate;
                        }
                    }
                }
                _messages[(type, message)] = method;
            }
            if (method != null)
            {
                Call(() => method.Invoke(behaviour, null));
            }
        }
    }
}
