/*
 * Creates each capture on a new game object kept in a list, so ClearCurrentMediaCaptureManagers
 * can destroy all of them at once. Audio and video captures start at once, with their length limit
 * of 30 seconds by default and a new file path; image capture is returned unstarted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using XR.External;

namespace XR.MediaCapture
{
    /// <summary>
    /// Captures images, audio and video for comments; each capture runs on its own object, and
    /// audio and video recordings are written to the file cache.
    /// </summary>
    public class MediaCaptureManager : MonoBehaviour
    {
        [SerializeField] private int _maxAudioSeconds = 30;
        [SerializeField] private int _maxVideoSeconds = 30;

        private readonly List<GameObject> _currentMediaCaptureManagers = new List<GameObject>();

        public ImageCaptureManager RecordImage() => Capture<ImageCaptureManager>("ImageCapture");

        public AudioCaptureManager RecordAudio()
        {
            AudioCaptureManager audio = Capture<AudioCaptureManager>("AudioCapture");
            // Each recording gets a fresh path, so a new recording doesn't reuse an earlier file
            // name.
            audio.StartRecording(_maxAudioSeconds, RecordingPath(".wav"));
            return audio;
        }

        public VideoCaptureManager RecordVideo()
        {
            VideoCaptureManager video = Capture<VideoCaptureManager>("VideoCapture");
            video.StartRecording(_maxVideoSeconds, RecordingPath(".mp4"));
            return video;
        }

        /// <summary>
        /// Stops and removes the captures in progress.
        /// </summary>
        public void ClearCurrentMediaCaptureManagers()
        {
            _currentMediaCaptureManagers.ForEach(Destroy);
            _currentMediaCaptureManagers.Clear();
        }

        private T Capture<T>(string name) where T : Component
        {
            GameObject capture = new GameObject(name);
            _currentMediaCaptureManagers.Add(capture);
            return capture.AddComponent<T>();
        }

        private static string RecordingPath(string extension)
        {
            string folder = Path.Combine(Managers.Get<FileCacheManager>().CachePath, "Recordings");
            Directory.CreateDirectory(folder);
            // The folder is created if missing; a .wav call gives a new GUID followed by .wav in
            // Recordings under the cache path.
            return Path.Combine(folder, Guid.NewGuid() + extension);
        }
    }
}
