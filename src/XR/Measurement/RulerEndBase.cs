using UnityEngine;
namespace XR.Measurement
{
    /// <summary>
    /// Default ruler end with no attachment point; derived nodes override the members that matter.
    /// </summary>
    public class RulerEndBase : MonoBehaviour
    {
        public virtual Transform AttachmentPoint => null;
        /// <summary>
        /// Null unless the attachment point exists and has a parent; the layer checks in
        /// MeasurementBehaviour read this parent.
        /// </summary>
        public GameObject AttachmentPointParent => AttachmentPoint != null && AttachmentPoint.parent != null ? AttachmentPoint.parent.gameObject : null;
        /// <summary>
        /// Whether or not the end node is attached to the original component. We use this to keep track of how many measurements are on a component so when the original component is moved
        /// we can check whether or not their are active measurements on the component and then warn the user.
        /// </summary>
        public virtual bool AttachedToOriginalComponent { get; set; }
        public virtual void CanModify(bool isSelectable)
        {

        }
        public virtual void SetCollidable(bool isCollidable)
        {

        }
    }
}
