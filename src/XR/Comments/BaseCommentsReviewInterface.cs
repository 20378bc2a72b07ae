/*
 * Shows one comment at a time on the review page. Each Review method switches on only its own
 * media display through ShowMedia, loads the media, then calls PrepareUIForDisplay to set the
 * text, whether it can be edited, and whether accept and reject show. A reviewingBeforeCreation of
 * true means a capture awaiting accept or reject; false means an existing comment being viewed.
 * Subclasses override the virtual steps.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using XR.External;

namespace XR.Comments
{
    /// <summary>
    /// The review page: a comment's text, picture, audio or video, written or captured and waiting
    /// to be accepted or rejected, or chosen to be viewed.
    /// </summary>
    public abstract class BaseCommentsReviewInterface : MonoBehaviour
    {
        public enum TextCommentDisplayMode
        {
            /// <summary>
            /// CommentCreation makes the text field editable; CommentViewing makes it read only.
            /// </summary>
            CommentCreation,
            CommentViewing
        }

        [SerializeField] protected ButtonBehaviour _dictateTextButton;
        [SerializeField] private InputFieldBehaviour _commentText;
        [SerializeField] private Image _pictureDisplay;
        [SerializeField] private AudioSource _audioDisplay;
        [SerializeField] private VideoPlaybackViewModel _videoDisplay;
        [SerializeField] private GameObject _acceptRejectButtons;
        [SerializeField] private ButtonBehaviour _acceptButton;

        protected bool _hasInitialised;
        protected CommentsPanel _commentsPanel;

        /// <summary>
        /// The comment's text as written.
        /// </summary>
        public string CommentText => _commentText.text;

        public virtual void Initialise(CommentsPanel commentsPanel)
        {
            _commentsPanel = commentsPanel;
            _hasInitialised = true;
        }

        public virtual void SetPageActive(bool active)
        {
            // Only deactivation does anything here: the media displays are hidden and the audio
            // clip is dropped.
            if (!active)
            {
                ClearCommentPlayback();
            }
        }

        /// <summary>
        /// A text comment being written has its field focused.
        /// </summary>
        public virtual void ReviewText(string commentText, bool reviewingBeforeCreation)
        {
            // Text comments have no media, so all three displays are hidden.
            ShowMedia(null);
            PrepareUIForDisplay(reviewingBeforeCreation, commentText);
            if (reviewingBeforeCreation)
            {
                _commentText.SetInputFieldSelected();
            }
        }

        public virtual void ReviewPicture(Texture2D imageTexture, bool reviewingBeforeCreation, string commentText = "")
        {
            ShowMedia(_pictureDisplay.gameObject);
            // The sprite covers the whole texture and has its pivot at the centre.
            _pictureDisplay.sprite = Sprite.Create(imageTexture, new Rect(0f, 0f, imageTexture.width, imageTexture.height), new Vector2(0.5f, 0.5f));
            PrepareUIForDisplay(reviewingBeforeCreation, commentText);
        }

        public virtual void ReviewAudio(AudioClip audioClip, bool reviewingBeforeCreation, string commentText = "")
        {
            ShowMedia(_audioDisplay.gameObject);
            _audioDisplay.clip = audioClip;
            // A null clip leaves accept disabled, since there is nothing to submit.
            PrepareUIForDisplay(reviewingBeforeCreation, commentText, audioClip != null);
        }

        public virtual void ReviewVideo(string fileName, bool reviewingBeforeCreation, string commentText = "")
        {
            ShowMedia(_videoDisplay.gameObject);
            _videoDisplay.Show(fileName);
            // The accept button is enabled only if the video file exists at that path.
            PrepareUIForDisplay(reviewingBeforeCreation, commentText, File.Exists(fileName));
        }

        /// <summary>
        /// The header is the platform's own.
        /// </summary>
        public virtual void GetCommentHeader(SessionComment comment)
        {
        }

        public virtual void EditComment()
        {
            // Switching to creation mode makes the text field editable before it is focused.
            SetTextCommentDisplayMode(TextCommentDisplayMode.CommentCreation);
            _commentText.SetInputFieldSelected();
        }

        /// <summary>
        /// A comment under review can be accepted, when its media was captured, or rejected; its
        /// text can be written.
        /// </summary>
        protected virtual void PrepareUIForDisplay(bool reviewingBeforeCreation, string commentText, bool mediaValid = true)
        {
            _commentText.text = commentText;
            SetTextCommentDisplayMode(reviewingBeforeCreation ? TextCommentDisplayMode.CommentCreation : TextCommentDisplayMode.CommentViewing);
            // Accept and reject show only before creation. mediaValid defaults to true, so
            // pictures and text can always be accepted.
            _acceptRejectButtons.SetActive(reviewingBeforeCreation);
            _acceptButton.interactable = mediaValid;
        }

        protected virtual void SetTextCommentDisplayMode(TextCommentDisplayMode displayMode)
        {
            _commentText.interactable = displayMode == TextCommentDisplayMode.CommentCreation;
        }

        protected virtual void ClearCommentPlayback()
        {
            ShowMedia(null);
            // The picture sprite and the video display keep what they were last given; only the
            // audio clip is cleared.
            _audioDisplay.clip = null;
        }

        private void ShowMedia(GameObject display)
        {
            // Each display is shown only if it is the one passed, so null hides all three.
            _pictureDisplay.gameObject.SetActive(display == _pictureDisplay.gameObject);
            _audioDisplay.gameObject.SetActive(display == _audioDisplay.gameObject);
            _videoDisplay.gameObject.SetActive(display == _videoDisplay.gameObject);
        }
    }
}
