/*
 * Pointer enter and exit events from the event system switch every managed object on and off
 * together through SetManagedObjectsStates, which callers can also use directly. While
 * MuteHoverOverResponse is true, hovering leaves their state as it is.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace XR.Comments
{
    /// <summary>
    /// Shows its objects while the pointer is over it, unless muted.
    /// </summary>
    public class EnableOtherOnHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private GameObject[] _managedObjects;

        /// <summary>
        /// Muting doesn't change the current state: objects that are shown when it is set stay
        /// shown until set otherwise.
        /// </summary>
        public bool MuteHoverOverResponse { get; set; }

        public void SetManagedObjectsStates(bool isActive)
        {
            foreach (GameObject managedObject in _managedObjects)
            {
                managedObject.SetActive(isActive);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!MuteHoverOverResponse)
            {
                SetManagedObjectsStates(true);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!MuteHoverOverResponse)
            {
                SetManagedObjectsStates(false);
            }
        }
    }
}
