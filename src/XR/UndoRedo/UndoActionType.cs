namespace XR.UndoRedo
{
    /// <summary>
    /// The kinds of move that a grab records.
    /// </summary>
    public enum UndoActionType
    {
        Move,
        MultiModelMove,
        MoveScenery
    }
}
