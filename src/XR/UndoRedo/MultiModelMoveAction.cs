namespace XR.UndoRedo
{
    /// <summary>
    /// A move of several layout components at once, such as a group.
    /// </summary>
    public class MultiModelMoveAction : BaseMoveAction
    {
        private UndoRedoModelStruct[] _models;
        private bool _hasRedoPositions;

        /// <summary>
        /// The models hold the poses before the move; those after it come with SetRedoPosition
        /// unless they are known already.
        /// </summary>
        public MultiModelMoveAction(UndoRedoModelStruct[] models, bool hasRedoPositions)
        {
            _models = models;
            _hasRedoPositions = hasRedoPositions;
        }

        /// <summary>
        /// The poses after the move, by instance id.
        /// </summary>
        public void SetRedoPosition(UndoRedoModelStruct[] redoModels)
        {
            for (int i = 0; i < _models.Length; i++)
            {
                foreach (UndoRedoModelStruct redo in redoModels)
                {
                    if (redo._instanceID == _models[i]._instanceID)
                    {
                        _models[i]._redoPositions = redo._redoPositions;
                        _models[i]._redoRotations = redo._redoRotations;
                    }
                }
            }
            _hasRedoPositions = true;
        }

        public override void Undo()
        {
            foreach (UndoRedoModelStruct model in _models)
            {
                MoveAction.Place(model._instanceID, model._undoPositions[0], model._undoRotations[0]);
            }
        }

        public override void Redo()
        {
            if (_hasRedoPositions)
            {
                foreach (UndoRedoModelStruct model in _models)
                {
                    MoveAction.Place(model._instanceID, model._redoPositions[0], model._redoRotations[0]);
                }
            }
        }
    }
}
