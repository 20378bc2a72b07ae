/*
 * Concrete media display that adds nothing to its base class.
 */
namespace XR.Comments
{
    public class CommentsMediaDisplay : BaseCommentsMediaDisplay
    {
    }
}
