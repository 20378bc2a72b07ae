using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Tallafen.Guides.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using XR.External;

namespace Tallafen.Guides
{
    /// <summary>
    /// Runs the guide of a layout experience: loads the guide file from the model server, then
    /// runs it in the mode and at the level chosen on the start panel.
    /// </summary>
    public class GuidesManager : MonoBehaviour
    {
        /// <summary>
        /// Authoring a guide, or following it as an operator.
        /// </summary>
        public enum Mode
        {
            Author,
            Operator
        }

        private Task<GuideDataManager> _loading;

        public static GuidesManager Instance { get; private set; }

        public string Guide { get; private set; }

        public GuideDataManager DataManager { get; private set; }

        public ProgressTracker ProgressTracker { get; } = new ProgressTracker();

        public Mode CurrentMode { get; private set; }

        /// <summary>
        /// Whether the guide is being authored rather than followed.
        /// </summary>
        public bool IsAuthorMode => CurrentMode == Mode.Author;

        /// <summary>
        /// Told when a guide starts in a mode.
        /// </summary>
        public event Action OnModeChange;

        /// <summary>
        /// Loads the guide file; the start panel opens once it is loaded.
        /// </summary>
        public void LoadGuide(string guide)
        {
            Guide = guide;
            GuidesUI.Instance.StartPanel.ShowLoadingProgressPanel("Loading guide " + guide + "...");
            _loading = Task.Run(async () =>
            {
                string xml = await WebClientManager.Instance.GetExperienceFileAsync(ExperienceData.ModelId, guide);
                using (StringReader reader = new StringReader(xml))
                {
                    return (GuideDataManager)new XmlSerializer(typeof(GuideDataManager)).Deserialize(reader);
                }
            });
        }

        /// <summary>
        /// Starts the guide: an operator is taken to its first step, with the outline of its
        /// tasks.
        /// </summary>
        public void StartGuide(Mode mode, GuideDifficulty difficulty)
        {
            CurrentMode = mode;
            DifficultyManager.Instance.Difficulty = difficulty;
            ProgressTracker.Reset();
            GuidesUI.Instance.StartPanel.SetStartPanelActive(false);
            if (mode == Mode.Operator)
            {
                GuidesUI.OutlinePanel.InitialiseOnGuideStart();
                GuidesUI.OutlinePanel.SetOutlinePanelActive(true);
                StepTracker.Instance.GoToStep(DataManager.Tasks.First().Steps.First().StepID);
            }
            OnModeChange?.Invoke();
        }

        /// <summary>
        /// Leaves the guide: its scene unloads and the layout stays.
        /// </summary>
        public void ExitGuides() => SceneManager.UnloadSceneAsync(gameObject.scene.name);

        private void Awake()
        {
            Instance = this;
        }

        private void Update()
        {
            if (_loading != null && _loading.IsCompleted)
            {
                if (_loading.IsCompletedSuccessfully)
                {
                    DataManager = _loading.Result;
                    GuidesUI.Instance.StartPanel.HideProgressPanel();
                    GuidesUI.Instance.ShowGuideStartPanel();
                }
                else
                {
                    GuidesUI.Instance.StartPanel.HideProgressPanel();
                    GuidesUI.Instance.StartPanel.ShowErrorPanel("Guide", "The guide " + Guide + " could not be loaded: " + _loading.Exception.InnerException.Message, ExitGuides);
                }
                _loading = null;
            }
        }
    }
}
