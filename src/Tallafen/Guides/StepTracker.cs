using System;
using System.Linq;
using Tallafen.Guides.UI;
using UnityEngine;

namespace Tallafen.Guides
{
    /// <summary>
    /// The step the operator is on: Next does it and goes to the following one; past the last
    /// step the guide ends with the end panel.
    /// </summary>
    public class StepTracker : MonoBehaviour
    {
        public static StepTracker Instance { get; private set; }

        public GuideStep CurrentStep { get; private set; }

        public void GoToStep(Guid stepId)
        {
            CurrentStep = GuidesManager.Instance.DataManager.Tasks.SelectMany(task => task.Steps).First(step => step.StepID == stepId);
            GuidesUI.StepPanel.ShowStep(CurrentStep);
        }

        public void NextStep()
        {
            GuidesManager.Instance.ProgressTracker.CompleteStep(CurrentStep);
            GuideStep[] steps = GuidesManager.Instance.DataManager.Tasks.SelectMany(task => task.Steps).ToArray();
            int next = Array.IndexOf(steps, CurrentStep) + 1;
            if (next < steps.Length)
            {
                GoToStep(steps[next].StepID);
            }
            else
            {
                CurrentStep = null;
                GuidesUI.StepPanel.SetStepPanelActive(false);
                GuidesUI.GuideEndPanel.SetGuideCompletePanelActive(true);
            }
        }

        private void Awake()
        {
            Instance = this;
        }
    }
}
