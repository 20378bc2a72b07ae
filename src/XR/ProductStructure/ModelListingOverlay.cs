using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using XR.Assembly;

namespace XR.ProductStructure
{
    /// <summary>
    /// The panel's list of the models shown: a group row for each model file ("BracketGroup"), then
    /// a row for each of its models ("Bracket", or "Bracket 3" for a layout's component 3).
    /// </summary>
    public class ModelListingOverlay : MonoBehaviour
    {
        [SerializeField] private CanvasGroup _canvasGroup;
        [SerializeField] private Transform _rows;
        [SerializeField] private ProductStructurePanelModelGroupButton _groupButtonPrefab;
        [SerializeField] private ProductStructurePanelModelButton _modelButtonPrefab;

        public void SetVisibility(bool isVisible, bool isInteractable)
        {
            gameObject.SetActive(isVisible);
            _canvasGroup.interactable = isInteractable;
        }

        /// <summary>
        /// Lists the models, grouped by file.
        /// </summary>
        public void ShowEntries(BaseProductStructurePanel panel, IEnumerable<CADAssembly> assemblies)
        {
            RemoveAllEntries();
            foreach (IGrouping<string, CADAssembly> group in assemblies.GroupBy(assembly => assembly.CadFile.Name))
            {
                ProductStructurePanelModelGroupButton groupButton = Instantiate(_groupButtonPrefab, _rows);
                groupButton.name = group.Key + "Group";
                groupButton.UpdateButton(group.ToList());
                foreach (CADAssembly assembly in group)
                {
                    ProductStructurePanelModelButton modelButton = Instantiate(_modelButtonPrefab, _rows);
                    modelButton.name = assembly.Component != null ? group.Key + " " + assembly.Component.InstanceId : group.Key;
                    modelButton.Initialise(panel, assembly);
                }
            }
        }

        public void RemoveAllEntries()
        {
            foreach (Transform row in _rows)
            {
                Destroy(row.gameObject);
            }
        }
    }
}
