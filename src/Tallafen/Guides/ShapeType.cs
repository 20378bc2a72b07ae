namespace Tallafen.Guides
{
    /// <summary>
    /// The kinds of shape an author places.
    /// </summary>
    public enum ShapeType
    {
        Area,
        Arrow,
        Hand
    }
}
