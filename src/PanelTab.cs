using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Monobehaviour for spawned panel tabs within the machine panel scroll rect
/// </summary>
[RequireComponent(typeof(ButtonBehaviour))]
public class PanelTab : MonoBehaviour
{

    /// <summary>
    /// Only the first ITabbedPanel component on this object is used, and Awake fails when there is
    /// none.
    /// </summary>
    [Tooltip("This must contain a script that implements the interface ISideBarPanel")]
    [SerializeField] private GameObject _iSideBarPanelObject;

    [SerializeField] private Image _bgImage;
    [SerializeField] private Color _selectedColor;
    [SerializeField] private Color _defaultColor;
    private TabbedPanelManager _sideBarManager;
    private ButtonBehaviour _buttonBehaviour;
    private ITabbedPanel _panelRepresented;
    /// <summary>
    /// Set in Awake. The manager reads it in its own Start, which runs after every Awake.
    /// </summary>
    public ITabbedPanel PanelRepresented
    {
        get { return _panelRepresented; }
    }
    public bool IsVisible
    {
        get { return gameObject.activeSelf; }
    }
    public bool IsEnabled
    {
        get { return _buttonBehaviour.interactable; }
    }

    /// <summary>
    /// Call to select the tab, updating colour and switching off previous panel
    /// </summary>
    public void SelectTab()
    {
        // Goes through the manager so that every tab's colour and every panel's active state
        // change together.
        _sideBarManager.TabSelected(this, _panelRepresented);
    }

    public void SetTabEnabled(bool enabled)
    {
        _buttonBehaviour.interactable = enabled;
    }
    
    /// <summary>
    /// Update the BG colour dependant upon whether it is the highlighted tab or not
    /// </summary>
    public void TabSelected(PanelTab tab)
    {
        // Each tab compares itself with the selected one, so exactly one tab takes the selected
        // colour.
        _bgImage.color = (tab == this) ? _selectedColor : _defaultColor;
    }
    
    public void SetTabVisible(bool isVisible) => gameObject.SetActive(isVisible);

    private void Awake()
    {
        // The tab must sit under a TabbedPanelManager. Without one, SelectTab throws.
        _sideBarManager = GetComponentInParent<TabbedPanelManager>();
        _buttonBehaviour = GetComponent<ButtonBehaviour>();
        _panelRepresented = _iSideBarPanelObject.GetComponents<ITabbedPanel>()[0];
        // Links the panel back to this tab, which lets the manager later read the panel's
        // RespectiveTab as the active tab.
        _panelRepresented.SetRespectiveTab(this);
    }

}
