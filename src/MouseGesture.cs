/*
 * Singleton that classifies primary-button mouse input into quick swipes and held-drag rotation,
 * which GestureManagerDesktop reads each frame. Update clears the per-frame flags first, then
 * handles one button transition: press, release, or held movement. Input is only examined after
 * ApplicationManager delivers a PlayerManager, and only while the mouse is unlocked and not over
 * UI. Distances are scaled by DPI, and drag deltas by the ratio of a 1920×1080 baseline to the
 * current resolution.
 */
using UnityEngine;
using XR.General;

public class MouseGesture : MonoBehaviour
{
    #region Enums
    public enum Direction { None, Up, Down, Left, Right }
    #endregion Enums

    #region GameObjects/Components
    public static MouseGesture Instance { get; private set; }
    private GestureManagerDesktop _GMD;
    /// <summary>
    /// Reference resolution; drag deltas are rescaled as if the screen were this size.
    /// </summary>
    private static Vector2 _baselineResolution = new Vector2(1920.0f, 1080.0f);
    #endregion GameObjects/Components

    #region Swipe Settings
    /// <summary>
    /// A release within this time can be a swipe; a drag held at least this long counts as
    /// rotation.
    /// </summary>
    [SerializeField] private float _maxSwipeTime;
    [SerializeField] private float _minSwipeDistance;
    #endregion Swipe Settings

    #region Local memory
    /// <summary>
    /// 96 divided by the screen DPI, so distances are in pixels at 96 DPI.
    /// </summary>
    private float _dpiScale;
    #endregion Local memory

    #region Public data
    /// <summary>
    /// Reset every frame in Update; Rotation is not reset, so it keeps its last value when not
    /// rotating.
    /// </summary>
    public bool IsRotating;
    public Vector2 Rotation;
    public Direction SwipeDirection;
    public float SwipeDistance;
    public Vector2 Swipe { get; private set; }
    public bool IsShortTap { get; private set; }
    public bool IsLongTap { get; private set; }
    public bool IsPrimaryButtonPressed { get; private set; }
    #endregion Public data

    #region Private data
    private string _primaryClick;
    private Vector2 _mousePosThisFrame;
    private Vector2 _mousePosLastFrame;
    private Vector2 _mouseHoldStartPos;
    private float _mouseHoldStartTime;

    private PlayerManager _playerManager;

    private Camera _currentCamera;
    public Camera CurrentCamera { get { return _currentCamera; } }

    private Vector2 _screenDimensions;
    private float _xGestureScaling;
    private float _yGestureScaling;
    #endregion Private data

    public bool IsSwiping
    {
        get
        {
            return SwipeDirection != Direction.None;
        }
    }

    private void Awake()
    {
        // Set in Awake so GestureManagerDesktop can fetch it in Start.
        Instance = this;

        UpdateScreenScaling();
    }

    private void Start()
    {
        _currentCamera = BaseGazeManager.Instance.FPSCamera;
        _GMD = BaseGestureManager.Instance as GestureManagerDesktop;
        // Assumes the registered gesture manager is a GestureManagerDesktop, so both classes read
        // the same click button.
        _primaryClick = _GMD.PrimaryClickString;
        // Screen.dpi is 0 when unknown, so it falls back to the smaller dimension / 5. At
        // 1920×1080 that gives 216, and a scale of 96/216 ≈ 0.44.
        _dpiScale = Screen.dpi > 10 ? Screen.dpi : Mathf.Min(Screen.width, Screen.height) / 5.0f;
        _dpiScale = 96.0f / _dpiScale;
        ApplicationManager.Instance.OnViewingCameraChanged += OnCameraChanged;
        ApplicationManager.Instance.OnPlayerManagerReady += OnPlayerManagerReady;
    }

    private void OnDestroy()
    {
        Instance = null;
        ApplicationManager.Instance.OnViewingCameraChanged -= OnCameraChanged;
        ApplicationManager.Instance.OnPlayerManagerReady -= OnPlayerManagerReady;
    }

