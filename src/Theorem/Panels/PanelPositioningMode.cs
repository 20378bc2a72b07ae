namespace Theorem.Panels
{
    /// <summary>
    /// Whether a panel stays where it is put, or places itself in front of the user.
    /// </summary>
    public enum PanelPositioningMode
    {
        Fixed,
        Auto
    }
}
