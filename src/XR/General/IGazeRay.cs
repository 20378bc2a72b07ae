namespace XR.General
{
    /// <summary>
    /// The pointer ray that enters and leaves gaze handlers.
    /// </summary>
    public interface IGazeRay
    {
    }
}
