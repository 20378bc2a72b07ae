using UnityEngine;

namespace XR.RoomTransition
{
    /// <summary>
    /// The transition controls: how far inside and outside the model the player may be taken.
    /// </summary>
    public class BaseTransitionInterfaceManager : MonoBehaviour
    {
        [SerializeField] private float _defaultInnerLimit;
        [SerializeField] private float _defaultOuterLimit = 1f;

        public static BaseTransitionInterfaceManager Instance { get; private set; }

        public float InnerLimit { get; set; }

        public float OuterLimit { get; set; }

        public void ResetInnerOuterLimits()
        {
            InnerLimit = _defaultInnerLimit;
            OuterLimit = _defaultOuterLimit;
        }

        private void Awake()
        {
            Instance = this;
        }
    }
}
