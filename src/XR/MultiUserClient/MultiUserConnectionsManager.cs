using System;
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

        /// <summary>
        /// Told when a user leaves the session.
        /// </summary>
        public event Action<ClientNetworkBehaviour> UserDisconnected;

        public Dictionary<ulong, ClientNetworkBehaviour> GetCurrentConnections() => _connections;

        private void Awake()
        {
            Instance = this;
        }
    }
}
