/*
 * Adds the desktop header, back button, spectate button and type icon to the comment review page.
 * Every Review method calls the base first and then sets a header naming the media type, or a
 * failure message when the audio or video is missing. While reviewing before submission the
 * header, back button, spectate button and type icon are hidden; when viewing a saved comment the
 * header instead shows its author and time. The spectate button label always follows the view
 * model's spectating flag, read back after each request.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using XR.External;

namespace XR.Comments
{
    public class CommentsReviewInterface : BaseCommentsReviewInterface
    {
        [SerializeField]
        private GameObject _backButton;
        [SerializeField]
        private SpectateCommentButton _spectateCommentButton;
        [SerializeField]
        private TextMeshProUGUI _headerText;
        [SerializeField]
        private Image _commentTypeIndicatorImage;


        public override void Initialise(CommentsPanel commentsPanel)
        {
            if (!_hasInitialised)
            {
                // Dictation is shown only when the preference enables it, and this is set before
                // the base initialises.
                _dictateTextButton.gameObject.SetActive(PreferenceManager.Instance.EnableTextDictation);

                base.Initialise(commentsPanel);
            }
        }

        public override void SetPageActive(bool active)
        {
            // The page object is switched before the base handles the change.
            gameObject.SetActive(active);
            base.SetPageActive(active);
        }

        public override void ReviewText(string commentText, bool reviewingBeforeCreation)
        {
            base.ReviewText(commentText, reviewingBeforeCreation);
            _headerText.text = "Text Comment";
        }

        public override void ReviewPicture(Texture2D imageTexture, bool reviewingBeforeCreation, string commentText = "")
        {
            base.ReviewPicture(imageTexture, reviewingBeforeCreation, commentText);
            _headerText.text = "Screenshot Comment";
        }

        public override void ReviewAudio(AudioClip audioClip, bool reviewingBeforeCreation, string commentText = "")
        {
            base.ReviewAudio(audioClip, reviewingBeforeCreation, commentText);
            // A null clip counts as a failed recording.
            _headerText.text = audioClip != null ? "Audio Comment" : "No audio was recorded!";
        }

        public override void ReviewVideo(string fileName, bool reviewingBeforeCreation, string commentText = "")
        {
            base.ReviewVideo(fileName, reviewingBeforeCreation, commentText);

            // A video is valid only if the file exists and is not empty.
            bool isValidVideo = File.Exists(fileName) && new FileInfo(fileName).Length > 0;

            _headerText.text = isValidVideo ? "Video Comment" : "Video Comment: failed to record!";
        }

        protected override void PrepareUIForDisplay(bool reviewingBeforeCreation, string commentText, bool mediaValid = true)
        {
            base.PrepareUIForDisplay(reviewingBeforeCreation, commentText, mediaValid);

            // These extras appear only for saved comments, not while reviewing a new one.
            _backButton.SetActive(!reviewingBeforeCreation);
            _spectateCommentButton.gameObject.SetActive(!reviewingBeforeCreation);
            _headerText.gameObject.SetActive(!reviewingBeforeCreation);
            _commentTypeIndicatorImage.gameObject.SetActive(!reviewingBeforeCreation);
        }

        public override void GetCommentHeader(SessionComment comment)
        {
            base.GetCommentHeader(comment);

            // Author in bold, then on the next line the creation time in a smaller TextMeshPro
            // rich-text size, formatted as day, short month, year and 24-hour time.
            _headerText.text = "<b>" + comment.Author + "</b>\n<size=\"12\">(" + comment.CreatedDate.ToString("dd MMM yyyy HH:mm:ss") + ")</size>";
            _commentTypeIndicatorImage.gameObject.SetActive(true);
            _commentTypeIndicatorImage.sprite = _commentsPanel.CommentsVM.GetIconForCommentType(comment);
        }

        protected override void SetTextCommentDisplayMode(TextCommentDisplayMode displayMode)
        {
            base.SetTextCommentDisplayMode(displayMode);
            // Dictation appears only in creation mode and only when the preference allows it.
            _dictateTextButton.gameObject.SetActive(PreferenceManager.Instance.EnableTextDictation && displayMode == TextCommentDisplayMode.CommentCreation);
        }

        protected override void ClearCommentPlayback()
        {
            // Spectating stops and the button is updated before the base clears playback.
            _commentsPanel.StopSpectatingCommentRequested();
            _spectateCommentButton.SetIsSpectating(_commentsPanel.CommentsVM.IsSpectatingComment);

            base.ClearCommentPlayback();
        }

        public void OnSpectateButtonPressed()
        {
            // The button toggles spectating, then reads the actual state back from the view model.
            if (!_commentsPanel.CommentsVM.IsSpectatingComment)
            {
                _commentsPanel.SpectateCommentRequested();
            }
            else
            {
                _commentsPanel.StopSpectatingCommentRequested();
            }

            _spectateCommentButton.SetIsSpectating(_commentsPanel.CommentsVM.IsSpectatingComment);
        }


        public override void EditComment()
        {
            base.EditComment();

            // Editing shows only the back button from the extras.
            _backButton.SetActive(true);
            _spectateCommentButton.gameObject.SetActive(false);
            _headerText.gameObject.SetActive(false);
            _commentTypeIndicatorImage.gameObject.SetActive(false);
        }


    }
}
