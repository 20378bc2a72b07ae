using UnityEngine;

namespace XR.Utility
{
    /// <summary>
    /// Transform helpers.
    /// </summary>
    public static class TransformExtensions
    {
        /// <summary>
        /// Destroys every child of the transform.
        /// </summary>
        public static void RemoveContents(this Transform transform)
        {
            foreach (Transform child in transform)
            {
                Object.Destroy(child.gameObject);
            }
        }
    }
}
