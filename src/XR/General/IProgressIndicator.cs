namespace XR.General
{
    /// <summary>
    /// Shows the progress of a long task.
    /// </summary>
    public interface IProgressIndicator
    {
        void ShowProgress(string message);

        void SetProgress(float progress);

        /// <summary>
        /// Sets the progress; a complete task hides the indicator.
        /// </summary>
        void SetProgress(float progress, bool isComplete);
    }
}
