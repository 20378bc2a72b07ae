/*
 * Moves or turns a target transform as the user drags a gizmo handle with the desktop gaze
 * pointer. ShowOnTransform must run first: it places the gizmo on the target, aligns it to the
 * target or to the world, and stores the target's rotation relative to the gizmo. AxesBehaviour
 * calls Manipulate when a handle is pressed. That starts a per-frame coroutine that moves or turns
 * the gizmo from the pointer's motion and copies the result onto the target until AxisGrabbed
 * turns false. Scroll-wheel movement is muted for the length of each drag.
 */
using System.Collections;
using UnityEngine;
using XR.General;

[RequireComponent(typeof(AxesBehaviour))]
public class AxesController : MonoBehaviour
{
    [SerializeField] private Transform _axesTransform;

    [SerializeField] private GameObject _testObject;
    private AxesBehaviour _axesBehaviour;
    
    private GazeManagerDesktop _gazeManager;
    private GestureManagerDesktop _gestureManager;
    
    private Transform _targetTransform;
    private bool _isLocal;
    /// <summary>
    /// Set by ShowOnTransform so that each turn of the gizmo can be reapplied to the target as the
    /// gizmo's rotation times this offset.
    /// </summary>
    private Quaternion _rotationOffset = Quaternion.identity;

    public void ShowOnTransform(Transform transform, bool local = false)
    {
        _isLocal = local;
        _targetTransform = transform;
        _axesTransform.position = _targetTransform.position;

        // Looking at a point one unit along the target's forward, with the target's up, gives the
        // gizmo the target's orientation, so its handles follow the target's own axes.
        if (local)
        {
            Vector3 point = _targetTransform.position + _targetTransform.forward;
            _axesTransform.LookAt(point, _targetTransform.up);
        }
        else
        {
            _axesTransform.eulerAngles = Vector3.zero;
        }

        // The target's rotation relative to the gizmo, so that a turn of the gizmo turns the target
        // with it from where it is.
        _rotationOffset = Quaternion.Inverse(_axesTransform.rotation) * _targetTransform.rotation;
    }



    public void Manipulate(AxisType axis)
    {
        // Any other axis value is treated as a rotation handle.
        if(axis == AxisType.TranslateX || axis == AxisType.TranslateY || axis == AxisType.TranslateZ)
        {
            StartCoroutine(MonitorTranslateAxisGrab(axis));
        }
        else
        {
            StartCoroutine(MonitorRotateAxisGrab(axis));
        }
    }

    private IEnumerator MonitorTranslateAxisGrab(AxisType axis)
    {
        _gestureManager.MuteScrollWheelMovement = true;

        // The pointer is held at its grab-time distance for the whole drag, so the grab point
        // moves on a sphere around the gaze origin.
        float pointerDistance = _gazeManager.Distance;

        Vector3 initialGrabPoint = _gazeManager.Origin + _gazeManager.GazeDirection * pointerDistance;
        Vector3 currentGrabPoint = initialGrabPoint;
        // This is computed the same way as initialGrabPoint, so the update below leaves
        // currentGrabPoint equal to the live pointer position.
        Vector3 initialPointerPosition = _gazeManager.Origin + _gazeManager.GazeDirection * pointerDistance;

        Vector3 currentManipulationAxis = Vector3.right;

        switch (axis)
        {
            case AxisType.TranslateX:
                currentManipulationAxis = _isLocal ? _targetTransform.right : _axesTransform.right;
                break;
            case AxisType.TranslateY:
                currentManipulationAxis = _isLocal ? _targetTransform.up : _axesTransform.up;
                break;
            case AxisType.TranslateZ:
                currentManipulationAxis = _isLocal ? _targetTransform.forward : _axesTransform.forward;
                break;
        }
        
        do
        {
            Vector3 initialGrabPoint2Origin = currentGrabPoint - _axesTransform.position;

            Vector3 currentPos = _gazeManager.Origin + _gazeManager.GazeDirection * pointerDistance;
            Vector3 lastGripPosition = currentGrabPoint;
            currentGrabPoint = initialGrabPoint + currentPos - initialPointerPosition;

            Vector3 currentGrabPoint2Origin = currentGrabPoint - _axesTransform.position;

            // Both vectors are measured from the same gizmo position, so this is the pointer's
            // movement since the last frame projected onto the axis; for example, axis (1, 0, 0)
            // and a move of (0.2, 0.1, 0) give 0.2.
            float offset = Vector3.Dot(currentManipulationAxis, currentGrabPoint2Origin - initialGrabPoint2Origin);

            _axesTransform.position += currentManipulationAxis * offset;

            _targetTransform.position = _axesTransform.position;

            // AxisGrabbed is checked only after each frame, so at least one frame runs even if the
            // handle is released at once.
            yield return null;
        } while (_axesBehaviour.AxisGrabbed);

        _gestureManager.MuteScrollWheelMovement = false;
    }

