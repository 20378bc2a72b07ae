using UnityEngine;

namespace XR.General
{
    /// <summary>
    /// Base of the gaze managers: it casts the pointer ray each frame, keeps what the ray hits, and
    /// tells gaze handlers and the registered gaze actions when the ray enters and leaves them.
    /// </summary>
    public abstract class BaseGazeManager : MonoBehaviour, IGazeRay
    {
        [SerializeField] private Camera _fpsCamera;
        [SerializeField] private Camera _uiCamera;
        [SerializeField] private LayerMask _raycastLayers = ~(1 << 2);
        [SerializeField] private LayerMask _hologramLayers;
        [SerializeField] private float _maxDistance = 100f;
        [SerializeField] private CanvasGroup _fadeCanvas;
        [SerializeField] private Transform _fpsPointerManagerTransform;

        private IGazeEnterExitHandler _gazedHandler;

        public static GazeManagerDesktop Instance { get; private set; }

        public Camera FPSCamera => _fpsCamera;
        public Camera UICamera => _uiCamera;
        public Camera CurrentCamera => _fpsCamera;

        /// <summary>
        /// The pointer: it stands at the ray's origin and faces along it, so what hangs under it
        /// follows the pointer.
        /// </summary>
        public Transform FPSPointerManagerTransform => _fpsPointerManagerTransform;
        public float EmulatedHeight { get; private set; }
        public RaycastHit Hit { get; private set; }
        public GameObject FocusedObject { get; private set; }
        public GameObject FocusedObjectOverride { get; set; }
        public bool IsOnHologram { get; private set; }
        public bool IsHit { get; private set; }
        public int HitLayer { get; private set; }

        /// <summary>
        /// Where the ray hits, or its end when it hits nothing.
        /// </summary>
        public Vector3 Position { get; private set; }

        /// <summary>
        /// The normal of the surface hit, or zero when the ray hits nothing.
        /// </summary>
        public Vector3 Normal { get; private set; }
        public bool IsOnUI { get; set; }
        public bool IsOnDraggableUI { get; set; }
        public Vector3 Origin { get; private set; }
        public Vector3 GazeDirection { get; private set; }
        public float Distance { get; private set; }

        /// <summary>
        /// Puts the camera at the player's eye height above the feet.
        /// </summary>
        public void SetCameraHeight(float height)
        {
            EmulatedHeight = height;
            _fpsCamera.transform.localPosition = new Vector3(0f, height, 0f);
        }

        /// <summary>
        /// Covers the view (before a scene change) or uncovers it.
        /// </summary>
        public void SetFadeCanvasState(bool isFaded) => _fadeCanvas.alpha = isFaded ? 1f : 0f;

        /// <summary>
        /// Casts the ray from the viewing camera through a screen point. Over UI it focuses nothing.
        /// </summary>
        protected void UpdateGaze(Vector3 screenPoint)
        {
            Ray ray = CurrentCamera.ScreenPointToRay(screenPoint);
            bool isHit = Physics.Raycast(ray, out RaycastHit hit, _maxDistance, _raycastLayers) && !IsOnUI;
            Origin = ray.origin;
            GazeDirection = ray.direction;
            _fpsPointerManagerTransform.position = Origin;
            _fpsPointerManagerTransform.rotation = Quaternion.LookRotation(GazeDirection, Vector3.up);
            Hit = hit;
            Distance = isHit ? hit.distance : _maxDistance;
            FocusedObject = isHit ? hit.collider.gameObject : null;
            IsHit = isHit;
            HitLayer = isHit ? FocusedObject.layer : -1;
            Position = Origin + GazeDirection * Distance;
            Normal = isHit ? hit.normal : Vector3.zero;
            IsOnHologram = isHit && (_hologramLayers & (1 << FocusedObject.layer)) != 0;

            IGazeEnterExitHandler handler = isHit ? FocusedObject.GetComponentInParent<IGazeEnterExitHandler>() : null;
            if (handler != _gazedHandler)
            {
                if (_gazedHandler != null)
                {
                    _gazedHandler.OnGazeExit(this);
                    ApplicationManager.Instance.OnGazeExitMeshNode?.Invoke();
                }
                _gazedHandler = handler;
                if (handler != null)
                {
                    ApplicationManager.Instance.OnGazeEnterMeshNode?.Invoke(handler);
                    handler.OnGazeEnter(this);
                }
            }
        }

        private void Awake()
        {
            Instance = this as GazeManagerDesktop;
        }
    }
}
