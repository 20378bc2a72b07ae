using UnityEngine;

namespace XR.Comments
{
    /// <summary>
    /// The comments' settings: the size of the placed comments, which can be set while there are
    /// placed comments.
    /// </summary>
    public abstract class BaseCommentsSettingsPanel : MonoBehaviour
    {
        protected bool _hasInitialised;
        protected BaseCommentsManager _baseCommentsManager;

        /// <summary>
        /// The size slider's handler.
        /// </summary>
        public void SetPlacedCommentsScale(float scale) => _baseCommentsManager.PlacedCommentsScale = scale;

        protected virtual void Initialise()
        {
            _baseCommentsManager = BaseCommentsManager.Instance;
            _hasInitialised = true;
        }

        protected abstract void UpdateUIAvailability(bool isAvailable);

        private void OnEnable()
        {
            if (_hasInitialised)
            {
                UpdateUIAvailability(_baseCommentsManager.HasPlacedComments);
            }
        }
    }
}
