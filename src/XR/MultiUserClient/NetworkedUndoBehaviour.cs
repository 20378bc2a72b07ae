using UnityEngine;

namespace XR.MultiUserClient
{
    /// <summary>
    /// Shares undo and redo with the session's other users.
    /// </summary>
    public class NetworkedUndoBehaviour : MonoBehaviour
    {
    }
}
