namespace XR.UndoRedo
{
    /// <summary>
    /// Something done that the undo manager can undo and then redo.
    /// </summary>
    public abstract class BaseUndoAction
    {
        public abstract void Undo();

        public abstract void Redo();
    }
}
