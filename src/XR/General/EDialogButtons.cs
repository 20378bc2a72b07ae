namespace XR.General
{
    /// <summary>
    /// The answers a question dialog offers.
    /// </summary>
    public enum EDialogButtons
    {
        YesNo
    }
}
