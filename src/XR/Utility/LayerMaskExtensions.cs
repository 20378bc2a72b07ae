using UnityEngine;

namespace XR.Utility
{
    /// <summary>
    /// Layer mask helpers.
    /// </summary>
    public static class LayerMaskExtensions
    {
        public static bool ContainsLayer(this LayerMask mask, int layer) => (mask & (1 << layer)) != 0;
    }
}
