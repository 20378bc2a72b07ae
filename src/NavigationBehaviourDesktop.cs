/*
 * Moves the desktop player under keyboard input in Walk or Fly mode, or hands pointer input to the
 * teleportation manager in Teleport mode. The menu button cycles between Walk and Fly.
 * OnTurboMeshStateChanged forces Teleport on, and back to Walk when the state turns off.
 * FixedUpdate turns input into a target position clamped to MovementBounds and eases the player
 * toward it with SmoothDamp; SetPlayerPosition moves both the player and that target at once. A
 * hint text shows the mode name for a set time, counted down in Update.
 */
using System;
using TheoremDesktop.InteractionSystem;
using XR.General;
using TMPro;
using UnityEngine;

/// <summary>
/// The class is responsible for handling player navigation (including modes and keyboard input), player movement and player and teleport navigation bounds.
/// </summary>
public class NavigationBehaviourDesktop : MonoBehaviour
{
    private enum NavigationMode
    {
        Walk,
        Fly,
        Teleport
    }

    [SerializeField] private GazeManagerDesktop _gazeManager;
    [SerializeField] private TeleportationManagerDesktop _teleportationManager;

    private ApplicationManager _appManager;
    
    /// <summary>
    /// Starts as Walk, the first enum value, until a mode change.
    /// </summary>
    private NavigationMode _navigationMode;
    private TextMeshProUGUI _navModeHintText;

    private Transform _cameraTransform;
    private Transform _player;
    private GestureManagerDesktop _gestureManager;

    [SerializeField] private float _walkSpeed = 10f;
    [SerializeField] private float _runSpeed = 30f;
    [SerializeField] private float _navModeHintTime = 2f;

    private float _hintTimer;
    private Vector3 moveVector;
    /// <summary>
    /// FixedUpdate eases the player toward this position. Every direct placement must also set it,
    /// or the easing pulls the player back.
    /// </summary>
    private Vector3 _targetPosition;
    private Vector3 _velocity;
    private bool _isMoving;
    private Transform _playerTransform;

    public Action<Bounds> NavigationBoundsChanged;
    public Action OnTeleportPerformed;

    public static NavigationBehaviourDesktop Instance { get; private set; }

    /// <summary>
    /// True only while the pointer trigger and grip handlers are swapped for teleport ones, not
    /// merely while the mode is Teleport.
    /// </summary>
    public bool IsPerformingTeleportSelection
    {
        get { return _teleportModeActive; }
    }

    public Bounds MovementBounds { get; private set; }

    public void SetNavigationBounds(Bounds bounds)
    {
        // These bounds are the clamp range in MovePlayer; listeners get them right after they are
        // stored.
        MovementBounds = bounds;
        NavigationBoundsChanged?.Invoke(bounds);
    }

    public void ResetPlayerPosition()
    {
        SetPlayerPosition(Vector3.zero);
    }

    public void SetPlayerPosition(Vector3 worldPosition)
    {
        // Setting the target as well stops the SmoothDamp in FixedUpdate from dragging the player
        // back toward the old position after this jump.
        _targetPosition = worldPosition;
        _player.position = worldPosition;
        OnTeleportPerformed?.Invoke();
    }

    public void SetNavigationModeHintText(TextMeshProUGUI navModeHintText)
    {
        // The old text is hidden before being replaced, since no timer would hide it afterwards.
        if(_navModeHintText != null)
            _navModeHintText.gameObject.SetActive(false);

        _navModeHintText = navModeHintText;
    }

    private bool _teleportModeActive;
    private bool _cintooTurboMeshState;

    private void Awake()
    { 
        Instance = this;
        _playerTransform = ApplicationManager.Instance.PlayerTransform; // Applicaiton manager awakes first
    }

    private void Start()
    {
        _cameraTransform = _gazeManager.FPSCamera.transform;

        _gestureManager = BaseGestureManager.Instance;
        _gestureManager.MenuPressed += NextNavigationMode;

        _player = Player.Instance.transform;
        
        ShowMenuHint(string.Format("{0} mode", _navigationMode));
    }

