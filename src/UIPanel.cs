/*
 * Registers itself with UINavigationManager in Awake. When enabled, it becomes the current panel
 * and selects SelectOnOpen. When disabled, it gives up being the current panel if it still is, and
 * selects SelectOnClose when one is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[System.Serializable]
public class UIPanel : MonoBehaviour
{
    [SerializeField] private Selectable SelectOnOpen;
    [SerializeField] private Selectable SelectOnClose;

    public Selectable DefaultSelectable
    {
        get { return SelectOnOpen; }
    }

    public void OnPanelOpened()
    {
        UINavigationManager.Instance.CurrentUIPanel = this;
        // Unlike SelectOnClose, SelectOnOpen is used without a null check, so it needs to be
        // assigned.
        EventSystem.current.SetSelectedGameObject(SelectOnOpen.gameObject);
    }

    public void OnPanelClosed()
    {
        // The equality check stops a panel from clearing a newer panel that opened after it.
        if (UINavigationManager.Instance != null && UINavigationManager.Instance.CurrentUIPanel == this)
        {
            UINavigationManager.Instance.CurrentUIPanel = null;
        }

        if (EventSystem.current != null && SelectOnClose != null)
        {
            // SelectOnClose may lie outside this panel, and may be gone already when a scene
            // unloads.
            EventSystem.current.SetSelectedGameObject(SelectOnClose.gameObject);
        }
    }

    private void Awake()
    {
        // Relies on UINavigationManager.Instance already being set when this runs.
        UINavigationManager.Instance.ListOfUIPanels.Add(this);
    }

    private void OnEnable()
    {
        OnPanelOpened();
    }

    private void OnDisable()
    {
        OnPanelClosed();
    }
}
