/*
 * Shows one session comment on a button and reports it when clicked. Initialise supplies the
 * comments view model and the selection callback; Show sets the comment, label and icon and
 * activates the object; Hide clears the comment and deactivates it.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using XR.Comments;
using XR.External;

namespace General
{
    /// <summary>
    /// A button that shows one comment: its component's name and its type's icon; a click selects
    /// the comment.
    /// </summary>
    public class CommentReviewButton : MonoBehaviour
    {
        [SerializeField] private TMP_Text _labelText;
        [SerializeField] private Image _typeIcon;

        protected SessionComment _comment;

        private CommentsViewModel _commentsVM;

        public Action<SessionComment> OnSelected { get; protected set; }

        public void Initialise(CommentsViewModel commentsVM, Action<SessionComment> onSelected)
        {
            _commentsVM = commentsVM;
            OnSelected = onSelected;
        }

        public void Show(SessionComment comment, string label)
        {
            _comment = comment;
            _labelText.text = label;
            // Without a view model from Initialise, only the label changes and the icon keeps its
            // last sprite.
            if (_commentsVM != null)
            {
                _typeIcon.sprite = _commentsVM.GetIconForCommentType(comment);
            }
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            _comment = null;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Passes the comment from the last Show, or null after Hide; does nothing if no callback
        /// was set.
        /// </summary>
        public void OnButtonPressed() => OnSelected?.Invoke(_comment);
    }
}
