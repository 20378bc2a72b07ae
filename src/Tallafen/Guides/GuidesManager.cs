using System;
using UnityEngine;

namespace Tallafen.Guides
{
    /// <summary>
    /// Runs the guide of a layout experience.
    /// </summary>
    public class GuidesManager : MonoBehaviour
    {
        public static GuidesManager Instance { get; private set; }

        public string Guide { get; private set; }

        /// <summary>
        /// Whether the guide is being authored rather than followed.
        /// </summary>
        public bool IsAuthorMode { get; private set; }

        /// <summary>
        /// Told when the guide switches between authoring and following.
        /// </summary>
        public event Action OnModeChange;

        public void LoadGuide(string guide) => Guide = guide;

        private void Awake()
        {
            Instance = this;
        }
    }
}
