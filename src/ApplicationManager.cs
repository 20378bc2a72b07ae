using System;
using UnityEngine;
using XR.General;

/// <summary>
/// The application's singleton: the player's settings and state, and the actions that the viewer
/// registers for the menus and the gaze.
/// </summary>
public class ApplicationManager : MonoBehaviour
{
    [SerializeField] private float _playerHeight = 1.7f;
    [SerializeField] private Transform _playerTransform;

    private PlayerManager _playerManager;
    private Action<PlayerManager> _onPlayerManagerReady;

    public static ApplicationManager Instance { get; private set; }

    public float PlayerHeight => _playerHeight;
    public Transform PlayerTransform => _playerTransform;
    public bool IsSpectating { get; private set; }
    public bool IsInPanoramic { get; set; }
    public bool PlayerManagerReady { get; private set; }
    public bool IsShowingAvatars { get; private set; } = true;

    /// <summary>
    /// The gaze actions: selecting, and the pointer entering and leaving, a part of the model.
    /// </summary>
    public Action<Transform> OnSelectMeshNode { get; set; }
    public Action<IGazeEnterExitHandler> OnGazeEnterMeshNode { get; set; }
    public Action OnGazeExitMeshNode { get; set; }

    public event Action<Camera> OnViewingCameraChanged;

    /// <summary>
    /// Told when a PlayerManager is ready. A handler added once one is ready is told at once, so
    /// scripts that start after the player do not miss it.
    /// </summary>
    public event Action<PlayerManager> OnPlayerManagerReady
    {
        add
        {
            _onPlayerManagerReady += value;
            if (PlayerManagerReady)
            {
                value(_playerManager);
            }
        }
        remove { _onPlayerManagerReady -= value; }
    }

    public void SetPlayerManagerReadyStatus(bool isReady, PlayerManager playerManager)
    {
        PlayerManagerReady = isReady;
        _playerManager = playerManager;
        if (isReady)
        {
            _onPlayerManagerReady?.Invoke(playerManager);
        }
    }

    public void SetIsShowingAvatars(bool isShowingAvatars) => IsShowingAvatars = isShowingAvatars;

    public void ToggleFullscreenMode() => Screen.fullScreen = !Screen.fullScreen;

    private void Awake()
    {
        Instance = this;
    }
}
