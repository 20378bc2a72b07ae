using UnityEngine;
using XR.General;

/// <summary>
/// The desktop gaze: the pointer ray goes from the camera through the mouse, or through the screen
/// centre while the cursor is locked.
/// </summary>
public class GazeManagerDesktop : BaseGazeManager
{
    private void Update()
    {
        bool isLocked = Cursor.lockState == CursorLockMode.Locked;
        UpdateGaze(isLocked ? new Vector3(Screen.width / 2f, Screen.height / 2f, 0f) : Input.mousePosition);
    }
}
