using UnityEngine;
using UnityEngine.EventSystems;

namespace Theorem.InteractionMenu
{
    /// <summary>
    /// A control on the interaction menu, with the tooltip it shows while the pointer is on it.
    /// </summary>
    public class InteractionMenuSelectable : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private string _tooltipName;
        [SerializeField] private string _tooltipDescription;

        public string TooltipName => _tooltipName;

        public string TooltipDescription => _tooltipDescription;

        /// <summary>
        /// Whether the pointer on it shows its tooltip.
        /// </summary>
        public bool HasTooltip { get; set; } = true;

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (HasTooltip)
            {
                TooltipManager.Instance.SetNewTooltip(this);
            }
        }

        public void OnPointerExit(PointerEventData eventData) => TooltipManager.Instance.HideTooltip();
    }
}
