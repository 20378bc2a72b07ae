using UnityEngine;
using XR.General;

namespace XR.Comments
{
    /// <summary>
    /// A placed comment's pop-up: opens while the pointer is over the comment; the pointer leaving
    /// the pop-up's panel closes it too.
    /// </summary>
    public abstract class BasePlacedCommentPopUpHandler : MonoBehaviour
    {
        [SerializeField] private GameObject _popUp;
        [SerializeField] private DraggableAnnotationHandler _popUpPanel;

        public void PopUpOpen() => _popUp.SetActive(true);

        public void PopUpClose() => _popUp.SetActive(false);

        protected abstract void SubscribeToPointerExit(DraggableAnnotationHandler draggableAnnotationHandler);

        protected abstract void RemovePointerExit(DraggableAnnotationHandler draggableAnnotationHandler);

        private void OnEnable() => SubscribeToPointerExit(_popUpPanel);

        private void OnDisable() => RemovePointerExit(_popUpPanel);
    }
}
