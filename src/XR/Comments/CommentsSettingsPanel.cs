/*
 * Desktop comment settings panel that shows or hides itself, sets up on first show, and dims its
 * toggles and size slider when they are unavailable.
 */
using UnityEngine;
using UnityEngine.UI;

namespace XR.Comments
{
    public class CommentsSettingsPanel : BaseCommentsSettingsPanel
    {
        [Header("Desktop Settings")]
        [SerializeField]
        private CanvasGroup _showTogglesCanvasGroup;
        [SerializeField]
        private CanvasGroup _sliderCanvasGroup;
        [SerializeField]
        private Slider _placedCommentsSizeSlider;

        public void SetPanelIsShowing(bool enabled)
        {
            // Initialise is guarded, so only the first show sets the slider from the manager's
            // placed-comments scale.
            Initialise();

            gameObject.SetActive(enabled);
        }

        public void OnBackButtonPressed()
        {
            SetPanelIsShowing(false);
        }

        protected override void UpdateUIAvailability(bool isAvailable)
        {
            _showTogglesCanvasGroup.interactable = isAvailable;
            // Unavailable controls stay visible at 30% opacity and cannot be used.
            _showTogglesCanvasGroup.alpha = isAvailable ? 1f : 0.3f;

            _sliderCanvasGroup.interactable = isAvailable;
            _sliderCanvasGroup.alpha = isAvailable ? 1f : 0.3f;
        }

        protected override void Initialise()
        {
            if (!_hasInitialised)
            {
                base.Initialise();

                _placedCommentsSizeSlider.value = _baseCommentsManager.PlacedCommentsScale;
            }
        }
    }
}
