using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using XR.CADModel;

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
        /// Hides a component; the flags are whether the hide can be undone and is sent on to the
        /// session, neither of which a single user has.
        /// </summary>
        public Task Hide(GameObject component, bool addToUndo, bool sendToSession) => Hide(component);

        /// <summary>
        /// Shows a hidden component.
        /// </summary>
        public Task Show(GameObject component, bool addToUndo, bool sendToSession)
        {
            _hidden.Remove(component);
            component.SetActive(true);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Shows the component hidden last.
        /// </summary>
        public void Show(bool addToUndo = true)
        {
            if (_hidden.Count > 0)
            {
                GameObject component = _hidden[_hidden.Count - 1];
                _hidden.RemoveAt(_hidden.Count - 1);
                component.SetActive(true);
            }
        }

        /// <summary>
        /// Shows every hidden component and every component the model started with.
        /// </summary>
        public void ShowAll(bool addToUndo = true)
        {
            _hidden.ForEach(component => component.SetActive(true));
            _hidden.Clear();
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

        public void SetInitialInstances(Dictionary<string, MeshNodeViewModel> instances) => _initialInstances = instances;

        private void Awake()
        {
            Instance = this;
        }
    }
}
