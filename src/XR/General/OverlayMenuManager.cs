using System;
using UnityEngine;

namespace XR.General
{
    /// <summary>
    /// The overlay menu: the Overlay Menu button opens and closes it. It links itself to the gesture
    /// manager, which ignores the mouse lock button while the menu is open, and hides the model's
    /// menu while it is open.
    /// </summary>
    public class OverlayMenuManager : MonoBehaviour
    {
        [SerializeField] private GameObject _overlayMenu;

        public event Action<bool> OverlayMenuActiveStateChanged;

        /// <summary>
        /// The model's menu gives way to the overlay menu while it is open.
        /// </summary>
        private void ToggleOverlayMenu()
        {
            _overlayMenu.SetActive(!_overlayMenu.activeSelf);
            (_overlayMenu.activeSelf ? ApplicationManager.Instance.OnHideMenu : ApplicationManager.Instance.OnShowMenu)?.Invoke();
            OverlayMenuActiveStateChanged?.Invoke(_overlayMenu.activeSelf);
        }

        private void Start()
        {
            BaseGestureManager.Instance.LinkOverlayMenuManager(this);
            BaseGestureManager.Instance.OverlayMenuButtonPressed += ToggleOverlayMenu;
        }
    }
}
