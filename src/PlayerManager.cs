/*
 * Keeps desktop pointer and camera state consistent as the mouse lock changes: it locks or frees
 * the cursor, fades the listed canvas groups, and toggles the crosshair and the mouse-look input
 * module. Each Update it works out whether the pointer is over UI that should block world
 * selection, and pushes those flags into BaseGazeManager. Objects on the draggable layer or the
 * Ignore Raycast layer do not count as UI here. It answers position and rotation queries and turns
 * teleport requests into feet positions passed to NavigationBehaviourDesktop. Awake sets up mouse
 * look and reports readiness to ApplicationManager, and OnDestroy undoes those steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TheoremDesktop.InteractionSystem;
using XR.General;
using XR.Measurement;
using XR.Utility;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Handles mouse locked state, raycast blocker handling, keeping track of the player's position and rotation on the Desktop platform.
/// </summary>
public class PlayerManager : MonoBehaviour, IPlayerManager
{
    /// <summary>
    /// Focused UI objects on these layers count as draggable, not as blocking UI.
    /// </summary>
    [SerializeField] private LayerMask _draggableUILayer;
    /// <summary>
    /// Faded to alpha 0.5 while the mouse is locked and set back to 1 when it is free.
    /// </summary>
    [SerializeField] private List<CanvasGroup> _canvasGroupsToFade = new List<CanvasGroup>();

    private ApplicationManager _appManager;
    private bool _mouseLocked = true;
    private bool _mouseOverUI = true;
    private bool _allowSelectionEvent = true;
    private bool _teleportIsAllowed = true;

    private GestureManagerDesktop _gestureManager;
    private DesktopInputModule _DIM;
    private Player _player;
    private NavigationBehaviourDesktop _navBehaviour;
    private CrosshairBehaviour _crosshair;

    private bool _mouseOverDraggableUI;
    private bool _blockSelectionThisFrame;
    private bool _isSpectating;

    private StandaloneInputModuleWrapper _standaloneInputModule;
    
    /// <summary>
    /// The y value ReturnToFloor places the feet at.
    /// </summary>
    private const float FLOOR_HEIGHT = 0; // Set as floor height for now

    public static PlayerManager Instance { get; private set; }

    /// <summary>
    /// Controls mouse locked state for input purposes.
    /// </summary>
    public Action<bool> MouseLockStateChanged;
    public bool MouseLocked
    {
        get { return _mouseLocked; }
        // Every assignment applies the lock and raises MouseLockStateChanged, even when the value
        // does not change.
        set
        {
            _mouseLocked = value;
            OnMouseLockValueChanged();
            MouseLockStateChanged?.Invoke(_mouseLocked);
        }
    }
    public bool MouseOverUI
    {
        get { return _mouseOverUI; }
    }
    public bool MouseOverDraggableUI
    {
        get { return _mouseOverDraggableUI; }
    }
    public bool AllowSelectionEvent
    {
        get { return _allowSelectionEvent; }
    }

    /// <summary>
    /// Other code sets this to suppress selection. Update reads it into AllowSelectionEvent and
    /// then clears it, so it must be set again for each frame it should apply to.
    /// </summary>
    public bool BlockSelectionEventThisFrame
    {
        get { return _blockSelectionThisFrame; }
        set { _blockSelectionThisFrame = value; }
    }

    public Action<bool> TeleportIsAllowedStateChanged;
    public bool TeleportIsAllowed
    {
        get { return _teleportIsAllowed; }
        set
        {
            // Only real changes raise the event. Both TeleportToPoint overloads refuse to move
            // while this is false.
            if (value != _teleportIsAllowed)
            {
                _teleportIsAllowed = value;
                TeleportIsAllowedStateChanged?.Invoke(_teleportIsAllowed);
            }
        }
    }

    private void Awake()
    {
        Instance = this;

        _appManager = ApplicationManager.Instance;
        // The camera height is set from the player height before mouse look starts, and readiness
        // is reported only after this setup.
        BaseGazeManager.Instance.SetCameraHeight(_appManager.PlayerHeight);
        _gestureManager = BaseGestureManager.Instance;
        _DIM = _appManager.PlayerTransform.gameObject.GetComponent<DesktopInputModule>();
        _DIM.ResetViewAngle();
        _DIM.MouseLookEnabled = true;
        _DIM.MouseLook.SetCursorLock(true);

        EventSystem.current.sendNavigationEvents = false; // Disable keyboard to UI navigation

        ApplicationManager.Instance.SetPlayerManagerReadyStatus(true, this);
    }

    private void Start()
    {
        _gestureManager.MouseLockButtonPressed += ToggleMouseLocked;
        _gestureManager.ReturnToFloorButtonPressed += ReturnToFloor;

        // The current input module must be a StandaloneInputModuleWrapper, or this cast throws
        // InvalidCastException.
        _standaloneInputModule = (StandaloneInputModuleWrapper)EventSystem.current.currentInputModule;
    }

    private void OnDestroy()
    {
        _DIM.ResetViewAngle();
        _DIM.MouseLookEnabled = false;
        _DIM.MouseLook.SetCursorLock(false);
        _gestureManager.MouseLockButtonPressed -= ToggleMouseLocked;
        _gestureManager.ReturnToFloorButtonPressed -= ReturnToFloor;

        // Navigation events are restored only if an EventSystem still exists.
        if(EventSystem.current != null)
           EventSystem.current.sendNavigationEvents = true;

        ApplicationManager.Instance.SetPlayerManagerReadyStatus(false, null);
    }

    private void Update()
    {
        // Selection permission uses the previous Update's UI flag and any block requested since
        // then, before both are refreshed below, so it lags the pointer by one frame.
        _allowSelectionEvent = !_mouseOverUI && !_blockSelectionThisFrame;
        
        // Check if mouse is over UI
        _mouseOverDraggableUI = false;
        _mouseOverUI = EventSystem.current.IsPointerOverGameObject();

        if (MouseOverUI)
        {
            if (_standaloneInputModule.GetFocusedObject() != null)
            {
                // Check if the focused object is on the layer to ignore and remove the state flag.
                if (_draggableUILayer.ContainsLayer(_standaloneInputModule.GetFocusedObject().layer))
                {
                    // Draggable UI counts as not UI, so gaze selection continues.
                    _mouseOverDraggableUI = true;

                    if (BaseGazeManager.Instance.FocusedObjectOverride != null)
                    {
                        RulerLine overrideRulerLine =
                            BaseGazeManager.Instance.FocusedObjectOverride.GetComponentInParent<RulerLine>();
                        RulerLine newFocusRulerLine =
                            _standaloneInputModule.GetFocusedObject().GetComponentInParent<RulerLine>();

                        // The override follows the new object only when it sits under a different
                        // RulerLine, so moving between objects of one ruler keeps the original
                        // override.
                        if (overrideRulerLine != newFocusRulerLine)
                        {
                            BaseGazeManager.Instance.FocusedObjectOverride =
                                _standaloneInputModule.GetFocusedObject();
                        }
                    }
                    else
                    {
                        // Without an existing override this stays null, so draggable UI never
                        // starts an override here.
                        BaseGazeManager.Instance.FocusedObjectOverride = null;
                    }

                    _mouseOverUI = false;
                }

                // Check if the focused object is on the Ignore Raycast Layer, remove state flag.
                if (_standaloneInputModule.GetFocusedObject().layer ==
                    LayerMask.NameToLayer("Ignore Raycast"))
                {
                    _mouseOverUI = false;
                }
            }
            else
            {
                // Any other pointer state clears the gaze override.
                BaseGazeManager.Instance.FocusedObjectOverride = null;
            }
        }
        else
        {
            BaseGazeManager.Instance.FocusedObjectOverride = null;
        }
            
        _blockSelectionThisFrame = false;

        // Spectating is polled from ApplicationManager, and only a change triggers
        // OnSpectatingValueChanged.
        if (_appManager.IsSpectating != _isSpectating)
        {
            _isSpectating = _appManager.IsSpectating;
            OnSpectatingValueChanged();
        }

        // Expose states for use in BaseGazeManager
        BaseGazeManager.Instance.IsOnDraggableUI = _mouseOverDraggableUI;
        // IsOnUI gets the final value, after the draggable and Ignore Raycast exceptions.
        BaseGazeManager.Instance.IsOnUI = MouseOverUI;
    }

    public void ToggleMouseLocked()
    {
        MouseLocked = !MouseLocked;
    }

    public void ReturnToFloor()
    {
        Vector3 playerPos = GetPosition(PlayerPositioningType.FeetPosition);
        // Keeps x and z and puts the feet at FLOOR_HEIGHT, subject to TeleportIsAllowed. Example:
        // feet at (4, 2.5, -1) go to (4, 0, -1).
        TeleportToPoint(new Vector3(playerPos.x, FLOOR_HEIGHT, playerPos.z), PlayerPositioningType.FeetPosition);
    }

    void OnMouseLockValueChanged()
    {
        // CursorLockMode will be set to Locked if the game is unpaused.
        if (!_mouseLocked)
        {
            Cursor.lockState = CursorLockMode.None;
        }
        else
        {
            Cursor.lockState = CursorLockMode.Locked;
        }
        // Locked means mouse look is active: the cursor is hidden, the crosshair is shown and the
        // faded panels drop to half alpha. Unlocking reverses all of this.
        SetAlphaOfUIElements(_mouseLocked ? 0.5f : 1.0f);
        Cursor.visible = !_mouseLocked;
        _DIM.enabled = _mouseLocked;

        if ((_crosshair == null))
        {
            _crosshair = CrosshairBehaviour.Instance;
        }
        _crosshair.SetActiveState(_mouseLocked);
        
    }

    private void OnSpectatingValueChanged()
    {
        if (_isSpectating)
        {
            // Starting to spectate frees the cursor; stopping leaves the lock unchanged.
            MouseLocked = false;
        }
    }

    private void SetAlphaOfUIElements(float newAlpha)
    {
        foreach (var panel in _canvasGroupsToFade)
        {
            panel.alpha = newAlpha;
        }
    }

    #region Player rotation

    /// <summary>
    /// Find position of camera for gaze etc. or the specific point where the player is standing, on the floor.
    /// </summary>
    public Vector3 GetPosition(PlayerPositioningType positioningType)
    {
        if (_player == null)
        {
            _player = Player.Instance;
        }
        // Camera and any other type, including HeadPosition, return the camera position. Only
        // FeetPosition returns the player root.
        switch (positioningType)
        {
            case PlayerPositioningType.Camera:
                return BaseGazeManager.Instance.CurrentCamera.transform.position;
            case PlayerPositioningType.FeetPosition:
                return _player.transform.position;
            default:
                return BaseGazeManager.Instance.CurrentCamera.transform.position;
        }
    }

    /// <summary>
    /// Current rotation in degrees on xz plane.
    /// </summary>
    public float GetYRotation()
    {
        if (_player == null)
        {
            _player = Player.Instance;
        }
        
        // Yaw of the player root in degrees, in the 0 to 360 range eulerAngles gives.
        return _player.transform.eulerAngles.y;
    }

    public void SetRotation(float viewAngle)
    {
        _DIM.SetViewAngle(viewAngle);
    }

    public void SetRotation(Vector3 viewRotation)
    {
        _DIM.SetViewRotation(viewRotation);
    }
    
    #endregion

    #region Player translation

    public void TeleportToPoint(Vector3 worldPos, Quaternion rotation, PlayerPositioningType positioningType, bool useFullRotation = false)
    {
        if (!TeleportIsAllowed)
        {
            Debug.LogWarning(
                "TeleportToPoint was requested when TeleportIsAllowed is false, return");
            return;
        }
            
        // The position overload checks TeleportIsAllowed again and moves the player first. The
        // rotation follows, as the full euler rotation or only its yaw.
        TeleportToPoint(worldPos, positioningType);

        if (useFullRotation)
        {
            SetRotation(rotation.eulerAngles);
        }
        else
        {
            SetRotation(rotation.eulerAngles.y);
        }
    }

    public void TeleportToPoint(Vector3 worldPos, PlayerPositioningType positioningType)
    {
        if (!TeleportIsAllowed)
        {
            Debug.LogWarning(
                "TeleportToPoint was requested when TeleportIsAllowed is false, return");
            return;
        }
            
        switch (positioningType)
        {
            case PlayerPositioningType.HeadPosition:
                // Head targets are lowered by the emulated height to get the feet position: a head
                // point at y 3.6 with height 1.8 becomes 1.8. Camera targets get no adjustment.
                worldPos.y -= BaseGazeManager.Instance.EmulatedHeight;
                break;
            case PlayerPositioningType.FeetPosition:
                // do nothing
                break;
        }

        if (_navBehaviour == null)
        {
            _navBehaviour = NavigationBehaviourDesktop.Instance;
        }
        // NavigationBehaviourDesktop is looked up lazily and sets both the player position and its
        // movement target.
        _navBehaviour.SetPlayerPosition(worldPos);
    }
    #endregion

    #region Misc

    /// <summary>
    /// Sets the mouse lock state after a specific amount of frames.
    /// This is to ensure mouse is unlocked afterwards.
    /// </summary>
    /// <param name="mouseLocked"></param>
    /// <param name="frameDelay"></param>
    public void SetMouseLockAfterFrameDelay(bool mouseLocked, int frameDelay)
    {
        StartCoroutine(SetMouseLockAfterFrameDelayAsync(mouseLocked, frameDelay));
    }
    IEnumerator SetMouseLockAfterFrameDelayAsync(bool mouseLocked, int frameDelay)
    {
        // Each iteration waits for the end of one frame. A frameDelay of 2 applies the lock after
        // the second frame ends; 0 or less applies it at once when the coroutine starts.
        for (int i = 0; i < frameDelay; i++)
        {
            yield return new WaitForEndOfFrame();
        }
        MouseLocked = mouseLocked;
    }
    
    #endregion
}

/// <summary>
/// Exposes StandaloneInputModule's protected focused-object lookup so PlayerManager can inspect the
/// pointer's current UI target.
/// </summary>
public class StandaloneInputModuleWrapper : StandaloneInputModule
{
    public GameObject GetFocusedObject()
    {
        return base.GetCurrentFocusedGameObject();
    }
}
