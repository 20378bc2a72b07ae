using UnityEngine;

namespace XR.General
{
    /// <summary>
    /// Marks the root of a part of the application (a viewer, an experience) that is unloaded as a
    /// whole.
    /// </summary>
    public class KeepLoadedBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Whether reloading the application removes this part.
        /// </summary>
        public bool removeOnReload = true;

        public void Unload() => Destroy(gameObject);
    }
}
