/*
 * Shows a running recording: an icon and hint text for the comment type, and a fill bar for
 * progress. Initialise must run before DisplayProgress, because the icon comes from the stored
 * panel's view model. DisplayProgress resets the bar, and SetProgress then moves it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace XR.Comments
{
    public class CommentsRecordingInterface : MonoBehaviour
    {
        [SerializeField]
        private Image _recordingBar;

        [SerializeField]
        private Image _commentTypeIndicatorImage;

        [SerializeField]
        private TMP_Text _recordingHintText;

        private CommentsPanel _commentsPanel;

        private bool _hasInitialised;

        public void Initialise(CommentsPanel commentsPanel)
        {
            // Only the first call stores a panel.
            if (!_hasInitialised)
            {
                _commentsPanel = commentsPanel;

                _hasInitialised = true;
            }
        }

        public void DisplayProgress(CommentType commentType)
        {
            _commentTypeIndicatorImage.sprite = _commentsPanel.CommentsVM.GetSpriteForCommentType(commentType);
            _recordingHintText.text = $"Recording {commentType}...";

            // Each new recording starts with an empty bar.
            _recordingBar.fillAmount = 0f;
        }

        public void OnStopRecordingButtonPressed()
        {
            _commentsPanel.StopRecordingRequested();
        }

        public void SetProgress(float progress)
        {
            // Unity clamps fillAmount to 0 to 1, so 0.5 shows half the bar.
            _recordingBar.fillAmount = progress;
        }
    }
}
