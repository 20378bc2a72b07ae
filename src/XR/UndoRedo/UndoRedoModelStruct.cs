using UnityEngine;

namespace XR.UndoRedo
{
    /// <summary>
    /// One component's part in a move of several: its instance id, and its local poses before
    /// (undo) and after (redo) the move.
    /// </summary>
    public struct UndoRedoModelStruct
    {
        public int _instanceID;
        public Vector3[] _undoPositions;
        public Quaternion[] _undoRotations;
        public Vector3[] _redoPositions;
        public Quaternion[] _redoRotations;
    }
}
