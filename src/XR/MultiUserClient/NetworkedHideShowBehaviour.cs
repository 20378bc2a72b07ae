using UnityEngine;
using XR.Visibility;
using XRServer;

namespace XR.MultiUserClient
{
    /// <summary>
    /// Shares the parts the presenter hides and shows with the session's other users: it is the
    /// application's listener of them while it lives.
    /// </summary>
    public class NetworkedHideShowBehaviour : MonoBehaviour, IHideShowActionListener
    {
        /// <summary>
        /// Only the presenter's changes are shared, while the session has made this user's actions
        /// active; the others' copy the presenter's.
        /// </summary>
        public void SetInstanceVisibility(bool isVisible, string instanceName)
        {
            if (GetComponent<NetworkedActionManager>().IsActive)
            {
                GetComponent<NetworkedBehaviourManager>().SetInstanceVisibilityServerRpc(isVisible, instanceName);
            }
        }

        private void Awake()
        {
            ApplicationManager.Instance.HideShowActionListener = this;
        }

        private void OnDestroy()
        {
            if (ApplicationManager.Instance != null && ApplicationManager.Instance.HideShowActionListener == (IHideShowActionListener)this)
            {
                ApplicationManager.Instance.HideShowActionListener = null;
            }
        }
    }
}
