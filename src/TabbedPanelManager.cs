using TMPro;
using UnityEngine;


/// <summary>
/// Controls the tabs and underling panel objects that are used in the tabbed panel
/// in the multiuser menu panel
/// </summary>
public class TabbedPanelManager : MonoBehaviour
{
    [SerializeField] private PanelTab _defaultTabToShowOnStart;
    [SerializeField] private TextMeshProUGUI _header;
    protected ITabbedPanel[] _panels;
    protected PanelTab[] _tabs;
    protected PanelTab _activeTab;

    /// <summary>
    /// Invokes the tab selected function on the active tab (used for forcing refreshes on tabs when menu is opened)
    /// </summary>
    public void ShowActiveTab()
    {
        if (_activeTab != null)
        {
            _activeTab.SelectTab();
        }
    }
    
    /// <summary>
    /// Same as being clicked by player
    /// </summary>
    public virtual void TabSelected(PanelTab selectedTab, ITabbedPanel panelToSwitchOn)
    {
        // Depends on _tabs, which is filled in Start. A selection made before this object's Start
        // would hit a null array.
        foreach (PanelTab tab in _tabs)
        {
            tab.TabSelected(selectedTab);
        }
        SwitchOnPanel(panelToSwitchOn);
    }
    
    /// <summary>
    /// Displays the given panel and sets all else to inactive.
    /// </summary>
    public void SwitchOnPanel(ITabbedPanel panelToSwitchOn)
    {
        for (int i = 0; i < _panels.Length; i++)
        {
            _panels[i].SetPanelActiveState(panelToSwitchOn == _panels[i]);
        }
        
        // The active tab comes from the panel's back-link rather than from the clicked tab, so
        // both must refer to each other.
        _activeTab = panelToSwitchOn.RespectiveTab;
        _header.text = panelToSwitchOn.PanelName;
    }
    
    private void Start()
    {
        // Only active children are collected here, so tabs that are inactive when this runs get no
        // panel entry and are never switched off.
        _tabs = GetComponentsInChildren<PanelTab>();
        _panels = new ITabbedPanel[_tabs.Length];

        for (int i = 0; i < _panels.Length; i++)
        {
            _panels[i] = _tabs[i].PanelRepresented;
        }

        // The default tab must be one of the child tabs. Otherwise its panel is not in _panels and
        // every listed panel is turned off.
        _defaultTabToShowOnStart.SelectTab();
    }
}
