using UnityEngine;

namespace XR.ProductionLayout
{
    /// <summary>
    /// The production layout being shown; present only in a layout experience.
    /// </summary>
    public class LayoutBehaviour : MonoBehaviour
    {
        public static LayoutBehaviour Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }
    }
}
