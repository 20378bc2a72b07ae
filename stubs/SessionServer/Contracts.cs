// Stand-in for the session server's contracts that the client code shares: the experience types,
// the behaviours the server asks the client for, and the networked objects it spawns for each user.
using System;
using Unity.Netcode;
using UnityEngine;

namespace XRServer
{
    /// <summary>
    /// The experience a load starts, as the server knows it.
    /// </summary>
    public enum ExperienceType
    {
        None,
        Visualization,
        Snapshots,
        Layout
    }

    /// <summary>
    /// How a pointer's laser shows: not yet chosen, in full, only its reticle, or not at all.
    /// </summary>
    public enum LaserVisualState
    {
        NotSet,
        FullLaser,
        ReticleOnly,
        NoLaser
    }

    /// <summary>
    /// The kinds of action users share, each with its behaviour on the client.
    /// </summary>
    public enum NetworkedActionType
    {
        Layout,
        Snapshot,
        Animation,
        Measurement,
        HideShow,
        Manipulation,
        SwapMaterial,
        ProductStructure,
        Waypoints,
        SwapComponent,
        Undo
    }

    /// <summary>
    /// The kind of behaviour an action is for.
    /// </summary>
    public enum BHVR_TYPE
    {
        LAYOUT_ACTION
    }

    /// <summary>
    /// The actions carried as a number and a text.
    /// </summary>
    public enum IntStringAction
    {
        OpenCintooAppID
    }

    /// <summary>
    /// The client as the server sees it: it makes the behaviours of the objects the server spawns.
    /// </summary>
    public interface IClientServer
    {
        bool IsVerbose { get; }

        T CreateBehaviour<T>(NetworkBehaviour owner);

        Type GetNetworkBehaviour(NetworkedActionType actionType);
    }

    /// <summary>
    /// A user's behaviour on the client.
    /// </summary>
    public interface IUserBehaviour
    {
    }

    /// <summary>
    /// A pointer's behaviour on the client.
    /// </summary>
    public interface IPointerBehaviour
    {
    }

    /// <summary>
    /// The manager of a user's shared actions on the client.
    /// </summary>
    public interface INetworkedActionManager
    {
    }

    /// <summary>
    /// The session's model on the client: the server tells it what to load and where it is.
    /// </summary>
    public interface ICADModel
    {
        void LoadModel(ExperienceType tallafenType, string[] additionalExperienceIds, string modelId, string tallafenId, bool useLayoutHeightOffset);

        void SetTransform(Vector3 position, Vector3 rotation, float scale);

        void ComponentSelected(string instanceName);

        void ComponentHidden(string instanceName);

        void ComponentShown(string instanceName);
    }

    /// <summary>
    /// A user's networked object: the presenter is the active host; a load asked for goes to the
    /// server.
    /// </summary>
    public class UserNetworkBehaviour : NetworkBehaviour
    {
        internal SessionServer _server;

        public bool IsActiveHost { get; internal set; }

        public string UserName { get; internal set; }

        public void LoadServerRpc(string modelId, ExperienceType tallafenType, string tallafenId, bool useLayoutHeightOffset = false, string[] additionalExperienceIds = null)
        {
            _server.Load(modelId, tallafenType, tallafenId, useLayoutHeightOffset, additionalExperienceIds);
        }
    }

    /// <summary>
    /// The model's networked object of a user: its selection and transform go to the server.
    /// </summary>
    public class CADModelNetworkBehaviour : NetworkBehaviour
    {
        internal SessionServer _server;

        public string SelectedComponent => _server.SelectedComponent;

        public void ComponentSelectServerRpc(string instanceName) => _server.SelectComponent(instanceName);

        public void SetTransformServerRpc(Vector3 position, Vector3 rotation, float scale) => _server.SetTransform(this, position, rotation, scale);

        public void RefreshTransform() => _server.SendState(this);
    }

    /// <summary>
    /// A pointer's networked object: how its laser shows, and whether it is the user's primary
    /// pointer.
    /// </summary>
    public class PointerNetworkBehaviour : NetworkBehaviour
    {
        public NetworkVariable<LaserVisualState> CurrentLaserVisualState { get; } = new NetworkVariable<LaserVisualState>();

        public NetworkVariable<bool> IsPrimaryPointer { get; } = new NetworkVariable<bool>();
    }

    /// <summary>
    /// A user's networked action manager: the actions a user sends go to the server, which hands
    /// them to every user's manager.
    /// </summary>
    public class NetworkedBehaviourManager : NetworkBehaviour
    {
        internal SessionServer _server;

        public event Action<int, int, int, bool[], int[], string[], Vector3[]> AnyActionReceived;

        public event Action<int, int, int, int, string> IntStringActionReceived;

        public bool isClient => true;

        public void AnyActionServerRpc(int behaviourType, int modelRef, int actionId, bool[] bools, int[] ints, string[] strings, Vector3[] vector3s)
        {
            _server.Managers.ForEach(manager => manager.Receive(behaviourType, modelRef, actionId, bools, ints, strings, vector3s));
        }

        internal void Receive(int behaviourType, int modelRef, int actionId, bool[] bools, int[] ints, string[] strings, Vector3[] vector3s)
        {
            AnyActionReceived?.Invoke(behaviourType, modelRef, actionId, bools, ints, strings, vector3s);
        }

        public void SetInstanceVisibilityServerRpc(bool isVisible, string instanceName) => _server.SetVisibility(this, isVisible, instanceName);

        public void IntStringActionServerRpc(int behaviourType, int modelRef, int actionId, int value, string text)
        {
            _server.Managers.ForEach(manager => manager.IntStringActionReceived?.Invoke(behaviourType, modelRef, actionId, value, text));
        }
    }
}
