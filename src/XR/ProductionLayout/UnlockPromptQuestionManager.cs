/*
 * Concrete unlock prompt type, stored as the static Instance by the base class's Awake.
 */
using UnityEngine;
using XR.General;
using Theorem.PathAnalysis;
using TMPro;
using UnityEngine.UI;

namespace XR.ProductionLayout
{
    public class UnlockPromptQuestionManager : BaseUnlockPromptQuestionManager
    {
    }
}
