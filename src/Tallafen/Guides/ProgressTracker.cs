using System.Collections.Generic;
using System.Linq;
using Tallafen.Guides.UI;

namespace Tallafen.Guides
{
    /// <summary>
    /// The operator's progress through a guide: the steps done with Next. A step not done by the
    /// end of the guide, one jumped over, is failed, and so is its task.
    /// </summary>
    public class ProgressTracker
    {
        private readonly HashSet<System.Guid> _completedSteps = new HashSet<System.Guid>();

        public void Reset() => _completedSteps.Clear();

        public void CompleteStep(GuideStep step) => _completedSteps.Add(step.StepID);

        /// <summary>
        /// Flags the failed steps and tasks in the outline and gives the end panel the grading: a
        /// summary of the steps done, and the failed steps in detail.
        /// </summary>
        public void DisplayFailures()
        {
            List<GuideTask> tasks = GuidesManager.Instance.DataManager.Tasks;
            List<string> failures = new List<string>();
            for (int taskIndex = 0; taskIndex < tasks.Count; taskIndex++)
            {
                bool taskFailed = false;
                for (int stepIndex = 0; stepIndex < tasks[taskIndex].Steps.Count; stepIndex++)
                {
                    bool failed = !_completedSteps.Contains(tasks[taskIndex].Steps[stepIndex].StepID);
                    GuidesUI.OutlinePanel.IsStepFailed(taskIndex, stepIndex, failed);
                    if (failed)
                    {
                        taskFailed = true;
                        failures.Add(string.Format("Task {0}, step {1}: {2}", taskIndex + 1, stepIndex + 1, tasks[taskIndex].Steps[stepIndex].Description));
                    }
                }
                GuidesUI.OutlinePanel.IsTaskFailed(taskIndex, taskFailed);
            }
            int steps = tasks.Sum(task => task.Steps.Count);
            GuidesUI.GuideEndPanel.DisplayGradingArea(string.Format("{0} of {1} steps done.", steps - failures.Count, steps), string.Join("\n", failures), failures.Count > 0);
        }
    }
}
