namespace XR.General
{
    /// <summary>
    /// Whether the application is in a single-user viewer or being configured.
    /// </summary>
    public enum OperationMode
    {
        Configuration,
        SingleUser
    }
}
