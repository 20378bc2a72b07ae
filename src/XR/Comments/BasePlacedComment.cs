using UnityEngine;
using XR.External;

namespace XR.Comments
{
    /// <summary>
    /// A comment placed on the model: its button opens the comment.
    /// </summary>
    public class BasePlacedComment : MonoBehaviour
    {
        [SerializeField] private PlacedCommentReviewButton _reviewButton;

        public virtual void Show(SessionComment comment, string label)
        {
            _reviewButton.Show(comment, label);
        }
    }
}
