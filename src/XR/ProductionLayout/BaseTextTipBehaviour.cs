using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace XR.ProductionLayout
{
    /// <summary>
    /// Base of the text tips: the text of a label, shown as a tip while the pointer is on it.
    /// </summary>
    public abstract class BaseTextTipBehaviour : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] protected TMP_Text _text;

        public abstract void ShowTip(PointerEventData eventData);

        public abstract void HideTip(PointerEventData eventData);

        public void OnPointerEnter(PointerEventData eventData) => ShowTip(eventData);

        public void OnPointerExit(PointerEventData eventData) => HideTip(eventData);
    }
}
