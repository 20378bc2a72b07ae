using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Tallafen.Guides.UI
{
    /// <summary>
    /// The author menu's colour picker: a swatch picked becomes its colour, and its listeners are
    /// told.
    /// </summary>
    public class ColorPicker : MonoBehaviour
    {
        [SerializeField] private UnityEvent _onValueChanged = new UnityEvent();

        public Color CurrentColor { get; private set; } = Color.white;

        public void PickColour(Image swatch)
        {
            CurrentColor = swatch.color;
            _onValueChanged.Invoke();
        }
    }
}
