using UnityEngine;

namespace XR.ProductionLayout
{
    /// <summary>
    /// The production layout being shown; present only in a layout experience.
    /// </summary>
    public class LayoutBehaviour : MonoBehaviour
    {
        [SerializeField] private bool _isTableTop;

        public static LayoutBehaviour Instance { get; private set; }

        /// <summary>
        /// A layout shown at table-top scale, where only the models can be measured.
        /// </summary>
        public bool IsTableTop => _isTableTop;

        private void Awake()
        {
            Instance = this;
        }
    }
}
