/*
 * Extends the product structure panel with a default outline colour picker, selection of group
 * nodes and availability that follows the interaction menu mode. Initialise subscribes to menu
 * mode and preference changes before the base setup, then attaches a pointer-exit monitor so
 * leaving the picker commits any change. A committed colour updates the application default
 * highlight colour, the picker, the networked outline colour and the undo history together. The
 * menu mode handler is released in DestroyPanel, while the preference handler is released in
 * OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using Tallafen.Guides.AssemblyGroups;
using Tallafen.Guides.UI;
using Theorem.Panels;
using XR.External;
using XR.Server;
using XR.Utility;

namespace XR.ProductStructure
{
    public class ProductStructurePanel : BaseProductStructurePanel
    {
        [Header("Desktop Settings")]
        [SerializeField] private ProductStructureColorPicker _colourPicker;
        [SerializeField] private RectTransform _colourPickerRect;

        private bool _defaultColourPickerOpened = false;

        public override void Initialise()
        {
            InteractionMenuManager.Instance.MenuModeChanged += OnMenuModeChanged;

            // Colour settings
            PreferenceManager.Instance.OnPreferencesChanged += OnPreferenceManagerChanged;

            base.Initialise();

            // Moving the pointer off the picker is what closes it and applies the chosen colour.
            _colourPicker.gameObject.AddComponent<MonitorPointerExit>().AssignPointerExitAction(HideDefaultColourPicker);
        }

        public override void DestroyPanel()
        {
            InteractionMenuManager.Instance.MenuModeChanged -= OnMenuModeChanged;
            base.DestroyPanel();
        }

        /// <summary>
        /// Forces the model listing overlay visible, then calls the base with isForced false
        /// regardless of the value passed in.
        /// </summary>
        public override void ShowModelListing(bool isForced = false)
        {
            _modelListingOverlay.SetVisibility(true, true);

            base.ShowModelListing(false);
        }

        /// <summary>
        /// Clears the highlight on the previous tree node and search node, then shows the group's
        /// info; the group node has already set its own selected colour.
        /// </summary>
        public void SelectGroup(ProductStructurePanelGroupNode groupNode)
        {
            if (_selectedNode != null && _selectedNode.PanelNode != null)
            {
                _selectedNode.PanelNode.UnselectNode();
            }
            if (_selectedSearchNode != null)
            {
                _selectedSearchNode.UnselectNode();
            }

            AuthorMenuInfoPanel.Instance.ShowInfoForGuidesObject(groupNode.PairedGroup, false);
        }

        /// <summary>
        /// Listing entries are removed only when forced; base clearing runs either way with its
        /// default argument.
        /// </summary>
        public override void ClearPanel(bool forceClearModels = false)
        {
            if (forceClearModels)
            {
                _modelListingOverlay.RemoveAllEntries();
            }

            base.ClearPanel();
        }

        public void SetAutoPositionButtonActive(bool active)
        {
            _panelTitleBar.SetAutoPositionButtonActive(active);
        }

        public void DefaultColourPickerPressed()
        {
            ShowDefaultColourPicker();
        }

        public override void ResetOutlineColours()
        {
            base.ResetOutlineColours();

            _colourPicker.SetDefaultColor(_defaultColour, true);
        }

        protected override void SetPanelPositionMode(PanelPositioningMode positioningMode)
        {
            base.SetPanelPositionMode(positioningMode);

            // With guides active, the auto position button is turned off after the base call.
            if (Tallafen.Guides.GuidesManager.Instance != null)
            {
                _panelTitleBar.SetAutoPositionButtonActive(false);
            }
        }

        private void OnMenuModeChanged(InteractionMenuMode newMenuMode)
        {
            // sets visibility and collaboration state based on menu mode
            bool isAvailable = false;
            bool collaborationState = false;
            // Single-user modes make the panel available without collaboration, the multi-user
            // host and client modes turn on both, and any other mode leaves both false.
            switch (newMenuMode)
            {
                case InteractionMenuMode.SingleUserVisualisation:
                case InteractionMenuMode.SingleUserLayouts:
                    isAvailable = true;
                    break;

                case InteractionMenuMode.MultiUserHost:
                case InteractionMenuMode.MultiUserHostLayouts:
                case InteractionMenuMode.MultiUserClient:
                    isAvailable = true;
                    collaborationState = true;
                    break;
            }

            SetPanelIsAvailable(isAvailable);
            SetCollaborationState(collaborationState);
        }

        protected override void ResetPanel()
        {
            base.ResetPanel();

            _productStructureOverlay.SetVisibility(true);
        }

        /// <summary>
        /// The flag marks the picker as opened from the default colour button, which
        /// HideDefaultColourPicker requires.
        /// </summary>
        private void ShowDefaultColourPicker()
        {
            _defaultColourPickerOpened = true;

            Canvas panelCanvas = GetComponentInParent<Canvas>();

            Vector2 localPoint;
            // The mouse's screen point is converted into canvas space and back to world so the
            // picker appears at the cursor, then shifted left by its own width.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(panelCanvas.transform as RectTransform, Input.mousePosition, panelCanvas.worldCamera, out localPoint);
            _colourPickerRect.position = panelCanvas.transform.TransformPoint(localPoint);
            _colourPickerRect.localPosition -= new Vector3(_colourPickerRect.rect.width, 0);

            _colourPicker.SetDefaultColor(_defaultColour, false);
            _colourPicker.ShowColorPicker(true, null);
        }

        /// <summary>
        /// Runs on pointer exit and does nothing unless the picker was opened from the default
        /// colour button.
        /// </summary>
        private void HideDefaultColourPicker()
        {
            if (!_defaultColourPickerOpened)
            {
                return;
            }

            _colourPickerRect.gameObject.SetActive(false);

            // Only a changed colour is committed; otherwise the picker just closes.
            if (_colourPicker.ColorChanged)
            {
                // The old colour is read before the default is replaced so the undo entry can
                // restore it.
                Color oldColour = ApplicationManager.Instance.DefaultHighlightColour;
                Color newColour = _colourPicker.CurrentColor;

                ApplicationManager.Instance.SetDefaultHighlightColour(newColour, true);

                SetDefaultColourPickerImageColour(newColour);
                _colourPicker.SetDefaultColor(newColour, true);

                BaseProductStructureManager.Instance.NetworkOutlineColourChange(null, newColour);

                // undo/redo
                UndoRedo.UndoManager.Instance.Add(new UndoRedo.OutlineColourAction(
                     -1, string.Empty, newColour.ToRGBString(), oldColour.ToRGBString(), string.Empty));

                // The listener is optional and receives the same arguments as the undo entry.
                ApplicationManager.Instance.UndoActionListener?.OutlineColour(
                    -1, string.Empty, newColour.ToRGBString(), oldColour.ToRGBString(), string.Empty);
                UndoRedo.UndoManager.Instance.SetState(true);
            }
                
            _defaultColourPickerOpened = false;
        }

        protected override void SetDefaultColourPickerColour(Color colour, bool userDefaultColour)
        {
            _colourPicker.SetDefaultColor(colour, userDefaultColour);
        }

        // Host State functions
        protected override void HostStateChanged(bool isHost)
        {
            base.HostStateChanged(isHost);

            // Any open picker is closed whenever host state changes.
            _colourPicker.CloseColorPicker();
        }

        protected override void OnDestroy()
        {
            PreferenceManager.Instance.OnPreferencesChanged -= OnPreferenceManagerChanged;
            base.OnDestroy();
        }

        private List<ProductStructurePanelGroupNode> _activeGroupNodes = new List<ProductStructurePanelGroupNode>();
        private List<ProductStructurePanelGroupNode> _inactiveGroupNodes = new List<ProductStructurePanelGroupNode>();
    }
}
