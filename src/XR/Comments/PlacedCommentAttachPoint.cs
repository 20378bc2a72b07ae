/*
 * Ties a placed comment's lifetime to this attach point: destroying the point also destroys the
 * comment's whole game object, when one is assigned.
 */
using UnityEngine;

namespace XR.Comments
{
    public class PlacedCommentAttachPoint : MonoBehaviour
    {
        [SerializeField] BasePlacedComment _attachedComment = null;

        void OnDestroy()
        {
            if (_attachedComment != null)
            {
                Destroy(_attachedComment.gameObject);
            }
        }
    }
}
