using System.Globalization;
using TMPro;
using UnityEngine;

namespace XR.General
{
    /// <summary>
    /// The progress panel: what is being done and how far it has got.
    /// </summary>
    public class ProgressPanelViewModel : MonoBehaviour, IProgressIndicator
    {
        [SerializeField] private GameObject _panel;
        [SerializeField] private TextMeshProUGUI _message;
        [SerializeField] private TextMeshProUGUI _progress;

        /// <summary>
        /// The message shown; empty once the panel closes.
        /// </summary>
        public string Message => _panel.activeSelf ? _message.text : string.Empty;

        public void ShowProgress(string message)
        {
            _message.text = message;
            _panel.SetActive(true);
        }

        /// <summary>
        /// Shows the message, with a line of detail under it if one is given, and the percentage
        /// only if asked.
        /// </summary>
        public void ShowProgress(string message, string detail, bool showPercentage)
        {
            ShowProgress(detail == null ? message : message + "\n" + detail);
            _progress.gameObject.SetActive(showPercentage);
        }

        /// <summary>
        /// The panel closes once the progress is full.
        /// </summary>
        public void SetProgress(float progress) => SetProgress(progress, progress >= 1f);

        public void SetProgress(float progress, bool isComplete)
        {
            _progress.text = (progress * 100f).ToString("0", CultureInfo.InvariantCulture) + " %";
            if (isComplete && progress >= 1f)
            {
                _panel.SetActive(false);
            }
        }
    }
}
