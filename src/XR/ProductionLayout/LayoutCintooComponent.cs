using System;

namespace XR.ProductionLayout
{
    /// <summary>
    /// The layout file's point cloud component.
    /// </summary>
    [Serializable]
    public class LayoutCintooComponent
    {
    }
}
