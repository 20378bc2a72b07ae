using UnityEngine;
using Theorem.PathAnalysis;
using TMPro;
using XR.General;
using ILogData = Theorem.PathAnalysis.PathAnalysisManager.ILogData;

namespace XR.ProductionLayout
{
    /// <summary>
    /// Concrete question dialog type for this layout tool.
    /// </summary>
    public class QuestionDialogViewModel : BaseQuestionDialogViewModel
    {
    }
}
