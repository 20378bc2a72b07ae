/// <summary>
/// The handles of the axes gizmo: a move along, or a turn about, each axis.
/// </summary>
public enum AxisType
{
    TranslateX,
    TranslateY,
    TranslateZ,
    RotateX,
    RotateY,
    RotateZ
}
