using UnityEngine;

namespace XR.ProductStructure
{
    /// <summary>
    /// Scrolls a row's name when it is wider than the room it has.
    /// </summary>
    public class TextScroller : MonoBehaviour
    {
        public float MinSizeToScroll { get; private set; }

        public void SetMinSizeToScroll(float minSize) => MinSizeToScroll = minSize;
    }
}
