using TMPro;
using UnityEngine;

namespace TheoremDesktop.InteractionSystem
{
    /// <summary>
    /// The desktop HUD: the crosshair shown while the mouse looks around, and the navigation mode
    /// hint text that it hands to the navigation.
    /// </summary>
    public class CrosshairBehaviour : MonoBehaviour
    {
        [SerializeField] private GameObject _crosshair;
        [SerializeField] private TextMeshProUGUI _navigationModeHintText;

        public static CrosshairBehaviour Instance { get; private set; }

        public void SetActiveState(bool isActive) => _crosshair.SetActive(isActive);

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            NavigationBehaviourDesktop.Instance.SetNavigationModeHintText(_navigationModeHintText);
        }
    }
}
