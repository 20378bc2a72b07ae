/// <summary>
/// A panel that a PanelTab switches on; it links back to its tab.
/// </summary>
public interface ITabbedPanel
{
    string PanelName { get; }

    PanelTab RespectiveTab { get; }

    void SetPanelActiveState(bool active);

    void SetRespectiveTab(PanelTab tab);
}
