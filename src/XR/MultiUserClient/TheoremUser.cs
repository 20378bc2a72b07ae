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

        /// <summary>
        /// A user made in the session has a blank avatar where they stand.
        /// </summary>
        private void Awake()
        {
            if (_avatar == null)
            {
                _avatar = new GameObject("Avatar");
                _avatar.transform.SetParent(transform, false);
            }
        }
    }
}
