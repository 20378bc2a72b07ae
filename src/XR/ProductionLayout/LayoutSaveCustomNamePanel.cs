/*
 * Stores the caller's callback before showing the panel; when the base class requests a save-as,
 * the entered custom name is passed to that callback.
 */
using System;
using XR.General;

namespace XR.ProductionLayout
{
    public class LayoutSaveCustomNamePanel : BaseLayoutSaveCustomNamePanel
    {
        private Action<String> _saveAsNewCallback;

        public void Show(Action<String> saveAsNewCallback, bool forceSave = false, Action onCancel = null)
        {
            _saveAsNewCallback = saveAsNewCallback;
            Show(forceSave, onCancel);
        }

        protected override void InvokeSaveAsNewCallback(String customName)
        {
            _saveAsNewCallback(customName);
        }
    }
}
