/*
 * The undo pose is fixed when the action is built, and the redo pose is set later through
 * SetRedoPosition. Either pose is applied as the local position and rotation of the piece at
 * _fullPath. The search for that piece runs again on each call.
 */
using UnityEngine;
using XR.ProductionLayout;

namespace XR.UndoRedo
{
    /// <summary>
    /// A move of a piece of scenery, found by its path of names from its scenery model.
    /// </summary>
    public class MoveSceneryAction : BaseMoveAction
    {
        private readonly string[] _fullPath;
        private readonly Vector3 _undoPosition;
        private readonly Quaternion _undoRotation;
        private Vector3 _redoPosition;
        private Quaternion _redoRotation;

        public MoveSceneryAction(string[] fullPath, Vector3 undoPosition, Quaternion undoRotation)
        {
            _fullPath = fullPath;
            _undoPosition = undoPosition;
            _undoRotation = undoRotation;
        }

        /// <summary>
        /// Must be called before Redo; until then the redo pose holds the struct defaults.
        /// </summary>
        public void SetRedoPosition(Vector3 redoPosition, Quaternion redoRotation)
        {
            _redoPosition = redoPosition;
            _redoRotation = redoRotation;
        }

        public override void Undo() => Place(_undoPosition, _undoRotation);

        public override void Redo() => Place(_redoPosition, _redoRotation);

        private void Place(Vector3 position, Quaternion rotation)
        {
            // Includes inactive objects. The pose is written to every scenery model whose name
            // path finds a piece, not just the first one.
            foreach (SceneryAssembly scenery in Object.FindObjectsOfType<SceneryAssembly>(true))
            {
                Transform piece = scenery.GetMeshByName(_fullPath);
                if (piece != null)
                {
                    piece.localPosition = position;
                    piece.localRotation = rotation;
                }
            }
        }
    }
}
