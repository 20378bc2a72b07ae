/*
 * Lets the local desktop user view the scene from another user's or a comment author's transform,
 * by parenting a separate spectate camera to that transform and turning the main camera off.
 * StartSpectatingUser and StartSpectatingComment both go through StartSpectating. StartSpectating
 * first releases any previously spectated user, then shows a local marker avatar, swaps the
 * cameras and publishes the spectating flag and view camera on ApplicationManager. StopSpectating
 * reverses these steps. It runs when a caller asks, when the spectated user disconnects, and from
 * Update when the target disappears. The transition handler is moved onto whichever camera is
 * active, so it follows the current view.
 */
using System;
using TMPro;
using XR.Comments;
using XR.General;
using XR.MultiUserClient;
using XR.RoomTransition;
using XRServer;
using UnityEngine;

/// <summary>
/// The class handles spectating users and comments within the MultiUser experience on Desktop devices.
/// It manages spectator cameras, UI overlays, and transitions between Main and spectating cameras.
/// </summary>
public class MultiUserSpectate : MonoBehaviour
{
    private enum SpectateMode
    {
        None,
        User,
        Comment
    }
    
    
    private SpectateMode _currentSpectateMode;
    /// <summary>
    /// Raised with true when a user becomes the spectated target. Raised with false when they stop
    /// being it, including when spectating switches to another target or to a comment.
    /// </summary>
    public Action<ClientNetworkBehaviour, bool> RemoteUserSpectateModeChanged;
    
    [SerializeField] private GameObject _spectateCameraPrefab;
    [SerializeField] private GameObject _spectatingOverlayPanel;
    [SerializeField] private TextMeshProUGUI _spectateStatusText;
    
    private Camera _spectateCamera;
    private Camera _mainCamera;
    
    private bool _isSpectating;
    private Transform _targetTransform;
    private GameObject _thisUserSpectateAvatar;
    private Transform _transitioningOriginalParent;
    private Transform _transitionHandlerTransform;

    private ClientNetworkBehaviour _currentSpectatedUser;
    /// <summary>
    /// Kept so disconnect events can be matched by network ID; it is 0 while no user is spectated.
    /// </summary>
    private ulong _currentSpectatedUserID;
    
    public static MultiUserSpectate Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
        // The main camera is captured once, and every later swap turns this same camera on and
        // off.
        _mainCamera = BaseGazeManager.Instance.FPSCamera;

