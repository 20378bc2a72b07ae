using UnityEngine;

namespace Theorem.InteractionMenu
{
    /// <summary>
    /// Base of the elements that show a tooltip when the pointer is on them.
    /// </summary>
    public abstract class BaseTooltipBehaviour : MonoBehaviour
    {
        public abstract string Description { get; set; }
    }
}
