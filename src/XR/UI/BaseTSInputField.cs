using UnityEngine;

namespace XR.UI
{
    /// <summary>
    /// Base of the program's text fields: text and interactable state that other scripts set.
    /// </summary>
    public abstract class BaseTSInputField : MonoBehaviour
    {
        public abstract string text { get; set; }

        public abstract bool interactable { get; set; }

        public abstract void SetTextWithoutNotify(string text);
    }
}
