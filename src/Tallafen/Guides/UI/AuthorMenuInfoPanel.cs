using TMPro;
using UnityEngine;
using XR.Assembly;
using Tallafen.Guides.ViewModels;

namespace Tallafen.Guides.UI
{
    /// <summary>
    /// The author menu's panel of the highlighted guides object: its name and type, and the tabs
    /// and areas that follow it.
    /// </summary>
    public class AuthorMenuInfoPanel : MonoBehaviour, IHandheldMenuPanel
    {
        [SerializeField] private TextMeshProUGUI _objectName;
        [SerializeField] private TextMeshProUGUI _objectType;
        [SerializeField] private AuthorMenuTabbedPanelManager _tabbedPanelManager;
        [SerializeField] private TransformConstraintsPanel _transformConstraintsPanel;
        [SerializeField] private HandheldMenuPanelButton _handheldMenuPanelButton;

        public static AuthorMenuInfoPanel Instance { get; private set; }

        public GuidesObject CurrentlyDisplayedObject { get; private set; }

        public HandheldMenuPanelButton HandheldMenuPanelButton => _handheldMenuPanelButton;

        public void SetPanelActiveState(bool active) => gameObject.SetActive(active);

        /// <summary>
        /// Highlights the object: its panels are told of it. One the author picked in the scene is
        /// taken up for manipulation; any other ends the manipulation.
        /// </summary>
        public void ShowInfoForGuidesObject(GuidesObject guidesObject, bool isFromScene)
        {
            CurrentlyDisplayedObject = guidesObject;
            _objectName.text = guidesObject.Name;
            _objectType.text = guidesObject.ObjectType.ToString();
            if (isFromScene)
            {
                GuidesManipulationHandler.ManipulateObject(guidesObject);
            }
            else
            {
                GuidesManipulationHandler.EndManipulation();
            }
            _transformConstraintsPanel.UpdateActiveConstrainableObject(guidesObject);
            _tabbedPanelManager.OnNewObjectHighlighted(guidesObject);
            foreach (AuthorPanelSelectable selectable in GetComponentsInChildren<AuthorPanelSelectable>(true))
            {
                selectable.NewObjectHighlighted(guidesObject, guidesObject.Node);
            }
            foreach (AuthorPanelArea area in GetComponentsInChildren<AuthorPanelArea>(true))
            {
                area.LateNewObjectHighlighted(guidesObject, guidesObject.Node);
            }
        }

        /// <summary>
        /// A tree navigation button's handler: highlights the node's top, parent, first child or
        /// sibling.
        /// </summary>
        public void NavigateTree(TreeNavigationButton.ButtonType buttonType)
        {
            CADNode node = CurrentlyDisplayedObject.Node;
            CADNode target = buttonType switch
            {
                TreeNavigationButton.ButtonType.Top => node.Assembly.TopNode,
                TreeNavigationButton.ButtonType.Up => node.Parent,
                TreeNavigationButton.ButtonType.Left => node.NextSibling,
                TreeNavigationButton.ButtonType.Down => node.Children[0],
                _ => node.PreviousSibling
            };
            ShowInfoForGuidesObject(GuidesManager.Instance.GetGuidesObject(target), true);
        }

        public void RebuildLayout() => UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);

        private void Awake()
        {
            Instance = this;
        }
    }
}
