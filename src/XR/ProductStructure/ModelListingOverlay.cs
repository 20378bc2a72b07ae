/*
 * ShowEntries rebuilds the rows under _rows. It clears the old rows, groups the assemblies by
 * their CAD file name in first-seen order, and adds one group button followed by the model buttons
 * for each file. Guide group nodes come last, and only when a guides data manager exists.
 * RemoveAllEntries destroys every row.
 */
using System.Collections.Generic;
using System.Linq;
using Tallafen.Guides;
using Tallafen.Guides.AssemblyGroups;
using UnityEngine;
using XR.Assembly;

namespace XR.ProductStructure
{
    /// <summary>
    /// The panel's list of the models shown: a group row for each model file ("BracketGroup"), then
    /// a row for each of its models ("Bracket", or "Bracket 3" for a layout's component 3), then a
    /// row for each of the guide's groups.
    /// </summary>
    public class ModelListingOverlay : MonoBehaviour
    {
        [SerializeField] private CanvasGroup _canvasGroup;
        [SerializeField] private Transform _rows;
        [SerializeField] private ProductStructurePanelModelGroupButton _groupButtonPrefab;
        [SerializeField] private ProductStructurePanelModelButton _modelButtonPrefab;
        [SerializeField] private ProductStructurePanelGroupNode _groupNodePrefab;

        public void SetVisibility(bool isVisible, bool isInteractable)
        {
            // Hiding deactivates the whole object, while interactable only changes the canvas
            // group.
            gameObject.SetActive(isVisible);
            _canvasGroup.interactable = isInteractable;
        }

        /// <summary>
        /// Lists the models, grouped by file.
        /// </summary>
        public void ShowEntries(BaseProductStructurePanel panel, IEnumerable<CADAssembly> assemblies)
        {
            RemoveAllEntries();
            // GroupBy keeps the order in which each file name first appears, so the rows follow
            // the order of the assemblies.
            foreach (IGrouping<string, CADAssembly> group in assemblies.GroupBy(assembly => assembly.CadFile.Name))
            {
                ProductStructurePanelModelGroupButton groupButton = Instantiate(_groupButtonPrefab, _rows);
                groupButton.name = group.Key + "Group";
                groupButton.UpdateButton(group.ToList());
                foreach (CADAssembly assembly in group)
                {
                    ProductStructurePanelModelButton modelButton = Instantiate(_modelButtonPrefab, _rows);
                    // Rows for layout components get the instance id after the file name, so that
                    // two copies of one file get different names.
                    modelButton.name = assembly.Component != null ? group.Key + " " + assembly.Component.InstanceId : group.Key;
                    modelButton.Initialise(panel, assembly);
                }
            }
            if (GuidesManager.Instance != null && GuidesManager.Instance.DataManager != null)
            {
                foreach (AssemblyNodeGroup nodeGroup in GuidesManager.Instance.DataManager.Groups)
                {
                    ProductStructurePanelGroupNode groupNode = Instantiate(_groupNodePrefab, _rows);
                    groupNode.name = nodeGroup.Name;
                    // An explicit class cast, so the call throws if panel is not a
                    // ProductStructurePanel.
                    groupNode.Show((ProductStructurePanel)panel, nodeGroup, groupNode.transform.GetSiblingIndex());
                }
            }
        }

        public void RemoveAllEntries()
        {
            // Unity's Destroy is deferred to the end of the frame, so the removed rows still sit
            // under _rows while ShowEntries adds the new ones in the same call.
            foreach (Transform row in _rows)
            {
                Destroy(row.gameObject);
            }
        }
    }
}
