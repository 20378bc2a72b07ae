namespace XR.ProductionLayout
{
    /// <summary>
    /// What made a layout file.
    /// </summary>
    public enum LayoutSourceType
    {
        UnknownSource,
        XRClientSave,
        ExtractTopLevelUtility
    }
}
