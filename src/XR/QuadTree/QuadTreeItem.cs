using UnityEngine;

namespace XR.QuadTree
{
    /// <summary>
    /// An object that a quadtree holds: once it has moved, its tree finds its colliders again.
    /// </summary>
    public class QuadTreeItem : MonoBehaviour
    {
        public void ForceReset() => GetComponentInParent<QuadTree>()?.ForceReset();
    }
}
