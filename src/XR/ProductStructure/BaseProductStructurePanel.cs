using System.Collections.Generic;
using System.Linq;
using Theorem.Panels;
using UnityEngine;
using UnityEngine.UI;
using XR.Assembly;
using XR.General;
using XR.MultiUserClient;
using XR.ProductionLayout;
using XR.Server;

namespace XR.ProductStructure
{
    /// <summary>
    /// The product structure panel: the models shown (the viewer's model, or a layout's models),
    /// and a chosen model's tree of nodes, whose rows select, hide, show and colour the parts. The
    /// panel opens from its control while the menu's mode makes it available.
    /// </summary>
    public abstract class BaseProductStructurePanel : MonoBehaviour
    {
        [SerializeField] private GameObject _window;
        [SerializeField] private Selectable _openControl;
        [SerializeField] private Image _defaultColourPickerImage;
        [SerializeField] protected ModelListingOverlay _modelListingOverlay;
        [SerializeField] protected ProductStructureOverlay _productStructureOverlay;
        [SerializeField] protected PanelTitleBar _panelTitleBar;
        [SerializeField] protected Color _defaultColour = new Color(1f, 0.6f, 0f);

        protected CADNode _selectedNode;
        protected BaseProductStructurePanelNode _selectedSearchNode;
        private readonly List<CADAssembly> _assemblies = new List<CADAssembly>();

        public static BaseProductStructurePanel Instance { get; private set; }

        public virtual void Initialise()
        {
            SetPanelPositionMode(PanelPositioningMode.Fixed);
            SetDefaultColourPickerImageColour(ApplicationManager.Instance.DefaultHighlightColour);
            SetPanelIsAvailable(false);
        }

        public virtual void DestroyPanel() => ClearPanel();

        /// <summary>
        /// The panel's control: opens it on the model listing.
        /// </summary>
        public void OpenPanel()
        {
            _window.SetActive(true);
            SetPanelPositionMode(PanelPositioningMode.Fixed);
            ShowModelListing();
        }

        /// <summary>
        /// The title bar's button: the panel places itself.
        /// </summary>
        public void SetAutoPosition() => SetPanelPositionMode(PanelPositioningMode.Auto);

        public void ClosePanel() => _window.SetActive(false);

        /// <summary>
        /// Lists the models shown: in a layout the main layout model and the components, otherwise
        /// the viewer's model.
        /// </summary>
        public virtual void ShowModelListing(bool isForced = false)
        {
            ResetPanel();
            _assemblies.Clear();
            if (ComponentManager.Instance != null)
            {
                foreach (SceneryAssembly scenery in FindObjectsOfType<SceneryAssembly>())
                {
                    _assemblies.Add(CADNode.BuildAssembly(scenery.transform, scenery.CadFile, null, AssemblyNodeType.Layout));
                }
                foreach (ComponentInstance component in FindObjectsOfType<ComponentInstance>().Where(instance => instance.InstanceId > 0).OrderBy(instance => instance.InstanceId))
                {
                    _assemblies.Add(CADNode.BuildAssembly(component.transform, component.CadFile, component, AssemblyNodeType.Part));
                }
            }
            else if (AssemblyManager.Instance.RootNode != null)
            {
                _assemblies.Add(CADNode.BuildAssembly(AssemblyManager.Instance.RootNode.transform, AssemblyManager.Instance.CadFile, null, AssemblyNodeType.Part));
            }
            _modelListingOverlay.ShowEntries(this, _assemblies);
        }

        /// <summary>
        /// Shows a model's node tree.
        /// </summary>
        public void ShowProductStructure(CADAssembly assembly)
        {
            ForgetSelectedNode();
            _productStructureOverlay.SetVisibility(true);
            _productStructureOverlay.ShowAssembly(this, assembly);
        }

        public void SelectNode(CADNode node)
        {
            ForgetSelectedNode();
            _selectedNode = node;
            node.PanelNode.SetSelectedVisuals();
        }

