/*
 * Drives the desktop comments panel: which page is visible, which tab is highlighted, when the
 * panel is offered at all, and how the three record-mode toggles connect to the application and
 * the interaction menu. Availability follows the interaction menu mode and the comments licence,
 * and is checked once on Initialise and again on every mode change. SetInterfaceState is the
 * single switch for page visibility; it blocks selections first and allows them again only on the
 * record-type page. _inReviewTab is kept in step with the tab images and is read by the tab button
 * guards and by the write-permission blocking.
 */
using General;
using System;
using System.Collections.Generic;
using Theorem.InteractionMenu;
using UnityEngine;
using UnityEngine.UI;
using XR.External;
using XR.General;
using XR.ProductionLayout;
using XR.UI;
using static XR.Comments.BaseCommentsPanel;

namespace XR.Comments
{
    public class CommentsPanel : BaseCommentsPanel
    {
        [SerializeField]
        private Image _reviewPageTabImage, _recordPageTabImage;

        [SerializeField]
        private ButtonBehaviour _reviewPageTabButton;

        [SerializeField]
        private InteractionMenuToggle _partSelectToggle;
        [SerializeField]
        private InteractionMenuToggle _partAttachToggle;
        [SerializeField]
        private InteractionMenuToggle _stickyNoteToggle;

        [SerializeField]
        private CommentsSettingsPanel _commentsSettingsPanel;

        [SerializeField]
        private QuestionDialogViewModel _questionDialog;

        [SerializeField]
        private ProgressPanelViewModel _progressPanel;
        /// <summary>
        /// Progress panel exposed for callers outside the panel.
        /// </summary>
        public ProgressPanelViewModel ProgressPanel => _progressPanel;

        [SerializeField]
        private ErrorPanelViewModel _errorPanel;
        /// <summary>
        /// Error panel exposed so the manager can show recording errors.
        /// </summary>
        public ErrorPanelViewModel ErrorPanel => _errorPanel;

        [Header("Audio Comment Button")]
        [SerializeField]
        private Image _audioButtonIconImage;
        [SerializeField]
        private Sprite _audioCommentAvailableSprite, _audioCommentUnavailableSprite;

        /// <summary>
        /// True while the listing or a viewed comment is showing; decides which tab is highlighted
        /// and whether writing permissions matter.
        /// </summary>
        private bool _inReviewTab = true;

        protected override ITSToggle PartAttachTSToggle => _partAttachToggle;
        protected override ITSToggle PartSelectTSToggle => _partSelectToggle;
        protected override ITSToggle StickyNoteTSToggle => _stickyNoteToggle;

        /// <summary>
        /// Reads the Unity toggle linked to the interaction menu toggle.
        /// </summary>
        public bool PartAttachToggleOn => _partAttachToggle.LinkedToggle.isOn;
        public bool StickyNoteToggleOn => _stickyNoteToggle.LinkedToggle.isOn;

        public override void Initialise(CommentsViewModel commentsVM)
        {
            if (!_hasInitialised)
            {
                base.Initialise(commentsVM);

                // Subscribes to mode changes, then applies the current mode at once, so
                // availability is correct before the first change arrives.
                InteractionMenuManager.Instance.MenuModeChanged += OnMenuModeChanged;
                OnMenuModeChanged(InteractionMenuManager.Instance.InteractionMenuMode);

                // The panel always opens on the comment listing, which loads the comments if they
                // have not been fetched yet.
                SetInterfaceState(InterfaceState.CommentListing);

                // Closing any error turns off the record-mode toggles.
                ErrorPanel.SetCloseAction(() => { ClearMenuToggles(); });
            }
        }

        public override void DestroyPanel()
        {
            // Unsubscribes only when Initialise ran, because only then was the handler added.
            if (_hasInitialised)
            {
                InteractionMenuManager.Instance.MenuModeChanged -= OnMenuModeChanged;
            }

            base.DestroyPanel();
        }

        private void OnMenuModeChanged(InteractionMenuMode newMenuMode)
        {
            bool isAvailable = false;

            switch (newMenuMode)
            {
                // Comments are offered only in these three assembly modes, and only with a
                // comments licence; every other mode makes the panel unavailable.
                case InteractionMenuMode.AssemblyAddModuleNavigation:
                case InteractionMenuMode.AssemblyModuleSelected:
                case InteractionMenuMode.AssemblyMovingComponent:
                    if (BaseLicensingManager.Instance.CommentsLicense)
                    {
                        isAvailable = true;
                    }
                    break;
            }

            SetPanelIsAvailable(isAvailable);
        }

        protected override void SetCommentsBlockingPanel(bool canWriteComments)
        {
            // The error appears only when write permission is lost while an unfinished comment
            // exists.
            if (!canWriteComments && HasIncompleteComment)
            {
                _errorPanel.ShowError(
                    "Comments Permissions",
                    "Permission to write comments has been revoked.",
                    error: true);
            }

            // The review tab never blocks, so comments can still be read without write permission.
            base.SetCommentsBlockingPanel(_inReviewTab || canWriteComments);
        }

        public override void SetInterfaceStateForCommentCreation(CommentType type)
        {
            // Creating a comment opens the panel first if it is hidden.
            if (!IsShowing)
            {
                SetPanelIsShowing(true);
            }

            base.SetInterfaceStateForCommentCreation(type);
        }

        public override void RequestComment(SessionComment comment)
        {
            // The settings overlay is closed before a comment is shown.
            _commentsSettingsPanel.SetPanelIsShowing(false);
            base.RequestComment(comment);
        }

