using Unity.Netcode;
using UnityEngine;

namespace XR.MultiUserClient
{
    /// <summary>
    /// The desktop's client manager: the session's model moves the model container; a pointer is
    /// the local pointer prefab under its owner.
    /// </summary>
    public class ClientManager : BaseClientManager
    {
        protected override CadModelBehaviour CreateModelBehaviour(NetworkBehaviour owner)
        {
            CadModelBehaviour behaviour = base.CreateModelBehaviour(owner);
            behaviour.Initialise(modelContainer);
            return behaviour;
        }

        protected override PointerBehaviour GetPointerBehaviour(NetworkBehaviour owner, GameObject localPointerPrefab)
        {
            return Instantiate(localPointerPrefab, owner.transform).AddComponent<PointerBehaviour>();
        }
    }
}
