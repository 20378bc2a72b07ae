using UnityEngine;

namespace XR.MultiUserClient
{
    /// <summary>
    /// Shares the snapshots with the session's other users.
    /// </summary>
    public class NetworkedSnapshotsBehaviour : MonoBehaviour
    {
    }
}