        public override void SetAudioCommentAvailable(bool isAvailable)
        {
            base.SetAudioCommentAvailable(isAvailable);

            // The sprite follows the flag the base call has just stored.
            _audioButtonIconImage.sprite = _audioCommentAvailable ? _audioCommentAvailableSprite : _audioCommentUnavailableSprite;
        }

        public override void SetInterfaceState(InterfaceState state)
        {
            // Ensure we don't register selections when we shouldn't
            BaseCommentsManager.Instance.IgnoreSelections(true);

            // _currentInterfaceState is still the previous state here, so leaving the record-type
            // page with part select on switches that toggle off.
            if (_currentInterfaceState == InterfaceState.SelectRecordType &&
                _partSelectToggle.LinkedToggle.isOn)
            {
                _partSelectToggle.SetToggleState(false);
            }

            bool inReviewTab = false;

            switch (state)
            {
                case InterfaceState.SelectRecordType:
                    // The record-type page is the only state that accepts selections again.
                    BaseCommentsManager.Instance.IgnoreSelections(false);
                    break;
                case InterfaceState.StartRecording:
                    _startRecordingCommentTypeIndicatorImage.sprite = CommentsVM.GetSpriteForCommentType(CommentsVM.CurrentCommentType);
                    _startRecordingHintText.text = CommentsVM.GetStartRecordingHintText(CommentsVM.CurrentCommentType);
                    break;
                case InterfaceState.Recording:
                    _recordingInProgressPage.DisplayProgress(CommentsVM.CurrentCommentType);
                    break;
                case InterfaceState.CommentListing:
                    // The listing is fetched on first entry, or when it has been marked stale.
                    if (!_initialCommentsListingAcquired || _shouldRefreshCommentsListing)
                    {
                        RefreshCommentsListing(retainPageNumber: true);
                    }

                    inReviewTab = true;
                    break;
                case InterfaceState.ViewingComment:
                    inReviewTab = true;
                    break;
            }

            // Only the page matching the new state stays active; the review page serves both
            // viewing and reviewing before submission.
            _commentsListingPage.SetPageActive(state == InterfaceState.CommentListing);

            _selectRecordTypePage.SetActive(state == InterfaceState.SelectRecordType);
            _startRecordingPage.SetActive(state == InterfaceState.StartRecording);
            _recordingInProgressPage.gameObject.SetActive(state == InterfaceState.Recording);

            _reviewCommentPage.SetPageActive(state == InterfaceState.ViewingComment || state == InterfaceState.ReviewBeforeSubmission);

            _reviewPageTabImage.enabled = inReviewTab;
            _recordPageTabImage.enabled = !inReviewTab;
            // The review tab cannot be pressed while recording.
            _reviewPageTabButton.interactable = state != InterfaceState.Recording;

            _inReviewTab = inReviewTab;

            // The base call runs after all pages are set.
            base.SetInterfaceState(state);
        }

        public void SpectateCommentRequested()
        {
            CommentsVM.StartSpectatingComment();
        }

        public void StopSpectatingCommentRequested()
        {
            CommentsVM.StopSpectatingComment();
        }

        protected override void PresentLeavingRecordingQuestion(Action leaveRecordingAction)
        {
            _questionDialog.Show(
                "Do you want to discard this Comment?",
                EDialogButtons.YesNo,
                onYes: leaveRecordingAction);
        }

        public override void OnReviewPageTabButtonPressed()
        {
            // Pressing the tab that is already active does nothing.
            if (_inReviewTab)
            {
                return;
            }

            base.OnReviewPageTabButtonPressed();
        }

        public override void OnRecordPageTabButtonPressed()
        {
            if (!_inReviewTab)
            {
                return;
            }

            // The settings overlay is closed when moving to the record tab.
            _commentsSettingsPanel.SetPanelIsShowing(false);
            base.OnRecordPageTabButtonPressed();
        }

        public void EstablishActionGroupLinking(string activeActionKey)
        {
            // Each toggle learns the group key before the three are registered together under it.
            _partSelectToggle.SetInteractionToggleGroupKey(activeActionKey);
            _partAttachToggle.SetInteractionToggleGroupKey(activeActionKey);
            _stickyNoteToggle.SetInteractionToggleGroupKey(activeActionKey);

            InteractionMenuManager.Instance.AddToInteractionToggleGroup(
                activeActionKey,
                new List<InteractionMenuToggle>
                {
                    _partSelectToggle,
                    _partAttachToggle,
                    _stickyNoteToggle
                });
        }

        public void DisbandActionGroupLinking(string activeActionKey)
        {
            // The same three toggles are removed under the key used to join them.
            InteractionMenuManager.Instance.RemoveFromInteractionToggleGroup(
                activeActionKey,
                new List<InteractionMenuToggle>
                {
                    _partSelectToggle,
                    _partAttachToggle,
                    _stickyNoteToggle
                });
        }

        protected override void SetRecordMode(RecordMode mode, bool isOn)
        {
            // Each toggle switches its matching comments mode on the application manager; other
            // modes are ignored.
            switch (mode)
            {
                case RecordMode.Select:
                    ApplicationManager.Instance.SetCommentsPartSelectMode(isOn);
                    break;
                case RecordMode.Attach:
                    ApplicationManager.Instance.SetCommentsPartAttachMode(isOn);
                    break;
                case RecordMode.StickyNote:
                    ApplicationManager.Instance.SetCommentsStickyNoteMode(isOn);
                    break;
            }
        }

        public override void ListingPanelCommentSelected(SessionComment comment)
        {
            // The settings overlay is closed before the selected comment opens.
            _commentsSettingsPanel.SetPanelIsShowing(false);
            base.ListingPanelCommentSelected(comment);
        }

        public void OnSettingsButtonPressed()
        {
            _commentsSettingsPanel.SetPanelIsShowing(true);
        }
    }
}
