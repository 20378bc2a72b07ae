using UnityEngine;

namespace XR.MultiUserClient
{
    /// <summary>
    /// Shares the product structure's outlines with the session's other users.
    /// </summary>
    public class NetworkedProductStructureBehaviour : MonoBehaviour
    {
    }
}
