using UnityEngine;

namespace XR.Measurement
{
    /// <summary>
    /// The line of a ruler between its two end nodes; its handles are draggable UI.
    /// </summary>
    public class RulerLine : MonoBehaviour
    {
    }
}
