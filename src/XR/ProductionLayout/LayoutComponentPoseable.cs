using System;

namespace XR.ProductionLayout
{
    /// <summary>
    /// A layout component that a character stands for, with the index of its pose as text.
    /// </summary>
    [Serializable]
    public class LayoutComponentPoseable : LayoutComponent
    {
        public string Pose { get; set; } = "0";
    }
}
