using System;
using UnityEngine;
using XRServer;

namespace XR.MultiUserClient
{
    /// <summary>
    /// Links a user's action manager to the behaviours that share each kind of action.
    /// </summary>
    public class ClientNetworkedBehaviour : MonoBehaviour
    {
        private NetworkedActionManager _manager;

        public void LinkManager(NetworkedActionManager manager) => _manager = manager;

        /// <summary>
        /// Adds, beside the manager, the behaviour the client gives each kind of action.
        /// </summary>
        public void InitializeControllers()
        {
            foreach (NetworkedActionType actionType in Enum.GetValues(typeof(NetworkedActionType)))
            {
                Type behaviour = NetworkClientMain.Instance.ClientManager.GetNetworkBehaviour(actionType);
                if (behaviour != null)
                {
                    _manager.gameObject.AddComponent(behaviour);
                }
            }
        }
    }
}
