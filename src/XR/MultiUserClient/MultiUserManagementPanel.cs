using UnityEngine;

namespace XR.MultiUserClient
{
    /// <summary>
    /// The panel of the session's management, shown while the session runs.
    /// </summary>
    public class MultiUserManagementPanel : MonoBehaviour
    {
        public void Initialise() => gameObject.SetActive(true);

        public void DestroyPanel() => Destroy(gameObject);
    }
}
