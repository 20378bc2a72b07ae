using UnityEngine;
using XR.Assembly;

namespace XR.ProductStructure
{
    /// <summary>
    /// The panel's tree of a model's nodes: a row a node, those under a collapsed node hidden.
    /// </summary>
    public class ProductStructureOverlay : MonoBehaviour
    {
        [SerializeField] private Transform _rows;
        [SerializeField] private ProductStructurePanelNode _nodePrefab;

        public void SetVisibility(bool isVisible) => gameObject.SetActive(isVisible);

        public void ShowAssembly(BaseProductStructurePanel panel, CADAssembly assembly)
        {
            Clear();
            foreach (CADNode node in assembly.TopNode.Descendants())
            {
                ProductStructurePanelNode row = Instantiate(_nodePrefab, _rows);
                row.name = node.Name;
                row.Initialise(panel, node);
            }
            RefreshRows();
        }

        /// <summary>
        /// Shows the rows whose nodes are all under expanded nodes.
        /// </summary>
        public void RefreshRows()
        {
            foreach (BaseProductStructurePanelNode row in _rows.GetComponentsInChildren<BaseProductStructurePanelNode>(true))
            {
                bool isShown = true;
                for (CADNode parent = row.PairedNode.Parent; parent != null; parent = parent.Parent)
                {
                    isShown &= parent.PanelNode.IsExpanded;
                }
                row.gameObject.SetActive(isShown);
            }
        }

        public void Clear()
        {
            foreach (Transform row in _rows)
            {
                Destroy(row.gameObject);
            }
        }
    }
}
