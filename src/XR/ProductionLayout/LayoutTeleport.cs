using System;

namespace XR.ProductionLayout
{
    /// <summary>
    /// The layout file's teleport settings.
    /// </summary>
    [Serializable]
    public class LayoutTeleport
    {
    }
}
