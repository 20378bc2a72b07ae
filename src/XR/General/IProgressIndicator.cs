namespace XR.General
{
    /// <summary>
    /// Shows the progress of a long task.
    /// </summary>
    public interface IProgressIndicator
    {
        string Message { get; }

        void ShowProgress(string message);

        void ShowProgress(string message, string detail, bool showPercentage);

        void SetProgress(float progress);

        /// <summary>
        /// Sets the progress; a complete task hides the indicator.
        /// </summary>
        void SetProgress(float progress, bool isComplete);
    }
}
