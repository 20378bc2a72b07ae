using Unity.Netcode;
using XRServer;

namespace XR.MultiUserClient
{
    /// <summary>
    /// A connected user's networked object, with the user it shows.
    /// </summary>
    public class ClientNetworkBehaviour : NetworkBehaviour, IUserBehaviour
    {
        public TheoremUser RemoteUser { get; private set; }
    }
}
