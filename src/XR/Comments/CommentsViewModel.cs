/*
 * Runs the capture flow for picture, video and audio comments. Each capture entry point does the
 * base setup, then starts a coroutine that waits 0.3 s of real time and swaps the pointer trigger
 * handler for TriggerHandler. The next trigger press made off the UI restores the normal handler.
 * It then takes a screenshot or starts a recording, with a monitor coroutine that drives the
 * progress display. When capture ends, the flow moves to review, or cancels and shows an error.
 * Spectating flags are cleared whenever the user pages back or stops viewing, and OnEnable resumes
 * monitoring for a recording still in progress.
 */
using System;
using System.Collections;
using Theorem.InteractionMenu;
using UnityEngine;
using XR.General;
using XR.MediaCapture;
using XR.Menus;
using XR.MultiUserClient;
using XR.ProductionLayout;

namespace XR.Comments
{
    public class CommentsViewModel : BaseCommentsViewModel
    {
        /// <summary>
        /// True only after a StartSpectatingComment that reached a spectate instance. Every stop
        /// path sets it back to false.
        /// </summary>
        public bool IsSpectatingComment { get; private set; }

        /// <summary>
        /// Holds the latest trigger wait so CancelCommentRecording can stop it before it installs
        /// the handler.
        /// </summary>
        private Coroutine _waitForTriggerPress;

        #region Take a Photo/Comment
        public override void PictureComment()
        {
            base.PictureComment();

            // Without the delay, the press that picked this option could reach the newly installed
            // handler and capture at once.
            _waitForTriggerPress = StartCoroutine(WaitForTriggerPress());
        }
        #endregion

        #region Video Comment
        public override void VideoComment()
        {
            base.VideoComment();

            _waitForTriggerPress = StartCoroutine(WaitForTriggerPress());
        }

        #endregion

        #region Audio Comment

        public override void AudioComment()
        {
            base.AudioComment();

            _waitForTriggerPress = StartCoroutine(WaitForTriggerPress());
        }

        #endregion

        public void NotifyCommentUploadCompleted(Guid uploadedCommentGUID)
        {
            // Does nothing when no handler is subscribed.
            if (CommentUploadCompleted != null)
            {
                CommentUploadCompleted(uploadedCommentGUID);
            }
        }

        public void CloseAfterUploadFinished()
        {
            _closeAfterUpload = true;
        }

        public override string GetStartRecordingHintText(CommentType type)
        {
            switch (type)
            {
                case CommentType.Picture:
                    return "Press the Left Mouse Button to take a picture";
                case CommentType.Video:
                    return "Press the Left Mouse Button to start recording video";
                case CommentType.Audio:
                    return "Press the Left Mouse Button to start recording audio";
                // Text comments get a fixed placeholder, and any other type gets an empty string.
                case CommentType.Text:
                    return "TEXT";
                default:
                    return string.Empty;
            }
        }

        public void StartSpectatingComment()
        {
            // Spectating needs the comment's avatar view model. Without one the call logs an error
            // and leaves the flag false.
            if(avatarVM == null)
            {
                Debug.LogError("NO AVATAR VM TO SPECTATE");
                return;
            }

            if(MultiUserSpectate.Instance != null)
            {
                MultiUserSpectate.Instance.StartSpectatingComment(avatarVM);
                IsSpectatingComment = true;
            }
        }

        public void StopSpectatingComment()
        {
            if(MultiUserSpectate.Instance != null)
                MultiUserSpectate.Instance.StopSpectating();
            
            // Cleared even when no spectate instance exists, so the flag cannot stay set.
            IsSpectatingComment = false;
        }

        public override void PageBack()
        {
            // Spectating ends before the base page change.
            if(MultiUserSpectate.Instance != null)
                MultiUserSpectate.Instance.StopSpectating();
            IsSpectatingComment = false;

            base.PageBack();
        }
        
        public override void StopViewingComment()
        {
            // Spectating ends before the base stops showing the comment.
            if(MultiUserSpectate.Instance != null)
                MultiUserSpectate.Instance.StopSpectating();
            IsSpectatingComment = false;
            base.StopViewingComment();
        }

        #region progress, error and recording

        protected override void ReviewAudioComment()
        {
            base.ReviewAudioComment();
            // Resets the microphone state after the base review is set up.
            MenuRowMiscellaneous.Instance.ResetMicState();
        }

        protected override void ReviewVideoComment()
        {
            base.ReviewVideoComment();
            MenuRowMiscellaneous.Instance.ResetMicState();
        }

        protected override void ShowProgress(string message)
        {
            _commentsPanel.ProgressPanel.ShowProgress(message, null, false);
        }

        protected override void RemoveProgress()
        {
            // Finishes the progress panel by setting it to full, rather than hiding it.
            _commentsPanel.ProgressPanel.SetProgress(1.0f);
        }

        protected override void ShowError(string title, string message)
        {
            _commentsPanel.ErrorPanel.ShowError(title, message);
        }

