using UnityEngine;

namespace XR.General
{
    /// <summary>
    /// The outline drawn around a highlighted component, in its own colour or else the default
    /// highlight colour.
    /// </summary>
    public class OutlineEffect : MonoBehaviour
    {
        public Color? CustomColour { get; set; }

        public Color OutlineColour => CustomColour ?? ApplicationManager.Instance.DefaultHighlightColour;

        /// <summary>
        /// The outline of an object, added (not shown) if it has none.
        /// </summary>
        public static OutlineEffect Ensure(GameObject target)
        {
            OutlineEffect effect = target.GetComponent<OutlineEffect>();
            if (effect == null)
            {
                effect = target.AddComponent<OutlineEffect>();
                effect.enabled = false;
                ActiveOutlineEffects.Add(effect);
            }
            return effect;
        }
    }
}
