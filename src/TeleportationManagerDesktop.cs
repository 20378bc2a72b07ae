using UnityEngine;

/// <summary>
/// Desktop teleport controller. A ray hit on an upward-facing surface becomes the destination, and
/// scrolling adjusts the head height to be kept above that point.
/// </summary>
public class TeleportationManagerDesktop : MonoBehaviour
{
    [SerializeField] NavigationBehaviourDesktop _navigationBehaviour;
    [SerializeField] GameObject _teleportMarker;
    [Header("Height Indicator")]
    [SerializeField] private Transform _headEndPositionIndicator;
    [SerializeField] private LineRenderer _headEndPositionLineRenderer;

    private Transform _player;

    private float _headIndicatorSize;
    private bool _showingHeadIndicatorPosition;

    private float _minY;
    private float _maxY;

    /// <summary>
    /// Lets BeginTeleport and EndTeleport run their bodies once per aim, however often they are
    /// called.
    /// </summary>
    private bool _teleportBegun = false;

    private Vector3 _teleportEndLocation = Vector3.zero;
    /// <summary>
    /// _currentHeight is the head height the player has now. _currentTargetHeight is the height
    /// above the marker they will arrive at. Their difference is the vertical shift applied on
    /// teleport.
    /// </summary>
    private float _currentHeight = 1.7f;
    private float _currentTargetHeight = 1.7f;
    private bool _validTeleport = false;


    /// <summary>
    /// Resets the current height of the player's head and updates the head indicator.
    /// </summary>
    public void ResetTeleport()
    {
        _currentHeight = ApplicationManager.Instance.PlayerHeight;
        _currentTargetHeight = _currentHeight;
        UpdateHeadIndicator();
    }

    /// <summary>
    /// Begins the teleportation process.
    /// </summary>
    public void BeginTeleport()
    {
        if (!_teleportBegun)
        {
            _validTeleport = false;
            _teleportMarker.SetActive(false);
            _teleportBegun = true;
        }
    }

    /// <summary>
    /// Ends the teleportation process.
    /// </summary>
    public void EndTeleport()
    {
        if (_teleportBegun)
        {
            _teleportMarker.SetActive(false);
            _teleportBegun = false;

            _headEndPositionIndicator.gameObject.SetActive(false);
            _showingHeadIndicatorPosition = false;
        }
    }

    /// <summary>
    /// Updates the teleportation process based on the raycasting and scroll values.
    /// </summary>
    public void UpdateTeleport(RaycastHit raycastHit, float scrollValue)
    {
        // Runs every frame while aiming. Because of the guard, the previous result is cleared only
        // on the first frame.
        BeginTeleport();

        _validTeleport = CheckValidTeleportLocation(raycastHit);
        if (_validTeleport)
        {
            _teleportEndLocation = raycastHit.point;
            _teleportMarker.transform.position = _teleportEndLocation;

            // Height changes only while the ray is on a valid floor, so scrolling over an invalid
            // surface is ignored.
            UpdateHeight(scrollValue);
        }

        // Toggle points game object
        _teleportMarker.SetActive(_validTeleport);
    }

    /// <summary>
    /// Performs the teleportation and resets the player's position.
    /// </summary>
    public void PerformTeleport()
    {
        if (_validTeleport)
        {
            // Adds the target-minus-current head difference to the floor point. Example: floor hit
            // at y 2, current 1.7, target 2.0 gives a position at y 2.3.
            _navigationBehaviour.SetPlayerPosition(_teleportEndLocation + new Vector3(0, _currentTargetHeight - _currentHeight, 0));
        }
    }

    /// <summary>
    /// Updates the height of the player's head and the head indicator.
    /// </summary>
    /// <param name="scrollValue">The value to increment the head's height by</param>
    private void UpdateHeight(float scrollValue)
    {
        // Scroll is scaled by frame time, so the scroll value acts as a rate per second.
        float increment = scrollValue * Time.deltaTime;
        _currentTargetHeight += increment;

        UpdateHeadIndicator();
    }

