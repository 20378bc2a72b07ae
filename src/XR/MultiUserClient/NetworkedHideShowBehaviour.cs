using UnityEngine;

namespace XR.MultiUserClient
{
    /// <summary>
    /// Shares the parts hidden and shown with the session's other users.
    /// </summary>
    public class NetworkedHideShowBehaviour : MonoBehaviour
    {
    }
}
