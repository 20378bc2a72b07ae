// Stand-in for the Unity player loop, and the small host interface that the example and the tests
// drive it through: building scenes, running frames, input, pointer clicks and the log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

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
        private static readonly Dictionary<string, Action> _sceneBuilders = new Dictionary<string, Action>();
        private static readonly Dictionary<int, string> _scenes = new Dictionary<int, string>();
        private static readonly List<Action> _sceneOperations = new List<Action>();
        private static int _buildDepth;
        private static int _frameCount;
        private static int _lastScene;
        private static int _activeScene;
        private static int _buildingScene;
        private static System.Threading.Thread _mainThread = System.Threading.Thread.CurrentThread;

        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();

        /// <summary>
        /// Every line the program logged, in order.
        /// </summary>
        public static List<string> Log { get; } = new List<string>();

        /// <summary>
        /// The sounds played, a line each: the clip's name and where it was played.
        /// </summary>
        public static List<string> PlayedClips { get; } = new List<string>();

        /// <summary>
        /// Whether the machine has a microphone (it has one unless the host takes it away): without
        /// one, Microphone has no device and the screen recorder does not start.
        /// </summary>
        public static bool HasMicrophone { get; set; } = true;

        /// <summary>
        /// Destroys every object, as closing the player would, clears the log and input, and gives
        /// back the microphone (stopping its recording and the screen recorder's).
        /// </summary>
        public static void Reset()
        {
            _mainThread = System.Threading.Thread.CurrentThread;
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
            _sceneBuilders.Clear();
            _scenes.Clear();
            _sceneOperations.Clear();
            Coroutines.Clear();
            _activeScene = 0;
            Time.time = 0f;
            Screen.fullScreen = false;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            EventSystem.current = null;
            Input.Clear();
            Log.Clear();
            PlayedClips.Clear();
            XR.XRSettings.isDeviceActive = false;
            HasMicrophone = true;
            Microphone.Clear();
        }

        /// <summary>
        /// Registers what a scene holds: the builder runs when the scene is loaded by name.
        /// </summary>
        public static void RegisterScene(string name, Action builder) => _sceneBuilders[name] = builder;

        /// <summary>
        /// Loads the first scene at once, as the player does at its start.
        /// </summary>
        public static void LoadScene(string name) => LoadSceneNow(name, LoadSceneMode.Single, new AsyncOperation());

        /// <summary>
        /// The names of the loaded scenes, in the order they were loaded.
        /// </summary>
        public static List<string> LoadedScenes() => new List<string>(_scenes.Values);

        internal static int SceneForNewObjects => _buildingScene != 0 ? _buildingScene : _activeScene;

        internal static string SceneName(int handle) => _scenes.TryGetValue(handle, out string name) ? name : null;

        internal static int SceneHandle(string name)
        {
            foreach (KeyValuePair<int, string> scene in _scenes)
            {
                if (scene.Value == name)
                {
                    return scene.Key;
                }
            }
            return 0;
        }

        internal static AsyncOperation QueueSceneLoad(string name, LoadSceneMode mode)
        {
            AsyncOperation operation = new AsyncOperation();
            _sceneOperations.Add(() => LoadSceneNow(name, mode, operation));
            return operation;
        }

        internal static AsyncOperation QueueSceneUnload(string name)
        {
            AsyncOperation operation = new AsyncOperation();
            _sceneOperations.Add(() =>
            {
                UnloadSceneNow(SceneHandle(name));
                operation.isDone = true;
            });
            return operation;
        }

        private static void LoadSceneNow(string name, LoadSceneMode mode, AsyncOperation operation)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (int handle in new List<int>(_scenes.Keys))
                {
                    UnloadSceneNow(handle);
                }
            }
            int scene = ++_lastScene;
            _scenes[scene] = name;
            if (_activeScene == 0)
            {
                _activeScene = scene;
            }
            _sceneBuilders.TryGetValue(name, out Action builder);
            _buildingScene = scene;
            try
            {
                Build(builder ?? (() => { }));
            }
            finally
            {
                _buildingScene = 0;
            }
            operation.isDone = true;
        }

        private static void UnloadSceneNow(int scene)
        {
            foreach (GameObject root in Roots())
            {
                if (root._scene == scene)
                {
                    DestroyNow(root);
                }
            }
            _scenes.Remove(scene);
            if (_activeScene == scene)
            {
                _activeScene = 0;
                foreach (int handle in _scenes.Keys)
                {
                    _activeScene = handle;
                    break;
                }
            }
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
        /// Names one of the project's own layers (8 to 31), as its settings do.
        /// </summary>
        public static void NameLayer(int layer, string name) => LayerMask._layerNames[layer] = name;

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
        /// Presses a key or named button for one frame and lets it go in the next.
        /// </summary>
        public static void Tap(string name)
        {
            Input.Press(name);
            Frame();
            Input.Release(name);
            Frame();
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
        /// The pointer lets go of an object: the up handlers on it and above it are called.
        /// </summary>
        public static void PointerUp(GameObject target)
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                foreach (IPointerUpHandler handler in t.gameObject.GetComponents<IPointerUpHandler>())
                {
                    Call(() => handler.OnPointerUp(new PointerEventData(EventSystem.current)));
                }
            }
        }

        /// <summary>
        /// The pointer enters an object: it leaves the one it was over, and the enter handlers on
        /// the object and above it are called.
        /// </summary>
        public static void Enter(GameObject target)
        {
            if (EventSystem.current._pointerOver != null)
            {
                Exit(EventSystem.current._pointerOver);
            }
            EventSystem.current._pointerOver = target;
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                foreach (IPointerEnterHandler handler in t.gameObject.GetComponents<IPointerEnterHandler>())
                {
                    Call(() => handler.OnPointerEnter(new PointerEventData(EventSystem.current)));
                }
            }
        }

        /// <summary>
        /// The pointer leaves an object: the exit handlers on it and above it are called.
        /// </summary>
        public static void Exit(GameObject target)
        {
            if (EventSystem.current._pointerOver == target)
            {
                EventSystem.current._pointerOver = null;
            }
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                foreach (IPointerExitHandler handler in t.gameObject.GetComponents<IPointerExitHandler>())
                {
                    Call(() => handler.OnPointerExit(new PointerEventData(EventSystem.current)));
                }
            }
        }

        /// <summary>
        /// Sets an input axis ("Move Vertical", "Mouse X", ...) until it is set again.
        /// </summary>
        public static void SetAxis(string name, float value) => Input.SetAxis(name, value);

        /// <summary>
        /// Moves the mouse to a screen position in pixels from the bottom left.
        /// </summary>
        public static void SetMouse(float x, float y) => Input.mousePosition = new Vector3(x, y, 0f);

        /// <summary>
        /// Turns the mouse wheel for the next frame.
        /// </summary>
        public static void Scroll(float y) => Input.Scroll(y);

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
        /// Runs one frame: Start where due, Update, LateUpdate, the playing videos, then the
        /// destructions asked for.
        /// </summary>
        public static void Frame()
        {
            _frameCount++;
            Time.time += Time.deltaTime;
            Input.BeginFrame();
            foreach (Action operation in _sceneOperations.ToArray())
            {
                _sceneOperations.Remove(operation);
                operation();
            }
            foreach (MonoBehaviour behaviour in _behaviours.ToArray())
            {
                if (behaviour._onEnabled && !behaviour._started)
                {
                    behaviour._started = true;
                    Send(behaviour, "Start");
                }
            }
            SendToEnabled("FixedUpdate");
            SendToEnabled("Update");
            ResumeCoroutines(false);
            SendToEnabled("LateUpdate");
            Video.VideoPlayer.AdvancePlaying();
            ResumeCoroutines(true);
            // What an OnDestroy asks to destroy goes in the same pass.
            while (_toDestroy.Count > 0)
            {
                Object obj = _toDestroy[0];
                _toDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
            Coroutines.RemoveAll(coroutine => coroutine._done);
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine coroutine in Coroutines.ToArray())
            {
                bool ready = coroutine._waitingFor switch
                {
                    WaitForEndOfFrame _ => endOfFrame,
                    Coroutine other => other._done,
                    AsyncOperation operation => operation.isDone,
                    _ => !endOfFrame && coroutine._frame < _frameCount
                };
                if (!coroutine._done && ready)
                {
                    Step(coroutine);
                }
            }
        }

        /// <summary>
        /// Runs a coroutine on until it waits again or ends; nested routines run in place. It ends
        /// with its object, or on an exception, which is logged.
        /// </summary>
        internal static void Step(Coroutine coroutine)
        {
            while (!coroutine._done)
            {
                if (!coroutine._owner || !coroutine._owner.gameObject.activeInHierarchy)
                {
                    coroutine._done = true;
                    return;
                }
                IEnumerator routine = coroutine._stack.Peek();
                bool moved = false;
                coroutine._done = true;
                Call(() =>
                {
                    moved = routine.MoveNext();
                    coroutine._done = false;
                });
                if (coroutine._done)
                {
                    return;
                }
                if (!moved)
                {
                    coroutine._stack.Pop();
                    coroutine._done = coroutine._stack.Count == 0;
                }
                else if (routine.Current is IEnumerator nested)
                {
                    coroutine._stack.Push(nested);
                }
                else
                {
                    coroutine._waitingFor = routine.Current;
                    coroutine._frame = _frameCount;
                    return;
                }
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

        /// <summary>
        /// Engine objects are made on the main thread only, as the engine requires.
        /// </summary>
        internal static void CheckMainThread()
        {
            if (System.Threading.Thread.CurrentThread != _mainThread)
            {
                throw new InvalidOperationException("Engine objects can only be made on the main thread.");
            }
        }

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
                    if (behaviour._onEnabled)
                    {
                        behaviour._onEnabled = false;
                        Send(behaviour, "OnDisable");
                    }
                    DestroyBehaviour(behaviour);
                }
                component._destroyed = true;
                component._gameObject._components.Remove(component);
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
            if (method != null && method.ReturnType == typeof(IEnumerator))
            {
                // A Start that yields runs as a coroutine, as the engine runs it.
                Call(() => behaviour.StartCoroutine((IEnumerator)method.Invoke(behaviour, null)));
            }
            else if (method != null)
            {
                Call(() => method.Invoke(behaviour, null));
            }
        }
    }
}
