using Unity.Netcode;

namespace XR.MultiUserClient
{
    /// <summary>
    /// A connected user's networked object, with the user it shows.
    /// </summary>
    public class ClientNetworkBehaviour : NetworkBehaviour
    {
        public TheoremUser RemoteUser { get; private set; }
    }
}
