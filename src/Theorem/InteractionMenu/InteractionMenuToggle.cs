using UnityEngine;
using UnityEngine.UI;
using XR.UI;

namespace Theorem.InteractionMenu
{
    /// <summary>
    /// An on/off control on the interaction menu, linked to its UI toggle.
    /// </summary>
    public class InteractionMenuToggle : InteractionMenuSelectable, ITSToggle
    {
        [SerializeField] private Toggle _linkedToggle;

        private bool _canIgnoreResetRequests;
        private string _interactionToggleGroupKey;

        public Toggle LinkedToggle => _linkedToggle;

        /// <summary>
        /// A toggle that can ignore reset requests keeps its state when the menu is reset.
        /// </summary>
        public void SetCanIgnoreResetRequests(bool canIgnoreResetRequests) => _canIgnoreResetRequests = canIgnoreResetRequests;

        /// <summary>
        /// Sets the linked toggle, which tells its listeners of a change.
        /// </summary>
        public void SetToggleState(bool isOn) => _linkedToggle.isOn = isOn;

        /// <summary>
        /// Joins the toggle to an interaction group: turned on, it turns the group's others off.
        /// </summary>
        public void SetInteractionToggleGroupKey(string key)
        {
            if (_interactionToggleGroupKey == null)
            {
                _linkedToggle.onValueChanged.AddListener(isOn =>
                {
                    if (isOn)
                    {
                        InteractionMenuManager.Instance.InteractionToggleTurnedOn(_interactionToggleGroupKey, this);
                    }
                });
            }
            _interactionToggleGroupKey = key;
        }
    }
}
