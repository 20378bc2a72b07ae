using UnityEngine;

/// <summary>
/// The interaction menu: the gesture and mode controls on the screen.
/// </summary>
public class InteractionMenuManager : MonoBehaviour
{
    [SerializeField] private CanvasGroup _menuCanvasGroup;

    public static InteractionMenuManager Instance { get; private set; }

    /// <summary>
    /// While blocked, none of the menu's controls can be used.
    /// </summary>
    public void SetBlockUIInteractionState(bool blockUIInteraction)
    {
        _menuCanvasGroup.interactable = !blockUIInteraction;
    }

    private void Awake()
    {
        Instance = this;
    }
}
