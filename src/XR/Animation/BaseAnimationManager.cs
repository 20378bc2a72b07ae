using System.Collections.Generic;
using UnityEngine;
using XR.External;

namespace XR.Animation
{
    /// <summary>
    /// The animations of the shown model, offered in the animation panels while it is shown.
    /// </summary>
    public class BaseAnimationManager : MonoBehaviour
    {
        private readonly List<Experience> _animations = new List<Experience>();

        public static BaseAnimationManager Instance { get; private set; }

        public void SetActiveState(bool isActive) => enabled = isActive;

        /// <summary>
        /// Takes a model's animations; gives how many the model now has.
        /// </summary>
        public int ManageNewAnimationExperience(int modelId, Transform modelRoot, CADFile file, List<Experience> animations)
        {
            _animations.AddRange(animations);
            ApplicationManager.Instance.SetAnimationAvailable(_animations.Count > 0);
            return _animations.Count;
        }

        public void ClearAnimationPanels()
        {
            _animations.Clear();
            ApplicationManager.Instance.SetAnimationAvailable(false);
        }

        private void Awake()
        {
            Instance = this;
        }
    }
}
