using UnityEngine;

namespace XR.QuadTree
{
    /// <summary>
    /// A quadtree over the colliders of the objects under it, for the room transitions.
    /// </summary>
    public class QuadTree : MonoBehaviour
    {
        private Collider[] _colliders;

        /// <summary>
        /// Turns the tree's colliders on or off; with checkBounds, only those inside the tree's own
        /// collider's bounds.
        /// </summary>
        public void SetColliderState(bool isEnabled, bool checkBounds)
        {
            _colliders ??= GetComponentsInChildren<Collider>(true);
            Collider own = GetComponent<Collider>();
            foreach (Collider collider in _colliders)
            {
                if (!checkBounds || own == null || own.bounds.Intersects(collider.bounds))
                {
                    collider.enabled = isEnabled;
                }
            }
        }

        /// <summary>
        /// Forgets the colliders found, for the tree to find them again where they now are.
        /// </summary>
        public void ForceReset() => _colliders = null;
    }
}
