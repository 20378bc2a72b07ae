// Stand-in for another user of the session, on another machine: what they send goes through the
// session server, and their model keeps what the server tells it.
using System.Collections.Generic;
using UnityEngine;

namespace XRServer
{
    /// <summary>
    /// Another user: their user object (where they stand), their model, and what they send.
    /// </summary>
    public sealed class RemoteUser
    {
        private readonly SessionServer _server;

        internal RemoteUser(SessionServer server)
        {
            _server = server;
        }

        public UserNetworkBehaviour User { get; internal set; }

        public RemoteModel Model { get; } = new RemoteModel();

        public void HideComponent(string instanceName) => _server.SendFrom(Model, model => model.ComponentHidden(instanceName));

        public void SelectComponent(string instanceName) => _server.SelectComponent(instanceName);

        public void MoveModel(Vector3 position, Vector3 rotation, float scale) => _server.SetTransform(Model, position, rotation, scale);

        /// <summary>
        /// An action of theirs, such as a layout's, for every user's action manager.
        /// </summary>
        public void SendAnyAction(int behaviourType, int modelRef, int actionId, bool[] bools, int[] ints, string[] strings, Vector3[] vector3s)
        {
            _server.Managers.ForEach(manager => manager.Receive(behaviourType, modelRef, actionId, bools, ints, strings, vector3s));
        }

        public void Leave() => _server.Leave(User);
    }

    /// <summary>
    /// Another user's model: what the server told it to hide, select and where to be.
    /// </summary>
    public sealed class RemoteModel : ICADModel
    {
        public HashSet<string> HiddenComponents { get; } = new HashSet<string>();
        public string SelectedComponent { get; private set; }
        public Vector3 Position { get; private set; }

        /// <summary>
        /// The other machine loads the model itself; nothing of it is here.
        /// </summary>
        public void LoadModel(ExperienceType tallafenType, string[] additionalExperienceIds, string modelId, string tallafenId, bool useLayoutHeightOffset)
        {
        }

        public void SetTransform(Vector3 position, Vector3 rotation, float scale) => Position = position;

        public void ComponentSelected(string instanceName) => SelectedComponent = instanceName;

        public void ComponentHidden(string instanceName) => HiddenComponents.Add(instanceName);

        public void ComponentShown(string instanceName) => HiddenComponents.Remove(instanceName);

    }
}
