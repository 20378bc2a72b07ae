using UnityEngine;

namespace Tallafen.Guides.AutoPlayback
{
    /// <summary>
    /// Plays a guide's steps by itself: while on, it goes to the next step every few seconds.
    /// </summary>
    public class AutoPlaybackManager : MonoBehaviour
    {
        [SerializeField] private bool _playbackAvailable = true;
        [SerializeField] private float _stepTime = 3f;

        private float _nextStepTime;

        public static AutoPlaybackManager Instance { get; private set; }

        public bool PlaybackAvailable => _playbackAvailable;

        public bool IsAutoPlaybackMode { get; private set; }

        public void SetAutoPlaybackModeOn(bool isOn)
        {
            IsAutoPlaybackMode = isOn;
        }

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// The time of a step counts from when it shows, so the first step waits from the guide's
        /// start.
        /// </summary>
        private void Update()
        {
            if (!IsAutoPlaybackMode || StepTracker.Instance.CurrentStep == null)
            {
                _nextStepTime = Time.time + _stepTime;
            }
            else if (Time.time >= _nextStepTime)
            {
                _nextStepTime = Time.time + _stepTime;
                StepTracker.Instance.NextStep();
            }
        }
    }
}
