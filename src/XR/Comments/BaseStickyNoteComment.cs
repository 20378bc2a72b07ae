using UnityEngine;
using XR.External;
using XR.UI;

namespace XR.Comments
{
    /// <summary>
    /// A sticky note placed on the model: a text comment written on the note, which then shows it.
    /// </summary>
    public abstract class BaseStickyNoteComment : BasePlacedComment
    {
        protected abstract GameObject InputFieldGameObject { get; }
        protected abstract string InputFieldText { get; }

        public string Text => InputFieldText;

        public abstract void SetInputFieldFocused();

        public override void Show(SessionComment comment, string label)
        {
            base.Show(comment, label);
            InputFieldGameObject.GetComponent<BaseTSInputField>().text = comment.Text;
        }
    }
}
