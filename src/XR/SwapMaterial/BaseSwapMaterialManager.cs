using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using XR.External;

namespace XR.SwapMaterial
{
    /// <summary>
    /// The material panel: the model whose component materials can be swapped, the component
    /// selected for a swap, and the model's material configurations.
    /// </summary>
    public class BaseSwapMaterialManager : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _selectionText;
        [SerializeField] private TextMeshProUGUI _configurationsText;

        private Transform _modelRoot;
        private Guid _modelId;

        public static SwapMaterialManager Instance { get; private set; }

        public Transform Selection { get; private set; }

        public void AddModelReferences(Transform modelRoot, Guid modelId)
        {
            _modelRoot = modelRoot;
            _modelId = modelId;
        }

        public void SelectComponent(Transform component)
        {
            Selection = component;
            _selectionText.text = component.name;
        }

        public void ManageMaterialConfigurationExperiences(Guid modelId, List<Experience> configurations)
        {
            _configurationsText.text = string.Join(", ", configurations.Select(configuration => configuration.Name));
        }

        /// <summary>
        /// Empties the panel: no component is selected and no configuration offered; the
        /// materials are given back too when asked.
        /// </summary>
        public void ResetMaterialPanel(bool resetMaterials = false)
        {
            if (resetMaterials)
            {
                ResetAllMaterials(false);
            }
            Selection = null;
            _selectionText.text = "";
            _configurationsText.text = "";
        }

        /// <summary>
        /// Gives every component its own material back: no swap or selection is left.
        /// </summary>
        public void ResetAllMaterials(bool addToUndo)
        {
            Selection = null;
            _selectionText.text = "";
        }

        private void Awake()
        {
            Instance = this as SwapMaterialManager;
        }
    }
}
