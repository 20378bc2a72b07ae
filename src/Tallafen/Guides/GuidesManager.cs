using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Tallafen.Guides.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using XR.Assembly;
using XR.External;
using XR.General;
using XR.ProductionLayout;
using XR.Server;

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

        private readonly Dictionary<GameObject, GuidesObject> _guidesObjects = new Dictionary<GameObject, GuidesObject>();
        private Task<GuideDataManager> _loading;
        private bool _isStarted;

        public static GuidesManager Instance { get; private set; }

        public string Guide { get; private set; }

        public GuideDataManager DataManager { get; private set; }

        public ProgressTracker ProgressTracker { get; } = new ProgressTracker();

        public Mode CurrentMode { get; private set; }

        /// <summary>
        /// Whether the guide is being authored rather than followed.
        /// </summary>
        public bool IsAuthorMode => _isStarted && CurrentMode == Mode.Author;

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
            _isStarted = true;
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
            if (IsAuthorMode)
            {
                AuthorMenu.Instance.StartCoroutine("StartGuide");
            }
        }

        /// <summary>
        /// The guides object of what is in the scene at the target: the component it is part of, or
        /// the scenery's node that holds it, or the shape it is part of; none for anything else.
        /// </summary>
        public GuidesObject GetGuidesObject(GameObject target)
        {
            LayoutModelInstance model = target.transform.GetComponentsInParent<LayoutModelInstance>().FirstOrDefault(instance => instance is SceneryAssembly || instance.InstanceId > 0);
            if (model == null)
            {
                return _guidesObjects.Values.OfType<GuidesShape>().FirstOrDefault(shape => target.transform.IsChildOf(shape.ActiveTransform));
            }
            ComponentInstance component = model as ComponentInstance;
            CADAssembly assembly = CADNode.BuildAssembly(model.transform, model.CadFile, component, component != null ? AssemblyNodeType.Part : AssemblyNodeType.Layout);
            return GetGuidesObject(component != null ? assembly.TopNode : assembly.TopNode.Descendants().Last(node => target.transform.IsChildOf(node.Node.transform)));
        }

        /// <summary>
        /// The guides object of a node: a layout component at its top, the assembly at the top of
        /// the scenery, an assembly node below; each is made once and kept.
        /// </summary>
        public GuidesObject GetGuidesObject(CADNode node)
        {
            if (!_guidesObjects.TryGetValue(node.Node, out GuidesObject guidesObject))
            {
                Transform top = node.Assembly.TopNode.Node.transform;
                if (node != node.Assembly.TopNode)
                {
                    guidesObject = new GhostParent(GuideObjectType.AssemblyNode, node.Node.transform, node, BaseComponentInstance.EnsureComponentInstance(node.Node, top));
                }
                else if (node.Assembly.Component != null)
                {
                    guidesObject = new GhostParent(GuideObjectType.Component, top, node, node.Assembly.Component);
                }
                else
                {
                    guidesObject = new GuidesObject(GuideObjectType.Assembly, top, node, null);
                }
                _guidesObjects[node.Node] = guidesObject;
            }
            return guidesObject;
        }

        public void AddGuidesObject(GuidesObject guidesObject) => _guidesObjects[guidesObject.ActiveTransform.gameObject] = guidesObject;

        /// <summary>
        /// Leaves the guide: its scene unloads and the layout stays.
        /// </summary>
        public void ExitGuides() => SceneManager.UnloadSceneAsync(gameObject.scene.name);

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            BaseGestureManager.Instance.PointerTriggerDownStateChanged += OnPointerTriggerDownStateChanged;
        }

        /// <summary>
        /// In author mode, what the author clicks in the scene becomes the highlighted object.
        /// </summary>
        private void OnPointerTriggerDownStateChanged(bool isDown)
        {
            BaseGazeManager gaze = BaseGazeManager.Instance;
            GuidesObject clicked = isDown && IsAuthorMode && !gaze.IsOnUI && gaze.FocusedObject != null ? GetGuidesObject(gaze.FocusedObject) : null;
            if (clicked != null)
            {
                AuthorMenuInfoPanel.Instance.ShowInfoForGuidesObject(clicked, true);
            }
        }

        private void OnDestroy()
        {
            if (BaseGestureManager.Instance != null)
            {
                BaseGestureManager.Instance.PointerTriggerDownStateChanged -= OnPointerTriggerDownStateChanged;
            }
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
