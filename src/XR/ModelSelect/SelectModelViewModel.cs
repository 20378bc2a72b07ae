using System;
using System.Collections;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using XR.External;
using XR.General;
using XR.Utility;

namespace XR.ModelSelect
{
    /// <summary>
    /// The model selection menu: a row for each model on the server, with a button to view it and
    /// one for each of its experiences. While a pick loads, the menu cannot be used.
    /// </summary>
    public class SelectModelViewModel : MonoBehaviour, IModelSelection
    {
        [SerializeField] private CanvasGroup _menu;
        [SerializeField] private Transform _rows;
        [SerializeField] private TextMeshProUGUI _status;
        [SerializeField] private GameObject _rowPrefab;
        [SerializeField] private ButtonBehaviour _buttonPrefab;
        [SerializeField] private bool _useLayoutHeightOffset;

        private Action _closeAction;

        public event Action<CADFile, Experience, bool, Action<Transform>> ModelSelected;

        public event Action ExitScene;

        public bool UseLayoutHeightOffset => _useLayoutHeightOffset;

        /// <summary>
        /// Opens the menu on the server's current list of models.
        /// </summary>
        public void Show()
        {
            _menu.gameObject.SetActive(true);
            EnableMenu();
            StartCoroutine(ListModels());
        }

        public void EnableMenu() => _menu.interactable = true;

        public void SetCloseAction(Action closeAction) => _closeAction = closeAction;

        /// <summary>
        /// The close button: the selection hides and its close action runs.
        /// </summary>
        public void Close()
        {
            _menu.gameObject.SetActive(false);
            _closeAction?.Invoke();
        }

        public void SelectedModelLoaded(CADFile file) => _menu.gameObject.SetActive(false);

        /// <summary>
        /// The menu's Exit button.
        /// </summary>
        public void Exit() => ExitScene?.Invoke();

        private IEnumerator ListModels()
        {
            _status.text = "Getting models...";
            _rows.RemoveContents();
            Task<CADFile[]> listing = WebClientManager.Instance.GetModelsAsync();
            yield return new WaitUntil(() => listing.IsCompleted);
            if (!listing.IsCompletedSuccessfully)
            {
                _status.text = "The models could not be listed: " + listing.Exception.InnerException.Message;
                yield break;
            }
            _status.text = "";
            foreach (CADFile file in listing.Result)
            {
                GameObject row = Instantiate(_rowPrefab, _rows);
                row.name = file.Name;
                row.GetComponentInChildren<TextMeshProUGUI>().text = file.Name;
                AddButton(row.transform, "View", file, null);
                foreach (Experience experience in file.Experiences ?? new Experience[0])
                {
                    AddButton(row.transform, experience.Name, file, experience);
                }
            }
        }

        private void AddButton(Transform row, string label, CADFile file, Experience experience)
        {
            ButtonBehaviour button = Instantiate(_buttonPrefab, row);
            button.name = label;
            button.GetComponentInChildren<TextMeshProUGUI>().text = label;
            button.onClick.AddListener(() =>
            {
                _menu.interactable = false;
                ModelSelected?.Invoke(file, experience, true, null);
            });
        }
    }
}
