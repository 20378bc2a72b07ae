using UnityEngine;

namespace XR.General
{
    /// <summary>
    /// Knows the world scene (the surroundings the models are shown in) that was last loaded.
    /// </summary>
    public class WorldSceneManager : MonoBehaviour
    {
        [SerializeField] private string _lastLoadedWorldScene;

        public static WorldSceneManager Instance { get; private set; }

        public string GetLastLoadedWorldScene() => _lastLoadedWorldScene;

        private void Awake()
        {
            Instance = this;
        }
    }
}
