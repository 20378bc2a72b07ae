using UnityEngine;

namespace XR.MultiUserClient
{
    /// <summary>
    /// Shares the components swapped with the session's other users.
    /// </summary>
    public class NetworkedSwapComponentBehaviour : MonoBehaviour
    {
    }
}
