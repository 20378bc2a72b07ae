using UnityEngine;

namespace TheoremDesktop.InteractionSystem
{
    /// <summary>
    /// Desktop mouse look on the player: while enabled and allowed, the mouse turns the player and
    /// tilts its camera.
    /// </summary>
    public class DesktopInputModule : MonoBehaviour
    {
        [SerializeField] private Transform _cameraTransform;
        [SerializeField] private MouseLook _mouseLook = new MouseLook();

        public MouseLook MouseLook => _mouseLook;

        public bool MouseLookEnabled { get; set; }

        public void ResetViewAngle() => SetViewRotation(Vector3.zero);

        public void SetViewAngle(float viewAngle) => SetViewRotation(new Vector3(0f, viewAngle, 0f));

        public void SetViewRotation(Vector3 viewRotation) => _mouseLook.SetRotation(viewRotation, transform, _cameraTransform);

        private void Update()
        {
            if (MouseLookEnabled)
            {
                _mouseLook.LookRotation(transform, _cameraTransform);
            }
        }
    }
}
