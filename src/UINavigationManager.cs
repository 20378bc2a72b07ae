/*
 * Provides keyboard navigation for Unity UI. Tab moves the EventSystem selection to a neighbouring
 * Selectable, or to a default one when nothing is selected. Return passes the current selection to
 * each InputSubmitPair in the list. UIPanel components register themselves here and set
 * CurrentUIPanel when enabled, which decides which default Tab falls back to. Instance is set in
 * Awake and cleared in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UINavigationManager : MonoBehaviour
{
    /// <summary>
    /// Used as the fallback only while no panel is current, and selected once at startup in Awake.
    /// </summary>
    [SerializeField] private Selectable _sceneDefaultSelectable;
    [SerializeField] private List<UIPanel> _listOfUIPanels;
    /// <summary>
    /// UIPanel sets this when it is enabled and clears it when that same panel is disabled; null
    /// means the scene default applies.
    /// </summary>
    [SerializeField] private UIPanel _currentUIPanel;

    [SerializeField] private List<InputSubmitPair> _listOfInputSubmitPairs;

    /// <summary>
    /// UIPanel.Awake adds itself to ListOfUIPanels through this, so this Awake has to run before
    /// any panel's Awake or that call finds null.
    /// </summary>
    public static UINavigationManager Instance { get; private set; }

    /// <summary>
    /// Refreshed from the EventSystem every frame before Tab and Return are handled.
    /// </summary>
    protected GameObject _currentlySelected;
    
    public List<UIPanel> ListOfUIPanels
    {
        get { return _listOfUIPanels; }
        set { _listOfUIPanels = value; }
    }

    public UIPanel CurrentUIPanel
    {
        get { return _currentUIPanel; }
        set { _currentUIPanel = value; }
    }

    private Selectable GetCurrentPanelDefaultSelectable()
    {
        return _currentUIPanel != null ? _currentUIPanel.DefaultSelectable : _sceneDefaultSelectable;
    }

    private void Awake()
    {
        Instance = this;

        if (_sceneDefaultSelectable != null)
        {
            EventSystem.current.SetSelectedGameObject(_sceneDefaultSelectable.gameObject);
            _sceneDefaultSelectable.Select();
        }
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    private void Update()
    {
        _currentlySelected = EventSystem.current.currentSelectedGameObject;

        if (Input.GetKeyDown(KeyCode.Tab))
        {
            SelectNextItem();
        }

        // Return is checked after Tab, and SelectNextItem writes the new selection into
        // _currentlySelected, so if both keys go down in one frame the pairs receive the newly
        // selected object.
        if(Input.GetKeyDown(KeyCode.Return))
        {
            foreach (InputSubmitPair inputSubmitPair in _listOfInputSubmitPairs)
            {
                inputSubmitPair.OnUpdateReturnDown(_currentlySelected);
            }
        }
    }

    protected void SelectNextItem()
    {
        if (EventSystem.current != null)
        {
            _currentlySelected = EventSystem.current.currentSelectedGameObject;
            // Kept so that the check at the end reacts only when the selection actually moved.
            GameObject previouslySelected = _currentlySelected;

            // With nothing selected, Tab only selects the default and does not advance past it.
            if (_currentlySelected == null)
            {
                Selectable defaultSelectable = GetCurrentPanelDefaultSelectable();
                if (defaultSelectable != null)
                {
                    _currentlySelected = defaultSelectable.gameObject;
                    EventSystem.current.SetSelectedGameObject(_currentlySelected);
                }
            }
            else if (_currentlySelected != null)
            {
                // An object without a Selectable leaves the selection where it is.
                Selectable currentSelectable = _currentlySelected.GetComponent<Selectable>();

                if (currentSelectable != null)
                {
                    // Tab tries down, right, up, then left, and takes the first neighbour that
                    // exists; up and left go on to the top or left end, so that Tab past the end
                    // of a column or row starts it again. With none, the selection stays.
                    var selectOnDown = currentSelectable.FindSelectableOnDown();
                    var selectOnRight = currentSelectable.FindSelectableOnRight();
                    var selectOnUp = currentSelectable.FindSelectableOnUp();
                    var selectOnLeft = currentSelectable.FindSelectableOnLeft();

                    if (selectOnDown != null)
                    {
                        selectOnDown.Select();
                    }
                    else if (selectOnRight != null)
                    {
                        selectOnRight.Select();
                    }
                    else if (selectOnUp != null)
                    {
                        // For example, in a column A, B, C with C selected and no neighbour below
                        // or to the right, this walks C to B to A and selects A.
                        while (selectOnUp.FindSelectableOnUp() != null)
                        {
                            selectOnUp = selectOnUp.FindSelectableOnUp();
                        }
                        selectOnUp.Select();
                    }
                    else if (selectOnLeft != null)
                    {
                        while (selectOnLeft.FindSelectableOnLeft() != null)
                        {
                            selectOnLeft = selectOnLeft.FindSelectableOnLeft();
                        }
                        selectOnLeft.Select();
                    }

                    // Read back from the EventSystem, because Select() changes the selection there
                    // rather than in this field.
                    _currentlySelected = EventSystem.current.currentSelectedGameObject;
                }
            }

            if (_currentlySelected != null && _currentlySelected != previouslySelected)
            {
                // Inactive or non-interactable targets are skipped by recursing from the new
                // selection; a selection that did not move ends it. The selected object must
                // carry a Selectable.
                if (!_currentlySelected.activeInHierarchy || !_currentlySelected.GetComponent<Selectable>().IsInteractable())
                {
                    SelectNextItem();
                }
            }
        }
    }
}
