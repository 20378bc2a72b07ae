using System;
using System.Collections.Generic;
using UnityEngine;

namespace XR.External
{
    /// <summary>
    /// The user's preferences, as the settings give them: whether grabbing a locked component asks
    /// to unlock it, and the named ones that are on.
    /// </summary>
    public class PreferenceManager : MonoBehaviour
    {
        [SerializeField] private bool _unlockComponentQuestionPrompt = true;
        [SerializeField] private List<string> _enabledPreferences = new List<string>();

        public static PreferenceManager Instance { get; private set; }

        /// <summary>
        /// Told when the preferences change.
        /// </summary>
        public event Action OnPreferencesChanged;

        public bool UnlockComponentQuestionPrompt => _unlockComponentQuestionPrompt;

        public bool IsTrue(string preference) => _enabledPreferences.Contains(preference);

        /// <summary>
        /// Whether a text comment can be dictated.
        /// </summary>
        public bool EnableTextDictation => IsTrue("EnableTextDictation");

        private void Awake()
        {
            Instance = this;
        }
    }
}
