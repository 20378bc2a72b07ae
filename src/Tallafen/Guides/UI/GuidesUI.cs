using UnityEngine;

namespace Tallafen.Guides.UI
{
    /// <summary>
    /// The guides' panels: the start panel, and the step, end and outline panels of a guide run.
    /// </summary>
    public class GuidesUI : MonoBehaviour
    {
        [SerializeField] private GuideStartPanel _startPanel;
        [SerializeField] private StepPanel _stepPanel;
        [SerializeField] private GuideEndPanel _guideEndPanel;
        [SerializeField] private OutlinePanelViewModel _outlinePanel;

        public static GuidesUI Instance { get; private set; }

        public static StepPanel StepPanel => Instance._stepPanel;

        public static GuideEndPanel GuideEndPanel => Instance._guideEndPanel;

        public static OutlinePanelViewModel OutlinePanel => Instance._outlinePanel;

        /// <summary>
        /// Back to the start: the run's panels close and the start panel opens.
        /// </summary>
        public void ShowGuideStartPanel()
        {
            _stepPanel.SetStepPanelActive(false);
            _guideEndPanel.SetGuideCompletePanelActive(false);
            _outlinePanel.SetOutlinePanelActive(false);
            _startPanel.SetStartPanelActive(true);
        }

        public GuideStartPanel StartPanel => _startPanel;

        private void Awake()
        {
            Instance = this;
        }
    }
}
