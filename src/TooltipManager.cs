using TMPro;
using Theorem.GraphicsSettings;
using UnityEngine;
using UnityEngine.UI;
using XR.General;
using Theorem.InteractionMenu;

/// <summary>
/// Class to manage the data and behaviour of tooltips in the scene.
/// </summary>
public class TooltipManager : MonoBehaviour, ITooltipManager                       // Singleton.
{
    #region Member Variables

    /// <summary>
    /// Which corner of the tooltip sits at the cursor. This also decides the pivot.
    /// </summary>
    private enum AnchorCorner { TopLeft, TopRight, BottomRight, BottomLeft };

    /// <summary>
    /// When true, the tooltip always hangs down-right of the cursor and is slid back inside the
    /// canvas by its overflow. When false, it flips to another corner instead.
    /// </summary>
    [SerializeField] private bool _useJustFit;


    [SerializeField] private float _distFromMouse = 10f;
    /// <summary>
    /// The gameobject attached to the main canvas.
    /// </summary>
    [SerializeField] private GameObject _tooltipGameObject;
    /// <summary>
    /// Reference to the UI text element to be used as the title of the tooltip.
    /// </summary>
    [SerializeField] private TextMeshProUGUI _tooltipNameText;
    /// <summary>
    /// Reference to the UI text element to be used as the main text of the tooltip.
    /// </summary>
    [SerializeField] private TextMeshProUGUI _tooltipDescriptionText;

    [SerializeField] private float _screenEdgePadding = 50f;

    /// <summary>
    /// The canvas linked to this script.
    /// </summary>
    [SerializeField] private Canvas _canvas;

    /// <summary>
    /// Time interval a tooltip game object should stay hovered before showing the tooltip.
    /// </summary>
    [SerializeField] private float _showTooltipDelay = .1f;
    /// <summary>
    /// Time the tooltip should stay visible after the delayed show.
    /// </summary>
    [SerializeField] private float _showTooltipTime = 2f;

    /// <summary>
    /// Rewritten every Update, so any inspector value is discarded.
    /// </summary>
    [SerializeField] private Vector2 _actualSize, _mousePos;

    /// <summary>
    /// RectTransform component of the tooltip prefab.
    /// </summary>
    private RectTransform _tooltipRect;

    /// <summary>
    /// Canvas Group component of the tooltip prefab.
    /// </summary>
    private CanvasGroup _tooltipCanvasGroup;

    private bool _hasInitialised;
    private bool _hasTooltip;

    AnchorCorner _anchorCorner;
    Vector2 _mouseOffset;

    /// <summary>
    /// Absolute Time.time deadlines. 0 means no pending show or hide.
    /// </summary>
    private float _timeToShowTooltip, _timeToHideTooltip;

    private CanvasScaler _canvasScaler;
    RectTransform _canvasRT;
    Camera _uiCamera;

    bool _canvasIsScreenSpaceCamera;
    #endregion

    #region Properties

    public static TooltipManager Instance { get; private set; }             // Singleton.

    public TooltipBehaviour CurrentTooltipBehaviour => _currentTooltipBehaviour;
    #endregion


    #region UnityEventMethods

    /// <summary>
    /// Initialise singleton
    /// </summary>
    private void Awake()
    {
        Initialise();
    }

