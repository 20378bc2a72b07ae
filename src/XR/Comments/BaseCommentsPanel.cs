using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using XR.External;
using XR.UI;

namespace XR.Comments
{
    /// <summary>
    /// The comments panel: the listing and the comment viewed in the review tab; choosing the
    /// type and placement of a new comment, its capture and its review before submission in the
    /// record tab. It is shown only while available.
    /// </summary>
    public abstract class BaseCommentsPanel : MonoBehaviour
    {
        public enum InterfaceState
        {
            SelectRecordType,
            StartRecording,
            Recording,
            CommentListing,
            ViewingComment,
            ReviewBeforeSubmission
        }

        public enum RecordMode
        {
            Select,
            Attach,
            StickyNote
        }

        [SerializeField] private GameObject _window;
        [SerializeField] private ButtonBehaviour _openControl;
        [SerializeField] private GameObject _blockingPanel;
        [SerializeField] protected Image _startRecordingCommentTypeIndicatorImage;
        [SerializeField] protected TMP_Text _startRecordingHintText;
        [SerializeField] protected CommentsRecordingInterface _recordingInProgressPage;
        [SerializeField] protected CommentsListingInterface _commentsListingPage;
        [SerializeField] protected GameObject _selectRecordTypePage;
        [SerializeField] protected GameObject _startRecordingPage;
        [SerializeField] protected CommentsReviewInterface _reviewCommentPage;

        protected bool _hasInitialised;
        protected InterfaceState _currentInterfaceState = InterfaceState.CommentListing;
        protected bool _audioCommentAvailable;
        protected bool _initialCommentsListingAcquired;
        protected bool _shouldRefreshCommentsListing;

        public static BaseCommentsPanel Instance { get; private set; }

        public CommentsViewModel CommentsVM { get; private set; }

        public CommentsReviewInterface ReviewPage => _reviewCommentPage;

        public bool IsShowing => _window.activeSelf;

        public bool IsAvailable { get; private set; }

        /// <summary>
        /// A comment is incomplete from its start until it is submitted or discarded.
        /// </summary>
        public bool HasIncompleteComment =>
            _currentInterfaceState == InterfaceState.StartRecording ||
            _currentInterfaceState == InterfaceState.Recording ||
            _currentInterfaceState == InterfaceState.ReviewBeforeSubmission;

        protected abstract ITSToggle PartAttachTSToggle { get; }
        protected abstract ITSToggle PartSelectTSToggle { get; }
        protected abstract ITSToggle StickyNoteTSToggle { get; }

        public virtual void Initialise(CommentsViewModel commentsVM)
        {
            CommentsVM = commentsVM;
            CommentsPanel panel = (CommentsPanel)this;
            _commentsListingPage.Initialise(panel);
            _recordingInProgressPage.Initialise(panel);
            _reviewCommentPage.Initialise(panel);
            SetAudioCommentAvailable(Microphone.devices.Length > 0);
            _hasInitialised = true;
        }

        public virtual void DestroyPanel()
        {
            Destroy(gameObject);
        }

        public void SetPanelIsShowing(bool isShowing)
        {
            _window.SetActive(isShowing);
        }

        /// <summary>
        /// An unavailable panel hides, its menu control cannot open it, and no comment can be
        /// read or written. The listing is fetched once the panel first becomes available.
        /// </summary>
        protected void SetPanelIsAvailable(bool isAvailable)
        {
            IsAvailable = isAvailable;
            _openControl.interactable = isAvailable;
            SetCommentsBlockingPanel(isAvailable);
            if (!isAvailable)
            {
                SetPanelIsShowing(false);
            }
            else if (_hasInitialised && !_initialCommentsListingAcquired)
            {
                RefreshCommentsListing(retainPageNumber: false);
            }
        }

        public virtual void SetInterfaceState(InterfaceState state)
        {
            _currentInterfaceState = state;
            SetCommentsBlockingPanel(IsAvailable);
        }

        /// <summary>
        /// A text comment is written on the review page; the others wait for their capture.
        /// </summary>
        public virtual void SetInterfaceStateForCommentCreation(CommentType type)
        {
            if (type == CommentType.Text)
            {
                SetInterfaceState(InterfaceState.ReviewBeforeSubmission);
                _reviewCommentPage.ReviewText(string.Empty, true);
            }
            else
            {
                SetInterfaceState(InterfaceState.StartRecording);
            }
        }

