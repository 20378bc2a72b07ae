/*
 * Drives the comment flow between the comments manager and the panel. Picking a type sets
 * _commentType and moves the panel to creation; captures are reviewed on the review page;
 * SubmitComment or CancelCommentRecording then returns the panel to the list or to type selection.
 * Uploads finish through CommentUploadCompleted, which clears the progress shown at submit.
 * Viewing a saved comment places an avatar at its author's stored pose under the assembly root,
 * then loads the comment, downloading media where needed. Initialise must run first, because every
 * path uses the manager and the panel.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using XR.Assembly;
using XR.External;
using XR.MediaCapture;
using XR.MultiUserClient;
using static XR.Comments.BaseCommentsPanel;

namespace XR.Comments
{
    /// <summary>
    /// The comments' view model: starts a comment of a type, reviews what was captured, submits or
    /// discards it, and shows a comment chosen with its media and its author's viewpoint.
    /// </summary>
    public abstract class BaseCommentsViewModel : MonoBehaviour
    {
        [SerializeField] private Sprite _pictureSprite;
        [SerializeField] private Sprite _videoSprite;
        [SerializeField] private Sprite _audioSprite;
        [SerializeField] private Sprite _textSprite;

        /// <summary>
        /// Told with the comment's id once a comment is uploaded.
        /// </summary>
        public Action<Guid> CommentUploadCompleted;

        protected CommentsManager commentsManager;
        protected CommentsPanel _commentsPanel;
        protected CommentType _commentType;
        protected bool _closeAfterUpload;
        protected AvatarViewModel avatarVM;

        public bool IsRecording { get; private set; }

        public CommentType CurrentCommentType => _commentType;

        public void Initialise(CommentsManager manager, CommentsPanel panel)
        {
            commentsManager = manager;
            _commentsPanel = panel;
            // The delegate is assigned, not added to, so any handler set before Initialise is
            // replaced.
            CommentUploadCompleted = OnCommentUploadCompleted;
        }

        public virtual void PictureComment() => StartComment(CommentType.Picture);

        public virtual void VideoComment() => StartComment(CommentType.Video);

        public virtual void AudioComment() => StartComment(CommentType.Audio);

        /// <summary>
        /// A text comment goes where the pointer is now, and is written at once.
        /// </summary>
        public void TextComment()
        {
            _commentType = CommentType.Text;
            // The pointer is captured first, so the comment's place is fixed before the panel
            // changes.
            commentsManager.CaptureUserAndPointer();
            _commentsPanel.SetInterfaceStateForCommentCreation(CommentType.Text);
            commentsManager.StartTextComment();
        }

        public void ReviewPictureComment(Texture2D image)
        {
            // This is a review before creation, so the page shows accept and reject for the image.
            _commentsPanel.SetInterfaceState(InterfaceState.ReviewBeforeSubmission);
            _commentsPanel.ReviewPage.ReviewPicture(image, true);
        }

        public void SubmitComment(string text)
        {
            // The progress stays until OnCommentUploadCompleted removes it; the panel returns to
            // the list without waiting for the upload.
            ShowProgress("Uploading Comment...");
            commentsManager.SubmitComment(_commentType, text);
            _commentsPanel.SetInterfaceState(InterfaceState.CommentListing);
        }

        public virtual void CancelCommentRecording()
        {
            commentsManager.DiscardComment();
            _commentsPanel.SetInterfaceState(InterfaceState.SelectRecordType);
        }

        /// <summary>
        /// Shows a comment: its text, or its media once downloaded, then its header; its author's
        /// viewpoint is kept for spectating.
        /// </summary>
        public void ViewComment(SessionComment comment)
        {
            // Any earlier author avatar is destroyed first, so only one exists at a time.
            ClearAvatar();
            avatarVM = new GameObject("CommentAuthor").AddComponent<AvatarViewModel>();
            // The avatar is parented without keeping its world position, so the stored position
            // and rotation are read relative to the assembly root.
            avatarVM.transform.SetParent(AssemblyManager.Instance.Root.transform, false);
            avatarVM.transform.localPosition = comment.UserPosition;
            avatarVM.transform.localEulerAngles = comment.UserRotation;
            avatarVM.UserName = comment.Author;
            // The avatar is placed at once; the comment itself may appear only after its media
            // downloads.
            StartCoroutine(ShowComment(comment));
        }

        public virtual void PageBack() => StopViewingComment();

        public virtual void StopViewingComment()
        {
            ClearAvatar();
            _commentsPanel.SetInterfaceState(InterfaceState.CommentListing);
        }

        public Sprite GetSpriteForCommentType(CommentType type)
        {
            switch (type)
            {
                case CommentType.Picture:
                    return _pictureSprite;
                case CommentType.Video:
                    return _videoSprite;
                case CommentType.Audio:
                    return _audioSprite;
                // Text, and any other type, falls through to the text sprite.
                default:
                    return _textSprite;
            }
        }

        public Sprite GetIconForCommentType(SessionComment comment) => GetSpriteForCommentType(comment.CommentType);

        public abstract string GetStartRecordingHintText(CommentType type);

        protected void RecordingStateChanged(bool isRecording) => IsRecording = isRecording;

        protected virtual void ReviewAudioComment()
        {
            _commentsPanel.SetInterfaceState(InterfaceState.ReviewBeforeSubmission);
            // Uses the current capture manager's clip, which is null if nothing was recorded; the
            // page then keeps accept disabled.
            _commentsPanel.ReviewPage.ReviewAudio(commentsManager.CurrentAudioCaptureManager.Clip, true);
        }

        protected virtual void ReviewVideoComment()
        {
            _commentsPanel.SetInterfaceState(InterfaceState.ReviewBeforeSubmission);
            _commentsPanel.ReviewPage.ReviewVideo(commentsManager.CurrentVideoCaptureManager.FilePath, true);
        }

        protected abstract void ShowProgress(string message);

        protected abstract void RemoveProgress();

        protected abstract void ShowError(string title, string message);

        private void StartComment(CommentType type)
        {
            _commentType = type;
            _commentsPanel.SetInterfaceStateForCommentCreation(type);
        }

        private void OnCommentUploadCompleted(Guid commentId)
        {
            RemoveProgress();
            _commentsPanel.CommentUploaded();
            // The flag is one-shot: it is cleared before the panel is hidden, so the next upload
            // leaves the panel open unless the flag is set again.
            if (_closeAfterUpload)
            {
                _closeAfterUpload = false;
                _commentsPanel.SetPanelIsShowing(false);
            }
        }

        private IEnumerator ShowComment(SessionComment comment)
        {
            CommentsReviewInterface review = _commentsPanel.ReviewPage;
            // Text comments need no download, so they show without progress and the coroutine ends
            // here.
            if (comment.CommentType == CommentType.Text)
            {
                review.ReviewText(comment.Text, false);
                review.GetCommentHeader(comment);
                yield break;
            }
            ShowProgress("Downloading Comment...");
            Task<byte[]> download = commentsManager.GetCommentMediaAsync(comment);
            // The task is polled once a frame until it ends, so the main thread isn't blocked.
            yield return new WaitUntil(() => download.IsCompleted);
            RemoveProgress();
            if (download.IsFaulted)
            {
                // A faulted task holds an AggregateException; its inner exception's message is
                // shown, and the comment isn't displayed.
                ShowError("Comment Download Error", download.Exception.InnerException.Message);
                yield break;
            }
            switch (comment.CommentType)
            {
                case CommentType.Picture:
                    // The 2 by 2 size is a placeholder; LoadImage resizes the texture to the
                    // decoded image.
                    Texture2D image = new Texture2D(2, 2);
                    image.LoadImage(download.Result);
                    review.ReviewPicture(image, false, comment.Text);
                    break;
                case CommentType.Audio:
                    review.ReviewAudio(WavFile.ToClip(download.Result, comment.Id.ToString()), false, comment.Text);
                    break;
                case CommentType.Video:
                    // The video is written to the file cache as the comment id plus .mp4 so the
                    // player can open it by path. Its folder is created if missing, and an earlier
                    // file with the same name is overwritten.
                    string path = Path.Combine(Managers.Get<FileCacheManager>().CachePath, comment.Id + ".mp4");
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllBytes(path, download.Result);
                    review.ReviewVideo(path, false, comment.Text);
                    break;
            }
            // This line is reached only after a successful download; the text path sets its header
            // above.
            review.GetCommentHeader(comment);
        }

        private void ClearAvatar()
        {
            if (avatarVM != null)
            {
                Destroy(avatarVM.gameObject);
            }
        }
    }
}
