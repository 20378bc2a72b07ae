/*
 * Starts a non-looping microphone clip of a set length at 44100 Hz on the default device and
 * updates Progress each frame. Recording stops when the clip is full or StopRecording is called;
 * the clip is then cut to the recorded samples and saved as WAV at the path given at start.
 */
using System.IO;
using UnityEngine;

namespace XR.MediaCapture
{
    /// <summary>
    /// Records the microphone until stopped or the longest recording is reached, then writes the
    /// recording to a WAV file.
    /// </summary>
    public class AudioCaptureManager : MonoBehaviour
    {
        private const int Frequency = 44100;

        public bool IsRecording { get; private set; }
        public float Progress { get; private set; }
        public bool RecordingError { get; private set; }
        public string RecordingErrorMessage { get; private set; }
        public AudioClip Clip { get; private set; }
        public string FilePath { get; private set; }

        public void StartRecording(int maxSeconds, string filePath)
        {
            FilePath = filePath;
            Clip = Microphone.Start(null, false, maxSeconds, Frequency);
            // A null clip is treated as no microphone: no recording starts and the error is set.
            IsRecording = Clip != null;
            RecordingError = Clip == null;
            RecordingErrorMessage = Clip == null ? "No microphone was found." : null;
        }

        /// <summary>
        /// Keeps what was recorded so far: the clip is cut to it.
        /// </summary>
        public void StopRecording()
        {
            if (!IsRecording)
            {
                return;
            }
            // GetPosition gives the number of samples recorded so far and is read before the
            // microphone is ended; a stereo clip needs twice that many floats.
            int recorded = Microphone.GetPosition(null);
            Microphone.End(null);
            float[] samples = new float[recorded * Clip.channels];
            Clip.GetData(samples, 0);
            Clip = AudioClip.Create("Audio Comment", recorded, Clip.channels, Clip.frequency, false);
            Clip.SetData(samples, 0);
            File.WriteAllBytes(FilePath, WavFile.FromClip(Clip));
            IsRecording = false;
        }

        private void Update()
        {
            if (IsRecording)
            {
                // Fraction of the clip filled: 15 seconds into a 30 second clip is 661500 of
                // 1323000 samples, which gives 0.5.
                Progress = (float)Microphone.GetPosition(null) / Clip.samples;
                if (!Microphone.IsRecording(null))
                {
                    StopRecording();
                }
            }
        }
    }
}
