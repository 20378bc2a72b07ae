namespace XR.External
{
    /// <summary>
    /// A model looked up by id: its file, or the error that stopped the lookup.
    /// </summary>
    public class AcquireCADFileResult
    {
        public CADFile CADFile { get; set; }
        public string Error { get; set; }
    }
}
