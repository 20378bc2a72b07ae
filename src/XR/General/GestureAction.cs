namespace XR.General
{
    /// <summary>
    /// What the gesture input (wheel, gesture axes, mouse drag) drives: nothing (a tap selects), zoom,
    /// rotation about Y, rotation in both axes, or follow.
    /// </summary>
    public enum GestureAction
    {
        Tap,
        Zoom,
        RotateAboutY,
        RotateHV,
        Follow
    }
}
