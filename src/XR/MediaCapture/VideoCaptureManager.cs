/*
 * Wraps ScreenRecorder's start and stop so that a recording also ends on its own. StartRecording
 * notes the start time and the limit, and keeps the recorder's result as both IsRecording and the
 * error state. Each frame, Update turns the elapsed time into Progress and stops the recording
 * once Progress reaches 1.
 */
using ScreenRecording;
using UnityEngine;

namespace XR.MediaCapture
{
    /// <summary>
    /// Records the screen, with the microphone's sound, until stopped or the longest recording is
    /// reached.
    /// </summary>
    public class VideoCaptureManager : MonoBehaviour
    {
        private float _startTime;
        private int _maxSeconds;

        public bool IsRecording { get; private set; }
        public float Progress { get; private set; }
        public bool RecordingError { get; private set; }
        public string RecordingErrorMessage { get; private set; }
        public string FilePath { get; private set; }

        public void StartRecording(int maxSeconds, string filePath)
        {
            FilePath = filePath;
            _maxSeconds = maxSeconds;
            _startTime = Time.time;
            IsRecording = ScreenRecorder.StartRecording(filePath);
            RecordingError = !IsRecording;
            RecordingErrorMessage = IsRecording ? null : "The screen could not be recorded.";
        }

        public void StopRecording()
        {
            // With this guard, a repeated call, or a call while nothing is recording, does
            // nothing.
            if (IsRecording)
            {
                ScreenRecorder.StopRecording();
                IsRecording = false;
            }
        }

        private void Update()
        {
            if (IsRecording)
            {
                // Elapsed time over the limit, capped at 1: 15 s into a 60 s limit gives 0.25, and
                // 60 s or more gives 1, which stops the recording below.
                Progress = Mathf.Min((Time.time - _startTime) / _maxSeconds, 1f);
                if (Progress >= 1f)
                {
                    StopRecording();
                }
            }
        }
    }
}
