/*
 * One text row showing an action label and a key label, with a background that alternates between
 * two greys by row index. The listing panel also uses it, with blank text and a smaller height, as
 * a spacer.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ControlsListingRow : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _actionTextLabel;
    [SerializeField] private TextMeshProUGUI _keyTextLabel;
    [SerializeField] private Image _backgroundColour;

    [SerializeField] private Color _lightGrey;
    [SerializeField] private Color _darkGrey;
    
    public void SetText(string actionText, string keyText)
    {
        _actionTextLabel.text = actionText;
        _keyTextLabel.text = keyText;
    }

    public void SetHeight(int height)
    {
        GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        
    }

    public void SetColour(int rowIndex)
    {
        // Even indices get light grey and all others get dark grey, including negative odd
        // indices, whose remainder is -1.
        if (rowIndex % 2 == 0)
            _backgroundColour.color = _lightGrey;

        else
            _backgroundColour.color = _darkGrey;
    }
}
