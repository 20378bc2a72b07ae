namespace XR.UndoRedo
{
    /// <summary>
    /// A move of layout components or scenery: undone to where it started, redone to where it ended.
    /// </summary>
    public abstract class BaseMoveAction : BaseUndoAction
    {
        /// <summary>
        /// Hands the move to the session's undo listener, so that the other users can undo it too.
        /// </summary>
        public void NetworkUndoAction(IUndoActionListener listener) => listener.Move(this);
    }
}
