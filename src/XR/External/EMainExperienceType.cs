namespace XR.External
{
    /// <summary>
    /// The experience a session runs on its model; "no experience" goes by two names.
    /// </summary>
    public enum EMainExperienceType
    {
        None,
        NoExperience = None,
        Visualization,
        Snapshots,
        Layout
    }
}