    /// <summary>
    /// Initialise tooltip manager.
    /// </summary>
    public void Initialise()
    {
        if (!_hasInitialised)
        {
            // Initialise is public and guarded, so an earlier call sets Instance and the later
            // Awake call does nothing.
            Instance = this;

            // Get the reference to the required components
            _tooltipRect = _tooltipGameObject.GetComponent<RectTransform>();
            _tooltipCanvasGroup = _tooltipGameObject.GetComponent<CanvasGroup>();
            _canvasScaler = _canvas.GetComponent<CanvasScaler>();
            _canvasRT = _canvas.GetComponent<RectTransform>();
            _uiCamera = BaseGazeManager.Instance.UICamera;

            // Starts hidden and with the component disabled. SetTooltip enables it again.
            HideTooltip();

            _hasInitialised = true;
        }
    }
    /// <summary>
    /// Callback for every frame.
    /// </summary>
    private void Update()
    {
        // With the defaults, a tooltip set at t 10 shows after 10.1 and hides after 12.1.
        if (_timeToShowTooltip > 0f)
        {
            if (Time.time > _timeToShowTooltip)
            {
                ShowTooltip();
            }
        }

        if (_timeToHideTooltip > 0f)
        {
            if (Time.time > _timeToHideTooltip)
            {
                HideTooltip();
            }
        }

        _actualSize = _canvasRT.sizeDelta;
        // Screen Space - Overlay canvases need a null camera here.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(_canvasRT, Input.mousePosition, _canvasIsScreenSpaceCamera ? _uiCamera : null, out _mousePos);
        // Moves the origin from the canvas centre to its bottom-left corner. Example: on a
        // 1920x1080 canvas, a mouse at the centre gives local (0,0), which becomes (960,540).
        _mousePos += _canvasRT.sizeDelta / 2;

        // Resets the pivot and offset to top-left every frame, which just-fit mode relies on.
        SetAnchorCorner(AnchorCorner.TopLeft);

        if (_useJustFit)
        {
            // Overflow past the right edge including padding; positive means it would stick out.
            // Example: width 1920, mouse x 1800, gap 10, tooltip 300 wide, padding 50 gives 240,
            // so the tooltip shifts 240 left.
            float rightOffset = _mousePos.x + _distFromMouse + _tooltipRect.sizeDelta.x - _canvasRT.sizeDelta.x + _screenEdgePadding;
            // Negative means overflow below the bottom padding. Example: mouse y 100, gap 10,
            // height 200, padding 50 gives -160, so offset y becomes -10 + 160 = 150.
            float bottomOffset = _mousePos.y - _distFromMouse - _tooltipRect.sizeDelta.y - _screenEdgePadding;
            rightOffset = Mathf.Max(0, rightOffset);
            bottomOffset = Mathf.Min(0, bottomOffset);

            _mouseOffset = new Vector2(_distFromMouse, -_distFromMouse) + new Vector2(-rightOffset, -bottomOffset);
        }
        else
        {
            // Flip tests use no padding. _actualSize is the canvas size in its own units, as the
            // mouse position is.
            bool isRight = _mousePos.x + _distFromMouse + _tooltipRect.sizeDelta.x > _actualSize.x;
            bool isBottom = _mousePos.y - _distFromMouse - _tooltipRect.sizeDelta.y < 0f;

            if (isRight)
            {
                _anchorCorner = isBottom ? AnchorCorner.BottomRight : AnchorCorner.TopRight;
            }
            else
            {
                _anchorCorner = isBottom ? AnchorCorner.BottomLeft : AnchorCorner.TopLeft;
            }
            SetAnchorCorner(_anchorCorner);
        }
        SetTooltipPosition();
    }
    #endregion

    #region Public Methods

    public void SetNewTooltip(string name, string description = "")
    {
        // Clearing the owner stops a TooltipBehaviour's OnDisable from hiding a tooltip it did not
        // set.
        _currentTooltipBehaviour = null;
        SetTooltip(name, description);
    }

    public void SetNewTooltip(InteractionMenuSelectable selectable)
    {
        _currentTooltipBehaviour = null;
        SetTooltip(selectable.TooltipName, selectable.TooltipDescription);
    }

    public void SetNewTooltip(TooltipBehaviour tooltip)
    {
        _currentTooltipBehaviour = tooltip;
        SetTooltip(tooltip.Name, tooltip.Description);
    }

    public void SetNewTooltip(GraphicsSettingsTooltip tooltip)
    {
        _currentTooltipBehaviour = null;
        SetTooltip(tooltip.TooltipName, tooltip.TooltipDescription);
    }

