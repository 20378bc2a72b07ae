using UnityEngine;

namespace XR.ProductionLayout.ComponentManipulationAnalysis
{
    /// <summary>
    /// A target of the component manipulation analysis, which may or may not be grabbed.
    /// </summary>
    public class AnalysisTargetComponent : MonoBehaviour
    {
        [SerializeField] private bool _canBeGrabbed = true;

        public bool CanBeGrabbed => _canBeGrabbed;
    }
}
