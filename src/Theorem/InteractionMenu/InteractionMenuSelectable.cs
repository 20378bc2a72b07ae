using UnityEngine;

namespace Theorem.InteractionMenu
{
    /// <summary>
    /// A control on the interaction menu, with the tooltip it shows.
    /// </summary>
    public class InteractionMenuSelectable : MonoBehaviour
    {
        [SerializeField] private string _tooltipName;
        [SerializeField] private string _tooltipDescription;

        public string TooltipName => _tooltipName;

        public string TooltipDescription => _tooltipDescription;
    }
}
