namespace XR.General
{
    /// <summary>
    /// An object that the gaze manager tells when the pointer ray enters and leaves it.
    /// </summary>
    public interface IGazeEnterExitHandler
    {
        void OnGazeEnter(IGazeRay ray);

        void OnGazeExit(IGazeRay ray);

        string GetName();
    }
}
