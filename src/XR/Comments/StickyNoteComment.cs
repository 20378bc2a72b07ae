using UnityEngine;

namespace XR.Comments
{
    /// <summary>
    /// Backs the sticky-note comment with a serialized input field: it exposes the field's object
    /// and text, and selects the field when focus is requested.
    /// </summary>
    public class StickyNoteComment : BaseStickyNoteComment
    {
        [SerializeField] InputFieldBehaviour _inputField = null;
        
        protected override GameObject InputFieldGameObject => _inputField.gameObject;
        protected override string InputFieldText => _inputField.text;

        public override void SetInputFieldFocused()
        {
            _inputField.SetInputFieldSelected();
        }
    }
}
