using TMPro;
using UnityEngine;
using XR.CADModel;

namespace XR.General
{
    /// <summary>
    /// The pointer's tooltip: the name of what the pointer is on.
    /// </summary>
    public class TooltipViewModel : MonoBehaviour
    {
        [SerializeField] private GameObject _tooltip;
        [SerializeField] private TextMeshProUGUI _text;

        public void ShowTooltipForMNVM(MeshNodeViewModel node) => ShowTooltip(node.InstanceName);

        public void ShowTooltip(string text)
        {
            _text.text = text;
            _tooltip.SetActive(true);
        }

        public void HideTooltip() => _tooltip.SetActive(false);
    }
}
