namespace XR.ProductionLayout
{
    /// <summary>
    /// Helpers of the layout's behaviours.
    /// </summary>
    public static class LayoutHelpers
    {
        /// <summary>
        /// Whether the component is locked; gives its layout data (null for scenery).
        /// </summary>
        public static bool DetermineComponentLockedStatus(ComponentInstance instance, ComponentManager componentManager, out LayoutComponent layoutData)
        {
            layoutData = componentManager.GetLayoutData(instance.gameObject);
            return layoutData != null && layoutData.Type == ComponentType.Locked;
        }
    }
}
