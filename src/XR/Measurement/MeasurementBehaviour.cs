/*
 * Desktop measurement controller. It reads focus and hit data from the gaze manager, and wires
 * trigger press and release on the gesture manager to the base class's start and stop of ruler
 * creation. It decides which hits may hold a ruler end, using layer masks and an exclusion tag. It
 * parents ruler ends either to this transform (scene geometry) or to the hit model, redirecting
 * alternative components to their original component. It hides rulers during explode mode. The
 * cached hit is set by GetPointerData and read afterwards by CanVertexSnap and
 * ParentActiveRulerNode, so those depend on GetPointerData having run first.
 */
using System;
using System.Collections.Generic;
using Unity;
using UnityEngine;
using XR.General;
using XR.UI;
using XR.Utility;
using Theorem.SwapComponent;
using XR.Measurement;
using Theorem.InteractionMenu;
using LayoutBehaviour = XR.ProductionLayout.LayoutBehaviour;

namespace XR.Measurement
{
    public class MeasurementBehaviour : BaseMeasurementBehaviour
    {
        public bool MeasureModeEnabled { get; private set; }
        [SerializeField]
        private LayerMask sceneGeometryLayer;
        [SerializeField]
        private LayerMask _cintooGeometryLayer;
        [SerializeField]
        private LayerMask _ignoreForVertexSnapLayer;
        [SerializeField]
        LayerMask _CADModelLayer;
        private GazeManagerDesktop _gazeManager;
        private GestureManagerDesktop _gestureManager;
        /// <summary>
        /// Last raycast hit copied in GetPointerData; it is a default value with a null transform
        /// until that method has run.
        /// </summary>
        private RaycastHit hit;

        /// <summary>
        /// Objects carrying this tag are rejected as ruler hosts in CanCreateRulerOnHit.
        /// </summary>
        private const string MEASUREMENT_INCOMPATIBLE_TAG = "Measurement Incompatible";
        #region Context Menu Items
        /// <summary>
        /// Each call with true adds another subscription, because C# events allow duplicates, so
        /// calls must alternate true and false to keep exactly one handler attached.
        /// </summary>
        public override void MeasureDelete(bool isOn)
        {
            base.MeasureDelete(isOn);
            if (isOn)
            {
                _gestureManager.PointerTriggerPressed += DeleteMeasurement;
            }
            else
            {
                _gestureManager.PointerTriggerPressed -= DeleteMeasurement;
            }
        }
        #endregion
        #region Overrides
        public override void StopMeasurement()
        {
            base.StopMeasurement();

            if (_activeRuler != null)
            {
                // When the trigger is released over UI or over a surface that cannot hold a ruler,
                // the half-built ruler is discarded rather than kept.
                if (_gazeManager.IsOnUI || !CanCreateRulerOnHit)
                {
                    _activeRuler.Remove();
                }
                else
                {
                    _activeRuler.NotifyPosition();
                    _activeRuler.CreationComplete();
                }
            }
        }

