using UnityEngine;

namespace XR.ProductStructure
{
    /// <summary>
    /// The product structure panel: the tree of the shown model's components.
    /// </summary>
    public class BaseProductStructurePanel : MonoBehaviour
    {
        public static BaseProductStructurePanel Instance { get; private set; }

        /// <summary>
        /// Gives the components' outlines their default colour; the panel's rows, which hold the
        /// colours, come with the product structure.
        /// </summary>
        public virtual void ResetOutlineColours()
        {
        }

        protected virtual void Awake()
        {
            Instance = this;
        }
    }
}
