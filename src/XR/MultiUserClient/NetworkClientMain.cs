using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XRServer;

namespace XR.MultiUserClient
{
    /// <summary>
    /// This machine's client of the session: it joins the session server at start, is told who
    /// presents, and hands what the server spawns to the client manager.
    /// </summary>
    public class NetworkClientMain : BaseNetworkClientMain
    {
        [SerializeField] private ClientManager _clientManager;
        [SerializeField] private string _userName = "User";

        private readonly List<PointerBehaviour> _pointers = new List<PointerBehaviour>();

        public static new NetworkClientMain Instance { get; private set; }

        public bool IsConnected { get; private set; }

        public ClientManager ClientManager => _clientManager;

        public NetworkedActionManager ExperienceBehaviour { get; set; }

        public void AddPointerBehaviour(PointerBehaviour pointerBehaviour) => _pointers.Add(pointerBehaviour);

        /// <summary>
        /// Asks the server for the session's state: the model's transform and selection.
        /// </summary>
        public void RequestState(bool requestEnvironment) => ModelBehaviour.RefreshTransform();

        public override void Disconnect()
        {
            IsConnected = false;
            SessionServer.Instance?.Leave(LocalUserBehaviour);
        }

        /// <summary>
        /// The model and the pointers are hosted by the presenter.
        /// </summary>
        private void OnPresenterChanged(bool isPresenter)
        {
            if (ModelBehaviour != null)
            {
                ModelBehaviour.IsHosting = isPresenter;
            }
            _pointers.ForEach(pointer => pointer.IsHosting = isPresenter);
            SetPresenter(isPresenter);
        }

        protected override void Awake()
        {
            base.Awake();
            Instance = this;
        }

        private IEnumerator Start()
        {
            IsConnecting = true;
            yield return null;
            IsConnecting = false;
            if (SessionServer.Instance == null)
            {
                IsError = true;
                Error = "No session server answered.";
                yield break;
            }
            LocalUserBehaviour = SessionServer.Instance.Join(_clientManager, _userName, OnPresenterChanged, () =>
            {
                HasShutdown = true;
                MultiUserManager.Instance.ClientDisconnected();
            });
            IsConnected = true;
        }
    }
}
