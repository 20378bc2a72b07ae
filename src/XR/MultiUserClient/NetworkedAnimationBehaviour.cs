using UnityEngine;

namespace XR.MultiUserClient
{
    /// <summary>
    /// Shares the animation with the session's other users.
    /// </summary>
    public class NetworkedAnimationBehaviour : MonoBehaviour
    {
    }
}
