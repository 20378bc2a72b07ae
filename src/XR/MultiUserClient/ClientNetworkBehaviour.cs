using Unity.Netcode;
using XRServer;

namespace XR.MultiUserClient
{
    /// <summary>
    /// A connected user's networked object, with the user it shows: it is one of the session's
    /// connections while it lives.
    /// </summary>
    public class ClientNetworkBehaviour : NetworkBehaviour, IUserBehaviour
    {
        public TheoremUser RemoteUser { get; private set; }

        private void Awake()
        {
            RemoteUser = gameObject.AddComponent<TheoremUser>();
            RemoteUser.UserName = GetComponent<UserNetworkBehaviour>().UserName;
            RemoteUser.SetAvatarState(IsLocalPlayer || ApplicationManager.Instance.IsShowingAvatars);
            MultiUserConnectionsManager.Instance.AddConnection(this);
        }

        private void OnDestroy()
        {
            MultiUserConnectionsManager.Instance.RemoveConnection(this);
        }
    }
}
