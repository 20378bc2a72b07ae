using UnityEngine;

namespace XR.MultiUserClient
{
    /// <summary>
    /// Where a user views from, and their name: spectating takes this viewpoint.
    /// </summary>
    public class AvatarViewModel : MonoBehaviour
    {
        public Transform AvatarTransform => transform;

        public string UserName { get; set; }
    }
}
