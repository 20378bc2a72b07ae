/*
 * Groups tab of the author menu: the tab system switches it on and off by activating its game
 * object, and hands it the tab it belongs to, which it keeps.
 */
using UnityEngine;

namespace Tallafen.Guides.UI
{
    /// <summary>
    /// The author menu's groups tab.
    /// </summary>
    public class GroupsPanel : MonoBehaviour, ITabbedPanel
    {
        public string PanelName => "Groups";

        public PanelTab RespectiveTab { get; private set; }

        public void SetPanelActiveState(bool active) => gameObject.SetActive(active);

        public void SetRespectiveTab(PanelTab tab) => RespectiveTab = tab;
    }
}
