using UnityEngine;

namespace Tallafen.Guides.Utility
{
    /// <summary>
    /// The guides' settings: the size of their UI in VR, in millimetres a unit.
    /// </summary>
    public class GuidesSettings : MonoBehaviour
    {
        [SerializeField] private float _uiScale = 1f;

        public static GuidesSettings Instance { get; private set; }

        public float UIScale => _uiScale;

        private void Awake()
        {
            Instance = this;
        }
    }
}
