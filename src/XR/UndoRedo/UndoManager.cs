using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace XR.UndoRedo
{
    /// <summary>
    /// Undoes what was done to the shown model: the recorded actions one at a time (and redoes
    /// them), and Undo All returns it to where it was loaded.
    /// </summary>
    public class UndoManager : MonoBehaviour
    {
        [SerializeField] private Transform _model;

        private readonly Stack<BaseUndoAction> _undoActions = new Stack<BaseUndoAction>();
        private readonly Stack<BaseUndoAction> _redoActions = new Stack<BaseUndoAction>();
        private Func<Vector3, Task> _undoAllAction;
        private Vector3 _loadedPosition;
        private bool _isEnabled = true;

        public static UndoManager Instance { get; private set; }

        /// <summary>
        /// Told after an action is undone, and after one is redone.
        /// </summary>
        public event Action AdditionalUndoHandlingActions;
        public event Action AdditionalRedoHandlingActions;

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
        /// Records an action done; what was undone can no longer be redone.
        /// </summary>
        public void Add(BaseUndoAction action)
        {
            _undoActions.Push(action);
            _redoActions.Clear();
        }

        /// <summary>
        /// Undo and redo are off while an action is being done, until it is recorded.
        /// </summary>
        public void SetState(bool isEnabled) => _isEnabled = isEnabled;

        public void Undo()
        {
            if (_isEnabled && _undoActions.Count > 0)
            {
                BaseUndoAction action = _undoActions.Pop();
                action.Undo();
                _redoActions.Push(action);
                AdditionalUndoHandlingActions?.Invoke();
            }
        }

        public void Redo()
        {
            if (_isEnabled && _redoActions.Count > 0)
            {
                BaseUndoAction action = _redoActions.Pop();
                action.Redo();
                _undoActions.Push(action);
                AdditionalRedoHandlingActions?.Invoke();
            }
        }

        /// <summary>
        /// Forgets the model's history: there is nothing left to undo.
        /// </summary>
        public Task Clear()
        {
            _undoAllAction = null;
            _undoActions.Clear();
            _redoActions.Clear();
            return Task.CompletedTask;
        }

        private void Awake()
        {
            Instance = this;
        }
    }
}
