using UnityEngine;
using UnityEngine.UI;

namespace Theorem.InteractionMenu
{
    /// <summary>
    /// An on/off control on the interaction menu, linked to its UI toggle.
    /// </summary>
    public class InteractionMenuToggle : InteractionMenuSelectable
    {
        [SerializeField] private Toggle _linkedToggle;

        private bool _canIgnoreResetRequests;

        public Toggle LinkedToggle => _linkedToggle;

        /// <summary>
        /// A toggle that can ignore reset requests keeps its state when the menu is reset.
        /// </summary>
        public void SetCanIgnoreResetRequests(bool canIgnoreResetRequests) => _canIgnoreResetRequests = canIgnoreResetRequests;
    }
}
