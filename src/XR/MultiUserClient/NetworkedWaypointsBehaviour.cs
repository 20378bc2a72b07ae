using UnityEngine;

namespace XR.MultiUserClient
{
    /// <summary>
    /// Shares the waypoints with the session's other users.
    /// </summary>
    public class NetworkedWaypointsBehaviour : MonoBehaviour
    {
    }
}
