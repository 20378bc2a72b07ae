using UnityEngine;
using UnityEngine.Video;

namespace XR.Comments
{
    /// <summary>
    /// Plays a video comment's file: ready to play once shown, then playing, paused or complete.
    /// </summary>
    public abstract class BaseVideoPlaybackViewModel : MonoBehaviour
    {
        public enum DisplayState
        {
            ReadyToPlay,
            Playing,
            Paused,
            PlaybackComplete
        }

        [SerializeField] protected VideoPlayer _videoPlayer;

        private DisplayState _state;

        public virtual void Show(string fileName)
        {
            _videoPlayer.url = fileName;
            SetInterfaceState(DisplayState.ReadyToPlay);
        }

        /// <summary>
        /// The play button plays, or pauses while playing.
        /// </summary>
        public void OnPlayPauseButtonPressed()
        {
            if (_state == DisplayState.Playing)
            {
                _videoPlayer.Pause();
                SetInterfaceState(DisplayState.Paused);
            }
            else
            {
                _videoPlayer.Play();
                SetInterfaceState(DisplayState.Playing);
            }
        }

        protected virtual void SetInterfaceState(DisplayState state)
        {
            _state = state;
        }

        private void Awake()
        {
            _videoPlayer.loopPointReached += source => SetInterfaceState(DisplayState.PlaybackComplete);
        }
    }
}
