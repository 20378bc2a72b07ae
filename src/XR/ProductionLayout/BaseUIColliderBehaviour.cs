using UnityEngine;

namespace XR.ProductionLayout
{
    /// <summary>
    /// Base of the colliders that stand for UI in the layout.
    /// </summary>
    public class BaseUIColliderBehaviour : MonoBehaviour
    {
    }
}
