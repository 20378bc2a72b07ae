using UnityEngine;
using XR.ProductionLayout;

namespace XR.UndoRedo
{
    /// <summary>
    /// A move of one layout component, found by its instance id: its local pose before and after.
    /// </summary>
    public class MoveAction : BaseMoveAction
    {
        private readonly int _instanceId;
        private readonly Vector3 _undoPosition;
        private readonly Quaternion _undoRotation;
        private Vector3 _redoPosition;
        private Quaternion _redoRotation;

        public MoveAction(int instanceId, Vector3 undoPosition, Quaternion undoRotation)
        {
            _instanceId = instanceId;
            _undoPosition = undoPosition;
            _undoRotation = undoRotation;
        }

        public void SetRedoPosition(Vector3 redoPosition, Quaternion redoRotation)
        {
            _redoPosition = redoPosition;
            _redoRotation = redoRotation;
        }

        public override void Undo() => Place(_instanceId, _undoPosition, _undoRotation);

        public override void Redo() => Place(_instanceId, _redoPosition, _redoRotation);

        /// <summary>
        /// Puts the layout component with the instance id at a local pose.
        /// </summary>
        public static void Place(int instanceId, Vector3 position, Quaternion rotation)
        {
            foreach (ComponentInstance instance in Object.FindObjectsOfType<ComponentInstance>(true))
            {
                if (instance.InstanceId == instanceId)
                {
                    instance.transform.localPosition = position;
                    instance.transform.localRotation = rotation;
                }
            }
        }
    }
}
