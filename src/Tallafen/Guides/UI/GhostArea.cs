using UnityEngine;
using UnityEngine.UI;

namespace Tallafen.Guides.UI
{
    /// <summary>
    /// The author menu's ghosts tab: gives the highlighted component or node a ghost, a copy left
    /// where it stands.
    /// </summary>
    public class GhostArea : MonoBehaviour, ITabbedPanel
    {
        [SerializeField] private Button _addGhostButton;
        [SerializeField] private Material _ghostMaterial;

        public string PanelName => "Ghosts";

        public PanelTab RespectiveTab { get; private set; }

        /// <summary>
        /// Add is offered only for an object that can have a ghost and has none yet.
        /// </summary>
        public void SetPanelActiveState(bool active)
        {
            gameObject.SetActive(active);
            GuidesObject shown = AuthorMenuInfoPanel.Instance.CurrentlyDisplayedObject;
            _addGhostButton.interactable = shown != null && shown.IsGhostParent && !shown.AsGhostParent.HasGhost;
        }

        public void SetRespectiveTab(PanelTab tab) => RespectiveTab = tab;

        public void AddGhost()
        {
            AuthorMenuInfoPanel.Instance.CurrentlyDisplayedObject.AsGhostParent.CreateGhost(_ghostMaterial);
            _addGhostButton.interactable = false;
        }
    }
}
