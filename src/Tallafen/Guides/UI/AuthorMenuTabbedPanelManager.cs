/*
 * Chooses which author-menu tabs are shown and enabled for the highlighted object's type. If the
 * tab that was active is no longer allowed, or no tab panel is active, it falls back to the Main
 * tab. Selecting a tab first ends any manipulation in progress. Each tab change rebuilds the info
 * panel's layout.
 */
using UnityEngine;

namespace Tallafen.Guides.UI
{
    public class AuthorMenuTabbedPanelManager : TabbedPanelManager
    {
        [SerializeField] private AuthorMenuInfoPanel _authorMenu;
        [SerializeField] private MainSideBarPanel _mainTab;
        [SerializeField] private GuidesTransformConstraintsPanel _transformConstraintsTab;
        [SerializeField] private GhostArea _ghostsTab;
        [SerializeField] private GroupsPanel _groupsTab;

        /// <summary>
        /// The current tab may stay open only if it is both visible and enabled; _activeTab comes
        /// from the base manager.
        /// </summary>
        private bool ActiveTabAllowed => _activeTab.IsVisible && _activeTab.IsEnabled;


        /// <summary>
        /// Resets the Ghosts, Groups and Transform Constraints tabs to hidden and disabled, then
        /// re-enables the ones that fit the type. The Main tab is never changed here. For example,
        /// if an Assembly is highlighted while the Ghosts tab is open, Ghosts is hidden,
        /// ActiveTabAllowed is false and Main is selected.
        /// </summary>
        public void OnNewObjectHighlighted(GuidesObject guidesObject)
        {
            // Hide all Tabs but Main
            SetTabVisible(_ghostsTab, false);
            SetTabVisible(_groupsTab, false);
            SetTabVisible(_transformConstraintsTab, false);

            SetTabEnabled(_ghostsTab, false);
            SetTabEnabled(_transformConstraintsTab, false);
            SetTabEnabled(_groupsTab, false);

            // Show relevant Tabs for object type
            switch (guidesObject.ObjectType)
            {
                // A type with no case below leaves only the Main tab available.
                case GuideObjectType.Component:
                    SetTabVisible(_ghostsTab, true);
                    SetTabVisible(_transformConstraintsTab, true);

                    SetTabEnabled(_ghostsTab, true);
                    SetTabEnabled(_transformConstraintsTab, true);
                    break;

                case GuideObjectType.AssemblyNode:
                    SetTabVisible(_ghostsTab, true);
                    SetTabVisible(_transformConstraintsTab, true);
                    SetTabVisible(_groupsTab, true);

                    SetTabEnabled(_ghostsTab, true);
                    SetTabEnabled(_transformConstraintsTab, true);
                    SetTabEnabled(_groupsTab, true);
                    break;

                case GuideObjectType.AssemblyNodeGroup:
                    SetTabVisible(_ghostsTab, true);
                    SetTabVisible(_groupsTab, true);

                    SetTabEnabled(_ghostsTab, true);
                    SetTabEnabled(_groupsTab, true);
                    break;

                case GuideObjectType.Assembly:
                    SetTabVisible(_groupsTab, true);

                    SetTabEnabled(_groupsTab, true);
                    break;
            }

            // This is checked after every visibility change, so a tab hidden a moment ago and
            // shown again for the new type stays selected.
            if (!ActiveTabAllowed)
                ShowMainPanel();

            // This also covers the case where none of the four panel GameObjects is active.
            EnsurePanelIsActive();
            _authorMenu.RebuildLayout();
        }

        public override void TabSelected(PanelTab selectedTab, ITabbedPanel panelToSwitchOn)
        {
            GuidesManipulationHandler.EndManipulation();  // cancel any in progress manipulation
            // The base class does the actual panel switch; the layout is rebuilt after it so the
            // new panel's size is used.
            base.TabSelected(selectedTab, panelToSwitchOn);
            _authorMenu.RebuildLayout();
        }

        public void SetTabEnabled(ITabbedPanel tabbedPanel, bool enabled)
        {
            tabbedPanel.RespectiveTab.SetTabEnabled(enabled);
        }

        public void SetTabVisible(ITabbedPanel tabbedPanel, bool visible)
        {
            tabbedPanel.RespectiveTab.SetTabVisible(visible);
        }

        public void ShowMainPanel()
        {
            _mainTab.RespectiveTab.SelectTab();
        }

        public void ShowGhostsPanel()
        {
            _ghostsTab.RespectiveTab.SelectTab();
        }

        private void EnsurePanelIsActive()
        {
            // This tests whether each panel's GameObject is active, not the tab's visible or
            // enabled state.
            if (!(_mainTab.gameObject.activeSelf || _groupsTab.gameObject.activeSelf || _transformConstraintsTab.gameObject.activeSelf || _ghostsTab.gameObject.activeSelf))
                ShowMainPanel();
        }
    }
}
