using UnityEngine;
using UnityEngine.UI;

namespace XR.General
{
    /// <summary>
    /// A bar filled to a progress between 0 and 1.
    /// </summary>
    public class ProgressBarDisplay : MonoBehaviour
    {
        [SerializeField] private Image _fill;

        public void SetProgress(float progress) => _fill.fillAmount = progress;
    }
}
