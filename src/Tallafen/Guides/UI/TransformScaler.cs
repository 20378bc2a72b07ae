using UnityEngine;

namespace Tallafen.Guides.UI
{
    /// <summary>
    /// Scales an object while its scaling mode is on: as a whole or along one axis, by a factor of
    /// the scale it had when the mode came on.
    /// </summary>
    public class TransformScaler : MonoBehaviour
    {
        public enum ScalingMode
        {
            Uniform,
            X,
            Y,
            Z
        }

        private ScalingMode _mode;
        private Transform _target;
        private Vector3 _originalScale;

        public void SetScalingModeOn(ScalingMode mode, Transform target)
        {
            _mode = mode;
            _target = target;
            _originalScale = target.localScale;
        }

        public void SetScalingModeOff() => _target = null;

        public void Scale(float factor)
        {
            Vector3 axes = _mode == ScalingMode.Uniform ? Vector3.one : _mode == ScalingMode.X ? Vector3.right : _mode == ScalingMode.Y ? Vector3.up : Vector3.forward;
            _target.localScale = Vector3.Scale(_originalScale, Vector3.one + axes * (factor - 1f));
        }
    }
}
