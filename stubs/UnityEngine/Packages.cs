// Stand-ins for three packages the program uses beside the engine: Standard Assets' cross-platform
// input (read from the engine's input axes), Netcode for GameObjects' network behaviour and
// variables, and Dissonance's voice client.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("SessionServer")]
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
        private bool _isLocalPlayer;

        /// <summary>
        /// True on the object of this machine's own player, for every network behaviour on it.
        /// </summary>
        public bool IsLocalPlayer
        {
            get { return System.Array.Exists(gameObject.GetComponents<NetworkBehaviour>(), behaviour => behaviour._isLocalPlayer); }
            internal set { _isLocalPlayer = value; }
        }

        /// <summary>
        /// True on an object this machine owns.
        /// </summary>
        public bool IsOwner { get; internal set; }

        private ulong _networkObjectId;

        /// <summary>
        /// The session's id of the object, which every network behaviour on it shares (a behaviour
        /// added later takes it from the others).
        /// </summary>
        public ulong NetworkObjectId
        {
            get
            {
                if (_networkObjectId == 0)
                {
                    _networkObjectId = System.Array.Find(gameObject.GetComponents<NetworkBehaviour>(), behaviour => behaviour._networkObjectId != 0)?._networkObjectId ?? 0;
                }
                return _networkObjectId;
            }
            internal set { _networkObjectId = value; }
        }
    }
}

namespace Unity.Netcode
{
    /// <summary>
    /// A value the session keeps in step for every user.
    /// </summary>
    public class NetworkVariable<T>
    {
        public T Value { get; set; }
    }
}

namespace Dissonance
{
    using UnityEngine;

    /// <summary>
    /// The voice chat's client in the session: here it carries no voice.
    /// </summary>
    public class DissonanceClient : MonoBehaviour
    {
        public static DissonanceClient Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }
    }
}
