using UnityEngine;
using XR.General;

/// <summary>
/// One handle of the axes gizmo: the pointer on it hovers the handle, and pressing the pointer
/// there grabs it until the press ends.
/// </summary>
public class AxisHandleBehaviour : MonoBehaviour, IGazeEnterExitHandler
{
    [SerializeField] private AxisType _axis;
    [SerializeField] private AxesBehaviour _axesBehaviour;

    private bool _isHovered;
    private bool _isGrabbed;

    public string GetName() => name;

    public void OnGazeEnter(IGazeRay ray)
    {
        _isHovered = true;
        _axesBehaviour.OnAxisHover(_axis, true);
    }

    public void OnGazeExit(IGazeRay ray)
    {
        _isHovered = false;
        _axesBehaviour.OnAxisHover(_axis, false);
    }

    private void OnPointerDownStateChanged(bool isDown)
    {
        if (isDown ? _isHovered : _isGrabbed)
        {
            _isGrabbed = isDown;
            _axesBehaviour.OnAxisClick(_axis, isDown);
        }
    }

    private void Start()
    {
        BaseGestureManager.Instance.PointerTriggerDownStateChanged += OnPointerDownStateChanged;
    }
}