        public virtual void RequestComment(SessionComment comment)
        {
            SetInterfaceState(InterfaceState.ViewingComment);
            CommentsVM.ViewComment(comment);
        }

        /// <summary>
        /// A comment chosen outside the panel, such as a placed one, shows the panel with it.
        /// </summary>
        public virtual void ListingPanelCommentSelected(SessionComment comment)
        {
            if (IsAvailable)
            {
                SetPanelIsShowing(true);
                RequestComment(comment);
            }
        }

        public virtual void SetAudioCommentAvailable(bool isAvailable)
        {
            _audioCommentAvailable = isAvailable;
        }

        /// <summary>
        /// Leaving an incomplete comment for the listing asks first.
        /// </summary>
        public virtual void OnReviewPageTabButtonPressed()
        {
            if (HasIncompleteComment)
            {
                PresentLeavingRecordingQuestion(() =>
                {
                    CommentsVM.CancelCommentRecording();
                    SetInterfaceState(InterfaceState.CommentListing);
                });
            }
            else
            {
                SetInterfaceState(InterfaceState.CommentListing);
            }
        }

        public virtual void OnRecordPageTabButtonPressed()
        {
            if (_currentInterfaceState == InterfaceState.ViewingComment)
            {
                CommentsVM.StopViewingComment();
            }
            SetInterfaceState(InterfaceState.SelectRecordType);
        }

        /// <summary>
        /// The placement toggles' handlers: one turned on turns the other two off.
        /// </summary>
        public void OnPartSelectToggleChanged(bool isOn) => PlacementToggled(RecordMode.Select, isOn, PartAttachTSToggle, StickyNoteTSToggle);

        public void OnPartAttachToggleChanged(bool isOn) => PlacementToggled(RecordMode.Attach, isOn, PartSelectTSToggle, StickyNoteTSToggle);

        public void OnStickyNoteToggleChanged(bool isOn) => PlacementToggled(RecordMode.StickyNote, isOn, PartSelectTSToggle, PartAttachTSToggle);

        public void ClearMenuToggles()
        {
            PartSelectTSToggle.SetToggleState(false);
            PartAttachTSToggle.SetToggleState(false);
            StickyNoteTSToggle.SetToggleState(false);
        }

        /// <summary>
        /// Fetches the listing again, while the panel is available.
        /// </summary>
        public void RefreshCommentsListing(bool retainPageNumber)
        {
            if (!IsAvailable)
            {
                return;
            }
            _initialCommentsListingAcquired = true;
            _shouldRefreshCommentsListing = false;
            BaseCommentsManager.Instance.RequestComments(_commentsListingPage.SetComments);
        }

        /// <summary>
        /// Once a comment is uploaded the listing is fetched again: now if it is showing, else when
        /// it is next shown.
        /// </summary>
        public void CommentUploaded()
        {
            _shouldRefreshCommentsListing = true;
            if (_currentInterfaceState == InterfaceState.CommentListing)
            {
                SetInterfaceState(InterfaceState.CommentListing);
            }
        }

        public void CommentRejected() => CommentsVM.CancelCommentRecording();

        public void CommentAccepted() => CommentsVM.SubmitComment(_reviewCommentPage.CommentText);

        public void StopRecordingRequested() => BaseCommentsManager.Instance.StopRecording();

        public void DisplayRecordingInProgressInterface() => SetInterfaceState(InterfaceState.Recording);

        public void SetRecordingProgress(float progress) => _recordingInProgressPage.SetProgress(progress);

        /// <summary>
        /// The blocking panel covers the panel while comments cannot be written.
        /// </summary>
        protected virtual void SetCommentsBlockingPanel(bool canWriteComments)
        {
            _blockingPanel.SetActive(!canWriteComments);
        }

        protected abstract void PresentLeavingRecordingQuestion(Action leaveRecordingAction);

        protected abstract void SetRecordMode(RecordMode mode, bool isOn);

        private void PlacementToggled(RecordMode mode, bool isOn, ITSToggle other, ITSToggle another)
        {
            SetRecordMode(mode, isOn);
            if (isOn)
            {
                other.SetToggleState(false);
                another.SetToggleState(false);
            }
        }

        /// <summary>
        /// The panel is unavailable until a mode and the licence make it so.
        /// </summary>
        private void Awake()
        {
            Instance = this;
            SetPanelIsAvailable(false);
        }
    }
}
