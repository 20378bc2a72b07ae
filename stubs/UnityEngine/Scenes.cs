// Stand-in for the Unity engine's scene management: a scene is loaded by name by running the
// builder that the host registered for it (an empty scene when none is); unloading destroys its
// root objects.
namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Whether a load replaces the loaded scenes or adds to them.
    /// </summary>
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    /// <summary>
    /// A handle to a loaded scene.
    /// </summary>
    public struct Scene
    {
        internal readonly int _handle;

        internal Scene(int handle)
        {
            _handle = handle;
        }

        public string name => EngineHost.SceneName(_handle);

        public bool isLoaded => EngineHost.SceneName(_handle) != null;

        public bool IsValid() => isLoaded;

        public GameObject[] GetRootGameObjects()
        {
            int handle = _handle;
            return EngineHost.Roots().FindAll(root => root._scene == handle).ToArray();
        }
    }

    /// <summary>
    /// Loads and unloads scenes; the work is done at the start of the next frame.
    /// </summary>
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => EngineHost.QueueSceneLoad(sceneName, mode);

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => EngineHost.QueueSceneLoad(sceneName, mode);

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return GetSceneByName(sceneName).isLoaded ? EngineHost.QueueSceneUnload(sceneName) : null;
        }

        public static Scene GetSceneByName(string name) => new Scene(EngineHost.SceneHandle(name));
    }
}
