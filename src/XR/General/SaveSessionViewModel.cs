using UnityEngine;

namespace XR.General
{
    /// <summary>
    /// Asks whether to save the session before leaving it: Yes saves, No leaves unsaved.
    /// </summary>
    public class SaveSessionViewModel : MonoBehaviour
    {
        [SerializeField] private GameObject _panel;

        public bool HasAnswer { get; private set; }

        public bool IsSaved { get; private set; }

        public void Show()
        {
            HasAnswer = false;
            _panel.SetActive(true);
        }

        public void Yes() => Answer(true);

        public void No() => Answer(false);

        private void Answer(bool isSaved)
        {
            IsSaved = isSaved;
            HasAnswer = true;
            _panel.SetActive(false);
        }
    }
}
