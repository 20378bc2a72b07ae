/*
 * Shows and hides a tooltip holding this tip's text, through the pointer tooltip view model taken
 * from the application manager.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using XR.General;

namespace XR.ProductionLayout
{
    public class TextTipBehaviour : BaseTextTipBehaviour
    {
        TooltipViewModel _tooltipVM;

        public override void ShowTip(PointerEventData eventData)
        {
            // The null check fetches the view model if a pointer event arrives before Start has
            // assigned it.
            if (_tooltipVM == null)
            {
                _tooltipVM = ApplicationManager.Instance.PointerTooltip;
            }
            _tooltipVM.ShowTooltip(_text.text);
        }

        public override void HideTip(PointerEventData eventData)
        {
            if (_tooltipVM == null)
            {
                _tooltipVM = ApplicationManager.Instance.PointerTooltip;
            }
            _tooltipVM.HideTooltip();
        }

        private void Start()
        {
            _tooltipVM = ApplicationManager.Instance.PointerTooltip;
        }
    }
}
