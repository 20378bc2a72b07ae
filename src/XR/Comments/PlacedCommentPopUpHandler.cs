/*
 * Opens the placed comment's pop-up when the pointer enters this object and closes it when the
 * pointer leaves. The subscribe and remove hooks let a draggable annotation's panel-exit event
 * reach the same close path.
 */
using UnityEngine.EventSystems;
using XR.General;

namespace XR.Comments
{
    public class PlacedCommentPopUpHandler : BasePlacedCommentPopUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public void OnPointerEnter(PointerEventData eventData)
        {
            PopUpOpen();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            PopUpClose();
        }

        protected override void RemovePointerExit(DraggableAnnotationHandler draggableAnnotationHandler)
        {
            draggableAnnotationHandler.PointerExitedPanel -= OnPointerExit;
        }

        protected override void SubscribeToPointerExit(DraggableAnnotationHandler draggableAnnotationHandler)
        {
            draggableAnnotationHandler.PointerExitedPanel += OnPointerExit;
        }
    }
}
