/*
 * Turns mouse deltas into a yaw and a pitch that are kept between calls, and writes them as local
 * rotations: yaw on the character about its up axis, pitch on the camera about its right axis.
 * SetRotation seeds both values from a given view, and LookRotation adds mouse input on each call.
 */
using System;
using UnityEngine;

namespace TheoremDesktop.InteractionSystem
{
    /// <summary>
    /// Turns the mouse's movement into a view: yaw on the player, pitch on the camera.
    /// </summary>
    [Serializable]
    public class MouseLook
    {
        [SerializeField] private float _sensitivity = 2f;
        [SerializeField] private float _maximumPitch = 90f;

        private float _yaw;
        private float _pitch;

        public void SetCursorLock(bool isLocked)
        {
            Cursor.lockState = isLocked ? CursorLockMode.Locked : CursorLockMode.None;
            Cursor.visible = !isLocked;
        }

        public void SetRotation(Vector3 viewRotation, Transform character, Transform camera)
        {
            _yaw = viewRotation.y;
            // Euler angles arrive in the range 0 to 360, so values above 180 are folded to
            // negative; 350 becomes -10. This seeded pitch is not clamped.
            _pitch = viewRotation.x > 180f ? viewRotation.x - 360f : viewRotation.x;
            Apply(character, camera);
        }

        public void LookRotation(Transform character, Transform camera)
        {
            _yaw += Input.GetAxis("Mouse X") * _sensitivity;
            // Pitch is clamped to plus or minus _maximumPitch, which defaults to 90, while yaw is
            // unbounded. Mouse Y is subtracted.
            _pitch = Mathf.Clamp(_pitch - Input.GetAxis("Mouse Y") * _sensitivity, -_maximumPitch, _maximumPitch);
            Apply(character, camera);
        }

        private void Apply(Transform character, Transform camera)
        {
            character.localRotation = Quaternion.Euler(0f, _yaw, 0f);
            camera.localRotation = Quaternion.Euler(_pitch, 0f, 0f);
        }
    }
}
