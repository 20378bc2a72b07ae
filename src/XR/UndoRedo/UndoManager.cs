using System;
using System.Threading.Tasks;
using UnityEngine;

namespace XR.UndoRedo
{
    /// <summary>
    /// Undoes what was done to the shown model: Undo All returns it to where it was loaded.
    /// </summary>
    public class UndoManager : MonoBehaviour
    {
        [SerializeField] private Transform _model;

        private Func<Vector3, Task> _undoAllAction;
        private Vector3 _loadedPosition;

        public static UndoManager Instance { get; private set; }

        /// <summary>
        /// Returns the model to its loaded state, given the position it was loaded at: the position
        /// it has when the action is set.
        /// </summary>
        public Func<Vector3, Task> UndoAllAction
        {
            get { return _undoAllAction; }
            set
            {
                _undoAllAction = value;
                _loadedPosition = _model.localPosition;
            }
        }

        /// <summary>
        /// The menu's Undo All button.
        /// </summary>
        public void UndoAll() => _undoAllAction?.Invoke(_loadedPosition);

        /// <summary>
        /// Forgets the model's history: there is nothing left to undo.
        /// </summary>
        public void Clear() => _undoAllAction = null;

        private void Awake()
        {
            Instance = this;
        }
    }
}
