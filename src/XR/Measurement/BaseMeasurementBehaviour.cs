using System;
using System.Collections.Generic;
using UnityEngine;
using XR.General;

namespace XR.Measurement
{
    /// <summary>
    /// The measurements taken on the shown model: its rulers. While measuring, a press on a valid hit
    /// starts a ruler whose end follows the pointer (snapped to the nearest vertex of the hit
    /// triangle when vertex snapping is on) until the release, where the subclass keeps or discards
    /// it; a press on a ruler end that can be modified drags that end instead. The subclass of the
    /// platform gives the input, the pointer and where the ends are parented.
    /// </summary>
    public abstract class BaseMeasurementBehaviour : MonoBehaviour
    {
        [SerializeField] protected LayerMask measureCompatibleLayers;
        [SerializeField] private RulerLine _rulerPrefab;

        protected RulerLine _activeRuler;
        protected Transform _activeRulerNode;

        /// <summary>
        /// The layer of what the ruler's other end is on, or -1 while no ruler is being made.
        /// </summary>
        protected int _firstPointLayer = -1;

        public static MeasurementBehaviour Instance { get; private set; }

        public bool IsMeasurementModeOn { get; protected set; }
        public bool IsVertexSnapOn { get; set; } = true;

        /// <summary>
        /// The ruler end under the pointer that a press would drag, with its ruler.
        /// </summary>
        public Transform ActiveNode { get; set; }
        public RulerLine ActiveRuler { get; set; }
        public MeasurementMode Mode { get; set; }

        /// <summary>
        /// Every ruler, the hidden ones too.
        /// </summary>
        protected IEnumerable<RulerLine> _rulers => FindObjectsOfType<RulerLine>(true);

        protected abstract bool HasPointerHitValidLayer { get; }
        protected abstract Transform PointerHitTransform { get; }
        protected abstract Transform PointerFocusTransform { get; }
        protected abstract bool CanCreateRulerOnHit { get; }
        protected virtual bool CanVertexSnap => IsVertexSnapOn;

        /// <summary>
        /// Measuring on: presses make and drag rulers, and the rulers' ends can be modified.
        /// </summary>
        public virtual void SetMeasureMode(bool isEnabled)
        {
            IsMeasurementModeOn = isEnabled;
            DisableMeasurementUserInput();
            if (isEnabled)
            {
                EnableMeasurementUserInput();
            }
            foreach (RulerLine ruler in _rulers)
            {
                ruler.CanModify(isEnabled);
            }
        }

        /// <summary>
        /// Delete mode: the subclass makes a click ask to delete the ruler under the pointer.
        /// </summary>
        public virtual void MeasureDelete(bool isOn)
        {
        }

        /// <summary>
        /// Ends the drag: on a valid hit the end takes its last position and is parented there.
        /// </summary>
        public virtual void StopMeasurement()
        {
            if (_activeRulerNode != null && HasPointerHitValidLayer)
            {
                MoveActiveRulerNode();
                ParentActiveRulerNode();
            }
            _activeRulerNode = null;
        }

        /// <summary>
        /// Removes every ruler at once.
        /// </summary>
        public virtual void ForceClearAllRulers()
        {
            foreach (RulerLine ruler in _rulers)
            {
                ruler.Remove(false);
            }
        }

        public void RemoveAllMeasurements() => ForceClearAllRulers();

        /// <summary>
        /// The pointer has left the ruler end: a press starts a new ruler again.
        /// </summary>
        public void Reset()
        {
            ActiveNode = null;
            ActiveRuler = null;
            Mode = MeasurementMode.CreateRuler;
        }

        protected abstract void ShowQuestion(string questionText, EDialogButtons buttons, Action callback);
        protected abstract void EnableMeasurementUserInput();
        protected abstract void DisableMeasurementUserInput();
        protected abstract Vector3 GetPointerHitPosition();
        protected abstract void GetPointerData(out Mesh mesh, out int triangle, out Transform transform, out Vector3 position);
        protected abstract void AttachRulerEnd(Transform focusedTrans, MeasurementType measurementType);

        protected virtual void ParentActiveRulerNode()
        {
            _activeRulerNode.parent = PointerHitTransform;
        }

        protected virtual void AttachRulerStart(Transform focusedTrans)
        {
            _activeRuler.AttachmentPointStart.parent = focusedTrans;
        }

        /// <summary>
        /// The press: drags the active ruler end, or starts a ruler on a valid hit.
        /// </summary>
        protected void StartMeasurementCreation()
        {
            if (Mode == MeasurementMode.ModifyNode && ActiveRuler != null)
            {
                _activeRuler = ActiveRuler;
                _activeRulerNode = ActiveNode;
                Transform otherPoint = ActiveNode == _activeRuler.AttachmentPointStart ? _activeRuler.AttachmentPointEnd : _activeRuler.AttachmentPointStart;
                _firstPointLayer = otherPoint.parent.gameObject.layer;
                _activeRuler.SetCollidable(false);
                return;
            }
            if (!HasPointerHitValidLayer)
            {
                return;
            }
            Transform focusedTrans = PointerFocusTransform;
            _activeRuler = Instantiate(_rulerPrefab, transform);
            _activeRuler.SetCollidable(false);
            _activeRulerNode = _activeRuler.AttachmentPointStart;
            MoveActiveRulerNode();
            _firstPointLayer = focusedTrans.gameObject.layer;
            AttachRulerStart(focusedTrans);
            AttachRulerEnd(focusedTrans, MeasurementType.PointToPoint);
        }

        /// <summary>
        /// The release.
        /// </summary>
        protected void StopMeasurementCreation()
        {
            StopMeasurement();
            _activeRuler = null;
            _firstPointLayer = -1;
        }

        /// <summary>
        /// Asks whether to delete the ruler that the object is part of; Yes removes it.
        /// </summary>
        protected void DeleteMeasurement(GameObject focusedObject)
        {
            RulerLine ruler = focusedObject != null ? focusedObject.GetComponentInParent<RulerLine>() : null;
            if (ruler != null)
            {
                ShowQuestion("Delete this measurement?", EDialogButtons.YesNo, () => ruler.Remove());
            }
        }

        protected virtual void Awake()
        {
            Instance = this as MeasurementBehaviour;
        }

        /// <summary>
        /// The dragged end follows the pointer over valid hits.
        /// </summary>
        private void Update()
        {
            if (_activeRulerNode != null && HasPointerHitValidLayer)
            {
                MoveActiveRulerNode();
            }
        }

        private void MoveActiveRulerNode()
        {
            GetPointerData(out Mesh mesh, out int triangle, out Transform hitTransform, out Vector3 position);
            _activeRulerNode.position = CanVertexSnap && mesh != null ? NearestVertex(mesh, triangle, hitTransform, position) : GetPointerHitPosition();
        }

        /// <summary>
        /// The corner of the hit triangle nearest the hit point, in the world.
        /// </summary>
        private static Vector3 NearestVertex(Mesh mesh, int triangle, Transform meshTransform, Vector3 position)
        {
            Vector3 nearest = position;
            for (int corner = 0; corner < 3; corner++)
            {
                Vector3 vertex = meshTransform.TransformPoint(mesh.vertices[mesh.triangles[triangle * 3 + corner]]);
                if (corner == 0 || Vector3.Distance(vertex, position) < Vector3.Distance(nearest, position))
                {
                    nearest = vertex;
                }
            }
            return nearest;
        }
    }
}