    /// <summary>
    /// Updates the head indicator gameobject based on the current and target head heights.
    /// </summary>
    private void UpdateHeadIndicator()
    {
        // Toggle head indicator gameobject's visibility if the target head height is different to the current head height
        if (!_showingHeadIndicatorPosition)
        {
            // The indicator appears once the target differs from the current height by 2 cm or
            // more. It stays shown until EndTeleport, even if the target returns to the current
            // height.
            if (Mathf.Abs(_currentTargetHeight - _currentHeight) >= 0.02f)
            {
                if (!_headEndPositionIndicator.gameObject.activeInHierarchy)
                {
                    _headEndPositionIndicator.gameObject.SetActive(true);
                }
                _showingHeadIndicatorPosition = true;
            }
        }


        // Clamps in world space. The marker's y is added to get an absolute height, clamped to the
        // navigation bounds, then removed again. Example: marker y 1, bounds 0 to 2.5, target 1.7
        // gives 2.7, clamped to 2.5, so the target becomes 1.5.
        _currentTargetHeight = LimitHeight(_currentTargetHeight + _teleportMarker.transform.position.y);
        _currentTargetHeight -= _teleportMarker.transform.position.y;

        // Set head indicator gameobject's position above the teleportation point to reflect the player's head target position
        _headEndPositionIndicator.localPosition = new Vector3(0, _currentTargetHeight, 0);

        // Set head indicator gameobject's line renderer to point to the player's head target position
        _headEndPositionLineRenderer.SetPosition(0, _teleportMarker.transform.position);

        Vector3 lineEndPosition;
        // If the head sphere would overlap the marker, the line collapses to zero length.
        // Otherwise it stops at the sphere's near edge, half its scale from the centre.
        if (Mathf.Abs(_currentTargetHeight) <= _headIndicatorSize)
        {
            lineEndPosition = _teleportMarker.transform.position;
        }
        else if (_currentTargetHeight < 0f)
        {
            // A negative target puts the indicator below the marker, so the line ends at the
            // sphere's top edge.
            lineEndPosition = _headEndPositionIndicator.position + new Vector3(0f, _headIndicatorSize, 0f);
        }
        else
        {
            lineEndPosition = _headEndPositionIndicator.position - new Vector3(0f, _headIndicatorSize, 0f);
        }

        _headEndPositionLineRenderer.SetPosition(1, lineEndPosition);
    }

    /// <summary>
    /// Checks if the raycast's hit point is a valid teleportation location.
    /// </summary>
    private bool CheckValidTeleportLocation(RaycastHit hit)
    {
        // A hit with no transform means the ray struck nothing.
        if (hit.transform == null) { return false; }

        bool isCintoo = hit.transform.CompareTag("Cintoo");

        // Do not allow teleports onto surfaces not facing the direction of the player
        bool normalSimilar = Vector3.Dot(hit.normal, Vector3.up) > 0.9f;

        // Only surfaces whose normal is within about 26 degrees of straight up (dot above 0.9) are
        // accepted, so walls and ceilings are rejected.
        return normalSimilar;
    }

    /// <summary>
    /// Handles updates to the navigation bounds.
    /// </summary>
    private void OnNavigationBoundsChanged(Bounds navigationBounds)
    {
        _minY = navigationBounds.min.y;
        _maxY = navigationBounds.max.y;
    }

    /// <summary>
    /// Clamps the maximum height that the target height can be.
    /// </summary>
    private float LimitHeight(float targetHeight)
    {
        // If no navigation behaviour is assigned, both limits stay 0 and every target clamps to
        // world y 0.
        return Mathf.Clamp(targetHeight, _minY, _maxY);
    }

    private void Awake()
    {
        if (_navigationBehaviour != null)
        {
            // Register to get navigation bounds changes and provide initial values
            _navigationBehaviour.NavigationBoundsChanged += OnNavigationBoundsChanged;
            // Called once directly so the limits are set before any bounds change event arrives.
            OnNavigationBoundsChanged(_navigationBehaviour.MovementBounds);
        }

        _player = TheoremDesktop.InteractionSystem.Player.Instance.transform;

        // Calculate head indicator radius
        _headIndicatorSize = _headEndPositionIndicator.localScale.y / 2f;
    }
}
