// Stand-in for the multi-user session server, in process: users join it (and are given the users
// and pointers already there), the first one presents, a load asked for by a user is sent to every
// user's model, the presenter's model transform and selection go to the others, and a user leaving
// ends their session (the next user presents).
using System;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

namespace XRServer
{
    /// <summary>
    /// The session of this machine, when one is started.
    /// </summary>
    public sealed class SessionServer
    {
        private readonly List<Member> _members = new List<Member>();
        private ulong _nextId = 1;
        private (Vector3 Position, Vector3 Rotation, float Scale)? _transform;

        public static SessionServer Instance { get; private set; }

        /// <summary>
        /// Whether the server tells users who presents; one that does not leaves them waiting.
        /// </summary>
        public bool AnswersPresenter { get; set; } = true;

        public string SelectedComponent { get; private set; }

        internal List<NetworkedBehaviourManager> Managers => _members.FindAll(member => member.Actions != null).ConvertAll(member => member.Actions);

        public static SessionServer Start()
        {
            Instance = new SessionServer();
            return Instance;
        }

        public void Stop()
        {
            new List<Member>(_members).ForEach(member => Leave(member.User));
            Instance = null;
        }

        /// <summary>
        /// A user joins: the server spawns their user object, tells them who presents, and spawns
        /// their model and action manager, whose behaviours the client makes.
        /// </summary>
        public UserNetworkBehaviour Join(IClientServer client, string userName, Action<bool> presenterChanged, Action sessionEnded)
        {
            Member member = new Member { Client = client, PresenterChanged = presenterChanged, SessionEnded = sessionEnded };
            member.User = SpawnUser(userName, member);
            member.User.IsLocalPlayer = true;
            _members.Add(member);
            _members.ForEach(joined => client.CreateBehaviour<IUserBehaviour>(joined.User));
            if (AnswersPresenter)
            {
                SetPresenter(_members[0]);
            }
            member.Model = Spawn<CADModelNetworkBehaviour>("Model " + userName, member);
            member.Model._server = this;
            member.Model.IsOwner = member.User.IsActiveHost;
            member.ModelBehaviour = client.CreateBehaviour<ICADModel>(member.Model);
            _members.FindAll(joined => joined.Pointer != null).ForEach(joined => client.CreateBehaviour<IPointerBehaviour>(joined.Pointer));
            SpawnPointer(member);
            member.Actions = Spawn<NetworkedBehaviourManager>("Actions " + userName, member);
            member.Actions._server = this;
            client.CreateBehaviour<INetworkedActionManager>(member.Actions);
            return member.User;
        }

        /// <summary>
        /// Another user joins, from another machine: their user object, where they stand, is
        /// made known to the users here.
        /// </summary>
        public RemoteUser AddRemoteUser(string userName)
        {
            RemoteUser remote = new RemoteUser(this);
            Member member = new Member { PresenterChanged = isPresenter => { }, SessionEnded = () => { }, ModelBehaviour = remote.Model };
            member.User = remote.User = SpawnUser(userName, member);
            _members.Add(member);
            _members.FindAll(joined => joined.Client != null).ForEach(joined => joined.Client.CreateBehaviour<IUserBehaviour>(member.User));
            SpawnPointer(member);
            if (AnswersPresenter)
            {
                SetPresenter(_members[0]);
            }
            return remote;
        }

        /// <summary>
        /// The user leaves: their objects go, their session ends, and if they presented the next
        /// user presents.
        /// </summary>
        public void Leave(UserNetworkBehaviour user)
        {
            Member member = _members.Find(joined => joined.User == user);
            if (member == null)
            {
                return;
            }
            _members.Remove(member);
            member.Objects.ForEach(UnityEngine.Object.Destroy);
            if (user.IsActiveHost && _members.Count > 0)
            {
                SetPresenter(_members[0]);
            }
            member.SessionEnded();
        }

        internal void Load(string modelId, ExperienceType tallafenType, string tallafenId, bool useLayoutHeightOffset, string[] additionalExperienceIds)
        {
            foreach (Member member in _members.FindAll(joined => joined.ModelBehaviour != null))
            {
                member.ModelBehaviour.LoadModel(tallafenType, additionalExperienceIds, modelId, tallafenId, useLayoutHeightOffset);
            }
        }

