namespace XR.Visibility
{
    /// <summary>
    /// Takes the parts the presenter hides and shows, for the session to share.
    /// </summary>
    public interface IHideShowActionListener
    {
        void SetInstanceVisibility(bool isVisible, string instanceName);
    }
}
