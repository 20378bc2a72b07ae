using System.Collections.Generic;
using UnityEngine;
using XR.External;

namespace TS_PMI
{
    /// <summary>
    /// The product manufacturing information (PMI) of the shown model, offered in its panels.
    /// </summary>
    public class BasePMIManager : MonoBehaviour
    {
        private readonly List<Experience> _pmi = new List<Experience>();

        public static BasePMIManager Instance { get; private set; }

        /// <summary>
        /// Takes a model's PMI; gives how many the model now has.
        /// </summary>
        public int ManageNewPMIExperience(int modelId, Transform modelRoot, CADFile file, List<Experience> pmi)
        {
            _pmi.AddRange(pmi);
            ApplicationManager.Instance.SetPMIAvailable(_pmi.Count > 0);
            return _pmi.Count;
        }

        public void ClearPMIPanels()
        {
            _pmi.Clear();
            ApplicationManager.Instance.SetPMIAvailable(false);
        }

        private void Awake()
        {
            Instance = this;
        }
    }
}
