using System;
using UnityEngine;
using XR.External;
using XRServer;

namespace XR.MultiUserClient
{
    /// <summary>
    /// This user's shared actions and experience: active while the user presents; the experience
    /// the server has every model load is started by the session.
    /// </summary>
    public class NetworkedActionManager : MonoBehaviour, INetworkedActionManager
    {
        public bool IsActive { get; private set; }

        public void Initialise()
        {
            NetworkClientMain.Instance.ExperienceBehaviour = this;
        }

        public void SetActiveState(bool isActive) => IsActive = isActive;

        /// <summary>
        /// The session starts the experience with this manager; no experience has no id.
        /// </summary>
        public void StartExperience(EMainExperienceType tallafenType, string tallafenId, bool useLayoutHeightOffset)
        {
            Guid.TryParse(tallafenId, out Guid id);
            MultiUserManager.Instance.LoadExperience(this, tallafenType, id, useLayoutHeightOffset);
        }
    }
}