        _spectatingOverlayPanel.SetActive(false);
    }

    private void Start()
    {
        _currentSpectateMode = SpectateMode.None;
        
        MultiUserConnectionsManager.Instance.UserDisconnected += OnUserDisconnected;

        if (BaseTransitionManager.Instance != null)
        {
            _transitionHandlerTransform = BaseTransitionManager.Instance.GetTransitionHandlerTransform();
            // Stored so StopSpectating can put the transition handler back under the main camera.
            // Both fields stay null without a transition manager, which turns off the reparenting
            // in StartSpectating and StopSpectating.
            _transitioningOriginalParent = _mainCamera.transform;
        }
    }

    private void OnDestroy()
    {
        Instance = null;
        MultiUserConnectionsManager.Instance.UserDisconnected -= OnUserDisconnected;

        // reset app IsSpectating when leaving application manually
        ApplicationManager.Instance.IsSpectating = false;
        ApplicationManager.Instance.CurrentViewCamera = _mainCamera;
    }
    
    private void Update()
    {
        if (_spectateCamera == null)
        {
            // The spectate camera might get removed when a user gets destroyed by multiuser. 
            RebuildSpectateCamera();
        }

        // The target can be deactivated or destroyed without a disconnect event, for example when
        // a user moves rooms, so spectating is ended here instead of following a hidden transform.
        if (_isSpectating && (_targetTransform == null || !_targetTransform.gameObject.activeInHierarchy))
        {
            Debug.LogWarning("GOT INTO WEIRD STATE");
            StopSpectating();
        }
    }

    public void StartSpectatingUser(ClientNetworkBehaviour clientNetworkBehaviour)
    {
        var toSpectate = clientNetworkBehaviour.transform;
        string spectatingName = clientNetworkBehaviour.RemoteUser.UserName;
        Debug.LogWarning("StartSpectating on " + spectatingName);
        StartSpectating(toSpectate, spectatingName, SpectateMode.User);
        // The ID and user are stored only after StartSpectating returns, because StartSpectating
        // clears both fields when it releases the previous target.
        _currentSpectatedUserID = clientNetworkBehaviour.gameObject.NetworkID();
        _currentSpectatedUser = clientNetworkBehaviour;
        RemoteUserSpectateModeChanged?.Invoke(_currentSpectatedUser, true);
    }

    public void StartSpectatingComment(AvatarViewModel avatarVM)
    {
        var toSpectate = avatarVM.AvatarTransform;
        string spectatingName = avatarVM.UserName;
        Debug.LogWarning("StartSpectating on comment from " + spectatingName);
        // Comment spectating leaves the spectated-user fields cleared, so ID-based disconnect
        // matching never ends it. Only StopSpectating, a disconnect with no RemoteUser, or the
        // inactive-target check in Update do.
        StartSpectating(toSpectate, spectatingName, SpectateMode.Comment);
    }

    private void StartSpectating(Transform toSpectate, string spectatingName, SpectateMode spectateMode)
    {
        // stop spectating user before attempting to spectate new target
        if (_currentSpectatedUser != null)
        {
            RemoteUserSpectateModeChanged?.Invoke(_currentSpectatedUser, false);
            _currentSpectatedUser = null;
            _currentSpectatedUserID = 0;
        }
        OnStartSpectating();

        if (_spectateCamera == null)
        {
            RebuildSpectateCamera();
        }

        InteractionMenuManager.Instance.OnSpectatingStateChanged(true);
        
        _isSpectating = true;
        _currentSpectateMode = spectateMode;
        _spectatingOverlayPanel.SetActive(true);

        // Copying the main camera's settings before the swap keeps the spectate view's camera
        // properties the same as the normal view's. The camera is then moved onto the target.
        _spectateCamera.CopyFrom(_mainCamera);
        _targetTransform = toSpectate;
        
        _mainCamera.enabled = false;
        _spectateCamera.enabled = true;
        
        // Zero local position and identity local rotation make the camera follow the target's
        // transform exactly, with no per-frame code.
        SetSpectateCameraParent(toSpectate);

        switch (_currentSpectateMode)
        {
            case SpectateMode.User:
                _spectateStatusText.text = string.Format("Spectating User {0}", spectatingName);
                break;
            case SpectateMode.Comment:
                _spectateStatusText.text = string.Format("Spectating Comment from {0}", spectatingName);
                break;
        }

        ApplicationManager.Instance.IsSpectating = true;
        ApplicationManager.Instance.CurrentViewCamera = _spectateCamera;

        if (_transitionHandlerTransform != null)
        {
            // With worldPositionStays false, the handler keeps its local offset, now relative to
            // the spectate camera.
            _transitionHandlerTransform.SetParent(_spectateCamera.transform, false);
        }
    }

    private void OnStartSpectating()
    {
        if (_thisUserSpectateAvatar == null)
        {
            // The marker avatar is created once and reused. Later sessions only reactivate it and
            // place it where the main camera currently is.
            _thisUserSpectateAvatar = Instantiate(BaseNetworkClientMain.Instance.SpectatingUserPrefab);
        }
        _thisUserSpectateAvatar.SetActive(true);
        _thisUserSpectateAvatar.transform.position = _mainCamera.transform.position;
    }

    public void StopSpectating()
    {
        // StopSpectating may be called when nothing is spectated, for example from Update or from
        // disconnects. Each step can be repeated, and only the log is skipped.
        if (_isSpectating)
        {
            Debug.LogWarning("StopSpectating");
        }
        _isSpectating = false;
        _currentSpectateMode = SpectateMode.None;

        // The implicit bool checks skip objects that are null or already destroyed.
        if (_spectatingOverlayPanel)
        {
            _spectatingOverlayPanel.SetActive(false);
        }
        _targetTransform = null;
        
        if (_mainCamera)
        {
            _mainCamera.enabled = true;
        }

        if (_spectateCamera)
        {
            _spectateCamera.enabled = false;
        }

        _spectateStatusText.text = string.Empty;

        InteractionMenuManager.Instance.OnSpectatingStateChanged(false);
        
        ApplicationManager.Instance.IsSpectating = false;
        ApplicationManager.Instance.CurrentViewCamera = _mainCamera;

        // The false notification goes out before the reference is cleared, so listeners receive
        // the user who is no longer spectated.
        if (_currentSpectatedUser != null)
        {
            RemoteUserSpectateModeChanged?.Invoke(_currentSpectatedUser, false);
        }
        _currentSpectatedUser = null;
        _currentSpectatedUserID = 0;
        
        if (_thisUserSpectateAvatar != null)
        {
            _thisUserSpectateAvatar.SetActive(false);
        }

        if (_transitionHandlerTransform != null)
        {
            _transitionHandlerTransform.SetParent(_transitioningOriginalParent, false);
        }
    }

    private void SetSpectateCameraParent(Transform newParent)
    {
        _spectateCamera.transform.parent = newParent;
        _spectateCamera.transform.localRotation = Quaternion.identity;
        _spectateCamera.transform.localPosition = Vector3.zero;
    }

    private void OnUserDisconnected(ClientNetworkBehaviour user)
    {
        // Without the user object the ID comparison below cannot be made, so spectating stops
        // whatever target is being viewed.
        if (user.RemoteUser == null)
        {
            // The TheoremUser object might be destroyed first, in such cases the ClientNetworkBehaviour is still valid. 
            StopSpectating();
            return;
        }
        
        // ClientNetworkBehaviour may disconnect both from a user leaving and from a user moving rooms, need to check which one by comparing NetIDs.
        if (user.gameObject.NetworkID() == _currentSpectatedUserID)
        {
            Debug.LogWarning("User that was being spectated left");
            StopSpectating();
        }
        
        Debug.LogWarningFormat("In Spectate, got that {0}, NetID {1} is disconnecting", user.RemoteUser.UserName, user.gameObject.NetworkID());
    }

    private void RebuildSpectateCamera()
    {
        // Called whenever the camera reference is null or destroyed. The new instance is
        // reparented and turned on when the next session starts.
        _spectateCamera = Instantiate(_spectateCameraPrefab).GetComponent<Camera>();
    }
}
