using UnityEngine;

namespace XR.Comments
{
    /// <summary>
    /// Base of a media player's controls: the slider shows the playback position.
    /// </summary>
    public abstract class BaseMediaControllerViewModel : MonoBehaviour
    {
        protected abstract void SetSlider(float value);
    }
}
