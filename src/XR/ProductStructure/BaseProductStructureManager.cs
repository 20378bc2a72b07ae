using System;
using UnityEngine;
using XR.Assembly;

namespace XR.ProductStructure
{
    /// <summary>
    /// Sends the product structure's changes on to the session: the session's behaviour listens
    /// for them; outside a session nothing does.
    /// </summary>
    public class BaseProductStructureManager : MonoBehaviour
    {
        public static BaseProductStructureManager Instance { get; private set; }

        /// <summary>
        /// Told of an outline colour set on a node, or of the default colour (no node).
        /// </summary>
        public event Action<CADNode, Color> OutlineColourChanged;

        public void NetworkOutlineColourChange(CADNode node, Color colour) => OutlineColourChanged?.Invoke(node, colour);

        private void Awake()
        {
            Instance = this;
        }
    }
}
