using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using XR.CADModel;
using XR.UndoRedo;

namespace XR.Visibility
{
    /// <summary>
    /// Hides components of the model and shows them again: the last hidden first, or all at once.
    /// </summary>
    public class BaseHideShowManager : MonoBehaviour
    {
        private readonly List<GameObject> _hidden = new List<GameObject>();
        private Dictionary<string, MeshNodeViewModel> _initialInstances = new Dictionary<string, MeshNodeViewModel>();

        public static BaseHideShowManager Instance { get; private set; }

        public Task Hide(GameObject component)
        {
            component.SetActive(false);
            _hidden.Remove(component);
            _hidden.Add(component);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Hides a component; the flags are whether the session's listener is told (it shares what
        /// the presenter does) and whether the hide can be undone.
        /// </summary>
        public Task Hide(GameObject component, bool notifySession, bool addToUndo)
        {
            Hide(component);
            Changed(new List<GameObject> { component }, false, notifySession, addToUndo);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Shows a hidden component, with the same flags.
        /// </summary>
        public Task Show(GameObject component, bool notifySession, bool addToUndo)
        {
            _hidden.Remove(component);
            component.SetActive(true);
            Changed(new List<GameObject> { component }, true, notifySession, addToUndo);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Shows the component hidden last.
        /// </summary>
        public void Show(bool addToUndo = true)
        {
            if (_hidden.Count > 0)
            {
                Show(_hidden[_hidden.Count - 1], true, addToUndo);
            }
        }

        /// <summary>
        /// Shows every hidden component and every component the model started with.
        /// </summary>
        public void ShowAll(bool addToUndo = true)
        {
            List<GameObject> shown = new List<GameObject>(_hidden);
            _hidden.ForEach(component => component.SetActive(true));
            _hidden.Clear();
            Changed(shown, true, true, addToUndo);
            foreach (MeshNodeViewModel instance in _initialInstances.Values)
            {
                instance.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Forgets the hidden components and the model's components.
        /// </summary>
        public void Reset()
        {
            _hidden.Clear();
            _initialInstances = new Dictionary<string, MeshNodeViewModel>();
        }

        /// <summary>
        /// Tells the session's listener of the components shown or hidden, and keeps the change
        /// for undo.
        /// </summary>
        private static void Changed(List<GameObject> components, bool isVisible, bool notifySession, bool addToUndo)
        {
            if (notifySession && ApplicationManager.Instance.HideShowActionListener != null)
            {
                components.ForEach(component => ApplicationManager.Instance.HideShowActionListener.SetInstanceVisibility(isVisible, component.name));
            }
            if (addToUndo && components.Count > 0)
            {
                UndoManager.Instance.Add(new HideShowAction(components, isVisible));
            }
        }

        public void SetInitialInstances(Dictionary<string, MeshNodeViewModel> instances) => _initialInstances = instances;

        private void Awake()
        {
            Instance = this;
        }
    }
}
