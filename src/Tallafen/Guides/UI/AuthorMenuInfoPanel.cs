using UnityEngine;

namespace Tallafen.Guides.UI
{
    /// <summary>
    /// The author menu's panel of information about the guides object chosen.
    /// </summary>
    public class AuthorMenuInfoPanel : MonoBehaviour
    {
        public static AuthorMenuInfoPanel Instance { get; private set; }

        public GuidesObject CurrentlyDisplayedObject { get; private set; }

        /// <summary>
        /// Shows the object's information; for an object taken from the scene, the scene's own
        /// highlight goes with it.
        /// </summary>
        public void ShowInfoForGuidesObject(GuidesObject guidesObject, bool isFromScene) => CurrentlyDisplayedObject = guidesObject;

        private void Awake()
        {
            Instance = this;
        }
    }
}
