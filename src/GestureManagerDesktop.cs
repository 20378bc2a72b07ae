/*
 * Reads Unity input buttons and axes every frame and turns them into movement values, gesture
 * flags and C# events that other components subscribe to. Update first checks the fullscreen keys.
 * It then takes a reduced path while SetActive(false) is in effect, or the full path while no
 * input field has focus. The inherited gesture state (IsZooming, IsRotating, GestureValue and the
 * rest) follows the current _gesture, which RecognizeGesture switches. That state is fed either by
 * arrow-pad and scroll input or by the MouseGesture singleton's rotation and swipe data. The
 * Replace/Restore method pairs let one handler stand in for every subscriber of the pointer
 * trigger or grip event, then put the saved subscribers back.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using System;
using XR.General;

/// <summary>
/// Manages all mouse and keyboard interactions with the scene.<br />
/// Actions are triggered via events that other scripts can subscribe to.
/// </summary>
public class GestureManagerDesktop : BaseGestureManager
{
    private MouseGesture _mouseGesture;
    /// <summary>
    /// Multiplies the wheel delta when scroll is added to forward movement; one wheel notch (1)
    /// adds 6 to MovementInput.y, after GetMovementInput has clamped it, so the vector can exceed
    /// length 1.
    /// </summary>
    [SerializeField] private float ScrollMoveSensitivity = 6.0f;
    [SerializeField] private float ScrollZoomSensitivity = 2.0f;
    [SerializeField] private float ScrollPushPullSensitivity = 10.0f;
    /// <summary>
    /// Seconds after the last nonzero scroll during which _smoothedScroll stays true, which keeps
    /// inputGesture alive between wheel ticks.
    /// </summary>
    [SerializeField] private float _scrollSmoothTime = 0.3f;
    /// <summary>
    /// Step size per press; the axis sign picks the direction, so each press changes eye separation
    /// by ±0.01.
    /// </summary>
    [SerializeField] private float EyeSeparationIncrement = 0.01f;
    [SerializeField] private float FocalDistanceIncrement = 0.5f;
    [SerializeField] private float MouseZoomSensitivity = 0.1f;
    [SerializeField] private float MouseRotateSensitivity = 0.25f;
    [SerializeField] private float MousePushPullSensitivity = 0.25f;
    [SerializeField] private Transform _followAnchor;
    /// <summary>
    /// Each string is passed to Input.GetButton/GetAxis, so it must match an axis name defined in
    /// the Unity Input Manager, or Unity throws when it is read.
    /// </summary>
    private string MoveHorizontal = "Move Horizontal";
    private string MoveVertical = "Move Vertical";
    private string Sprint = "Move Faster";
    private string ToggleFlyMode = "Toggle Fly Mode";
    private string PrimaryClick = "Primary Click";
    private string MouseLockToggle = "Toggle Mouse Lock";
    private string CycleScene = "Next Scene";
    private string HideComponent = "Hide Component";
    private string ShowComponent = "Show Component";
    private string ShowAllComponents = "Show All Components";
    private string DropToFloor = "Drop To Floor";
    private string FollowHoldButton = "Follow Hold Button";
    private string ArrowPadH = "Gesture Horizontal";
    private string ArrowPadV = "Gesture Vertical";
    private string SectionFollowButton = "Section Hold Button";
    private string OverlayMenuButton = "Overlay Menu";
    private string ToggleAnaglyph3D = "Toggle 3D Mode";
    private string EyeSeparation3D = "Change 3D Eye Separation";
    private string FocalDistance3D = "Change 3D Focal Distance";
    private string FullScreen = "Fullscreen Toggle";
    private string FSAlt = "Fullscreen Toggle Alt";
    private string FSEnter = "Fullscreen Toggle Enter";
    private string FloorReturn = "Return to Floor";
    private OverlayMenuManager _overlayMenuManager;

    /// <summary>
    /// When false, Update takes the reduced path: movement, mouse lock, fly mode and scroll-to-move
    /// only.
    /// </summary>
    private bool _isActive = true;
    /// <summary>
    /// True in a frame where any mouse or input gesture is in progress; when false, the flags of
    /// the current gesture are cleared at the end of the gesture section.
    /// </summary>
    private bool _madeGesture;
    /// <summary>
    /// Time of the last nonzero scroll seen during an input gesture; _madeGesture stays true for
    /// 0.5 s after it.
    /// </summary>
    private float _lastScrollTime;
    private bool _smoothedScroll;
    /// <summary>
    /// Written in the gesture section, which runs after the movement section in Update, so the
    /// movement section reads the value decided in the previous frame.
    /// </summary>
    private bool _addScrollWheelToMovement;
    /// <summary>
    /// Subscribers removed by ReplacePointerTriggerPressed, kept until RestorePointerTriggerPressed
    /// re-adds them.
    /// </summary>
    private Delegate[] _pointerTriggerDelegates;
    private Delegate[] _pointerGripDelegates;
    private bool _primaryTriggerHeld;
    private bool _primaryGripHeld;

    private bool _blockUIInteraction;
    private bool _overlayMenuActive;

    public string PrimaryClickString => PrimaryClick;
    public Vector2 ArrowPadValue { get; private set; }

    private float _timeOfLastScroll;


    #region Public Actions

    /// <summary>
    /// This action is fired when the fly mode toggle button is pressed
    /// </summary>
    public event Action MenuPressed;

    //pointer actions
    public event Action PointerTriggerPressed;
    public event Action PointerTriggerReleased;
    public event Action<bool> PointerTriggerDownStateChanged;
    public event Action DropBoxToFloorButtonPressed;

    public event Action HideButtonPressed;
    public event Action ShowButtonPressed;
    public event Action ShowAllButtonPressed;

    public event Action GestureOverridden;
    public event Action MouseLockButtonPressed;
    public event Action CycleSceneButtonPressed;

    //hold button actions
    public event Action GripFollowButtonDown;
    public event Action GripFollowButtonUp;
    public event Action ToggleAnaglyph3DButtonPressed;

    public event Action<float> EyeSeparationChanged;
    public event Action<float> FocalDistanceChanged;

    public event Action ArrowPadPressedDown;
    public event Action<Vector2> ArrowPadPressed;
    public event Action OverlayMenuButtonPressed;
    public event Action ReturnToFloorButtonPressed;

    /// <summary>
    /// True while the follow hold button is held; it is read directly from Input, not from the
    /// event state.
    /// </summary>
    public bool IsTouchpadDown => Input.GetButton(FollowHoldButton);

    #endregion Public Actions

    public Transform FollowAnchor { get { return _followAnchor; } }
    public bool PrimaryTriggerHeld => _primaryTriggerHeld;
    public bool PrimaryGripHeld => _primaryGripHeld;
    public bool MuteScrollWheelMovement { get; set; } = false;
    /// <summary>
    /// Reads the primary click button, the same button that drives PointerTriggerPressed.
    /// </summary>
    public bool IsGripping { get { return Input.GetButton(PrimaryClick); } }


    #region Public methods

    /// <summary>
    /// Only switches which branch Update takes; events keep their subscribers.
    /// </summary>
    public void SetActive(bool isActive)
    {
        _isActive = isActive;
    }

    /// <summary>
    /// Makes handler the only subscriber: the current invocation list is saved and each entry
    /// removed. Calls should alternate with RestorePointerTriggerPressed, because a second Replace
    /// saves the list as it stands then, which holds only the earlier handler.
    /// </summary>
    public void ReplacePointerTriggerPressed(Action handler)
    {
        if (PointerTriggerPressed != null)
        {
            _pointerTriggerDelegates = PointerTriggerPressed.GetInvocationList();
            foreach (Delegate del in _pointerTriggerDelegates)
            {
                PointerTriggerPressed -= (Action)del;
            }
        }
        PointerTriggerPressed += handler;
    }

    /// <summary>
    /// Removes handler and re-adds the saved delegates in their original invocation order, then
    /// clears the store. If there were no subscribers at Replace time, this only removes handler.
    /// </summary>
    public void RestorePointerTriggerPressed(Action handler)
    {
        PointerTriggerPressed -= handler;

        if (_pointerTriggerDelegates != null)
        {
            foreach (Delegate del in _pointerTriggerDelegates)
            {
                PointerTriggerPressed += (Action)del;
            }

            _pointerTriggerDelegates = null;
        }
    }

    /// <summary>
    /// Same swap as ReplacePointerTriggerPressed, applied to GripFollowButtonDown.
    /// </summary>
    public void ReplacePointerGripPressed(Action handler)
    {
        if (GripFollowButtonDown != null)
        {
            _pointerGripDelegates = GripFollowButtonDown.GetInvocationList();
            foreach (Delegate del in _pointerGripDelegates)
            {
                GripFollowButtonDown -= (Action)del;
            }
        }
        GripFollowButtonDown += handler;
    }

    /// <summary>
    /// Counterpart of ReplacePointerGripPressed; the saved grip subscribers return in order.
    /// </summary>
    public void RestorePointerGripPressed(Action handler)
    {
        GripFollowButtonDown -= handler;
        if (_pointerGripDelegates != null)
        {
            foreach (Delegate del in _pointerGripDelegates)
            {
                GripFollowButtonDown += (Action)del;
            }

            _pointerGripDelegates = null;
        }
    }

    /// <summary>
    /// Stores the flag and forwards it to the InteractionMenuManager singleton, so that singleton
    /// must exist when this is called.
    /// </summary>
    public void SetBlockUIInteractionState(bool blockUIInteraction)
    {
        _blockUIInteraction = blockUIInteraction;
        InteractionMenuManager.Instance.SetBlockUIInteractionState(blockUIInteraction);
    }

    /// <summary>
    /// The subscription keeps _overlayMenuActive current; while it is true, the mouse lock button
    /// is ignored.
    /// </summary>
    public void LinkOverlayMenuManager(OverlayMenuManager overlayMenuManager)
    {
        _overlayMenuManager = overlayMenuManager;
        _overlayMenuManager.OverlayMenuActiveStateChanged += OnOverlayMenuActiveStateChanged;
    }

    #endregion Public methods

    /// <summary>
    /// No-op when the gesture is unchanged. Otherwise it clears the flags of the outgoing gesture,
    /// so only the new one can become active. It fires GestureOverridden unless the outgoing
    /// gesture was Tap, then stores the new gesture.
    /// </summary>
    protected override void RecognizeGesture(GestureAction gesture)
    {
        if (_gesture == gesture) { return; }

        switch (_gesture)
        {
            case GestureAction.Zoom:
                IsZooming = false;
                break;
            case GestureAction.RotateAboutY:
                IsRotatingAboutY = false;
                break;
            case GestureAction.RotateHV:
                IsRotating = false;
                break;
            case GestureAction.Follow:
                IsFollowing = false;
                IsFollowZ = false;
                break;
        }

        //this is so that the gesture help window can be closed if something else changes the gesture
        if (_gesture != GestureAction.Tap)
        {
            GestureOverridden?.Invoke();
        }

        _gesture = gesture;
    }

    private void OnOverlayMenuActiveStateChanged(bool active)
    {
        _overlayMenuActive = active;
    }

    private void Awake()
    {
        OnAwake(this);
    }

    private void Start()
    {
        // MouseGesture sets Instance in its Awake, so it is available here. It stays null if no
        // MouseGesture exists, and the gesture code checks for null.
        _mouseGesture = MouseGesture.Instance;
    }

    private void Update()
    {
        // Reset every frame; only the mouse branch of the gesture section sets it again.
        IsMouseGesture = false;

        // Checked before the active and focus checks, so fullscreen toggles even while inactive or
        // typing. Holding either key of the pair and pressing the other works in either order.
        if (Input.GetButtonDown(FullScreen) ||
           (Input.GetButton(FSEnter) && Input.GetButtonDown(FSAlt)) ||
           (Input.GetButton(FSAlt) && Input.GetButtonDown(FSEnter)))
        {
            ApplicationManager.Instance.ToggleFullscreenMode();
        }

        // Reduced path: no clicks, arrow pad, gestures or 3D controls, and the return below skips
        // the rest of Update.
        if (!_isActive)
        {
            if (!ApplicationManager.Instance.IsSpectating &&
                !ApplicationManager.Instance.IsInPanoramic)
            {
                float scroll = Input.mouseScrollDelta.y;
                GetMovementInput();

                //not available during click-drag
                if (MouseLockButtonPressed != null && Input.GetButtonDown(MouseLockToggle) && !_overlayMenuActive)
                {
                    MouseLockButtonPressed();
                }

                //fly mode (menu?)
                if (MenuPressed != null)
                {
                    if (Input.GetButtonDown(ToggleFlyMode))
                    {
                        MenuPressed();
                    }
                }

                //get scroll input here if the gesture manager is disabled
                if (!MuteScrollWheelMovement && !_gazeManager.IsOnUI)
                {
                    MovementInput = new Vector2(MovementInput.x, MovementInput.y + scroll * ScrollMoveSensitivity);
                }
            }
            else
            {
                // FlightInput is left unchanged here; only MovementInput is zeroed.
                ZeroMovementInput();
            }

            return;
        }

        //don't accept input if a UI element has taken over controls to type input
        if (!InputFieldFocused)
        {
            float scroll = Input.mouseScrollDelta.y;  //touchpad scroll - UP/DOWN ONLY
            if (scroll == 0)
            {
                _timeOfLastScroll = Time.time;
            }

            //MOVEMENT (WASD/ARROW KEYS + CONTROLLER LEFT STICK)
            if (!ApplicationManager.Instance.IsSpectating)
            {
                if (!ApplicationManager.Instance.IsInPanoramic)
                {
                    GetMovementInput();
                }
                else
                {
                    ZeroMovementInput();
                }

                // Combines the raw arrow axes with scroll, so with no keys and one wheel notch the
                // value is (0, 2).
                Vector2 newArrowPadValue = new Vector2(Input.GetAxisRaw(ArrowPadH), Input.GetAxisRaw(ArrowPadV) +
                    scroll * ScrollZoomSensitivity);

                if (newArrowPadValue != Vector2.zero)
                {
                    //first press
                    if (ArrowPadValue == Vector2.zero && newArrowPadValue != Vector2.zero && ArrowPadPressedDown != null)
                    {
                        ArrowPadValue = newArrowPadValue;
                        ArrowPadPressedDown();
                    }

                    // Fires every frame the value is nonzero, not only on the first press.
                    if (ArrowPadPressed != null)
                    {
                        ArrowPadPressed(newArrowPadValue);
                    }
                }

                // Stored after the checks so the next frame can detect a new press; it returns to
                // zero on release.
                ArrowPadValue = newArrowPadValue;


                //MOUSE LOCK
                if (MouseLockButtonPressed != null && Input.GetButtonDown(MouseLockToggle) && !_overlayMenuActive)
                {
                    MouseLockButtonPressed();
                }

                //FLY MODE
                if (MenuPressed != null)
                {
                    if (Input.GetButtonDown(ToggleFlyMode))
                    {
                        MenuPressed();
                    }
                }

                //CLICK/TOUCH
                if (Input.GetButtonDown(PrimaryClick))
                {
                    _primaryTriggerHeld = true;

                    // A subscriber replaces the default selection: the base ProcessSelectionEvent
                    // runs only when nobody listens.
                    if (PointerTriggerPressed != null)
                    {
                        PointerTriggerPressed();
                    }
                    else
                    {
                        ProcessSelectionEvent();
                    }

                    if (PointerTriggerDownStateChanged != null)
                    {
                        PointerTriggerDownStateChanged(true);
                    }
                }

                if (Input.GetButtonUp(PrimaryClick))
                {
                    _primaryTriggerHeld = false;

                    if (PointerTriggerReleased != null)
                    {
                        PointerTriggerReleased();
                    }

                    if (PointerTriggerDownStateChanged != null)
                    {
                        PointerTriggerDownStateChanged(false);
                    }
                }

                //DROP TO FLOOR
                if (DropBoxToFloorButtonPressed != null)
                {
                    if (Input.GetButtonDown(DropToFloor))
                    {
                        DropBoxToFloorButtonPressed();
                    }
                }



                //COMPONENT TOGGLE
                if (HideButtonPressed != null && Input.GetButtonDown(HideComponent))
                {
                    HideButtonPressed();
                }
                else if (ShowButtonPressed != null)
                {
                    if (Input.GetButtonDown(ShowComponent))
                    {
                        ShowButtonPressed();
                    }
                }

                if (ShowAllButtonPressed != null)
                {
                    if (Input.GetButtonDown(ShowAllComponents))
                    {
                        ShowAllButtonPressed();
                    }
                }

                //CYCLE SCENE
                if (CycleSceneButtonPressed != null)
                {
                    if (Input.GetButtonDown(CycleScene) && !ApplicationManager.Instance.IsInPanoramic)
                    {
                        CycleSceneButtonPressed();
                    }
                }


                //GRIP/DRAG BUTTONS
                if (GripFollowButtonDown != null)
                {
                    // _primaryGripHeld changes only when the matching event has a subscriber, so
                    // with none it stays at its last value.
                    if (Input.GetButtonDown(SectionFollowButton))
                    {
                        _primaryGripHeld = true;
                        GripFollowButtonDown();
                    }
                }
                if (GripFollowButtonUp != null)
                {
                    if (Input.GetButtonUp(SectionFollowButton))
                    {
                        _primaryGripHeld = false;
                        GripFollowButtonUp();
                    }
                }

                //OVERLAY MENU
                if (OverlayMenuButtonPressed != null && Input.GetButtonDown(OverlayMenuButton) &&
                    !ApplicationManager.Instance.IsInPanoramic)
                {
                    OverlayMenuButtonPressed();
                }

                // While zooming, scroll drives the zoom value, not movement.
                if (_gesture != GestureAction.Zoom)
                {
                    if (_addScrollWheelToMovement && !MuteScrollWheelMovement && !_gazeManager.IsOnUI &&
                        !_gazeManager.IsOnDraggableUI && !ApplicationManager.Instance.IsInPanoramic)
                    {
                        MovementInput = new Vector2(MovementInput.x, MovementInput.y + scroll * ScrollMoveSensitivity);
                    }
                }

                //AUTO RESET
                if (ReturnToFloorButtonPressed != null)
                {
                    if (Input.GetButtonDown(FloorReturn))
                    {
                        ReturnToFloorButtonPressed();
                    }
                }
            }

            //TOGGLE 3D MODE
            if (ApplicationManager.Instance.PlayerManagerReady)
            {
                if (ToggleAnaglyph3DButtonPressed != null)
                {
                    if (Input.GetButtonDown(ToggleAnaglyph3D))
                    {
                        ToggleAnaglyph3DButtonPressed();
                    }
                }
            }

            //CHANGE GESTURE
            Vector2 arrowPadDelta = new Vector2(Input.GetAxis(ArrowPadH), Input.GetAxis(ArrowPadV));

            bool mouseGesture = _mouseGesture != null && (_mouseGesture.IsRotating || _mouseGesture.IsSwiping);
            bool inputGesture = arrowPadDelta != Vector2.zero || Input.GetButton(FollowHoldButton) ||
                _smoothedScroll || scroll != 0;

            // Holding the mouse button or scrolling within the last 0.5 s counts as a gesture, so
            // flags are not dropped between wheel ticks.
            _madeGesture = mouseGesture || inputGesture || (_mouseGesture != null && _mouseGesture.IsPrimaryButtonPressed) ||
                _lastScrollTime > Time.time - 0.5f;

            // Key and scroll input take precedence over mouse rotation and swipe in the same
            // frame.
            if (inputGesture)
            {
                // Computed before _lastScrollTime is refreshed. With the last scroll at t=10.0 and
                // a smooth time of 0.3, the value is true at 10.2 and false at 10.31.
                _smoothedScroll = _lastScrollTime + _scrollSmoothTime >= Time.time;

                if (scroll != 0)
                {
                    _lastScrollTime = Time.time;
                }

                _addScrollWheelToMovement = true;

                // Any ArrowPadPressedDown subscriber stops scroll from becoming movement; zoom and
                // follow-Z below also turn it off.
                if (ArrowPadPressedDown != null)
                {
                    _addScrollWheelToMovement = false;
                }

                // Zoom value is the vertical arrow axis plus scroll × 2; one notch with no keys
                // gives 2.
                if (_gesture == GestureAction.Zoom) { IsZooming = true; GestureValue = arrowPadDelta.y + scroll * ScrollZoomSensitivity; _addScrollWheelToMovement = false; }
                else if (_gesture == GestureAction.RotateAboutY) { IsRotatingAboutY = true; GestureValue = arrowPadDelta.x; }
                else if (_gesture == GestureAction.RotateHV) { IsRotating = true; GesturePosition = arrowPadDelta; }
                else if (_gesture == GestureAction.Follow)
                {
                    IsFollowing = true;

                    // Any vertical input or recent scroll switches follow to push/pull; scroll is
                    // weighted by 10 here.
                    if (Input.GetButton(FollowHoldButton) || arrowPadDelta.y != 0 || _smoothedScroll || scroll != 0)
                    {
                        IsFollowZ = true; GestureValue = arrowPadDelta.y + scroll * ScrollPushPullSensitivity; _addScrollWheelToMovement = false;
                    }
                    else
                    {
                        IsFollowZ = false;
                    }
                }
            }
            else if (mouseGesture)
            {
                IsMouseGesture = true;

                // A swipe without rotation still sets the gesture flag, but with a value of 0.
                // Follow is skipped while spectating.
                if (_gesture == GestureAction.Zoom) { IsZooming = true; GestureValue = _mouseGesture.IsRotating ? (_mouseGesture.Rotation.y * MouseZoomSensitivity) : 0; }
                else if (_gesture == GestureAction.RotateAboutY) { IsRotatingAboutY = true; GestureValue = _mouseGesture.IsRotating ? (_mouseGesture.Rotation.x * MouseRotateSensitivity) : 0; }
                else if (_gesture == GestureAction.RotateHV) { IsRotating = true; GesturePosition = (_mouseGesture.IsRotating ? (_mouseGesture.Rotation * MouseRotateSensitivity) : Vector2.zero); }
                else if (_gesture == GestureAction.Follow && !ApplicationManager.Instance.IsSpectating) { IsFollowing = true; IsFollowZ = true; GestureValue = _mouseGesture.IsRotating ? (_mouseGesture.Rotation.y * MousePushPullSensitivity) : 0; }
            }
            if (!_madeGesture)
            {
                if (_gesture == GestureAction.Zoom) { IsZooming = false; }
                else if (_gesture == GestureAction.RotateAboutY) { IsRotatingAboutY = false; }
                else if (_gesture == GestureAction.RotateHV) { IsRotating = false; }
                else if (_gesture == GestureAction.Follow) { IsFollowing = false; IsFollowZ = false; }
            }

            if (EyeSeparationChanged != null)
            {
                if (Input.GetButtonDown(EyeSeparation3D))
                {
                    // GetButtonDown on an axis name fires for a press on either side of the axis;
                    // the axis sign gives the direction. Mathf.Sign returns 1 for 0, so a zero
                    // reading steps up.
                    float inputAxisValue = Input.GetAxis(EyeSeparation3D);

                    float directionSign = Mathf.Sign(inputAxisValue);

                    float step = EyeSeparationIncrement * directionSign;

                    EyeSeparationChanged(step);
                }
            }

            if (FocalDistanceChanged != null)
            {
                if (Input.GetButtonDown(FocalDistance3D))
                {
                    float inputAxisValue = Input.GetAxis(FocalDistance3D);

                    float directionSign = Mathf.Sign(inputAxisValue);

                    float step = FocalDistanceIncrement * directionSign;

                    FocalDistanceChanged(step);
                }
            }
        }
        else
        {
            // While an input field has focus, movement, flight and arrow-pad values are zeroed, so
            // characters typed do not move the player.
            this.MovementInput = Vector2.zero;
            this.FlightInput = 0;
            ArrowPadValue = Vector2.zero;
        }
    }

    /// <summary>
    /// Diagonal input is clamped to length 1: (1, 1) becomes about (0.707, 0.707). The flight axis
    /// name is a literal, not one of the fields above.
    /// </summary>
    private void GetMovementInput()
    {
        float movementHorizontal = CrossPlatformInputManager.GetAxis(MoveHorizontal);
        float movementVertical = CrossPlatformInputManager.GetAxis(MoveVertical);
        this.IsSprinting = Input.GetButton(Sprint);

        // read inputs
        var inputVector = new Vector2(movementHorizontal, movementVertical);

        // normalize input if it exceeds 1 in combined length:
        if (inputVector.sqrMagnitude > 1)
        {
            inputVector.Normalize();
        }

        this.MovementInput = inputVector;

        //controller based flight
        this.FlightInput = Input.GetAxis("Flight");
    }

    /// <summary>
    /// FlightInput and IsSprinting are left as they were.
    /// </summary>
    private void ZeroMovementInput()
    {
        this.MovementInput = Vector2.zero;
    }
}
