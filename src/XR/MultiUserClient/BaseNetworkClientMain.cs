using System;
using UnityEngine;
using XRServer;

namespace XR.MultiUserClient
{
    /// <summary>
    /// The client of the multi-user session: there is one only in a session. It tells whether this
    /// user presents.
    /// </summary>
    public abstract class BaseNetworkClientMain : MonoBehaviour
    {
        [SerializeField] private GameObject _spectatingUserPrefab;

        public static BaseNetworkClientMain Instance { get; private set; }

        /// <summary>
        /// What stands where this user was while they spectate.
        /// </summary>
        public GameObject SpectatingUserPrefab => _spectatingUserPrefab;

        public bool IsPresenter { get; private set; }

        /// <summary>
        /// The connection's state: connecting, failed with an error, or shut down by the server.
        /// </summary>
        public bool IsConnecting { get; protected set; }
        public bool IsError { get; protected set; }
        public string Error { get; protected set; }
        public bool HasShutdown { get; protected set; }

        /// <summary>
        /// This user's object in the session, and the session's model on this client.
        /// </summary>
        public UserNetworkBehaviour LocalUserBehaviour { get; protected set; }
        public CadModelBehaviour ModelBehaviour { get; set; }

        public event Action<bool> OnPresenterStateChange;

        public abstract void Disconnect();

        public void ClearOnPresenterStateChangeEvents() => OnPresenterStateChange = null;

        protected void SetPresenter(bool isPresenter)
        {
            IsPresenter = isPresenter;
            OnPresenterStateChange?.Invoke(isPresenter);
        }

        protected virtual void Awake()
        {
            Instance = this;
        }
    }
}