    public void OnTurboMeshStateChanged(bool turboMeshState)
    {
        // Repeated calls with the same state are ignored, so a mode is forced only on a real
        // change.
        if(_cintooTurboMeshState == turboMeshState)
            return;

        if (turboMeshState)
        {
            SetNavigationMode(NavigationMode.Teleport);
        }
        else
        {
            SetNavigationMode(NavigationMode.Walk);
            // Leaving the turbo mesh state drops to Walk and also calls ResetTeleport on the
            // teleportation manager.
            _teleportationManager.ResetTeleport();
        }

        _cintooTurboMeshState = turboMeshState;
    }

    private void NextNavigationMode()
    {
        // While the turbo mesh state is on, the menu button keeps Teleport instead of cycling.
        if (_cintooTurboMeshState)
        {
            SetNavigationMode(NavigationMode.Teleport);
        }
        else
        {
            SetNavigationMode(GetNextNavigationMode());
        }
    }

    private NavigationMode GetNextNavigationMode()
    {
        switch (_navigationMode)
        {
            case NavigationMode.Walk:
                return NavigationMode.Fly;
            case NavigationMode.Fly:
                return NavigationMode.Walk;
            // Teleport falls through to here and yields Walk with an error log.
            default:
                Debug.LogError("Unhandled Navigation Mode, returning Walk");
                return NavigationMode.Walk;
        }
    }
    
    private void SetNavigationMode(NavigationMode navigationMode)
    {
        // StopNavigation runs before the assignment so it sees the mode being left. Leaving
        // Teleport switches teleport mode off and restores the pointer handlers.
        StopNavigation();
        _navigationMode = navigationMode;
        StartNavigation();
    }

    private void StopNavigation()
    {
        if (_navigationMode == NavigationMode.Teleport)
        {
            SetTeleportMode(false);
        }
    }

    private void StartNavigation()
    {
        ShowMenuHint(string.Format("{0} mode", _navigationMode));

    }

    private void MovePlayer(Vector3 moveVector)
    {
        if (_appManager == null)
        {
            _appManager = ApplicationManager.Instance;
        }
        // Example: player at (0,0,0) with move (0.2,0,0) gives target (0.2,0,0), and each axis is
        // then clamped into MovementBounds.
        _targetPosition = _player.position + moveVector;

        Vector3 minBound = MovementBounds.min;
        Vector3 maxBound = MovementBounds.max;
        
        // Limit fly movements. Inside moveBounds, but should not go through the floor. 
        if (_navigationMode == NavigationMode.Fly)
        {
            // Bounds with min y 0 and a player height of 1.8 let Fly targets go down to y -1.8.
            minBound.y -= _appManager.PlayerHeight;
        }

        _targetPosition.x = Mathf.Clamp(_targetPosition.x, minBound.x, maxBound.x);
        _targetPosition.y = Mathf.Clamp(_targetPosition.y, minBound.y, maxBound.y);
        _targetPosition.z = Mathf.Clamp(_targetPosition.z, minBound.z, maxBound.z);
    }

    private void ShowMenuHint(string hintText)
    {
        // The timer restarts even when no hint text is assigned, but Update counts down only once
        // one is.
        _hintTimer = _navModeHintTime;

        // Visual feedback on inactive mode and if no keys are pressed
        if (_navModeHintText != null)
        {
            _navModeHintText.gameObject.SetActive(true);
            _navModeHintText.text = hintText;
        }
    }
    
    private void SetTeleportMode(bool teleportMode)
    {
        // The guard keeps replace and restore calls paired, so the gesture manager's handlers are
        // swapped at most once in each direction.
        if (_teleportModeActive == teleportMode)
            return;
   
        _teleportModeActive = teleportMode;
        Debug.LogError($"Teleport Mode Set To {_teleportModeActive}");
        if (_teleportModeActive)
        {
            _gestureManager.ReplacePointerTriggerPressed(PointerTriggerPressed);
            _gestureManager.ReplacePointerGripPressed(PointerGripPressed);
        }
        else
        {
            _gestureManager.RestorePointerTriggerPressed(PointerTriggerPressed);
            _gestureManager.RestorePointerGripPressed(PointerGripPressed);
        }
    }
    
