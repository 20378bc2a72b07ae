using UnityEngine;

namespace Theorem.GraphicsSettings
{
    /// <summary>
    /// A graphics settings entry with the tooltip it shows.
    /// </summary>
    public class GraphicsSettingsTooltip : MonoBehaviour
    {
        [SerializeField] private string _tooltipName;
        [SerializeField] private string _tooltipDescription;

        public string TooltipName => _tooltipName;

        public string TooltipDescription => _tooltipDescription;
    }
}
