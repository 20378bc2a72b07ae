/*
 * Shows the spectate button as "View" or "Stop", with a matching icon, from the flag it is given.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace XR.Comments
{
    public class SpectateCommentButton : MonoBehaviour
    {
        [SerializeField]
        TextMeshProUGUI spectateCommentButtonText;
        [SerializeField]
        Image spectateCommentButtonImage;
        [SerializeField]
        Sprite startSpectateIcon;
        [SerializeField]
        Sprite stopSpectateIcon;

        [Header("Serialized for debug")]
        [SerializeField]
        bool _isSpectatingComment = false;

        public void SetIsSpectating(bool isSpectating)
        {
            // The flag is stored first, then the label and icon are redrawn from it.
            _isSpectatingComment = isSpectating;
            UpdateSpectatingCommentButton();
        }

        private void UpdateSpectatingCommentButton()
        {
            spectateCommentButtonText.text = _isSpectatingComment ? "Stop" : "View";
            spectateCommentButtonImage.sprite = _isSpectatingComment ? stopSpectateIcon : startSpectateIcon;
        }

    }
}
