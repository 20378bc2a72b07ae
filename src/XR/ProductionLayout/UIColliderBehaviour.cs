/*
 * Declares the UI collider behaviour type, adding no members to its base class.
 */
using XR.General;

namespace XR.ProductionLayout
{
    public class UIColliderBehaviour : BaseUIColliderBehaviour
    {
    }
}
