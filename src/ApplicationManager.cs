using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using XR.External;
using XR.General;
using XR.MediaCapture;
using XR.ModelSelect;

/// <summary>
/// The application's singleton: the player's settings and state, and the actions that the viewer
/// registers for the menus and the gaze.
/// </summary>
public class ApplicationManager : MonoBehaviour
{
    [SerializeField] private float _playerHeight = 1.7f;
    [SerializeField] private Transform _playerTransform;
    [SerializeField] private string _customUrl;
    [SerializeField] private string _homeScene = "Home";
    [SerializeField] private SelectModelViewModel _modelSelectionMenu;
    [SerializeField] private ErrorPanelViewModel _errorDisplay;
    [SerializeField] private ProgressPanelViewModel _progressIndicator;
    [SerializeField] private TooltipViewModel _pointerTooltip;
    [SerializeField] private MediaCaptureManager _mediaCaptureManager;
    [SerializeField] private Color _defaultHighlightColour = new Color(1f, 0.6f, 0f);

    private PlayerManager _playerManager;
    private Action<PlayerManager> _onPlayerManagerReady;
    private Camera _currentViewCamera;
    private IProgressIndicator _progressIndicatorOverride;

    public static ApplicationManager Instance { get; private set; }

    public float PlayerHeight => _playerHeight;
    public Transform PlayerTransform => _playerTransform;
    public bool IsSpectating { get; set; }
    public bool ShowMultiUserLobby { get; set; }
    public bool IsEverythingLoaded { get; private set; }
    public bool IsInPanoramic { get; set; }
    public bool PlayerManagerReady { get; private set; }
    public bool IsShowingAvatars { get; private set; } = true;
    public OperationMode OperationMode { get; set; }

    /// <summary>
    /// The model server's address; an empty one means the product's own server.
    /// </summary>
    public string CustomUrl => _customUrl;
    public IModelSelection ModelSelectionMenu => _modelSelectionMenu;
    public IErrorDisplay ErrorDisplay => _errorDisplay;
    public IProgressIndicator ProgressIndicator => _progressIndicatorOverride ?? _progressIndicator;
    public TooltipViewModel PointerTooltip => _pointerTooltip;
    public MediaCaptureManager MediaCaptureManager => _mediaCaptureManager;

    /// <summary>
    /// The shown model: its file, its size, and where it hangs.
    /// </summary>
    public CADFile CurrentBaseCADFile { get; private set; }
    public float ModelDiameter { get; private set; }
    public Transform ModelRoot { get; set; }
    public bool IsFixedOrigin { get; private set; }

    /// <summary>
    /// The interaction modes, which the interaction menu's toggles set: a click on a part hides
    /// it, selects it for a material swap, or shows its data.
    /// </summary>
    public bool IsSelectToHide { get; set; }
    public bool IsSwapMaterialMode { get; set; }
    public bool IsShowInfoMode { get; set; }
    public bool IsTransitionMode { get; set; }

    /// <summary>
    /// Where a new comment goes, which the comments panel's placement toggles set: on the part
    /// selected, attached to the part pointed at, or as a sticky note.
    /// </summary>
    public bool IsCommentsPartSelectMode { get; private set; }
    public bool IsCommentsPartAttachMode { get; private set; }
    public bool IsCommentsStickyNoteMode { get; private set; }

    /// <summary>
    /// Told when a comments placement mode is set.
    /// </summary>
    public event Action CommentsModeChanged;

    /// <summary>
    /// Whether pointing at a layout's scenery shows no box around it.
    /// </summary>
    public bool IsHideSceneryBounds { get; set; }

    /// <summary>
    /// The colour that highlighted components are outlined in, unless given their own.
    /// </summary>
    public Color DefaultHighlightColour => _defaultHighlightColour;

    /// <summary>
    /// Whether the default highlight colour is one the user chose.
    /// </summary>
    public bool IsUserHighlightColour { get; private set; }

    /// <summary>
    /// The session's listener of undoable actions; none outside a session.
    /// </summary>
    public XR.UndoRedo.IUndoActionListener UndoActionListener { get; set; }

    /// <summary>
    /// The session's listener of layout changes; none outside a session.
    /// </summary>
    public XR.ProductionLayout.ILayoutActionListener LayoutActionListener { get; set; }

    /// <summary>
    /// The session's listener of the parts hidden and shown; none outside a session.
    /// </summary>
    public XR.Visibility.IHideShowActionListener HideShowActionListener { get; set; }

    /// <summary>
    /// Which of the shown model's features the menus offer.
    /// </summary>
    public bool IsAnimationAvailable { get; private set; }
    public bool IsShrinkwrapAvailable { get; private set; }
    public bool IsProductStructureViewAvailable { get; private set; }
    public bool IsPMIAvailable { get; private set; }

