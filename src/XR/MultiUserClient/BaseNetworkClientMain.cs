using System;
using UnityEngine;

namespace XR.MultiUserClient
{
    /// <summary>
    /// The client of the multi-user session: there is one only in a session. It tells whether this
    /// user presents.
    /// </summary>
    public class BaseNetworkClientMain : MonoBehaviour
    {
        [SerializeField] private GameObject _spectatingUserPrefab;

        public static BaseNetworkClientMain Instance { get; private set; }

        /// <summary>
        /// What stands where this user was while they spectate.
        /// </summary>
        public GameObject SpectatingUserPrefab => _spectatingUserPrefab;

        public bool IsPresenter { get; private set; }

        public event Action<bool> OnPresenterStateChange;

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
