using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace XR.General
{
    /// <summary>
    /// An annotation's panel: tells when the pointer leaves it.
    /// </summary>
    public class DraggableAnnotationHandler : MonoBehaviour, IPointerExitHandler
    {
        public event Action<PointerEventData> PointerExitedPanel;

        public void OnPointerExit(PointerEventData eventData) => PointerExitedPanel?.Invoke(eventData);
    }
}
