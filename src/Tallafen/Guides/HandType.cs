namespace Tallafen.Guides
{
    /// <summary>
    /// The hand a hand shape shows.
    /// </summary>
    public enum HandType
    {
        RightHand,
        LeftHand
    }
}
