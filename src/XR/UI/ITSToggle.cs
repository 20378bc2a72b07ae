namespace XR.UI
{
    /// <summary>
    /// An on/off control whose state can be set from code.
    /// </summary>
    public interface ITSToggle
    {
        void SetToggleState(bool isOn);
    }
}
