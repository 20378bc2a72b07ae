using System;
using TMPro;
using UnityEngine;
using XR.General;
using XR.Utility;

namespace XR.ProductionLayout
{
    public abstract class BaseLayoutSaveCustomNamePanel : MonoBehaviour
    {
        [SerializeField] private GameObject _cancelButton;
        [SerializeField] private TextMeshProUGUI _saveAsText;
        [SerializeField] private TMP_InputField _customNameInputField;
        [SerializeField] private GameObject _forcedSaveText;

        private System.Action _onCancel;

        [SerializeField] private ErrorPanelViewModel _errorPanelVM;

        protected abstract void InvokeSaveAsNewCallback(string customName);

        /// <summary>
        /// Shows the panel for entering the name the layout is saved under.
        /// </summary>
        /// <param name="forceSave">hides the cancel button and shows the forced save text</param>
        /// <param name="onCancel">called when the panel is cancelled</param>
        public void Show(bool forceSave = false, System.Action onCancel = null)
        {
            // A forced save cannot be cancelled from the panel.
            _cancelButton.SetActive(!forceSave);
            _forcedSaveText.SetActive(forceSave);
            _onCancel = onCancel;

            _saveAsText.text = "Enter Layout Name:";
            // Default name from the local time, for example "Layout_05Mar24-143012", which
            // contains no characters invalid in a file name.
            _customNameInputField.text = $"Layout_{DateTime.Now:ddMMMyy-HHmmss}";
            
            gameObject.EnsureActive();
        }

        /// <summary>
        /// Triggered on the save button
        /// </summary>
        public void Confirm()
        {
            // we get the text in the save as new field
            var customNameText = _customNameInputField.text;
            // validate the passed file name.
            if (ValidateCustomName(customNameText, out string invalidReason))
            {
                // we are finished so hide ourselves and trigger our save
                gameObject.DeactivateParentHierarchy();
                // The panel is hidden before the callback so a callback that reopens it is not
                // immediately hidden.
                InvokeSaveAsNewCallback(customNameText);
            }
            else
            {
                // new file name is invalid somehow.
                _errorPanelVM.ShowError("Save As", invalidReason, true);
            }
        }

        public void Cancel()
        {
            gameObject.DeactivateParentHierarchy();
            // An empty name is passed to the save callback on cancel, before _onCancel runs.
            InvokeSaveAsNewCallback(string.Empty);
            _onCancel?.Invoke();
        }

        // verifies the passed string to be sure that the file path is not invalid
        private bool ValidateCustomName(string customName, out string invalidReason)
        {
            if (string.IsNullOrEmpty(customName))
            {
                invalidReason = "Custom Name can not be empty";
                return false;
            }
                
            // Rejects characters invalid in file names on this platform and reports the first one
            // found.
            var indexOfInvalidChar = customName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars());
            if (indexOfInvalidChar >= 0)
            {
                invalidReason = $"Custom Name can not contain the \"{customName[indexOfInvalidChar]}\" character";
                return false;
            }

            invalidReason = "";
            return true;
        }
    }
}
