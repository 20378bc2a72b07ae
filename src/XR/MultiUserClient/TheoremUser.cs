using UnityEngine;

namespace XR.MultiUserClient
{
    /// <summary>
    /// A user in the session, with the avatar that shows them.
    /// </summary>
    public class TheoremUser : MonoBehaviour
    {
        [SerializeField] private GameObject _avatar;

        public string UserName { get; set; }

        public void SetAvatarState(bool isShowing) => _avatar.SetActive(isShowing);
    }
}
