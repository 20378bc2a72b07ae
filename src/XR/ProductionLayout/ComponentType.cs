namespace XR.ProductionLayout
{
    /// <summary>
    /// Whether a layout component can be moved, or is locked where the layout puts it.
    /// </summary>
    public enum ComponentType
    {
        Movable,
        Locked
    }
}