        /// <summary>
        /// A part the presenter hid or showed reaches the other users' models.
        /// </summary>
        internal void SetVisibility(NetworkedBehaviourManager from, bool isVisible, string instanceName)
        {
            foreach (Member member in _members.FindAll(joined => joined.Actions != from && joined.ModelBehaviour != null))
            {
                if (isVisible)
                {
                    member.ModelBehaviour.ComponentShown(instanceName);
                }
                else
                {
                    member.ModelBehaviour.ComponentHidden(instanceName);
                }
            }
        }

        internal void SendFrom(ICADModel from, Action<ICADModel> send)
        {
            _members.FindAll(member => member.ModelBehaviour != null && member.ModelBehaviour != from).ForEach(member => send(member.ModelBehaviour));
        }

        internal void SelectComponent(string instanceName)
        {
            SelectedComponent = instanceName;
            _members.FindAll(member => member.ModelBehaviour != null).ForEach(member => member.ModelBehaviour.ComponentSelected(instanceName));
        }

        internal void SetTransform(CADModelNetworkBehaviour from, Vector3 position, Vector3 rotation, float scale)
        {
            SetTransform(_members.Find(member => member.Model == from).ModelBehaviour, position, rotation, scale);
        }

        /// <summary>
        /// The model transform a user sends reaches the other users' models.
        /// </summary>
        internal void SetTransform(ICADModel from, Vector3 position, Vector3 rotation, float scale)
        {
            _transform = (position, rotation, scale);
            SendFrom(from, model => model.SetTransform(position, rotation, scale));
        }

        /// <summary>
        /// Sends the session's model transform and selection to a user's model.
        /// </summary>
        internal void SendState(CADModelNetworkBehaviour to)
        {
            Member member = _members.Find(joined => joined.Model == to);
            if (_transform.HasValue)
            {
                member.ModelBehaviour.SetTransform(_transform.Value.Position, _transform.Value.Rotation, _transform.Value.Scale);
            }
            member.ModelBehaviour.ComponentSelected(SelectedComponent);
        }

        private void SetPresenter(Member presenter)
        {
            foreach (Member member in _members)
            {
                member.User.IsActiveHost = member == presenter;
                if (member.Model != null)
                {
                    member.Model.IsOwner = member == presenter;
                }
                member.PresenterChanged(member == presenter);
            }
        }

        /// <summary>
        /// A user's primary pointer, whose behaviour each client here makes.
        /// </summary>
        private void SpawnPointer(Member member)
        {
            PointerNetworkBehaviour pointer = member.Pointer = Spawn<PointerNetworkBehaviour>("Pointer " + member.User.UserName, member);
            pointer.IsPrimaryPointer.Value = true;
            _members.FindAll(joined => joined.Client != null).ForEach(joined => joined.Client.CreateBehaviour<IPointerBehaviour>(pointer));
        }

        private UserNetworkBehaviour SpawnUser(string userName, Member member)
        {
            UserNetworkBehaviour user = Spawn<UserNetworkBehaviour>("User " + userName, member);
            user._server = this;
            user.UserName = userName;
            return user;
        }

        private T Spawn<T>(string name, Member member) where T : NetworkBehaviour
        {
            T behaviour = new GameObject(name).AddComponent<T>();
            behaviour.NetworkObjectId = _nextId++;
            member.Objects.Add(behaviour.gameObject);
            return behaviour;
        }

        /// <summary>
        /// A user in the session: their client, their objects and what the server tells them.
        /// </summary>
        private sealed class Member
        {
            public IClientServer Client;
            public UserNetworkBehaviour User;
            public NetworkedBehaviourManager Actions;
            public CADModelNetworkBehaviour Model;
            public PointerNetworkBehaviour Pointer;
            public ICADModel ModelBehaviour;
            public Action<bool> PresenterChanged;
            public Action SessionEnded;
            public readonly List<GameObject> Objects = new List<GameObject>();
        }
    }
}
