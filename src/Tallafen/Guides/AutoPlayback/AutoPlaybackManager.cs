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
            _nextStepTime = Time.time + _stepTime;
        }

        private void Awake()
        {
            Instance = this;
        }

        private void Update()
        {
            if (IsAutoPlaybackMode && StepTracker.Instance.CurrentStep != null && Time.time >= _nextStepTime)
            {
                _nextStepTime = Time.time + _stepTime;
                StepTracker.Instance.NextStep();
            }
        }
    }
}