        public override void SetMeasureMode(bool isEnabled)
        {
            MeasureModeEnabled = isEnabled;
            base.SetMeasureMode(MeasureModeEnabled);
        }
        public override void ForceClearAllRulers()
        {
            base.ForceClearAllRulers();
            // After every ruler is cleared, the vertex-snap menu toggle is switched back on.
            MenuRowMeasure.Instance.SetVertexSnapToggleState(true);
        }
        #endregion
        #region Misc
        /// <summary>
        /// True only when both ends sit under parents on the CAD model layer; a null end,
        /// attachment point or parent returns false before any layer check.
        /// </summary>
        public bool IsRulerOnlyAttachedToModels(RulerEndBase startPoint, RulerEndBase endPoint)
        {
            if (startPoint == null || endPoint == null)
                return false;
            if (startPoint.AttachmentPoint == null || endPoint.AttachmentPoint == null)
                return false;
            if (startPoint.AttachmentPoint.parent == null || endPoint.AttachmentPoint.parent == null)
                return false;
            // The null checks above guarantee that AttachmentPointParent is non-null for both ends
            // here.
            bool onlyAttachToModel = _CADModelLayer.ContainsLayer(startPoint.AttachmentPointParent.layer) && _CADModelLayer.ContainsLayer(endPoint.AttachmentPointParent.layer);
            return onlyAttachToModel;
        }
        public bool IsRulerOnlyAttachedToModels(RulerEndBase startPoint)
        {
            if (startPoint == null || startPoint.AttachmentPoint == null || startPoint.AttachmentPoint.parent == null)
                return false;
            bool onlyAttachToModel = _CADModelLayer.ContainsLayer(startPoint.AttachmentPointParent.layer);
            return onlyAttachToModel;
        }
        #endregion
        public void OnExplodeModeToggled(bool explodeMode)
        {
            if (explodeMode)
            {
                OnExplode();
            }
            else
            {
                OnExitExplode();
            }
        }
        public void OnExplode()
        {
            //deactivate measurements so they don't appear on models
            foreach (var ruler in _rulers)
            {
                // Every ruler is hidden, including ones already hidden; OnExitExplode restores
                // only those whose ShouldMeasurementBeActive is true.
                ruler.gameObject.SetActive(false);
            }
        }
        public void OnExitExplode()
        {
            //activate measurements we previously deactivated
            foreach (var ruler in _rulers)
            {
                if (ruler.ShouldMeasurementBeActive)
                    ruler.gameObject.SetActive(true);
            }
        }
        protected override bool HasPointerHitValidLayer => _gazeManager.FocusedObject != null && !_gazeManager.IsOnUI && CanCreateRulerOnHit;
        /// <summary>
        /// Returns the focused transform even over UI, whereas PointerFocusTransform below returns
        /// null in that case.
        /// </summary>
        protected override Transform PointerHitTransform => _gazeManager.FocusedObject == null ? null : _gazeManager.FocusedObject.transform;
        protected override Transform PointerFocusTransform => !_gazeManager.IsOnUI && _gazeManager.FocusedObject != null ? _gazeManager.FocusedObject.transform : null;
        /// <summary>
        /// In table-top layout, only unexcluded hits on the CAD model layer count. Otherwise the
        /// hit must be on a compatible layer and untagged, and then _firstPointLayer must be -1, or
        /// it or the current hit must be a CAD model layer. For example, a first point on scene
        /// geometry followed by a second on scene geometry gives false, but the same first point
        /// followed by a model hit gives true. With no hit, the result is false.
        /// </summary>
        protected override bool CanCreateRulerOnHit
        {
            get
            {
                if (LayoutBehaviour.Instance != null && LayoutBehaviour.Instance.IsTableTop && _gazeManager.IsHit)
                {
                    if (_CADModelLayer.ContainsLayer(_gazeManager.HitLayer))
                        return !_gazeManager.Hit.transform.gameObject.CompareTag(MEASUREMENT_INCOMPATIBLE_TAG);
                    else
                        return false;
                }
                else if (_gazeManager.IsHit)
                {
                    if (measureCompatibleLayers.ContainsLayer(_gazeManager.HitLayer))
                    {
                        var isIncompatible = _gazeManager.Hit.transform.gameObject.CompareTag(MEASUREMENT_INCOMPATIBLE_TAG);

                        if (!isIncompatible)
                        {
                            return _firstPointLayer == -1 || _CADModelLayer.ContainsLayer(_firstPointLayer) || _CADModelLayer.ContainsLayer(_gazeManager.HitLayer);
                        }
                    }
                    return false;
                }
                return false;
            }
        }
        protected override void ShowQuestion(string questionText, EDialogButtons buttons, Action callback)
        {
            InteractionMenuManager.Instance.QuestionDlg.Show(questionText, buttons, callback);
        }
        /// <summary>
        /// Must pair with DisableMeasurementUserInput; enabling twice would start and stop creation
        /// twice per press.
        /// </summary>
        protected override void EnableMeasurementUserInput()
        {
            _gestureManager.PointerTriggerPressed += StartMeasurementCreation;
            _gestureManager.PointerTriggerReleased += StopMeasurementCreation;
        }
        protected override void DisableMeasurementUserInput()
        {
            _gestureManager.PointerTriggerPressed -= StartMeasurementCreation;
            _gestureManager.PointerTriggerReleased -= StopMeasurementCreation;
        }
        protected override Vector3 GetPointerHitPosition()
        {
            return _gazeManager.Position;
        }
        /// <summary>
        /// Stores the hit for later snap and parenting checks. Mesh is null unless the collider is
        /// a MeshCollider, in which case Unity also reports a triangle index of -1.
        /// </summary>
        protected override void GetPointerData(out Mesh mesh, out int triangle, out Transform transform, out Vector3 position)
        {
            hit = _gazeManager.Hit;
            mesh = hit.collider as MeshCollider != null ? (hit.collider as MeshCollider).sharedMesh : null;
            triangle = hit.triangleIndex;
            transform = hit.collider.transform;
            position = hit.point;
        }
        /// <summary>
        /// Floor and Position rulers drag their start point, and Position also hangs the annotation
        /// line under the start's parent. Other types attach the end to the focused object, or to
        /// the original component when the focus is an alternative one. The end is placed on the
        /// start so the ruler begins at zero length, and it becomes the dragged node. Without
        /// focus, the end is parented here and the active node is left unchanged.
        /// </summary>
        protected override void AttachRulerEnd(Transform focusedTrans, MeasurementType measurementType)
        {
            switch (measurementType)
            {
                case MeasurementType.Floor:
                    _activeRulerNode = _activeRuler.AttachmentPointStart;
                    break;
                case MeasurementType.Position:
                    _activeRulerNode = _activeRuler.AttachmentPointStart;
                    _activeRuler.SetParentAnnotationLine(_activeRuler.AttachmentPointStart.parent);
                    break;
                default:
                    if (focusedTrans != null)
                    {
                        var altComp = focusedTrans.GetComponentInParent<AlternativeComponentModel>();
                        //If we are swapping components and we've attached a ruler. We want to attach it to the original component. 
                        //this way we can track whether or not they have measurements which become out of date when movingthe original component
                        if (altComp != null)
                        {
                            _activeRuler.AttachmentPointEnd.parent = altComp.OriginalComponentModel.ComponentInstance.MeshNodeVM.transform;
                            _activeRuler.RulerLineEndNode.AttachedToOriginalComponent = true;
                        }
                        else
                        {
                            _activeRuler.AttachmentPointEnd.parent = focusedTrans;
                        }
                        _activeRuler.AttachmentPointEnd.position = _activeRuler.AttachmentPointStart.position;
                        _activeRulerNode = _activeRuler.AttachmentPointEnd;
                    }
                    else
                    {
                        // No focused object, so the end stays under this behaviour's transform
                        // instead of a model.
                        _activeRuler.AttachmentPointEnd.parent = transform;
                    }
                    break;
            }
        }
        /// <summary>
        /// Reads the cached hit, so vertex snapping is turned off on ignored layers only after
        /// GetPointerData has refreshed it.
        /// </summary>
        protected override bool CanVertexSnap => base.CanVertexSnap && !_ignoreForVertexSnapLayer.ContainsLayer(hit.transform.gameObject.layer);
        protected override void ParentActiveRulerNode()
        {
            // Nodes dropped on scene or point-cloud geometry are kept under this behaviour rather
            // than the geometry itself.
            if (sceneGeometryLayer.ContainsLayer(hit.transform.gameObject.layer) || _cintooGeometryLayer.ContainsLayer(hit.transform.gameObject.layer) )
            {
                _activeRulerNode.transform.parent = transform;
            }
            else
            {
                base.ParentActiveRulerNode();
            }
        }
        /// <summary>
        /// focusedTrans is dereferenced immediately, so callers must pass a non-null transform.
        /// </summary>
        protected override void AttachRulerStart(Transform focusedTrans)
        {
            if (sceneGeometryLayer.ContainsLayer(focusedTrans.gameObject.layer) || _cintooGeometryLayer.ContainsLayer(focusedTrans.gameObject.layer))
            {
                _activeRuler.AttachmentPointStart.parent = transform;
            }
            else
            {
                var altComp = focusedTrans.GetComponentInParent<AlternativeComponentModel>();
                //If we are swapping components and we've attached a ruler. We want to attach it to the original component. 
                //this way we can track whether or not they have measurements which become out of date when movingthe original component
                if (altComp != null)
                {
                    // Parenting to the original component's mesh node and setting the flag lets
                    // moves of that component find rulers attached through its alternative.
                    _activeRuler.AttachmentPointStart.parent = altComp.OriginalComponentModel.ComponentInstance.MeshNodeVM.transform;
                    _activeRuler.RulerLineStartNode.AttachedToOriginalComponent = true;
                }
                else
                {
                    base.AttachRulerStart(focusedTrans);
                }
            }
        }
        #region Update Loop
        /// <summary>
        /// Parameterless overload so it matches the PointerTriggerPressed event; it deletes
        /// whatever is focused at press time.
        /// </summary>
        private void DeleteMeasurement()
        {
            DeleteMeasurement(_gazeManager.FocusedObject);
        }
        #endregion
        protected override void Awake()
        {
            base.Awake();
            // The managers are cached here, so every input handler and property above relies on
            // Awake having run.
            _gazeManager = BaseGazeManager.Instance;
            _gestureManager = BaseGestureManager.Instance;
            IsMeasurementModeOn = true;
        }
    }
}
