/*
 * Declares the grouped component type, adding no members to its base class.
 */
using UnityEngine;

namespace XR.ProductionLayout
{
    public class GroupedComponent : BaseGroupedComponent
    {
    }
}