    private void PointerTriggerPressed()
    {
        // Trigger presses over UI are ignored, so clicking a panel does not also teleport.
        if (!_gazeManager.IsOnUI && _navigationMode == NavigationMode.Teleport)
        {
            _teleportationManager.PerformTeleport();
        }
    }

    private void PointerGripPressed()
    {
    }

    private void OnEnable()
    {
        // Start subscribes the first time; this subscribes again after a disable.
        if (_gestureManager != null)
        {
            _gestureManager.MenuPressed += NextNavigationMode;
        }
    }

    private void OnDisable()
    {
        _gestureManager.MenuPressed -= NextNavigationMode;
        // Teleport mode is turned off on disable so the gesture manager gets its own pointer
        // handlers back.
        SetTeleportMode(false);
    }

    private void FixedUpdate()
    {
        if (_navigationMode == NavigationMode.Teleport)
        {
            // Teleport selection runs only while sprint is held and the gaze is on a hologram and
            // off UI. Otherwise the teleport ends, and releasing sprint also leaves teleport mode.
            if(!_gestureManager.IsSprinting || _gazeManager.IsOnUI || !_gazeManager.IsOnHologram)
            {
                _teleportationManager.EndTeleport();

                if (!_gestureManager.IsSprinting && _teleportModeActive)
                    SetTeleportMode(false);

                return;
            }
            
            if (!_teleportModeActive)
            {
                // Needs to be checked here, gazeManager might switch to Interactable Gaze on trigger press
                if (!_gestureManager.PrimaryTriggerHeld && !_gestureManager.PrimaryGripHeld)
                    SetTeleportMode(true);
            }
            else
            {
                // Each fixed step passes the current gaze hit and the vertical scroll delta to the
                // teleportation manager.
                _teleportationManager.UpdateTeleport(_gazeManager.Hit, Input.mouseScrollDelta.y);
            }
        }
        else if (_gestureManager.MovementInput != Vector2.zero || _gestureManager.FlightInput != 0)
        {
            // Example: Walk with forward input 1, speed 10 and a 0.02 fixed step moves the target
            // 0.2 units along the player's forward per step. Sprinting at speed 30 makes it 0.6.
            var speed = _gestureManager.IsSprinting ? _runSpeed : _walkSpeed;

            switch (_navigationMode)
            {
                case NavigationMode.Walk:
                    // Walk uses the player's axes with y forced to 0, so movement stays horizontal
                    // wherever the camera looks.
                    var walkMoveVector = (_playerTransform.forward * _gestureManager.MovementInput.y + _playerTransform.right * _gestureManager.MovementInput.x);
                    moveVector.x = walkMoveVector.x * speed;
                    moveVector.z = walkMoveVector.z * speed;
                    moveVector.y = 0;
                    break;

                case NavigationMode.Fly:
                    // Fly uses the camera's axes, so looking up while moving forward also climbs.
                    // FlightInput adds movement along the player's up axis.
                    var flyMoveVector = (_cameraTransform.forward * _gestureManager.MovementInput.y + _cameraTransform.right * _gestureManager.MovementInput.x + _playerTransform.up * _gestureManager.FlightInput);
                    moveVector.x = flyMoveVector.x * speed;
                    moveVector.z = flyMoveVector.z * speed;
                    moveVector.y = flyMoveVector.y * speed;
                    break;
                
                default:
                    Debug.LogError("Fallen through switch statement");
                    break;
            }

            MovePlayer(moveVector * Time.fixedDeltaTime);
            _isMoving = true;
        }
        
        if (_isMoving)
        {
            // _isMoving is never cleared, so after the first movement the player eases toward
            // _targetPosition every fixed step, with a 0.05 second smoothing time.
            _player.position = Vector3.SmoothDamp(_player.position, _targetPosition, ref _velocity, 0.05f);
        }
    }

    private void Update()
    {
        // Update hint timer
        if (_hintTimer > 0 && _navModeHintText != null)
        {
            _hintTimer -= Time.deltaTime;

            // When the timer crosses zero it is clamped to 0 and the hint is hidden. A 2 second
            // hint hides on the first frame after 2 seconds have passed.
            if (_hintTimer <= 0)
            {
                _hintTimer = 0;
                _navModeHintText.gameObject.SetActive(false);
            }
        }
    }
}
