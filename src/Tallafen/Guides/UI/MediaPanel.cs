using TMPro;
using UnityEngine;

namespace Tallafen.Guides.UI
{
    /// <summary>
    /// The author menu's media panel for the guide being authored.
    /// </summary>
    public class MediaPanel : MonoBehaviour, IHandheldMenuPanel
    {
        [SerializeField] private HandheldMenuPanelButton _handheldMenuPanelButton;
        [SerializeField] private TextMeshProUGUI _guideName;

        public static MediaPanel Instance { get; private set; }

        public HandheldMenuPanelButton HandheldMenuPanelButton => _handheldMenuPanelButton;

        public void SetPanelActiveState(bool active) => gameObject.SetActive(active);

        /// <summary>
        /// Takes the guide that has started.
        /// </summary>
        public void Initialise() => _guideName.text = GuidesManager.Instance.DataManager.GuideName;

        private void Awake()
        {
            Instance = this;
        }
    }
}
