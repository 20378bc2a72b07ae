using Unity.Netcode;
using UnityEngine;

namespace XR.MultiUserClient
{
    /// <summary>
    /// The desktop's client manager: a pointer is the local pointer prefab under its owner.
    /// </summary>
    public class ClientManager : BaseClientManager
    {
        protected override PointerBehaviour GetPointerBehaviour(NetworkBehaviour owner, GameObject localPointerPrefab)
        {
            return Instantiate(localPointerPrefab, owner.transform).AddComponent<PointerBehaviour>();
        }
    }
}
