/*
 * Shows one task of the current guide as a row in the outline panel, using TaskIndex to look up
 * GuidesManager.Instance.DataManager.Tasks. WriteTask must come before the other members: it
 * stores the outline view model and fills the row. It also creates one UIStepPrefab child per
 * step, and those children are what UpdateTask refreshes and TaskIsFailed inspects.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Tallafen.Guides.UI
{
    public class TaskBehaviour : MonoBehaviour
    {

        [SerializeField] private GameObject _stepContainer;
        [SerializeField] private GameObject _stepPrefab;
        [SerializeField] private TMP_Text _taskNumber;
        [SerializeField] private TMP_Text _taskString;
        [SerializeField] private GameObject _errorFlag;

        /// <summary>
        /// Kept in the same order as the task's Steps, so a zero-based step index here matches the
        /// data. WriteSteps only ever appends to this list.
        /// </summary>
        private List<UIStepPrefab> _steps = new List<UIStepPrefab>();

        private OutlinePanelViewModel _outlinePanelVM;

        public int TaskIndex { get; private set; }

        public void WriteTask(OutlinePanelViewModel outlinePanel, int taskIndex)
        {
            _outlinePanelVM = outlinePanel;
            TaskIndex = taskIndex;
            // Shown 1-based, so TaskIndex 0 appears as "1".
            _taskNumber.text = (TaskIndex + 1).ToString();
            _taskString.text = GuidesManager.Instance.DataManager.Tasks[TaskIndex].Description;
            WriteSteps();
        }

        public void UpdateTask()
        {
            _taskString.text = GuidesManager.Instance.DataManager.Tasks[TaskIndex].Description;
            
            foreach(UIStepPrefab step in _steps)
            {
                step.UpdateStep();
            }
        }

        private void WriteSteps()
        {
            for(int i = 0; i < GuidesManager.Instance.DataManager.Tasks[TaskIndex].Steps.Count; i++)
            {
                UIStepPrefab tempStep = Instantiate(_stepPrefab).GetComponent<UIStepPrefab>();
                // Passing false keeps the prefab's local layout values instead of preserving its
                // world position under the container.
                tempStep.transform.SetParent(_stepContainer.transform, false);
                tempStep.Initialise(GuidesManager.Instance.DataManager.Tasks[TaskIndex].Steps[i].StepID, i + 1);
                _steps.Add(tempStep);
            }
        }


        /// <summary>
        /// Starts collapsed. In VR, OnClick expands and collapses it.
        /// </summary>
        private void Awake()
        {
            _stepContainer.SetActive(false);
        }

        /// <summary>
        /// Off VR the step list is never toggled; only the outline panel's rect is rebuilt.
        /// </summary>
        public void OnClick()
        {
            if (PlatformHandler.IsVR)
            {
                _stepContainer.SetActive(!_stepContainer.activeSelf);
                _outlinePanelVM.RebuildLayout();
            }
            else
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(_outlinePanelVM.OutlinePanelObject.GetComponent<RectTransform>());
            }
        }

        /// <summary>
        /// The flag shows if the argument is true or if any step reports failure. Passing false
        /// cannot hide it while a step is still failed.
        /// </summary>
        public void TaskIsFailed(bool failed)
        {
            foreach (UIStepPrefab step in _steps)
            {
                if (step.IsStepFailed)
                {
                    failed = true;
                }
            }
            _errorFlag.SetActive(failed);
        }

        /// <summary>
        /// stepIndex must lie within _steps, or the list indexer throws.
        /// </summary>
        public void TaskStepIsFailed(int stepIndex, bool failed)
        {
            _steps[stepIndex].StepIsFailed(failed);
        }
    }
}
