/*
 * Provides a group row that rebuilds its text area layout after each update, and turns the lock
 * toggle off and disables it when every component in the group is scenery.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using XR.Assembly;

namespace XR.ProductStructure
{
    public class ProductStructurePanelModelGroupButton : BaseProductStructurePanelModelGroupButton
    {
        // used for forcing a rebuild of the parent rect when opening / closing
        [SerializeField] private RectTransform _textArea;

        private const string AVAILABLE_TOOLTIP_MESSAGE = "Lock/Unlock the group of Components";
        private const string UNAVAILABLE_TOOLTIP_MESSAGE = "This group consists only of Scenery. Scenery cannot be locked";

        #region BaseProductStructureModelGroupButton

        public override void UpdateButton(List<CADAssembly> assemblyGroup)
        {
            base.UpdateButton(assemblyGroup);

            // Rebuilds immediately so the parent rect has the new size in this frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_textArea);
        }

        protected override void UpdateLockToggle()
        {
            base.UpdateLockToggle();

            // this means we're not in a multi-user experience so the button should be active
            if (_compManager == null)
                return;
            
            // Equality means all components are scenery, e.g. 3 of 3, so the toggle is forced off;
            // any smaller count makes it usable again.
            if (_numberOfSceneryComponents == _assemblyGroup.Count)
            {
                _lockToggle.SetIsOnWithoutNotify(false);
                _lockToggle.interactable = false;
                _lockToggleTooltip.Description = UNAVAILABLE_TOOLTIP_MESSAGE;
            }
            else
            {
                _lockToggle.interactable = true;
                _lockToggleTooltip.Description = AVAILABLE_TOOLTIP_MESSAGE;
            }
        } 

        #endregion
    }
}
