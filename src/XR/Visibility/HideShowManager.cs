namespace XR.Visibility
{
    /// <summary>
    /// The viewer's hide and show of model components.
    /// </summary>
    public class HideShowManager : BaseHideShowManager
    {
    }
}
