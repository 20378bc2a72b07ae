/*
 * Lists a guide's tasks in the outline panel. One TaskBehaviour is created per data-manager task,
 * and each is given this view model and its index. Refresh, update and failure calls then reach
 * the task entries by walking the container's children and matching TaskIndex. The view model also
 * tracks which task is open, if any.
 */
using UnityEngine;
using Tallafen.Guides.ViewModels;
using UnityEngine.UI;

namespace Tallafen.Guides.UI
{
    public class OutlinePanelViewModel : MonoBehaviour
    {
        [SerializeField] private GameObject _outlinePanelObj;
        [SerializeField] private GameObject _taskPrefab;
        [SerializeField] private GameObject _tasksContainer;
        [SerializeField] private RectTransform[] _rects;

        private GuidesManager _guidesManager;

        public bool IsActive => _outlinePanelObj.activeSelf;
        /// <summary>
        /// Null means no task is open; Start sets it to null.
        /// </summary>
        public int? OpenTaskIndex { get; private set; }
        public GameObject OutlinePanelObject => _outlinePanelObj;

        public void SetOutlinePanelActive(bool active)
        {
            _outlinePanelObj.SetActive(active);
        }

        public void InitialiseOnGuideStart()
        {
            // Unity's Destroy is deferred to the end of the frame, so until then the container
            // holds both the old and the new entries.
            UnloadTasks();

            // With zero tasks the list is left empty.
            for (int taskIndex = 0; taskIndex < _guidesManager.DataManager.Tasks.Count; taskIndex++)
            {
                TaskBehaviour taskBehaviour = Instantiate(_taskPrefab, _tasksContainer.transform).GetComponent<TaskBehaviour>();
                // Each entry receives its position in DataManager.Tasks as its index; the failure
                // methods below match on that index.
                taskBehaviour.WriteTask(this, taskIndex);
            }
        }

        public void RefreshOutlinePanel()
        {
            // Clears the entries and builds them again for the guide's tasks.
            InitialiseOnGuideStart();
        }

        public void SetOpenTaskIndex(int? index)
        {
            OpenTaskIndex = index;
        }

        public void UpdateTasks()
        {
            foreach (Transform child in _tasksContainer.transform)
            {
                child.GetComponent<TaskBehaviour>().UpdateTask();
            }
        }

        public void RebuildLayout()
        {
            foreach (RectTransform rect in _rects)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
            }
        }

        public void IsTaskFailed(int taskIndex, bool failed)
        {
            // The loop does not stop at the first match, so every entry with the index is updated.
            // An index with no entry does nothing.
            foreach (Transform child in _tasksContainer.transform)
            {
                TaskBehaviour taskBehaviour = child.GetComponent<TaskBehaviour>();
                if (taskBehaviour.TaskIndex == taskIndex)
                {
                    taskBehaviour.TaskIsFailed(failed);
                }
            }
        }

        public void IsStepFailed(int taskIndex, int stepIndex, bool failed)
        {
            foreach (Transform child in _tasksContainer.transform)
            {
                TaskBehaviour taskBehaviour = child.GetComponent<TaskBehaviour>();
                if (taskBehaviour.TaskIndex == taskIndex)
                {
                    taskBehaviour.TaskStepIsFailed(stepIndex, failed);
                }
            }
        }

        private void PositionPanel()
        {
            if (PlatformHandler.IsVR)
            {
                Transform panel = _outlinePanelObj.transform;
                // In VR the panel is shifted 15 units along local x and 50 back along local z, and
                // turned 15 degrees in yaw. The shift is relative to the current values, so it is
                // applied once, from Start.
                panel.localPosition = new Vector3(panel.localPosition.x + 15f, panel.localPosition.y, panel.localPosition.z - 50f);
                panel.localEulerAngles = new Vector3(panel.localEulerAngles.x, panel.localEulerAngles.y - 15f, panel.localEulerAngles.z);
            }
        }

        private void UnloadTasks()
        {
            foreach (Transform child in _tasksContainer.transform)
            {
                Destroy(child.gameObject);
            }
        }

        private void Start()
        {
            _guidesManager = GuidesManager.Instance;
            PositionPanel();
            // The panel starts hidden with no task open.
            OpenTaskIndex = null;
            SetOutlinePanelActive(false);
        }
    }
}
