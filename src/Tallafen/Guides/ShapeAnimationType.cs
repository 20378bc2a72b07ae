namespace Tallafen.Guides
{
    /// <summary>
    /// How a shape moves to draw the eye.
    /// </summary>
    public enum ShapeAnimationType
    {
        None,
        Pulse,
        FadeInOut
    }
}