    /// <summary>
    /// Set up the parameters of the tooltip.
    /// </summary>
    /// <param name="name">Title of the tooltip.</param>
    /// <param name="description">Main text of the tooltip.</param>
    private void SetTooltip(string name, string description = "")
    {
        _hasTooltip = true;

        _tooltipNameText.text = name;
        _tooltipDescriptionText.text = description;

        // Toggle the thext components as necessary.
        _tooltipNameText.gameObject.SetActive(!string.IsNullOrEmpty(name));
        // Empty or null strings hide their text object so the layout collapses around it.
        _tooltipDescriptionText.gameObject.SetActive(!string.IsNullOrEmpty(description));

        // Update the tooltip to resize the size of the gameobjects accordingly.
        Canvas.ForceUpdateCanvases();
        // Rebuilding now makes the tooltip's sizeDelta current before Update measures it for edge
        // placement.
        LayoutRebuilder.ForceRebuildLayoutImmediate(_tooltipRect);

        // Set up timers before showing tooltip.
        _timeToShowTooltip = Time.time + _showTooltipDelay;
        // Visible time counts from the show, so the hide deadline is the delay plus the duration.
        _timeToHideTooltip = Time.time + _showTooltipDelay + _showTooltipTime;

        // Read for every new tooltip, so a render mode change takes effect on the next hover.
        _canvasIsScreenSpaceCamera = _canvas.renderMode == RenderMode.ScreenSpaceCamera;

        // Bring the tooltip UI to the highest order.
        _canvas.sortingOrder = 100;

        // Set this script as enabled, so the update function will be run.
        this.enabled = true;
    }

    /// <summary>
    /// Show the tooltip window (i.e. set the alpha value to '1').
    /// </summary>
    void ShowTooltip()
    {
        _timeToShowTooltip = 0f;
        _tooltipCanvasGroup.alpha = 1f;
    }

    /// <summary>
    /// Hide the tooltip window (i.e. set the alpha value to '0').
    /// </summary>
    public void HideTooltip()
    {
        _hasTooltip = false;
        _currentTooltipBehaviour = null;

        // Set the alpha of the Tooltip's Canvas Group to 0, so it is not visible.
        if (_tooltipCanvasGroup != null)
        {
            _tooltipCanvasGroup.alpha = 0f;
        }

        // Reset the relevant time parameters.
        _timeToShowTooltip = 0f;
        _timeToHideTooltip = 0f;

        // Other components' OnDisable can reach this after the manager is destroyed. Unity's null
        // check skips touching it then.
        if(this != null)
        {
            // Stop the tooltip manager script, as we do not need to look at updating the tooltip on each update frame.
            this.enabled = false;
        }
    }

    private void SetTooltipPosition()
    {
        // Converts back from the bottom-left origin to centre-relative local space, then applies
        // the corner offset.
        _tooltipRect.localPosition = _mousePos + _mouseOffset - _canvasRT.sizeDelta / 2;
    }

    private void SetAnchorCorner(AnchorCorner newAnchorCorner)
    {
        switch (newAnchorCorner)
        {
            case AnchorCorner.TopLeft:
                _tooltipRect.pivot = new Vector2(0, 1);
                _mouseOffset = new Vector2(_distFromMouse, -_distFromMouse);
                break;
            case AnchorCorner.TopRight:
                _tooltipRect.pivot = Vector2.one;
                _mouseOffset = new Vector2(-_distFromMouse, -_distFromMouse);
                break;
            case AnchorCorner.BottomRight:
                _tooltipRect.pivot = new Vector2(1, 0);
                _mouseOffset = new Vector2(-_distFromMouse, _distFromMouse);
                break;
            case AnchorCorner.BottomLeft:
                _tooltipRect.pivot = Vector2.zero;
                _mouseOffset = new Vector2(_distFromMouse, _distFromMouse);
                break;
            default:
                _mouseOffset = Vector2.zero;
                break;
        }
        _anchorCorner = newAnchorCorner;
    }

    #endregion

    TooltipBehaviour _currentTooltipBehaviour;
}
