namespace XR.External
{
    /// <summary>
    /// The kinds of experience a model can be opened with, or that add to its visualisation.
    /// </summary>
    public enum EExperienceType
    {
        Guide,
        Layout,
        Snapshots,
        PanoramicImages,
        ShrinkWrap,
        MaterialConfiguration,
        Animation,
        PMI
    }
}
