using UnityEngine;

namespace XR.MultiUserClient
{
    /// <summary>
    /// Shares the materials swapped with the session's other users.
    /// </summary>
    public class NetworkedSwapMaterialBehaviour : MonoBehaviour
    {
    }
}
