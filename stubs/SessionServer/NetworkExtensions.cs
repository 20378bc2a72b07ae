// Stand-in for the session server's network helpers that the client code calls.
using Unity.Netcode;
using UnityEngine;

namespace XRServer
{
    /// <summary>
    /// What the session tells of a networked object, and the form its arrays travel in.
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

        /// <summary>
        /// Whether this user owns the object: the presenter owns the model.
        /// </summary>
        public static bool HasAuthority(GameObject gameObject)
        {
            NetworkBehaviour behaviour = gameObject.GetComponent<NetworkBehaviour>();
            return behaviour != null && behaviour.IsOwner;
        }

        /// <summary>
        /// An array as a remote call carries it; here the call is in process, so the array itself.
        /// </summary>
        public static string[] ToNGOArray(this string[] values) => values;
    }
}
