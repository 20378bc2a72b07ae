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

        public void AddConnection(ClientNetworkBehaviour user) => _connections[user.NetworkObjectId] = user;

        /// <summary>
        /// A user leaving is told to the listeners.
        /// </summary>
        public void RemoveConnection(ClientNetworkBehaviour user)
        {
            _connections.Remove(user.NetworkObjectId);
            UserDisconnected?.Invoke(user);
        }

        private void Awake()
        {
            Instance = this;
        }
    }
}
