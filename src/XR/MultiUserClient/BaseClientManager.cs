using System;
using UnityEngine;
using Unity.Netcode; // added to prevent compile issues with net v1.4.0 upgrade
using XRServer;

namespace XR.MultiUserClient
{
    /// <summary>
    /// Should be attached to the same gameObject as the NetworkManager.
    /// Called from the Network Behavioiur objects to request initialisation.
    /// Exposes control of the engine from the client.
    /// </summary>
    public abstract class BaseClientManager : MonoBehaviour, IClientServer
    {
        #region IClientServer
        public bool IsVerbose
        {
            get
            {
                return External.PreferenceManager.Instance.IsVerboseDebug;
            }
        }

        #endregion
        /// <summary>
        /// Initialises the root object of the downloaded model so it can be manipulated.
        /// </summary>
        [Header("Synchronised CAD Model")]
        [SerializeField] protected Transform modelContainer;

        /// <summary>
        /// The pointer is added as a child of the pointer prefab and should be LeftPointer or RightPointer.
        /// </summary>
        [Header("Pointer")]
        [SerializeField] private GameObject localPointerPrefab;

        #region IClientServer

        /// <summary>
        /// The client must decide what type of rendering will be done.
        /// This lets the server ensure the correct type of behaviour is created for this endering method
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="owner"></param>
        /// <returns></returns>
        public virtual T CreateBehaviour<T>(NetworkBehaviour owner)
        {
            Type t = typeof(T);
            // Dispatch is by exact requested interface type; any other type logs a warning and
            // returns default, which is null for interfaces.
            if (t == typeof(IUserBehaviour))
                return (T)CreateUserBehaviour(owner);

            if (t == typeof(ICADModel))
                return (T)(object)CreateModelBehaviour(owner);

            if (t == typeof(IPointerBehaviour))
                return (T)CreatePointerBehaviour(owner);

            if (t == typeof(INetworkedActionManager))
            {
                // The sync behaviour is linked to the manager before either is initialised, so the
                // manager exists when the controllers are set up.
                NetworkedActionManager netManager = owner.gameObject.AddComponent<NetworkedActionManager>();
                ClientNetworkedBehaviour clientSyncBehaviour = owner.gameObject.AddComponent<ClientNetworkedBehaviour>();
                clientSyncBehaviour.LinkManager(netManager);
                netManager.Initialise();
                clientSyncBehaviour.InitializeControllers();
                return (T)(object)netManager;
            }

            // default is null 
            Debug.LogWarning("ClientManager.CreateBehaviour Using default type for " + typeof(T));
            return default(T);
        }

        /// <summary>
        /// Maps an action type to the behaviour to add for it; types with no mapping return null.
        /// </summary>
        public Type GetNetworkBehaviour(NetworkedActionType actionType)
        {
            Type behaviorType;
            switch (actionType)
            {
                case NetworkedActionType.Layout:
                    behaviorType = typeof(XR.ProductionLayout.NetworkedLayoutBehaviour);
                    break;

                case NetworkedActionType.Snapshot:
                    behaviorType = typeof(NetworkedSnapshotsBehaviour);
                    break;
                case NetworkedActionType.Animation:
                    behaviorType = typeof(NetworkedAnimationBehaviour);
                    break;
                case NetworkedActionType.Measurement:
                    behaviorType = typeof(NetworkedMeasurementsBehaviour);
                    break;
                case NetworkedActionType.HideShow:
                    behaviorType = typeof(NetworkedHideShowBehaviour);
                    break;
                case NetworkedActionType.Manipulation:
                    behaviorType = typeof(NetworkedManipulationBehaviour);
                    break;
                case NetworkedActionType.SwapMaterial:
                    behaviorType = typeof(NetworkedSwapMaterialBehaviour);
                    break;
                case NetworkedActionType.ProductStructure:
                    behaviorType = typeof(NetworkedProductStructureBehaviour);
                    break;
                case NetworkedActionType.Waypoints:
                    behaviorType = typeof(NetworkedWaypointsBehaviour);
                    break;
                case NetworkedActionType.SwapComponent:
                    behaviorType = typeof(NetworkedSwapComponentBehaviour);
                    break;
                case NetworkedActionType.Undo:
                    behaviorType = typeof(NetworkedUndoBehaviour);
                    break;
                default:
                    behaviorType = null;
                    break;
            }
            return behaviorType;
        }
        # endregion

        protected virtual IUserBehaviour CreateUserBehaviour(NetworkBehaviour owner)
        {
            return owner.gameObject.AddComponent<ClientNetworkBehaviour>();
        }

        protected virtual CadModelBehaviour CreateModelBehaviour(NetworkBehaviour owner)
        {
            CadModelBehaviour behaviour = owner.gameObject.AddComponent<CadModelBehaviour>();
            // Registered with the client and given the presenter flag at creation, so Update knows
            // at once whether to send or follow.
            NetworkClientMain.Instance.ModelBehaviour = behaviour;
            behaviour.IsHosting = NetworkClientMain.Instance.IsPresenter;
            return behaviour;
        }

        protected virtual bool IsPointerForcedVisible { get { return false; } }

        protected virtual IPointerBehaviour CreatePointerBehaviour(NetworkBehaviour owner)
        {
            PointerBehaviour pointerBehaviour = GetPointerBehaviour(owner, localPointerPrefab);
            NetworkClientMain.Instance.AddPointerBehaviour(pointerBehaviour);
            // This is the responsibility of the Behaviour, Owner is trying to be captured.
            pointerBehaviour.IsHosting = NetworkClientMain.Instance.IsPresenter;

            // This is the responsibility of the server, set the initial state of the laser
            PointerNetworkBehaviour pointerNetworkBehaviour = owner as PointerNetworkBehaviour;
            // The laser state is set only once, while it is still NotSet, so a state already
            // chosen is not overwritten.
            if (pointerNetworkBehaviour.CurrentLaserVisualState.Value == LaserVisualState.NotSet)
            {
                // Primary pointers, or all pointers when a subclass forces visibility, follow the
                // full-laser preference; other pointers show no laser.
                if (pointerNetworkBehaviour.IsPrimaryPointer.Value || IsPointerForcedVisible)
                {
                    pointerNetworkBehaviour.CurrentLaserVisualState.Value = 
                        XR.External.PreferenceManager.Instance.ShowFullLaserPointer ? LaserVisualState.FullLaser : LaserVisualState.ReticleOnly;
                }
                else
                {
                    pointerNetworkBehaviour.CurrentLaserVisualState.Value = LaserVisualState.NoLaser;
                }    
            }

            return pointerBehaviour;
        }

        /// <summary>
        /// Subclasses choose how the pointer is built for their rendering method from the owner and
        /// the local prefab.
        /// </summary>
        protected abstract PointerBehaviour GetPointerBehaviour(NetworkBehaviour owner, GameObject localPointerPrefab);
    }
}
