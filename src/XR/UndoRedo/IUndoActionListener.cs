namespace XR.UndoRedo
{
    /// <summary>
    /// Takes the undoable actions that the session shares with the other users.
    /// </summary>
    public interface IUndoActionListener
    {
        void Move(BaseMoveAction action);

        void OutlineColour(int instanceId, string nodeName, string newColour, string oldColour, string modelName);
    }
}
