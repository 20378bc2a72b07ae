using UnityEngine;

namespace XR.General
{
    /// <summary>
    /// Base of the gesture managers: the gesture that the input drives, the movement and gesture
    /// values it leaves for other scripts, and the selection made with a click.
    /// </summary>
    public abstract class BaseGestureManager : MonoBehaviour
    {
        protected GestureAction _gesture = GestureAction.Tap;
        protected BaseGazeManager _gazeManager;

        public static GestureManagerDesktop Instance { get; private set; }

        public bool IsZooming { get; protected set; }
        public bool IsRotatingAboutY { get; protected set; }
        public bool IsRotating { get; protected set; }
        public bool IsFollowing { get; protected set; }
        public bool IsFollowZ { get; protected set; }
        public bool IsMouseGesture { get; protected set; }
        public float GestureValue { get; protected set; }
        public Vector2 GesturePosition { get; protected set; }
        public bool IsSprinting { get; protected set; }
        public Vector2 MovementInput { get; protected set; }
        public float FlightInput { get; protected set; }

        /// <summary>
        /// Set while a text field has the keyboard, so that typing does not move the player.
        /// </summary>
        public bool InputFieldFocused { get; set; }

        /// <summary>
        /// Switches the gesture that the gesture input drives (the interaction menu's choice).
        /// </summary>
        public void SetGesture(GestureAction gesture) => RecognizeGesture(gesture);

        protected void OnAwake(GestureManagerDesktop gestureManager)
        {
            Instance = gestureManager;
            _gazeManager = BaseGazeManager.Instance;
        }

        protected virtual void RecognizeGesture(GestureAction gesture)
        {
            _gesture = gesture;
        }

        /// <summary>
        /// A click that nothing else handles selects the part of the model under the pointer.
        /// </summary>
        protected void ProcessSelectionEvent()
        {
            if (_gazeManager.IsOnHologram)
            {
                ApplicationManager.Instance.OnSelectMeshNode?.Invoke(_gazeManager.FocusedObject.transform);
            }
        }
    }
}
