using UnityEngine;

namespace XR.Utility
{
    /// <summary>
    /// GameObject helpers for showing and hiding panels.
    /// </summary>
    public static class GameObjectExtensions
    {
        /// <summary>
        /// Activates the object and every object above it, so that it shows.
        /// </summary>
        public static void EnsureActive(this GameObject gameObject)
        {
            for (Transform node = gameObject.transform; node != null; node = node.parent)
            {
                node.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Deactivates the object, and each object above it that then holds nothing active.
        /// </summary>
        public static void DeactivateParentHierarchy(this GameObject gameObject)
        {
            gameObject.SetActive(false);
            for (Transform parent = gameObject.transform.parent; parent != null && !HasActiveChild(parent); parent = parent.parent)
            {
                parent.gameObject.SetActive(false);
            }
        }

        private static bool HasActiveChild(Transform parent)
        {
            foreach (Transform child in parent)
            {
                if (child.gameObject.activeSelf)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
