using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

/// <summary>
/// Class for handling the hovering event of tooltips in the scene.
/// </summary>
public class TextHoverTooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// The text associated with the tooltip.
    /// </summary>
    [SerializeField] TextMeshProUGUI _textToHover;

    /// <summary>
    /// The tooltip description to display.
    /// </summary>
    [SerializeField][TextArea] string _tooltipOther;

    /// <summary>
    /// Whether to use the linked text as the title of the tooltip or not.
    /// </summary>
    [SerializeField] bool _useLinkedTextAsTitle = true;

    /// <summary>
    /// Fetched on the first pointer event rather than in Awake, so TooltipManager.Instance only has
    /// to exist by the time the pointer arrives.
    /// </summary>
    private TooltipManager _tooltipManager;

    /// <summary>
    /// Callback for when the pointer/ ray cursor has entered the tooltip gameobject.
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerEnter(PointerEventData eventData)
    {
        // get tooltip manager
        if (_tooltipManager == null)
            _tooltipManager = TooltipManager.Instance;

        // display other text if assigned, else use the name/number of the text component
        string trueTitle, trueDesc;
        // The flag swaps the two strings' roles. When true, the linked text is the title and
        // _tooltipOther the description; when false, the reverse.
        trueTitle = _useLinkedTextAsTitle ? _textToHover.text : _tooltipOther;
        trueDesc = _useLinkedTextAsTitle ? _tooltipOther : _textToHover.text;
        // The string overload records no owning TooltipBehaviour for this tooltip.
        _tooltipManager.SetNewTooltip(trueTitle, trueDesc);
    }
    /// <summary>
    /// Callback for when the pointer/ ray cursor has exited the tooltip gameobject.
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerExit(PointerEventData eventData)
    {
        // get tooltip manager
        if (_tooltipManager == null)
            _tooltipManager = TooltipManager.Instance;

        // Hides whatever tooltip is current, even one another element has since set.
        _tooltipManager.HideTooltip();
    }
}
