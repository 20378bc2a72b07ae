using System;
using TMPro;
using UnityEngine;

namespace XR.General
{
    /// <summary>
    /// The error panel: a title and a message; closing it runs the close action.
    /// </summary>
    public class ErrorPanelViewModel : MonoBehaviour, IErrorDisplay
    {
        [SerializeField] private GameObject _panel;
        [SerializeField] private TextMeshProUGUI _title;
        [SerializeField] private TextMeshProUGUI _message;

        private Action _closeAction;

        public void ShowError(string title, string message)
        {
            _title.text = title;
            _message.text = message;
            _panel.SetActive(true);
        }

        /// <summary>
        /// Shows the error; one that is an error, not only a notice, is also logged as one.
        /// </summary>
        public void ShowError(string title, string message, bool error)
        {
            if (error)
            {
                Debug.LogError(title + ": " + message);
            }
            ShowError(title, message);
        }

        public void SetCloseAction(Action closeAction) => _closeAction = closeAction;

        /// <summary>
        /// The panel's Close button.
        /// </summary>
        public void Close()
        {
            _panel.SetActive(false);
            _closeAction?.Invoke();
        }
    }
}
