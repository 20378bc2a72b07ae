using UnityEngine;

namespace XR.Comments
{
    /// <summary>
    /// Base of the display of a comment's media.
    /// </summary>
    public abstract class BaseCommentsMediaDisplay : MonoBehaviour
    {
    }
}
