/*
 * SetCurrentWorldScene marks loading and starts a coroutine. The coroutine unloads the previous
 * world scene when it differs, loads the new one additively unless it is already loaded, then
 * joins the bounds of every collider under its roots and passes them to desktop navigation.
 * IsLoadingScene stays true until this finishes. IsError is set when the scene has no collider,
 * and the navigation bounds are then left as they were. Start loads the last world scene that the
 * manager reports.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace XR.General
{
    /// <summary>
    /// Loads the world scene beside the viewer and lets the player move within it: the navigation
    /// bounds are the box around the world scene's colliders. A world scene with none is an error.
    /// </summary>
    public class WorldSceneViewModel : MonoBehaviour
    {
        private string _currentWorldScene;

        public bool IsLoadingScene { get; private set; }

        public bool IsError { get; private set; }

        public void SetCurrentWorldScene(string worldScene)
        {
            IsLoadingScene = true;
            StartCoroutine(LoadWorldScene(worldScene));
        }

        private IEnumerator LoadWorldScene(string worldScene)
        {
            if (!string.IsNullOrEmpty(_currentWorldScene) && _currentWorldScene != worldScene)
            {
                yield return SceneManager.UnloadSceneAsync(_currentWorldScene);
            }
            Scene scene = SceneManager.GetSceneByName(worldScene);
            if (!scene.isLoaded)
            {
                yield return SceneManager.LoadSceneAsync(worldScene, LoadSceneMode.Additive);
                scene = SceneManager.GetSceneByName(worldScene);
            }
            _currentWorldScene = worldScene;

            Bounds? worldBounds = null;
            foreach (GameObject root in scene.GetRootGameObjects())
            {
                foreach (Collider collider in root.GetComponentsInChildren<Collider>())
                {
                    // The first collider seeds the box with its own bounds, and later ones grow
                    // it; colliders spanning x 0 to 2 and 5 to 6 give a box from 0 to 6.
                    Bounds bounds = worldBounds ?? collider.bounds;
                    bounds.Encapsulate(collider.bounds);
                    worldBounds = bounds;
                }
            }
            IsError = worldBounds == null;
            if (worldBounds != null)
            {
                NavigationBehaviourDesktop.Instance.SetNavigationBounds(worldBounds.Value);
            }
            IsLoadingScene = false;
        }

        private void Start()
        {
            SetCurrentWorldScene(WorldSceneManager.Instance.GetLastLoadedWorldScene());
        }
    }
}
