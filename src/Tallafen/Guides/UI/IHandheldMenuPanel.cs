namespace Tallafen.Guides.UI
{
    /// <summary>
    /// A panel of a handheld menu, opened by its button.
    /// </summary>
    public interface IHandheldMenuPanel
    {
        HandheldMenuPanelButton HandheldMenuPanelButton { get; }

        void SetPanelActiveState(bool active);
    }
}