    private IEnumerator MonitorRotateAxisGrab(AxisType axis)
    {
        _gestureManager.MuteScrollWheelMovement = true;
        
        float pointerDistance = _gazeManager.Distance;

        Vector3 initialGrabPoint = _gazeManager.Origin + _gazeManager.GazeDirection * pointerDistance;
        Vector3 currentGrabPoint = initialGrabPoint;
        Vector3 initialPointerPosition = _gazeManager.Origin + _gazeManager.GazeDirection * pointerDistance;
        Vector3 currentManipulationAxis = Vector3.right;

        switch (axis)
        {
            case AxisType.RotateX:
                currentManipulationAxis = _isLocal ? _targetTransform.right : _axesTransform.right;
                break;
            case AxisType.RotateY:
                currentManipulationAxis = _isLocal ? _targetTransform.up : _axesTransform.up;
                break;
            case AxisType.RotateZ:
                currentManipulationAxis = _isLocal ? _targetTransform.forward : _axesTransform.forward;
                break;
        }
        
        do
        {
            Vector3 currentPosition = _gazeManager.Origin + _gazeManager.GazeDirection * pointerDistance;
            Vector3 lastGripPosition = currentGrabPoint;
            currentGrabPoint = initialGrabPoint + currentPosition - initialPointerPosition;

            // The last and current grab points are projected into the plane across the axis, so
            // only motion around the axis produces a turn.
            Vector3 fromVector = Vector3.ProjectOnPlane(lastGripPosition - _axesTransform.position, currentManipulationAxis).normalized;
            Vector3 toVector = Vector3.ProjectOnPlane(currentGrabPoint - _axesTransform.position, currentManipulationAxis).normalized;

            Quaternion fromTo = Quaternion.FromToRotation(fromVector, toVector);

            Vector3 fromToAxis;
            float fromToAngle;
            fromTo.ToAngleAxis(out fromToAngle, out fromToAxis);

            // Turning about the gizmo's own position keeps it in place while its rotation changes.
            _axesTransform.RotateAround(_axesTransform.position, fromToAxis, fromToAngle);

            _targetTransform.rotation = _axesTransform.rotation * _rotationOffset;

            yield return null;
        } while (_axesBehaviour.AxisGrabbed);

        _gestureManager.MuteScrollWheelMovement = false;
    }

    private void Awake()
    {
        // The shared desktop gaze and gesture instances are read once here and used by every drag.
        _gazeManager = GazeManagerDesktop.Instance;
        _gestureManager = GestureManagerDesktop.Instance;
        _axesBehaviour = GetComponent<AxesBehaviour>();
    }

    private void Update()
    {
        // Space attaches the gizmo to _testObject in local mode and B does so in world mode. A
        // scene with no test object leaves the keys to flying up and returning to the floor.
        if (_testObject == null)
        {
            return;
        }
        if(Input.GetKeyDown(KeyCode.Space))
        {
            ShowOnTransform(_testObject.transform, true);
        }
        if (Input.GetKeyDown(KeyCode.B))
        {
            ShowOnTransform(_testObject.transform, false);
        }
    }
}
