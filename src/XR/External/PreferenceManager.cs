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

        /// <summary>
        /// The session's preferences: verbose logs, the model listing fetched by pages, a layout
        /// saved with the session's comments, and the full laser pointer.
        /// </summary>
        public bool IsVerboseDebug => IsTrue("IsVerboseDebug");
        public bool UsePagedModelListing => IsTrue("UsePagedModelListing");
        public bool CommentsSaveLayout => IsTrue("CommentsSaveLayout");
        public bool ShowFullLaserPointer => IsTrue("ShowFullLaserPointer");

        /// <summary>
        /// Whether the layout's hand tools are offered.
        /// </summary>
        public bool ToolsEnabled => IsTrue("ToolsEnabled");

        private void Awake()
        {
            Instance = this;
        }
    }
}
