/*
 * Drives hover and grab feedback for a gizmo's six move and turn handles. Hovering swells a
 * handle's scale. Pressing a handle records the grab in AxisGrabbed and passes the axis to the
 * AxesController on the same object, whose drag loop keeps running while AxisGrabbed stays true.
 */
using UnityEngine;

[RequireComponent(typeof(AxesController))]
public class AxesBehaviour : MonoBehaviour
{
    [SerializeField] private GameObject _translateXAxis;
    [SerializeField] private GameObject _translateYAxis;
    [SerializeField] private GameObject _translateZAxis;

    [SerializeField] private GameObject _rotateXAxis;
    [SerializeField] private GameObject _rotateYAxis;
    [SerializeField] private GameObject _rotateZAxis;

    private AxesController _controller;

    /// <summary>
    /// These are read from the X handles only, in Awake, so all three handles of each kind return
    /// to the X handle's starting scale.
    /// </summary>
    private Vector3 _startingTranslateScale;
    private Vector3 _startingRotateScale;

    public bool AxisGrabbed { get; private set; }

    public void OnAxisHover(AxisType axis, bool isHovering)
    {
        GameObject axisObj = _translateXAxis;
        switch (axis)
        {
            case AxisType.TranslateX:
                axisObj = _translateXAxis;
                break;

            case AxisType.TranslateY:
                axisObj = _translateYAxis;
                break;

            case AxisType.TranslateZ:
                axisObj = _translateZAxis;
                break;

            case AxisType.RotateX:
                axisObj = _rotateXAxis;
                break;

            case AxisType.RotateY:
                axisObj = _rotateYAxis;
                break;

            case AxisType.RotateZ:
                axisObj = _rotateZAxis;
                break;
        }

        // Translate handles double in x and z, and turn handles double only in z; for example, a
        // starting scale of (1, 2, 1) hovers to (2, 2, 2).
        if (axis == AxisType.TranslateX || axis == AxisType.TranslateY || axis == AxisType.TranslateZ)
        {
            axisObj.transform.localScale = isHovering ? new Vector3(_startingTranslateScale.x * 2, _startingTranslateScale.y, _startingTranslateScale.z * 2) : _startingTranslateScale;
        }
        else
        {
            axisObj.transform.localScale = isHovering ? new Vector3(_startingRotateScale.x, _startingRotateScale.y, _startingRotateScale.z * 2) : _startingRotateScale;
        }
    }

    public void OnAxisClick(AxisType axis, bool isDown)
    {
        // Releasing sets this to false, which ends the controller's drag loop at its next frame
        // check.
        AxisGrabbed = isDown;

        if (isDown)
        {
            _controller.Manipulate(axis);
        }
    }

    private void Awake()
    {
        _controller = GetComponent<AxesController>();
        _startingTranslateScale = _translateXAxis.transform.localScale;
        _startingRotateScale = _rotateXAxis.transform.localScale;
    }
}
