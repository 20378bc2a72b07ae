namespace Theorem.Collaboration
{
    /// <summary>
    /// The layout's actions that users share.
    /// </summary>
    public enum LayoutAction
    {
        AddPointCloud,
        RemovePointCloud,
        PoseChange
    }
}
