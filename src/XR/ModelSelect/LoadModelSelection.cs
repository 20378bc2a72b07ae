using UnityEngine;

namespace XR.ModelSelect
{
    /// <summary>
    /// The choice of a model to load.
    /// </summary>
    public class LoadModelSelection : MonoBehaviour
    {
    }
}
