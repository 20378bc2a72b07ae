using TMPro;
using UnityEngine;

namespace Tallafen.Guides.UI
{
    /// <summary>
    /// The panel of the step the operator is on: its description, Next, and the outline's toggle.
    /// </summary>
    public class StepPanel : MonoBehaviour
    {
        [SerializeField] private GameObject _panelObj;
        [SerializeField] private TMP_Text _stepDescription;

        public void SetStepPanelActive(bool active) => _panelObj.SetActive(active);

        public void ShowStep(GuideStep step)
        {
            _stepDescription.text = step.Description;
            SetStepPanelActive(true);
        }

        /// <summary>
        /// The Next button.
        /// </summary>
        public void Next() => StepTracker.Instance.NextStep();
    }
}
