using UnityEngine;

namespace XR.ProductionLayout
{
    /// <summary>
    /// Base of the layout's library of components.
    /// </summary>
    public class BaseLibraryManager : MonoBehaviour
    {
    }
}
