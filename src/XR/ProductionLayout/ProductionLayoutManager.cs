using UnityEngine;

namespace XR.ProductionLayout
{
    /// <summary>
    /// Loads the production layout of a layout experience.
    /// </summary>
    public class ProductionLayoutManager : MonoBehaviour
    {
        public static ProductionLayoutManager Instance { get; private set; }

        public bool HasLayoutLoaded { get; private set; }

        private void Awake()
        {
            Instance = this;
        }
    }
}
