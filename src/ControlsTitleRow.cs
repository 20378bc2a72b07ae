/*
 * Shows a controls category heading by writing the given text to its label.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ControlsTitleRow : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _titleLabel;
    
    public void SetText(string titleText) => _titleLabel.text = titleText;
}
