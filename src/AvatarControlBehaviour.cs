using UnityEngine;

using Theorem.InteractionMenu;
using XR.MultiUserClient;

/// <summary>
/// A control behaviour that is spawned in the udnerlying settings panel
/// and controls the driving of stimulating world space UI elements (e.g. grab visualisations) for the avatar
/// </summary>
public class AvatarControlBehaviour : MonoBehaviour
{
    /// <summary>
    /// The menu toggle bound to avatar visibility. It is kept in step with the stored setting
    /// without raising its change event.
    /// </summary>
    [SerializeField] private InteractionMenuToggle _avatarToggle;

    /// <summary>
    /// Toggle the avatars' or remote user visuals (can be changed dependant upon application state, e.g. in an event this can be toggled)
    /// </summary>
    /// <param name="showAvatars"></param>
    public void ShowAvatars(bool showAvatars)
    {
        // Stores the setting before applying it, so that OnEnable restores the same state the next
        // time the panel opens.
        ApplicationManager.Instance.SetIsShowingAvatars(showAvatars);
        SetAvatarState(showAvatars);
    }

    /// <summary>
    /// Loops through all the connected players and sets visual state as required
    /// </summary>
    /// <param name="isShowing"></param>
    private void SetAvatarState(bool isShowing)
    {
        // With no connections manager the setting is still stored, but nothing is shown or hidden
        // until a later call.
        MultiUserConnectionsManager connectionsManager = MultiUserConnectionsManager.Instance;
        if (connectionsManager != null)
        {
            foreach (ClientNetworkBehaviour client in connectionsManager.GetCurrentConnections().Values)
            {
                // The local player is skipped, so only remote users' avatars are affected. Null
                // entries in the connections map are ignored.
                if (client != null && !client.IsLocalPlayer)
                {
                    client.RemoteUser.SetAvatarState(isShowing);
                }
            }
        }
    }

    private void OnEnable()
    {
        // If the settings are loaded after the menu has already opened, update the avatar visualisation.
        bool showAvatars = ApplicationManager.Instance.IsShowingAvatars;
        // Setting the toggle without notifying keeps it from calling ShowAvatars again and writing
        // the same value back.
        if (_avatarToggle.LinkedToggle.isOn != showAvatars)
        {
            _avatarToggle.LinkedToggle.SetIsOnWithoutNotify(showAvatars);
        }
        // Re-applies the setting every time the panel opens, covering remote users that connected
        // while it was closed.
        SetAvatarState(showAvatars);
    }

    private void Start()
    {
        // Marks the toggle to ignore reset requests, so a menu-wide reset does not overwrite the
        // stored avatar setting.
        _avatarToggle.SetCanIgnoreResetRequests(true);
    }
}