    private void Update()
    {
        if (Screen.width != _screenDimensions.x || Screen.height != _screenDimensions.y)
        {
            UpdateScreenScaling();
        }

        _mousePosThisFrame = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

        IsShortTap = false;
        IsLongTap = false;
        IsRotating = false;
        SwipeDirection = Direction.None;

        // The PlayerManager is null until the ready event arrives. Button transitions that happen
        // while locked or over UI are not seen.
        if (_playerManager != null && !_playerManager.MouseLocked && !_playerManager.MouseOverUI)
        {
            //CHECK FOR INPUT
            if (Input.GetButtonDown(_primaryClick))
            {
                OnMouseButtonDown();
            }
            else if (Input.GetButtonUp(_primaryClick))
            {
                OnMouseButtonUp();
            }
            else if (Input.GetButton(_primaryClick) && _mousePosLastFrame != _mousePosThisFrame)
            {
                OnMouseHoldMoved();
            }
        }

        // Updated even when input is skipped, so the next hold delta starts from the current
        // position.
        _mousePosLastFrame = _mousePosThisFrame;
    }

    private void UpdateScreenScaling()
    {
        _screenDimensions = new Vector2(Screen.width, Screen.height);
        // A 3840-wide screen gives 0.5, so a 10-pixel move counts as 5.
        _xGestureScaling = _baselineResolution.x / _screenDimensions.x;
        _yGestureScaling = _baselineResolution.y / _screenDimensions.y;
    }

    #region Input processing

    private void OnMouseButtonDown()
    {
        IsPrimaryButtonPressed = true;
        _mouseHoldStartPos = _mousePosThisFrame;
        _mouseHoldStartTime = Time.time;
    }

    /// <summary>
    /// A release counts as a swipe when it is faster than _maxSwipeTime and farther than
    /// _minSwipeDistance in DPI-scaled pixels. The larger axis sets the direction, and ties go
    /// vertical: from (100,100) to (300,150) within the time limit gives Right.
    /// </summary>
    private void OnMouseButtonUp()
    {
        IsPrimaryButtonPressed = false;
        float holdTime = Time.time - _mouseHoldStartTime;
        float distance = 0;

        distance = ((_mousePosThisFrame - _mouseHoldStartPos).magnitude * _dpiScale);

        if (holdTime < _maxSwipeTime && distance > _minSwipeDistance)
        {
            Swipe = _mousePosThisFrame - _mouseHoldStartPos;

            if (Mathf.Abs(Swipe.x) > Mathf.Abs(Swipe.y))
            {
                SwipeDirection = Swipe.x > 0 ? Direction.Right : Direction.Left;
            }
            else
            {
                SwipeDirection = Swipe.y > 0 ? Direction.Up : Direction.Down;
            }
        }
    }

    /// <summary>
    /// Rotation starts only once the hold reaches _maxSwipeTime, so quick drags remain swipe
    /// candidates. The frame delta is scaled to the baseline resolution, then by DPI.
    /// </summary>
    private void OnMouseHoldMoved()
    {
        float holdTime = Time.time - _mouseHoldStartTime;
        Vector2 mouseMoveDelta = (_mousePosThisFrame - _mousePosLastFrame);
        Vector2 mouseMoveDeltaNormalised = new Vector2(mouseMoveDelta.x * _xGestureScaling, mouseMoveDelta.y * _yGestureScaling);

        //the minimum delta is 1 pixel, as per mouse delta
        if (holdTime >= _maxSwipeTime)
        {
            //this is mouse rotation
            IsRotating = true;
            Rotation = (mouseMoveDeltaNormalised) * _dpiScale;

        }
    }
    #endregion Input processing

    #region Event callback functions

    private void OnCameraChanged(Camera newCamera)
    {
        _currentCamera = newCamera;
    }

    private void OnPlayerManagerReady(PlayerManager newPlayerManager)
    {
        _playerManager = newPlayerManager;
    }
    #endregion Event callback functions
}
