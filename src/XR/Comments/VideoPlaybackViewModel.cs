/*
 * Adds video steps to the base playback view: Show prepares the player only when the named file
 * exists on disk. Each state change sets the play overlay and the hover menu before the base
 * handles that state.
 */
using System.IO;
using UnityEngine;

namespace XR.Comments
{
    public class VideoPlaybackViewModel : BaseVideoPlaybackViewModel
    {
        [SerializeField] GameObject _initialPlayOverlay = null;
        [SerializeField] EnableOtherOnHover _playbackHoverMenu = null;

        public override void Show(string fileName)
        {
            base.Show(fileName);

            if (File.Exists(fileName))
            {
                _videoPlayer.Prepare();
            }
        }

        protected override void SetInterfaceState(DisplayState state)
        {
            // The overlay shows before the first play and after playback ends. The hover menu
            // shows only while playing or paused. When paused, its hover response is muted and its
            // managed objects are forced on, so the controls stay visible without hovering.
            _initialPlayOverlay.SetActive(state == DisplayState.ReadyToPlay || state == DisplayState.PlaybackComplete);

            _playbackHoverMenu.gameObject.SetActive(state == DisplayState.Playing || state == DisplayState.Paused);
            _playbackHoverMenu.MuteHoverOverResponse = state == DisplayState.Paused;

            if (state == DisplayState.Paused)
            {
                _playbackHoverMenu.SetManagedObjectsStates(true);
            }
            
            base.SetInterfaceState(state);
        }
    }
}
