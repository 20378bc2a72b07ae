namespace Tallafen.Guides
{
    /// <summary>
    /// How much help an operator gets; at Level4 the steps are only numbered.
    /// </summary>
    public enum GuideDifficulty
    {
        Level1,
        Level2,
        Level3,
        Level4
    }
}
