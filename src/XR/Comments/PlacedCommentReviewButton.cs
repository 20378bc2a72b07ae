/*
 * Review button for a placed comment that sends clicks to the panel singleton and can blank the
 * comment's component id.
 */
using General;
using XR.Assembly;
using XR.External;

namespace XR.Comments
{
    public class PlacedCommentReviewButton : CommentReviewButton
    {
        public SessionComment Comment => _comment;

        public void ClearComponentInstanceId()
        {
            if (_comment != null)
            {
                _comment.ComponentInstanceId = string.Empty;
            }
        }

        private void Awake()
        {
            // Set in Awake, so every click opens the comment through the panel's listing handler.
            OnSelected = (SessionComment comment) =>
            {
                BaseCommentsPanel.Instance.ListingPanelCommentSelected(comment);
            };
        }
    }
}
