/*
 * Shows one step inside a task's step list. Initialise stores the step's Guid, sets the number and
 * text, and wires the entry's Button to jump to that step. At Level4 difficulty the text is just
 * "Step N" rather than the description. The button is disabled while auto playback is on, but that
 * state is read only when Initialise runs.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Tallafen.Guides.AutoPlayback;

namespace Tallafen.Guides.UI
{
    public class UIStepPrefab : MonoBehaviour
    {
        [SerializeField] private TMP_Text _stepNumber;
        [SerializeField] private TMP_Text _stepDesc;
        [SerializeField] private GameObject _errorFlag;

        private Guid _stepId;

        /// <summary>
        /// Changed only through StepIsFailed. TaskBehaviour.TaskIsFailed reads it to decide whether
        /// the task's own error flag should show.
        /// </summary>
        private bool _isStepFailed;
        public bool IsStepFailed
        {
            get { return _isStepFailed; }
        }

        public void Initialise(Guid stepId, int stepNumber)
        {
            _stepId = stepId;

            string stepDescription = GuidesManager.Instance.DataManager.GetStepDescription(stepId);

            _stepNumber.text = stepNumber.ToString();
            _stepDesc.text = (DifficultyManager.Instance.Difficulty == GuideDifficulty.Level4) ? "Step " + stepNumber.ToString() : stepDescription;

            // Clearing runtime listeners first lets Initialise run again without stacking click
            // handlers.
            GetComponent<Button>().onClick.RemoveAllListeners();
            // The lambda reads the _stepId field, so a click uses the id set by the latest
            // Initialise.
            GetComponent<Button>().onClick.AddListener(() => GoToStep(_stepId));

            GetComponent<Button>().interactable = !AutoPlaybackManager.Instance.IsAutoPlaybackMode;
        }

        /// <summary>
        /// At Level4 the "Step N" placeholder is left in place rather than replaced by the
        /// description.
        /// </summary>
        public void UpdateStep()
        {
            if (DifficultyManager.Instance.Difficulty != GuideDifficulty.Level4)
            {
                _stepDesc.text = GuidesManager.Instance.DataManager.GetStepDescription(_stepId);
            }
        }

        public void StepIsFailed(bool failed)
        {
            _errorFlag.SetActive(failed);
            _isStepFailed = failed;
        }

        /// <summary>
        /// Moves the tracker to the step first, then shows the step panel and hides the
        /// guide-complete panel.
        /// </summary>
        private void GoToStep(Guid stepId)
        {
            StepTracker.Instance.GoToStep(stepId);
            GuidesUI.StepPanel.SetStepPanelActive(true);
            GuidesUI.GuideEndPanel.SetGuideCompletePanelActive(false);
        }
    }
}
