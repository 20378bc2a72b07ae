using Theorem.GraphicsSettings;
using Theorem.InteractionMenu;
using UnityEngine;
using UnityEngine.EventSystems;


/// <summary>
/// Class for handling the hovering event of tooltips in the scene, to be used on the interaction menu ring.
/// </summary>
public class TooltipBehaviour : BaseTooltipBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// The title of the tooltip.
    /// </summary>
    [SerializeField] private string _tooltipName;
    /// <summary>
    /// The main text of the tooltip.
    /// </summary>
    [SerializeField][TextArea] private string _tooltipDescription;

    /// <summary>
    /// Reference to the TooltipManager class.
    /// </summary>
    private TooltipManager _tooltipManager;


    #region Properties

    /// <summary>
    /// Read by the manager only through SetNewTooltip(TooltipBehaviour).
    /// </summary>
    public string Name { get { return _tooltipName; } set { _tooltipName = value; } }
    /// <summary>
    /// Overrides the base description and reads and writes the same serialized field as the
    /// inspector.
    /// </summary>
    public override string Description { get { return _tooltipDescription; } set { _tooltipDescription = value; } }

    /// <summary>
    /// Set the tooltip's parameters.
    /// </summary>
    /// <param name="name">The title.</param>
    /// <param name="description">The main text.</param>
    public void SetTooltip(string name, string description = "")
    {
        // Changes made while the tooltip is showing are not displayed, because the manager copies
        // the text only in SetNewTooltip.
        _tooltipName = name;
        _tooltipDescription = description;
    }

    #endregion
    #region UnityEventMethods

    /// <summary>
    /// Callback for when the pointer/ ray cursor has entered the tooltip gameobject.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Initialise the TooltipManager, if it has not been already.
        if (_tooltipManager == null)
            _tooltipManager = TooltipManager.Instance;

        // Passing this instance makes the manager store it as CurrentTooltipBehaviour, which
        // OnDisable compares against.
        _tooltipManager.SetNewTooltip(this);
    }

    /// <summary>
    /// Callback for when the pointer/ ray cursor has exited the tooltip gameobject.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        // Initialise the TooltipManager, if it has not been already.
        if (_tooltipManager == null)
            _tooltipManager = TooltipManager.Instance;

        // Hide the TooltipUI, regardless if the user is actually hovering over this.
        _tooltipManager.HideTooltip();
    }

    /// <summary>
    /// Hide the TooltipUI if this component is disabled.
    /// </summary>
    private void OnDisable()
    {
        // Initialise the TooltipManager, if it has not been already.
        if (_tooltipManager == null)
            _tooltipManager = TooltipManager.Instance;

        // Hide the TooltipUI, only if the current TooltipUI is linked to this script, as the user might have already gone into another tooltip gameobject.
        if (_tooltipManager != null && _tooltipManager.CurrentTooltipBehaviour == this)
        {
            // The null check covers Instance not yet being set, or the manager already being
            // destroyed when objects are torn down.
            _tooltipManager.HideTooltip();
        }
    }
    #endregion
}
