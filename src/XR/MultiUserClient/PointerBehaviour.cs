using UnityEngine;
using XRServer;

namespace XR.MultiUserClient
{
    /// <summary>
    /// A user's pointer on this client; the presenter's is hosted here.
    /// </summary>
    public class PointerBehaviour : MonoBehaviour, IPointerBehaviour
    {
        public bool IsHosting { get; set; }
    }
}
