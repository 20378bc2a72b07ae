using UnityEngine;

namespace XR.ProductionLayout
{
    /// <summary>
    /// Transform visible aspects of a pointer depending on if we are on the UI or not.
    /// No widget focus is implemented this way (just the look of the pointer), while
    /// focus is handled by selecting with GazeManager
    /// </summary>
    public abstract class BaseFollowPointer : MonoBehaviour
    {
        protected abstract bool IsOnUI { get; }
        protected abstract Vector3 Position  { get; }
        protected abstract Vector3 Normal  { get; } 

        /// <summary>
        /// Starts true so the first off-UI frame does not reactivate children needlessly.
        /// </summary>
        private bool _isOn = true;

        private void LateUpdate()
        {
            // Children are toggled only on a state change, not every frame.
            if (IsOnUI) 
            {
                // we're displaying our ON state
                if (_isOn)
                {
                    foreach(Transform child in transform)
                    {
                        child.gameObject.SetActive(false);
                    }
                    _isOn = false;
                }
            }
            else
            {
                // we're displaying our OFF state
                if (!_isOn)
                {
                    foreach (Transform child in transform)
                    {
                        child.gameObject.SetActive(true);
                    }
                    _isOn = true;
                }

                // Set animation position and rotation.
                transform.position = Position;
                // A zero normal would give an undefined facing, so the last rotation is kept
                // instead.
                if (Normal.sqrMagnitude > 0)
                {
                    transform.forward = Normal;
                }
            }
        }
    }
}
