using System;
using UnityEngine;

namespace XR.General
{
    /// <summary>
    /// The overlay menu: the Overlay Menu button opens and closes it. It links itself to the gesture
    /// manager, which ignores the mouse lock button while the menu is open.
    /// </summary>
    public class OverlayMenuManager : MonoBehaviour
    {
        [SerializeField] private GameObject _overlayMenu;

        public event Action<bool> OverlayMenuActiveStateChanged;

        private void ToggleOverlayMenu()
        {
            _overlayMenu.SetActive(!_overlayMenu.activeSelf);
            OverlayMenuActiveStateChanged?.Invoke(_overlayMenu.activeSelf);
        }

        private void Start()
        {
            BaseGestureManager.Instance.LinkOverlayMenuManager(this);
            BaseGestureManager.Instance.OverlayMenuButtonPressed += ToggleOverlayMenu;
        }
    }
}
