/*
 * Base for VR menus held in the hand. It owns a set of panels, shows one at a time, and while
 * active follows the menu hand every frame with a position and rotation offset. Public entry
 * points return at once outside VR and resolve the panel components the first time they are used.
 */
using System.Collections;
using UnityEngine;

namespace Tallafen.Guides.UI
{
    public class HandheldMenu : MonoBehaviour
    {
        [Header("Menu Position")]
        [SerializeField] private Vector3 _positionOffset = new Vector3(0.05f, 0.01f, 0.01f);
        /// <summary>
        /// These Euler angles are applied after the hand's rotation, so the menu tilts relative to
        /// the hand.
        /// </summary>
        [SerializeField] private Vector3 _rotationOffset = new Vector3(60f, 0, 0);

        [Header("Panels")]
        [SerializeField] private GameObject[] _menuPanelObjects;

        [Header("Default Panel")]
        [SerializeField] private GameObject _defaultPanelObject;

        [Header("Colors")]
        [SerializeField] private Color _defaultPanelButtonColor;
        [SerializeField] private Color _selectedPanelButtonColor;

        private IHandheldMenuPanel[] _menuPanels;
        private IHandheldMenuPanel _defaultPanel;

        private Transform _menuHand;
        private bool _isActive;
        private bool _initialised;

        public Color DefaultPanelButtonColor => _defaultPanelButtonColor;
        public Color SelectedPanelButtonColor => _selectedPanelButtonColor;
        public IHandheldMenuPanel ActivePanel { get; private set; }

        /// <summary>
        /// Every listed panel is deactivated and its button is told which panel opened, so it can
        /// recolour. Then the chosen panel is activated and the menu opens if hidden. The chosen
        /// panel is shown even if it is not in the list.
        /// </summary>
        public virtual void ShowPanel(IHandheldMenuPanel menuPanel)
        {
            if (!PlatformHandler.IsVR)
                return;

            TooltipHandler.HideTooltip();

            if (!_initialised)
                Initialise();

            foreach (IHandheldMenuPanel panel in _menuPanels)
            {
                panel.SetPanelActiveState(false);
                panel.HandheldMenuPanelButton.PanelOpened(menuPanel);
            }

            ActivePanel = menuPanel;
            menuPanel.SetPanelActiveState(true);

            if (!_isActive)
                SetMenuActive(true);
        }

        public virtual void SetMenuActive(bool active)
        {
            if (!PlatformHandler.IsVR)
                return;

            if (!_initialised)
                Initialise();

            // The first call shows the default panel. ShowPanel then calls SetMenuActive(true)
            // because _isActive is false, after which this call carries on with the requested
            // state. So a first SetMenuActive(false) briefly activates the menu and then hides it.
            if (ActivePanel == null)
                ShowPanel(_defaultPanel);

            gameObject.SetActive(active);
            _isActive = active;

            if (active)
                StartCoroutine(AttachToHand());
        }

        private IEnumerator AttachToHand()
        {
            // The menu hand is looked up once and cached.
            if (_menuHand == null)
                _menuHand = Utility.GestureManager.Instance.MenuHand;

            do
            {
                // transform.right, up and forward are read before this frame's rotation is set, so
                // the position offset uses the previous frame's orientation.
                transform.position = _menuHand.transform.position +
                    transform.right * _positionOffset.x +
                    transform.up * _positionOffset.y +
                    transform.forward * _positionOffset.z;

                transform.rotation = _menuHand.rotation * Quaternion.Euler(_rotationOffset);

                // The do-while body runs at least once and then every frame while the menu
                // GameObject is active.
                yield return null;
            } while (gameObject.activeSelf);
        }

        private void Initialise()
        {
            if (!PlatformHandler.IsVR)
                return;

            // _menuPanels lines up with _menuPanelObjects by index. An object without an
            // IHandheldMenuPanel component gives a null entry.
            _menuPanels = new IHandheldMenuPanel[_menuPanelObjects.Length];
            for (int i = 0; i < _menuPanels.Length; i++)
            {
                _menuPanels[i] = _menuPanelObjects[i].GetComponent<IHandheldMenuPanel>();
            }
            _defaultPanel = _defaultPanelObject.GetComponent<IHandheldMenuPanel>();

            _initialised = true;
        }
    }
}
