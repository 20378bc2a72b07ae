using TMPro;
using UnityEngine;
using UnityEngine.UI;
using XR.Assembly;
using XR.General;

namespace XR.ProductStructure
{
    /// <summary>
    /// A row of the node tree: the node's name, the button that expands it when it has children,
    /// selection, highlight, hide and show, and its outline colour.
    /// </summary>
    public abstract class BaseProductStructurePanelNode : MonoBehaviour
    {
        [SerializeField] protected Image _backgroundImage;
        [SerializeField] protected TextScroller _textScroller;
        [SerializeField] private TMP_Text _nameText;
        [SerializeField] private CanvasGroup _rowGroup;
        [SerializeField] private GameObject _highlight;
        [SerializeField] private Color _defaultColour;
        [SerializeField] private Color _alternateColour;

        protected CADNode _pairedNode;
        protected bool _isExpanded;
        private BaseProductStructurePanel _panel;

        public CADNode PairedNode => _pairedNode;

        public bool IsExpanded => _isExpanded;

        protected virtual bool CanShowExpandButton => _pairedNode.Children.Length > 0;

        public void Initialise(BaseProductStructurePanel panel, CADNode node)
        {
            _panel = panel;
            _pairedNode = node;
            node.PanelNode = this;
            _nameText.text = node.Name;
            SetExpandButtonGroupState(CanShowExpandButton);
            SetExpandedStateVisuals();
            UpdateNodeColour();
            UpdateHighlightState();
        }

        /// <summary>
        /// The row's click: its node becomes the panel's selection.
        /// </summary>
        public void OnNodeSelected() => _panel.SelectNode(_pairedNode);

        public void OnExpandPressed()
        {
            _isExpanded = !_isExpanded;
            SetExpandedStateVisuals();
            _panel.RefreshNodeRows();
        }

        public void OnHidePressed() => HideNode(_pairedNode.Node);

        public void OnShowPressed() => ShowNode(_pairedNode.Node);

        /// <summary>
        /// The selected node is highlighted: its outline shows.
        /// </summary>
        public virtual void SetSelectedVisuals()
        {
            _pairedNode.IsHighlighted = true;
            OutlineEffect.Ensure(_pairedNode.Node).enabled = true;
            UpdateHighlightState();
        }

        public void UnselectNode()
        {
            _pairedNode.IsHighlighted = false;
            OutlineEffect.Ensure(_pairedNode.Node).enabled = false;
            _backgroundImage.color = _defaultColour;
            UpdateNodeColour();
            UpdateHighlightState();
        }

        /// <summary>
        /// Rows are striped: every other one takes the alternate colour.
        /// </summary>
        public virtual void UpdateNodeColour()
        {
            _backgroundImage.color = transform.GetSiblingIndex() % 2 == 0 ? _defaultColour : _alternateColour;
        }

        public void SetOutlineEffectColour(Color colour) => OutlineEffect.Ensure(_pairedNode.Node).CustomColour = colour;

        public virtual void HostStateChanged(bool isHost)
        {
        }

        /// <summary>
        /// A disabled row cannot be used; a highlighted one shows its highlight.
        /// </summary>
        public void UpdateHighlightState(bool isDisabled, bool isHighlighted)
        {
            _rowGroup.interactable = !isDisabled;
            _highlight.SetActive(isHighlighted);
        }

        protected virtual void UpdateHighlightState() => UpdateHighlightState(false, _pairedNode.IsHighlighted);

        protected abstract void ShowNode(GameObject node);

        protected abstract void HideNode(GameObject node);

        protected abstract void SetExpandedStateVisuals();

        protected abstract void SetExpandButtonGroupState(bool state);
    }
}
