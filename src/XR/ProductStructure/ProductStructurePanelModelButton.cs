/*
 * Provides a model row that highlights its assembly while hovered, sends confirmed outline colours
 * through the panel, and keeps the lock toggle, its sprite, its tooltip and the manipulation box
 * button consistent with the lock state.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace XR.ProductStructure
{
    public class ProductStructurePanelModelButton : BaseProductStructurePanelModelButton, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private TMP_Text _instanceIdText;
        [SerializeField] private Button _button;

        [Header("Lock Toggle")]
        [SerializeField] protected Toggle _lockToggle;
        [SerializeField] private ButtonBehaviour _lockToggleButtonBehaviour;
        [SerializeField] protected TooltipBehaviour _lockToggleTooltip;
        [SerializeField] private Image _lockToggleImage;
        [SerializeField] private Sprite _lockOnImage;
        [SerializeField] private Sprite _lockOffImage;

        [Header("Manipulation Box")]
        [SerializeField] private ButtonBehaviour _manipulationBoxButtonBehaviour;
        [SerializeField] private TooltipBehaviour _manipulationBoxTooltip;

        private const string AVAILABLE_LOCK_TOOLTIP_MESSAGE = "Lock/Unlock the Component";
        private const string UNAVAILABLE_LOCK_TOOLTIP_MESSAGE = "Scenery cannot be locked";

        private const string AVAILABLE_MANIPBOX_TOOLTIP_MESSAGE = "Apply Manipulation Box";
        private const string UNAVAILABLE_MANIPBOX_TOOLTIP_MESSAGE = "Unavailable whilst locked";

        #region Pointer Handlers

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Enter and exit differ only in the first flag.
            Panel.HighlightModelStateChanged(true, Assembly, false);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            Panel.HighlightModelStateChanged(false, Assembly, false);
        }

        #endregion

        public void OnConfirmColourChange(Color colour)
        {
            SetOutlineEffectColour(colour);
            Panel.NetworkColourChanged(Assembly, colour);
        }

        #region BaseProductStructureModelButton

        /// <summary>
        /// Shows a lock that cannot be used: the toggle is cleared and made non-interactive, and
        /// its tooltip says scenery cannot be locked.
        /// </summary>
        protected override void SetLockToggleOff()
        {
            _lockToggle.SetIsOnWithoutNotify(false);
            _lockToggleButtonBehaviour.interactable = false;
            _lockToggleImage.sprite = _lockOffImage;
            _lockToggleTooltip.Description = UNAVAILABLE_LOCK_TOOLTIP_MESSAGE;
        }

        /// <summary>
        /// SetIsOnWithoutNotify reflects the state without invoking the toggle's change listeners.
        /// </summary>
        protected override void SetLockToggle(bool isLocked)
        {
            _lockToggle.SetIsOnWithoutNotify(isLocked);
            _lockToggleButtonBehaviour.interactable = true;
            _lockToggleImage.sprite = isLocked ? _lockOnImage : _lockOffImage;
            _lockToggleTooltip.Description = AVAILABLE_LOCK_TOOLTIP_MESSAGE;

            // The manipulation box is available only while the component is unlocked.
            _manipulationBoxButtonBehaviour.interactable = !isLocked;
            _manipulationBoxTooltip.Description = isLocked ? UNAVAILABLE_MANIPBOX_TOOLTIP_MESSAGE : AVAILABLE_MANIPBOX_TOOLTIP_MESSAGE;
        }

        #endregion
    }
}
