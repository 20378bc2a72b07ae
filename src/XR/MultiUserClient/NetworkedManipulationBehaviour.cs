using UnityEngine;

namespace XR.MultiUserClient
{
    /// <summary>
    /// Shares the model's manipulation with the session's other users.
    /// </summary>
    public class NetworkedManipulationBehaviour : MonoBehaviour
    {
    }
}
