using System.Collections.Generic;
using UnityEngine;

namespace XR.MultiUserClient
{
    /// <summary>
    /// The users connected to the multi-user session, by client id.
    /// </summary>
    public class MultiUserConnectionsManager : MonoBehaviour
    {
        private readonly Dictionary<ulong, ClientNetworkBehaviour> _connections = new Dictionary<ulong, ClientNetworkBehaviour>();

        public static MultiUserConnectionsManager Instance { get; private set; }

        public Dictionary<ulong, ClientNetworkBehaviour> GetCurrentConnections() => _connections;

        private void Awake()
        {
            Instance = this;
        }
    }
}
