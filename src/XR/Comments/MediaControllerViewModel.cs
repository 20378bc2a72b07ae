/*
 * Completes the base media controller by writing each slider value straight to a serialized UI
 * slider.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace XR.Comments
{
    public abstract class MediaControllerViewModel : BaseMediaControllerViewModel
    {
        /// <summary>
        /// FormerlySerializedAs keeps references saved under the old field name.
        /// </summary>
        [FormerlySerializedAs("positionSlider")][SerializeField] private Slider _positionSlider = null;
        
        protected override void SetSlider(float value)
        {
            _positionSlider.value = value;
        }
    }
}
