using UnityEngine;

namespace Theorem.PathAnalysis
{
    /// <summary>
    /// The path analysis: while it records, no unlock prompt opens.
    /// </summary>
    public class PathAnalysisManager : MonoBehaviour
    {
        public bool IsRecordingInProgress { get; set; }
    }
}
