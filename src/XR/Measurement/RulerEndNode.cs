using UnityEngine;
using XR.General;

namespace XR.Measurement
{
    /// <summary>
    /// Ruler end that shows its text tip on gaze while it cannot be modified; while it can, the base
    /// class makes it the node to drag.
    /// </summary>
    public class RulerEndNode : BaseRulerEndNode
    {
        /// <summary>
        /// Whether or not the end node is attached to the original component. We use this to keep track of how many measurements are on a component so when the original component is moved
        /// we can check whether or not their are active measurements on the component and then warn the user.
        /// </summary>
        public override bool AttachedToOriginalComponent { get => _attachedToOriginalComponent; set => _attachedToOriginalComponent = value; }
        private bool _attachedToOriginalComponent;
        public override void OnGazeEnter(IGazeRay ray)
        {
            if (!_canModify)
            {
                if (_textTip != null)
                    _textTip.ShowTip(null);
            }
            base.OnGazeEnter(ray);
        }
        public override void OnGazeExit(IGazeRay ray)
        {
            if (!_canModify)
            {
                if (_textTip != null)
                    _textTip.HideTip(null);
            }
            base.OnGazeExit(ray);
        }
    }
}
