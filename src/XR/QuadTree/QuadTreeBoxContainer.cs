using UnityEngine;

namespace XR.QuadTree
{
    /// <summary>
    /// A box of a quadtree holding items: once its objects have moved, its tree finds its
    /// colliders again.
    /// </summary>
    public class QuadTreeBoxContainer : MonoBehaviour
    {
        public void ForceReset() => GetComponentInParent<QuadTree>()?.ForceReset();
    }
}
