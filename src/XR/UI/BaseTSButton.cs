using UnityEngine.UI;

namespace XR.UI
{
    /// <summary>
    /// Base of the program's buttons.
    /// </summary>
    public abstract class BaseTSButton : Button
    {
    }
}
