/*
 * Links a ruler end to gaze input. While modification is allowed, gazing at the node hands its
 * attachment point and parent RulerLine to the shared measurement behaviour and switches it to
 * node-modify mode. Gazing away resets that behaviour. Cached references are filled once by
 * Initialise, from Awake or from SetCollidable, whichever runs first. When the node is destroyed,
 * its attachment point object is destroyed too.
 */
using XR.General;
using UnityEngine;
namespace XR.Measurement
{
    [RequireComponent(typeof(Collider), typeof(Renderer))]
    public abstract class BaseRulerEndNode : RulerEndBase, IGazeEnterExitHandler
    {
        public override Transform AttachmentPoint => _attachmentPoint;
        [SerializeField]
        private Transform _attachmentPoint = null;
        [SerializeField]
        protected ProductionLayout.TextTipBehaviour _textTip = null;

        private MeasurementBehaviour _measurementBehaviour = null;
        private Collider _collider = null;
        private RulerLine _rulerLine = null;
        protected bool _canModify = false;
        private bool _hasInitialised;
        public override void CanModify(bool canModify)
        {
            _canModify = canModify;
        }
        public override void SetCollidable(bool isCollidable)
        {
            // SetCollidable can be called before Awake has run, for example while the object is
            // inactive, so the guard fetches the collider first; without it _collider would still
            // be null here.
            if (!_hasInitialised)
                Initialise();
            _collider.enabled = isCollidable;
        }
        public virtual void OnGazeEnter(IGazeRay ray)
        {
            
            if (_canModify)
            {
                if (_measurementBehaviour != null)
                {
                    // The behaviour is given the attachment point transform, not this node's own
                    // transform, as the node to move.
                    _measurementBehaviour.ActiveNode = _attachmentPoint;
                    _measurementBehaviour.ActiveRuler = _rulerLine;
                    _measurementBehaviour.Mode = MeasurementMode.ModifyNode;
                }
            }
        }
        public virtual void OnGazeExit(IGazeRay ray)
        {
            if (_canModify)
            {
                if (_measurementBehaviour != null)
                {
                    // Only reached while modification is allowed, so gaze leaving a locked node
                    // leaves the behaviour's current mode alone.
                    _measurementBehaviour.Reset();
                }
            }
        }
        public string GetName()
        {
            return name;
        }
        protected virtual void Initialise()
        {
            _measurementBehaviour = BaseMeasurementBehaviour.Instance;
            _collider = GetComponent<Collider>();
            _rulerLine = GetComponentInParent<RulerLine>();
            _hasInitialised = true;
        }
        private void Awake()
        {
            if (!_hasInitialised)
                Initialise();
        }
        private void OnDestroy()
        {
            // The attachment point is a separate transform that may sit outside this object's
            // hierarchy, so it is destroyed explicitly rather than left behind.
            if (_attachmentPoint != null && _attachmentPoint.gameObject!=null)
                Destroy(_attachmentPoint.gameObject);
        }
    }
}
