namespace XR.CADLoad
{
    /// <summary>
    /// How a model load ended: an empty error means it succeeded.
    /// </summary>
    public class LoadManagerResult
    {
        public LoadManagerResult(string error)
        {
            Error = error;
        }

        public string Error { get; }

        public bool IsError => !string.IsNullOrEmpty(Error);
    }
}
