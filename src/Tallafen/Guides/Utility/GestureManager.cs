using UnityEngine;

namespace Tallafen.Guides.Utility
{
    /// <summary>
    /// The guides' view of the VR rig's hands: the hand that holds the handheld menu.
    /// </summary>
    public class GestureManager : MonoBehaviour
    {
        [SerializeField] private Transform _menuHand;

        public static GestureManager Instance { get; private set; }

        public Transform MenuHand => _menuHand;

        private void Awake()
        {
            Instance = this;
        }
    }
}