    /// <summary>
    /// The actions the viewer registers: the menus and the gaze call them.
    /// </summary>
    public Action OnSettingsChanged { get; set; }
    public Action OnShowModelSelection { get; set; }
    public Action OnResetScale { get; set; }
    public Action<Transform> OnSelectMeshNode { get; set; }
    public Action<IGazeEnterExitHandler> OnGazeEnterMeshNode { get; set; }
    public Action OnGazeExitMeshNode { get; set; }
    public Action<XR.CADModel.ViewDirection> OnSetViewDirection { get; set; }
    public Action<bool, Guid, string> OnShowMetaData { get; set; }
    public Action OnResetOrientation { get; set; }
    public Action OnShowComponent { get; set; }
    public Action OnShowAllComponents { get; set; }
    public Action OnHideMenu { get; set; }
    public Action OnShowMenu { get; set; }
    public Action OnIsolate { get; set; }

    /// <summary>
    /// The session's actions: what the presenter hides, shows and selects reaches the others
    /// through them; authoring starts a layout.
    /// </summary>
    public Action<string> OnComponentHidden { get; set; }
    public Action<string> OnComponentShown { get; set; }
    public Action OnComponentAllShown { get; set; }
    public Action<string> OnComponentSelected { get; set; }
    public Action OnStartAuthoringMode { get; set; }

    public event Action<Camera> OnViewingCameraChanged;

    /// <summary>
    /// The camera the user views through: the player's, until another is set (spectating).
    /// </summary>
    public Camera CurrentViewCamera
    {
        get { return _currentViewCamera != null ? _currentViewCamera : BaseGazeManager.Instance.FPSCamera; }
        set
        {
            _currentViewCamera = value;
            OnViewingCameraChanged?.Invoke(value);
        }
    }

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

    public void SetActions(Action settingsChanged, Action showModelSelection, Action resetScale, Action<Transform> selectMeshNode,
        Action<IGazeEnterExitHandler> gazeEnterMeshNode, Action gazeExitMeshNode, Action<XR.CADModel.ViewDirection> setViewDirection,
        Action<bool, Guid, string> showMetaData, Action resetOrientation)
    {
        OnSettingsChanged = settingsChanged;
        OnShowModelSelection = showModelSelection;
        OnResetScale = resetScale;
        OnSelectMeshNode = selectMeshNode;
        OnGazeEnterMeshNode = gazeEnterMeshNode;
        OnGazeExitMeshNode = gazeExitMeshNode;
        OnSetViewDirection = setViewDirection;
        OnShowMetaData = showMetaData;
        OnResetOrientation = resetOrientation;
    }

    /// <summary>
    /// The gesture buttons' show actions, which the viewer fills.
    /// </summary>
    public void ComponentShow() => OnShowComponent?.Invoke();

    public void ComponentShowAll() => OnShowAllComponents?.Invoke();

    public void ComponentHidden(string instanceName) => OnComponentHidden?.Invoke(instanceName);

    public void ComponentShown(string instanceName) => OnComponentShown?.Invoke(instanceName);

    public void ComponentAllShown() => OnComponentAllShown?.Invoke();

    public void ComponentSelected(string instanceName) => OnComponentSelected?.Invoke(instanceName);

    public void ShowMenu() => OnShowMenu?.Invoke();

    public void SetEverythingLoaded(bool isLoaded) => IsEverythingLoaded = isLoaded;

    /// <summary>
    /// The session's progress indicator, used instead of the viewer's; null gives the viewer's
    /// back.
    /// </summary>
    public void SetProgressIndicator(IProgressIndicator progressIndicator) => _progressIndicatorOverride = progressIndicator;

    public void SetCurrentBaseCADFile(CADFile file) => CurrentBaseCADFile = file;

    public void ModelLoaded(float diameter) => ModelDiameter = diameter;

    /// <summary>
    /// A fixed origin keeps the model where its file puts it, rather than centred.
    /// </summary>
    public void SetFixedModelOrigin(bool isFixedOrigin) => IsFixedOrigin = isFixedOrigin;

    public void SetAnimationAvailable(bool isAvailable) => IsAnimationAvailable = isAvailable;

    public void SetShrinkwrapAvailable(bool isAvailable) => IsShrinkwrapAvailable = isAvailable;

    public void SetProductStructureViewAvailable(bool isAvailable) => IsProductStructureViewAvailable = isAvailable;

    public void SetDefaultHighlightColour(Color colour, bool isUserColour)
    {
        _defaultHighlightColour = colour;
        IsUserHighlightColour = isUserColour;
    }

    public void SetPMIAvailable(bool isAvailable) => IsPMIAvailable = isAvailable;

    /// <summary>
    /// Leaves for the home scene, which replaces every loaded scene.
    /// </summary>
    public void Home() => SceneManager.LoadSceneAsync(_homeScene, LoadSceneMode.Single);

    public void SetCommentsPartSelectMode(bool isOn)
    {
        IsCommentsPartSelectMode = isOn;
        CommentsModeChanged?.Invoke();
    }

    public void SetCommentsPartAttachMode(bool isOn)
    {
        IsCommentsPartAttachMode = isOn;
        CommentsModeChanged?.Invoke();
    }

    public void SetCommentsStickyNoteMode(bool isOn)
    {
        IsCommentsStickyNoteMode = isOn;
        CommentsModeChanged?.Invoke();
    }

    public void SetIsShowingAvatars(bool isShowingAvatars) => IsShowingAvatars = isShowingAvatars;

    public void ToggleFullscreenMode() => Screen.fullScreen = !Screen.fullScreen;

    private void Awake()
    {
        Instance = this;
    }
}
