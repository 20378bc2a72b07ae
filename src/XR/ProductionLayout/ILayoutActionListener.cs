namespace XR.ProductionLayout
{
    /// <summary>
    /// Takes the layout changes that the session shares with the other users.
    /// </summary>
    public interface ILayoutActionListener
    {
        void PoseablePoseChange(int instanceId, int poseIndex);
    }
}
