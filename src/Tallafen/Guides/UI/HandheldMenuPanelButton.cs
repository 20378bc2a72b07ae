/*
 * A tab-style button that opens its panel on a HandheldMenu and recolours itself whenever the menu
 * reports which panel opened.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tallafen.Guides.UI
{
    [RequireComponent(typeof(Button))]
    public class HandheldMenuPanelButton : MonoBehaviour
    {
        [SerializeField] HandheldMenu _menu;
        [SerializeField] GameObject _correspondingPanelObject;
        [SerializeField] Image _buttonImage;

        private IHandheldMenuPanel _correspondingPanel;

        public void OnPanelButtonPressed()
        {
            _menu.ShowPanel(_correspondingPanel);
        }

        public void PanelOpened(IHandheldMenuPanel openedPanel)
        {
            // Compares panel references: only the button whose own panel was opened takes the
            // selected colour; all others take the default colour.
            _buttonImage.color = openedPanel == _correspondingPanel ? _menu.SelectedPanelButtonColor : _menu.DefaultPanelButtonColor;
        }

        private void Awake()
        {
            _correspondingPanel = _correspondingPanelObject.GetComponent<IHandheldMenuPanel>();
        }
    }
}
