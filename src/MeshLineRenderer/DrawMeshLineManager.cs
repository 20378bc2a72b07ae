using UnityEngine;
using XR.General;

namespace MeshLineRenderer
{
    /// <summary>
    /// The lines drawn on the model, kept under this object: while a tool is active, holding
    /// Primary Click draws a line along the hits of the tool's ray, at the tool's width.
    /// </summary>
    public class DrawMeshLineManager : MonoBehaviour
    {
        [SerializeField] private LayerMask _layers = ~(1 << 2);
        [SerializeField] private float _maxDistance = 10f;

        private bool _isActive;
        private Transform _rayOrigin;
        private float _width;
        private LineRenderer _line;

        public static DrawMeshLineManager Instance { get; private set; }

        public void EraseLines()
        {
            foreach (Transform line in transform)
            {
                Destroy(line.gameObject);
            }
        }

        public void SetActiveState(bool isActive)
        {
            _isActive = isActive;
            _line = null;
        }

        public void SetRayOrigin(Transform rayOrigin) => _rayOrigin = rayOrigin;

        public void SetWidth(float width) => _width = width;

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// A press starts a new line; each frame it is held adds the point the ray hits.
        /// </summary>
        private void Update()
        {
            if (!_isActive || !BaseGestureManager.Instance.PrimaryTriggerHeld)
            {
                _line = null;
                return;
            }
            if (!Physics.Raycast(new Ray(_rayOrigin.position, _rayOrigin.forward), out RaycastHit hit, _maxDistance, _layers))
            {
                return;
            }
            if (_line == null)
            {
                _line = new GameObject("Line").AddComponent<LineRenderer>();
                _line.transform.SetParent(transform, false);
                _line.startWidth = _width;
                _line.endWidth = _width;
                _line.positionCount = 0;
            }
            _line.positionCount++;
            _line.SetPosition(_line.positionCount - 1, hit.point);
        }
    }
}
