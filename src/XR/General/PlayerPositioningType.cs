namespace XR.General
{
    /// <summary>
    /// Which point of the player a position means: the camera, the feet or the head.
    /// </summary>
    public enum PlayerPositioningType
    {
        Camera,
        FeetPosition,
        HeadPosition
    }
}
