using Unity.Netcode;
using UnityEngine;

namespace XRServer
{
    /// <summary>
    /// What the session tells of a networked object.
    /// </summary>
    public static class NetworkExtensions
    {
        /// <summary>
        /// The session's id of the object's network object; 0 for an object that is not networked.
        /// </summary>
        public static ulong NetworkID(this GameObject gameObject)
        {
            NetworkBehaviour behaviour = gameObject.GetComponent<NetworkBehaviour>();
            return behaviour != null ? behaviour.NetworkObjectId : 0;
        }
    }
}
