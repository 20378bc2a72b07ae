using UnityEngine;

namespace XR.RoomTransition
{
    /// <summary>
    /// Base of the room transitions: the handler that shows a transition follows the camera the
    /// user views through.
    /// </summary>
    public class BaseTransitionManager : MonoBehaviour
    {
        [SerializeField] private Transform _transitionHandler;

        public static BaseTransitionManager Instance { get; private set; }

        public Transform GetTransitionHandlerTransform() => _transitionHandler;

        private void Awake()
        {
            Instance = this;
        }
    }
}
