/*
 * Concrete comment attachment that adds nothing to its base class.
 */
namespace XR.Comments
{
    public class CommentAttachment : BaseCommentAttachment
    {
    }
}
