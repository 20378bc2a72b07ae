/*
 * Shows the end-of-guide panel with the guide title, a pass or fail message, a grading summary and
 * optional failure details. Opening the panel first asks the progress tracker to display failures
 * and then sets the title. DisplayGradingArea fills in the message and text areas, and
 * ToggleFailureDetails shows or hides the details. The layout is rebuilt after every change. Start
 * wires the restart and exit buttons and hides the panel.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Tallafen.Guides.UI
{
    public class GuideEndPanel : MonoBehaviour
    {
        private const string FailedMessage = "Unfortunately, you failed the guide.";
        private const string PassedMessage = "Well done!";

        [Header("Panel Object")]
        [SerializeField] private GameObject _panelObj;

        [Header("Rect Transforms for Layout Rebuilding")]
        [SerializeField] private RectTransform[] _rects;

        [Header("Guide Info")]
        [SerializeField] private TextMeshProUGUI _guideTitle;

        [Header("Main Text")]
        [SerializeField] private TextMeshProUGUI _passFailMessage;

        [Header("Grading Text")]
        [SerializeField] private TextMeshProUGUI _summaryTextArea;
        [SerializeField] private TextMeshProUGUI _detailsTextArea;

        [Header("Buttons")]
        [SerializeField] private Button _restartButton;
        [SerializeField] private Button _exitButton;

        [Header("GradingAreas")]
        [SerializeField] private GameObject _gradingArea;
        [SerializeField] private GameObject _detailsArea;

        public void SetGuideCompletePanelActive(bool active)
        {
            if (active)
            {
                // The failure display and the title are refreshed only when the panel is opened;
                // closing leaves them as they were.
                GuidesManager.Instance.ProgressTracker.DisplayFailures();
                _guideTitle.text = GuidesManager.Instance.DataManager.GuideName;
            }

            // The layout is rebuilt before the panel's active state changes.
            RebuildLayout();

            _panelObj.SetActive(active);
        }

        public void DisplayGradingArea(string summary, string details, bool guideFailed)
        {
            if (guideFailed)
            {
                _passFailMessage.text = FailedMessage;
            }
            else
            {
                _passFailMessage.text = PassedMessage;
            }
                
            _summaryTextArea.text = summary;
            _detailsTextArea.text = details;

            // Nothing in this class hides the grading area again.
            _gradingArea.SetActive(true);
            RebuildLayout();
        }

        public void ToggleFailureDetails(bool enabled)
        {
            _detailsArea.SetActive(enabled);
            RebuildLayout();
        }

        private void RebuildLayout()
        {
            // Each rect is rebuilt immediately, in array order, so text changes take effect within
            // the same frame.
            foreach (RectTransform rect in _rects)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
            }
        }


        private void Start()
        {
            _restartButton.onClick.AddListener(() => GuidesUI.Instance.ShowGuideStartPanel());
            _exitButton.onClick.AddListener(() => GuidesManager.Instance.ExitGuides());
            // The panel starts hidden. Because active is false, no progress or data lookups run
            // yet.
            SetGuideCompletePanelActive(false);
        }
    }
}