        IEnumerator WaitForTriggerPress()
        {
            //Wait an extra little bit for the user's trigger touch to pass. 
            yield return new WaitForSecondsRealtime(0.3f);
            //replace trigger pressed so we can resume recording and take photos
            BaseGestureManager.Instance.ReplacePointerTriggerPressed(TriggerHandler);
        }

        void TriggerHandler()
        {
            // A press over UI is ignored and the handler stays in place, so the next press off the
            // UI still captures.
            if (BaseGazeManager.Instance.IsOnUI)
                return;

            AudioFeedbackManager.Instance.Tap(Camera.main.transform.position);

            //restore trigger functionality
            BaseGestureManager.Instance.RestorePointerTriggerPressed(TriggerHandler);
            // cache a user and get around security issues with the voice chat system
            commentsManager.CaptureUserAndPointer();
            switch (_commentType)
            {
                //start taking the pic
                case CommentType.Picture:
                    commentsManager.TakeScreenshot();
                    break;
                //start the recording
                case CommentType.Audio:
                    // The recording state is raised before capture starts. The monitor passes the
                    // capture manager that was current at that moment.
                    RecordingStateChanged(true);
                    commentsManager.StartAudioRecording();
                    StartCoroutine(MonitorAudioRecording(commentsManager.CurrentAudioCaptureManager));
                    break;
                case CommentType.Video:
                    RecordingStateChanged(true);
                    commentsManager.StartVideoRecording();
                    StartCoroutine(MonitorVideoRecording(commentsManager.CurrentVideoCaptureManager));
                    break;
            }
        }

        /// <summary>
        /// Restores the trigger here too, since cancelling before any press would otherwise leave
        /// the capture handler installed, and stops a wait that would install it afterwards.
        /// </summary>
        public override void CancelCommentRecording()
        {
            // Null when no capture option was chosen. Stopping the wait prevents TriggerHandler
            // from being installed after the cancel.
            if (_waitForTriggerPress != null)
            {
                StopCoroutine(_waitForTriggerPress);
            }
            BaseGestureManager.Instance.RestorePointerTriggerPressed(TriggerHandler);
            base.CancelCommentRecording();
        }
        

        /// <summary>
        /// Has two phases. While recording is under way and progress is below 1, the progress is
        /// shown each frame, for example 0.4 fills 40%. After that a "Processing video..." panel
        /// waits until recording ends. If the manager is not recording at entry, both phases are
        /// skipped.
        /// </summary>
        IEnumerator MonitorVideoRecording(VideoCaptureManager videoCaptureManager)
        {
            _commentsPanel.DisplayRecordingInProgressInterface();

            if (videoCaptureManager.IsRecording)
            {
                while (videoCaptureManager.IsRecording && videoCaptureManager.Progress < 1.0f)
                {
                    _commentsPanel.SetRecordingProgress((float) videoCaptureManager.Progress);
                    yield return null;
                }

                _commentsPanel.ProgressPanel.ShowProgress("Processing video...", null, true);
                _commentsPanel.ProgressPanel.SetProgress(0f);

                while (videoCaptureManager.IsRecording)
                {
                    yield return null;
                }
            }

            RecordingStateChanged(false);

            // On error, the recording is cancelled first, which also restores the trigger. The
            // error panel is then shown over the cancelled state.
            if (videoCaptureManager.RecordingError)
            {
                CancelCommentRecording();
                _commentsPanel.ErrorPanel.ShowError("Recording Error", videoCaptureManager.RecordingErrorMessage);
            }
            else
            {
                ReviewVideoComment();
            }
            // Runs after both the error and the review branch, so the processing panel always ends
            // full.
            _commentsPanel.ProgressPanel.SetProgress(1f);
        }

        /// <summary>
        /// Audio has a single phase: the progress shows until recording stops, with no processing
        /// panel.
        /// </summary>
        IEnumerator MonitorAudioRecording(AudioCaptureManager audioCaptureManager)
        {
            _commentsPanel.DisplayRecordingInProgressInterface();

            while (audioCaptureManager.IsRecording)
            {
                _commentsPanel.SetRecordingProgress((float) audioCaptureManager.Progress);
                yield return null;
            }

            RecordingStateChanged(false);

            if (audioCaptureManager.RecordingError)
            {
                CancelCommentRecording();
                _commentsPanel.ErrorPanel.ShowError("Recording Error", audioCaptureManager.RecordingErrorMessage);
            }
            else
            {
                ReviewAudioComment();
            }
        }

        void OnEnable()
        {
            // Coroutines stop when the object is disabled, so re-enabling restarts the matching
            // monitor when a recording is flagged and its capture manager still exists.
            if (IsRecording)
            {
                if (_commentType == CommentType.Audio && commentsManager.CurrentAudioCaptureManager != null)
                    StartCoroutine(MonitorAudioRecording(commentsManager.CurrentAudioCaptureManager));
                else if (_commentType == CommentType.Video && commentsManager.CurrentVideoCaptureManager != null)
                    StartCoroutine(MonitorVideoRecording(commentsManager.CurrentVideoCaptureManager));
            }
        }

        #endregion

    }
}
