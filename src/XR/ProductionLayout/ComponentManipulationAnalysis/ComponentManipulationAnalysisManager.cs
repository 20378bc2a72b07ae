using UnityEngine;

namespace XR.ProductionLayout.ComponentManipulationAnalysis
{
    /// <summary>
    /// The analysis of component manipulation: while it runs, only its targets can be grabbed.
    /// </summary>
    public class ComponentManipulationAnalysisManager : MonoBehaviour
    {
        public static ComponentManipulationAnalysisManager Instance { get; private set; }

        public bool InCMAMode { get; set; }

        private void Awake()
        {
            Instance = this;
        }
    }
}
