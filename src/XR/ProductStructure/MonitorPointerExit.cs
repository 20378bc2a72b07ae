using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace XR.ProductStructure
{
    /// <summary>
    /// Runs an action when the pointer leaves the object.
    /// </summary>
    public class MonitorPointerExit : MonoBehaviour, IPointerExitHandler
    {
        private Action _onPointerExit;

        public void AssignPointerExitAction(Action onPointerExit) => _onPointerExit = onPointerExit;

        public void OnPointerExit(PointerEventData eventData) => _onPointerExit?.Invoke();
    }
}
