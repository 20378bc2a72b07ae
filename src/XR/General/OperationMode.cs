namespace XR.General
{
    /// <summary>
    /// Whether the application is in a single-user viewer, being configured, or in a
    /// collaborative session.
    /// </summary>
    public enum OperationMode
    {
        Configuration,
        SingleUser,
        Collaborative
    }
}
