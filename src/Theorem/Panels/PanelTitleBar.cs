using UnityEngine;

namespace Theorem.Panels
{
    /// <summary>
    /// A panel's title bar, with the button that turns its automatic placement on.
    /// </summary>
    public class PanelTitleBar : MonoBehaviour
    {
        [SerializeField] private GameObject _autoPositionButton;

        public void SetAutoPositionButtonActive(bool active) => _autoPositionButton.SetActive(active);
    }
}
