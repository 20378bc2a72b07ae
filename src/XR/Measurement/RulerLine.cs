using TMPro;
using UnityEngine;

namespace XR.Measurement
{
    /// <summary>
    /// A ruler: two end nodes on their attachment points (which hang under the measured parts), the
    /// line between them, and a label with the distance in the configured units. While it is being
    /// made or changed, its ends let the pointer through.
    /// </summary>
    public class RulerLine : MonoBehaviour
    {
        [SerializeField] private Transform _attachmentPointStart;
        [SerializeField] private Transform _attachmentPointEnd;
        [SerializeField] private RulerEndBase _startNode;
        [SerializeField] private RulerEndBase _endNode;
        [SerializeField] private LineRenderer _line;
        [SerializeField] private TMP_Text _label;

        public Transform AttachmentPointStart => _attachmentPointStart;
        public Transform AttachmentPointEnd => _attachmentPointEnd;
        public RulerEndBase RulerLineStartNode => _startNode;
        public RulerEndBase RulerLineEndNode => _endNode;

        /// <summary>
        /// Whether the ruler is shown when nothing else hides it: once it is made.
        /// </summary>
        public bool ShouldMeasurementBeActive { get; private set; }

        public void Remove() => Remove(true);

        /// <summary>
        /// Removes the ruler; notify is false where it goes with its part, which every user's part
        /// does too. An attachment point that goes after its ruler (an end node takes its point with
        /// it) finds the ruler already removed.
        /// </summary>
        public void Remove(bool notify)
        {
            if (this != null)
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Puts the ends on their attachment points, the line between them and the label, with the
        /// distance, above its middle.
        /// </summary>
        public void NotifyPosition()
        {
            Vector3 start = _attachmentPointStart.position, end = _attachmentPointEnd.position;
            _startNode.transform.position = start;
            _endNode.transform.position = end;
            _line.SetPosition(0, start);
            _line.SetPosition(1, end);
            _label.transform.position = (start + end) / 2f + Vector3.up * RulerDisplayManager.Instance.LabelAboveNodeHeight;
            _label.text = RulerDisplayManager.Instance.GetDistanceString(Vector3.Distance(start, end));
        }

        /// <summary>
        /// The ruler is made: its ends can be pointed at, and modified while measuring.
        /// </summary>
        public void CreationComplete()
        {
            ShouldMeasurementBeActive = true;
            SetCollidable(true);
            CanModify(BaseMeasurementBehaviour.Instance.IsMeasurementModeOn);
        }

        public void SetParentAnnotationLine(Transform parent) => transform.SetParent(parent, true);

        public void SetCollidable(bool isCollidable)
        {
            _startNode.SetCollidable(isCollidable);
            _endNode.SetCollidable(isCollidable);
        }

        public void CanModify(bool canModify)
        {
            _startNode.CanModify(canModify);
            _endNode.CanModify(canModify);
        }

        private void LateUpdate() => NotifyPosition();
    }
}
