using UnityEngine;

namespace XR.MultiUserClient
{
    /// <summary>
    /// Shares the measurements with the session's other users.
    /// </summary>
    public class NetworkedMeasurementsBehaviour : MonoBehaviour
    {
    }
}
