namespace Tallafen.Guides
{
    /// <summary>
    /// The curve of an arrow shape.
    /// </summary>
    public enum ArrowCurvature
    {
        Straight,
        CurvedLeft,
        CurvedRight
    }
}
