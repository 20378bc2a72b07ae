using UnityEngine;
using XR.ProductionLayout;

namespace Theorem.SwapComponent
{
    /// <summary>
    /// A model of a layout component that can be swapped for another: it knows its component and the
    /// component model that the swap stands in for.
    /// </summary>
    public class AlternativeComponentModel : MonoBehaviour
    {
        public AlternativeComponentModel OriginalComponentModel { get; set; }

        public ComponentInstance ComponentInstance { get; set; }
    }
}
