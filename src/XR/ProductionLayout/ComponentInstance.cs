using UnityEngine;
using XR.General;
using TMPro;

namespace XR.ProductionLayout
{
    /// <summary>
    /// Concrete component type for this layout tool.
    /// </summary>
    public class ComponentInstance : BaseComponentInstance
    {
    }
}
