using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace XR.ProductStructure
{
    /// <summary>
    /// A swatch of a colour picker: a click picks its image's colour.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class ColourSwatch : MonoBehaviour, IPointerClickHandler
    {
        public void OnPointerClick(PointerEventData eventData) => GetComponentInParent<ProductStructureColorPicker>().PickColour(GetComponent<Image>().color);
    }
}
