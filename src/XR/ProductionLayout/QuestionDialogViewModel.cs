/*
 * Declares the question dialog view model type, adding no members to its base class.
 */
using UnityEngine;
using Theorem.PathAnalysis;
using TMPro;
using XR.General;

namespace XR.ProductionLayout
{
    public class QuestionDialogViewModel : BaseQuestionDialogViewModel
    {
    }
}
