namespace XR.CADModel
{
    /// <summary>
    /// The side of the model that a view shows to the player.
    /// </summary>
    public enum ViewDirection
    {
        Front,
        Back,
        Left,
        Right,
        Top,
        Bottom
    }
}
