using System;
using UnityEngine;
using UnityEngine.Events;

namespace XR.ProductStructure
{
    /// <summary>
    /// A colour picker of swatches: it starts from a default colour, and a swatch picked becomes
    /// its colour and is told on.
    /// </summary>
    public class ProductStructureColorPicker : MonoBehaviour
    {
        /// <summary>
        /// The event of a colour picked.
        /// </summary>
        [Serializable]
        public class ColourEvent : UnityEvent<Color>
        {
        }

        [SerializeField] private ColourEvent _onColourPicked = new ColourEvent();

        private Color _defaultColour;
        private Action<Color> _onPicked;

        public Color CurrentColor { get; private set; }

        public ColourEvent ColourPicked => _onColourPicked;

        /// <summary>
        /// Whether the colour picked differs from the default.
        /// </summary>
        public bool ColorChanged => CurrentColor != _defaultColour;

        /// <summary>
        /// The colour it starts from (the user's own choice, or the program's).
        /// </summary>
        public void SetDefaultColor(Color colour, bool userDefaultColour)
        {
            _defaultColour = colour;
            CurrentColor = colour;
        }

        /// <summary>
        /// Opens or closes the picker, with the action a picked colour is also given to.
        /// </summary>
        public void ShowColorPicker(bool isShown, Action<Color> onPicked)
        {
            CurrentColor = _defaultColour;
            _onPicked = onPicked;
            gameObject.SetActive(isShown);
        }

        public void CloseColorPicker() => gameObject.SetActive(false);

        public void PickColour(Color colour)
        {
            CurrentColor = colour;
            _onColourPicked.Invoke(colour);
            _onPicked?.Invoke(colour);
        }
    }
}
