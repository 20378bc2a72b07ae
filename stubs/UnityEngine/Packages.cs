// Stand-ins for two packages the program uses beside the engine: Standard Assets' cross-platform
// input (read from the engine's input axes) and Netcode for GameObjects' network behaviour.
namespace UnityStandardAssets.CrossPlatformInput
{
    using UnityEngine;

    /// <summary>
    /// Input axes shared by every platform: here, the engine's input axes.
    /// </summary>
    public static class CrossPlatformInputManager
    {
        public static float GetAxis(string name) => Input.GetAxis(name);
    }
}

namespace Unity.Netcode
{
    using UnityEngine;

    /// <summary>
    /// A script on a networked object.
    /// </summary>
    public class NetworkBehaviour : MonoBehaviour
    {
        /// <summary>
        /// True on the object of this machine's own player.
        /// </summary>
        public bool IsLocalPlayer { get; internal set; }

        /// <summary>
        /// The session's id of the object.
        /// </summary>
        public ulong NetworkObjectId { get; internal set; }
    }
}
