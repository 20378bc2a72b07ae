/*
 * Represents a tree node that hides and shows its model through the hide/show manager, colours its
 * background when selected, and fades and blocks its hide/show and outline controls for non-hosts.
 * While guides are active the expand button may show and layout highlighting is turned off.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using XR.Visibility;

namespace XR.ProductStructure
{
    public class ProductStructurePanelNode : BaseProductStructurePanelNode
    {
        [Header("Desktop Settings")]
        [SerializeField] private Color _selectedColour;

        [SerializeField] private CanvasGroup _hideShowCanvasGroup;
        [SerializeField] private CanvasGroup _outlineCanvasGroup;
        [SerializeField] private RectTransform _remainingSpace;

        [SerializeField] private CanvasGroup _expandCollapseCanvasGroup;
        [SerializeField] private Image _expandCollapseImage;
        [SerializeField] private Sprite _collapsedImage;
        [SerializeField] private Sprite _expandedImage;

        #region BaseProductStructurePanelNode

        protected override bool CanShowExpandButton { get { return Tallafen.Guides.GuidesManager.Instance != null || base.CanShowExpandButton; } }

        public override void SetSelectedVisuals()
        {
            _backgroundImage.color = _selectedColour;

            base.SetSelectedVisuals();
        }

        protected override void ShowNode(GameObject node)
        {
            BaseHideShowManager.Instance.Show(node, true, true);
        }

        protected override void HideNode(GameObject node)
        {
            BaseHideShowManager.Instance.Hide(node, true, true);
        }
        #endregion

        public void OnConfirmColourChange(Color colour)
        {
            SetOutlineEffectColour(colour);
            // Sends the change for this node's paired model so other users see the same outline
            // colour.
            BaseProductStructureManager.Instance.NetworkOutlineColourChange(_pairedNode, colour);
        }

        public override void UpdateNodeColour()
        {
            // don't process this function if the node is selected, because OnSelect() already calls it
            // the order it gets called by Unity means it would get overwritten
            if (_backgroundImage.color == _selectedColour)
                return;

            base.UpdateNodeColour();
        }

        #region Host State functions

        public override void HostStateChanged(bool isHost)
        {
            base.HostStateChanged(isHost);
            // Non-hosts see the hide/show controls at 40% opacity; the outline group only changes
            // interactivity.
            _hideShowCanvasGroup.alpha = (isHost ? 1f : 0.4f);
            SetCanvasGroupHostState(_hideShowCanvasGroup, isHost);
            SetCanvasGroupHostState(_outlineCanvasGroup, isHost);
        }

        protected override void UpdateHighlightState()
        {
            // Layout nodes get the highlight option only outside guides, and the highlight shows
            // only when the node is highlighted and guides are inactive.
            bool isInGuides = Tallafen.Guides.GuidesManager.Instance != null;
            // important to do this here otherwise it will try to disable the other layout's nodes instead

            UpdateHighlightState(_pairedNode.Type == Server.AssemblyNodeType.Layout && !isInGuides, _pairedNode.IsHighlighted && !isInGuides);
        }

        /// <summary>
        /// Turning off raycast blocking as well as interactivity lets clicks pass through the
        /// group.
        /// </summary>
        private void SetCanvasGroupHostState(CanvasGroup canvasGroup, bool isHost)
        {
            canvasGroup.interactable = isHost;
            canvasGroup.blocksRaycasts = isHost;
        }

        protected override void SetExpandedStateVisuals()
        {
            _expandCollapseImage.sprite = _isExpanded ? _expandedImage : _collapsedImage;
        }

        protected override void SetExpandButtonGroupState(bool state)
        {
            // A hidden expand button is transparent and non-interactive, but its raycast blocking
            // is left unchanged.
            _expandCollapseCanvasGroup.alpha = state ? 1 : 0;
            _expandCollapseCanvasGroup.interactable = state;
        }

        private IEnumerator Start()
        {
            // Waits one frame so layout has sized _remainingSpace before its width becomes the
            // scroll threshold.
            yield return null;
            _textScroller.SetMinSizeToScroll(_remainingSpace.rect.width);
        }
        #endregion
    }
}
