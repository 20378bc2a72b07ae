using UnityEngine;
using UnityEngine.UI;

namespace XR.Menus
{
    /// <summary>
    /// The menu's row of other controls: the toggle of the user's microphone.
    /// </summary>
    public class MenuRowMiscellaneous : MonoBehaviour
    {
        [SerializeField] private Toggle _microphoneToggle;

        public static MenuRowMiscellaneous Instance { get; private set; }

        /// <summary>
        /// Once a recording is over, the microphone shows off again.
        /// </summary>
        public void ResetMicState() => _microphoneToggle.isOn = false;

        private void Awake()
        {
            Instance = this;
        }
    }
}
