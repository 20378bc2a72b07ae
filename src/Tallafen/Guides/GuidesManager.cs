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

        public void LoadGuide(string guide) => Guide = guide;

        private void Awake()
        {
            Instance = this;
        }
    }
}
