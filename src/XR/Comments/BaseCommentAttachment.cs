using UnityEngine;

namespace XR.Comments
{
    /// <summary>
    /// Base of an attachment of a comment.
    /// </summary>
    public abstract class BaseCommentAttachment : MonoBehaviour
    {
    }
}
