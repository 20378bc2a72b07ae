using UnityEngine;

namespace Theorem.BootFiles
{
    /// <summary>
    /// How the program was started: from a share link, which is told once opened, or not.
    /// </summary>
    public class BaseBootFilesManager : MonoBehaviour
    {
        public static BaseBootFilesManager Instance { get; private set; }

        public bool StartAsShareLink { get; private set; }

        public void OnShareLinkSuccessfullyOpened() => StartAsShareLink = false;

        private void Awake()
        {
            Instance = this;
        }
    }
}
