using UnityEngine;

namespace XR.ProductionLayout
{
    /// <summary>
    /// The tool panel: opened afresh with no tool in hand, and closed with the tool put away.
    /// </summary>
    public class ToolSelector : MonoBehaviour
    {
        public void ReInitializePanel()
        {
            ToolManager.Instance.ExitToolMode();
            gameObject.SetActive(true);
        }

        public void ClosePanel()
        {
            ToolManager.Instance.ExitToolMode();
            gameObject.SetActive(false);
        }
    }
}
