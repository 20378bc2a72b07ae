using System.Collections.Generic;
using UnityEngine;

namespace XR.MediaCapture
{
    /// <summary>
    /// Captures images, audio and video for comments; each capture runs on its own object.
    /// </summary>
    public class MediaCaptureManager : MonoBehaviour
    {
        private readonly List<GameObject> _currentMediaCaptureManagers = new List<GameObject>();

        /// <summary>
        /// Stops and removes the captures in progress.
        /// </summary>
        public void ClearCurrentMediaCaptureManagers()
        {
            _currentMediaCaptureManagers.ForEach(Destroy);
            _currentMediaCaptureManagers.Clear();
        }
    }
}