        /// <summary>
        /// The selected node is unselected before it is forgotten.
        /// </summary>
        private void ForgetSelectedNode()
        {
            if (_selectedNode != null && _selectedNode.PanelNode != null)
            {
                _selectedNode.PanelNode.UnselectNode();
            }
            _selectedNode = null;
        }

        public void RefreshNodeRows() => _productStructureOverlay.RefreshRows();

        /// <summary>
        /// Forgets the node tree and the selection; forcing it also empties the model listing.
        /// </summary>
        public virtual void ClearPanel(bool forceClearModels = false)
        {
            ForgetSelectedNode();
            _selectedSearchNode = null;
            _productStructureOverlay.Clear();
        }

        /// <summary>
        /// Every outline takes the default highlight colour again.
        /// </summary>
        public virtual void ResetOutlineColours()
        {
            _defaultColour = ApplicationManager.Instance.DefaultHighlightColour;
            foreach (OutlineEffect effect in FindObjectsOfType<OutlineEffect>(true))
            {
                effect.CustomColour = null;
            }
        }

        /// <summary>
        /// The outline colour of a node, found by its name in a layout component (by instance id)
        /// or in the model named.
        /// </summary>
        public void SetNodeOutlineColour(int instanceId, string modelName, string nodeName, Color colour)
        {
            CADAssembly assembly = _assemblies.First(candidate => instanceId > 0 ? candidate.Component != null && candidate.Component.InstanceId == instanceId : candidate.CadFile.Name == modelName);
            OutlineEffect.Ensure(assembly.TopNode.Descendants().First(node => node.Name == nodeName).Node).CustomColour = colour;
        }

        /// <summary>
        /// The panel can be opened only while available; it closes when it stops being.
        /// </summary>
        public void SetPanelIsAvailable(bool isAvailable)
        {
            _openControl.interactable = isAvailable;
            if (!isAvailable)
            {
                ClosePanel();
            }
        }

        /// <summary>
        /// In a session, only the presenter uses the rows' controls.
        /// </summary>
        public void SetCollaborationState(bool isCollaborating)
        {
            HostStateChanged(!isCollaborating || BaseNetworkClientMain.Instance == null || BaseNetworkClientMain.Instance.IsPresenter);
        }

        public void SetDefaultColourPickerImageColour(Color colour) => _defaultColourPickerImage.color = colour;

        /// <summary>
        /// The preferences may hold another default highlight colour.
        /// </summary>
        public void OnPreferenceManagerChanged() => SetDefaultColourPickerColour(ApplicationManager.Instance.DefaultHighlightColour, ApplicationManager.Instance.IsUserHighlightColour);

        /// <summary>
        /// The pointer on a model row outlines the model while it stays there.
        /// </summary>
        public void HighlightModelStateChanged(bool isHighlighted, CADAssembly assembly, bool isFromSession)
        {
            assembly.TopNode.IsHighlighted = isHighlighted;
            OutlineEffect.Ensure(assembly.TopNode.Node).enabled = isHighlighted;
        }

        /// <summary>
        /// A model's colour is sent on as its top node's.
        /// </summary>
        public void NetworkColourChanged(CADAssembly assembly, Color colour) => BaseProductStructureManager.Instance.NetworkOutlineColourChange(assembly.TopNode, colour);

        /// <summary>
        /// A fixed panel offers the button that places it automatically.
        /// </summary>
        protected virtual void SetPanelPositionMode(PanelPositioningMode positioningMode) => _panelTitleBar.SetAutoPositionButtonActive(positioningMode == PanelPositioningMode.Fixed);

        /// <summary>
        /// No tree shown.
        /// </summary>
        protected virtual void ResetPanel()
        {
            ClearPanel();
            _productStructureOverlay.SetVisibility(false);
        }

        protected abstract void SetDefaultColourPickerColour(Color colour, bool userDefaultColour);

        protected virtual void HostStateChanged(bool isHost)
        {
            foreach (BaseProductStructurePanelNode row in GetComponentsInChildren<BaseProductStructurePanelNode>(true))
            {
                row.HostStateChanged(isHost);
            }
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void Awake()
        {
            Instance = this;
        }

        private void Start() => Initialise();
    }
}
