using System.Collections.Generic;
using UnityEngine;
using XR.ProductStructure;
using XR.Server;

namespace XR.Assembly
{
    /// <summary>
    /// A node of a model's tree: the object it stands for, its neighbours, and the panel row that
    /// shows it.
    /// </summary>
    public class CADNode
    {
        public GameObject Node { get; private set; }
        public string Name => Node.name;
        public AssemblyNodeType Type { get; private set; }
        public CADAssembly Assembly { get; private set; }
        public CADNode Parent { get; private set; }
        public CADNode[] Children { get; private set; }
        public CADNode NextSibling { get; private set; }
        public CADNode PreviousSibling { get; private set; }
        public bool IsHighlighted { get; set; }
        public BaseProductStructurePanelNode PanelNode { get; set; }

        /// <summary>
        /// The tree of a model: a node for the top and for each part under it (its MESH_ objects
        /// are the part's own).
        /// </summary>
        public static CADAssembly BuildAssembly(Transform top, External.CADFile cadFile, ProductionLayout.ComponentInstance component, AssemblyNodeType type)
        {
            CADNode topNode = new CADNode { Node = top.gameObject, Type = type };
            CADAssembly assembly = new CADAssembly(cadFile, topNode, component);
            topNode.AddChildren(assembly);
            return assembly;
        }

        /// <summary>
        /// This node and every node under it, the tree in order.
        /// </summary>
        public IEnumerable<CADNode> Descendants()
        {
            yield return this;
            foreach (CADNode child in Children)
            {
                foreach (CADNode node in child.Descendants())
                {
                    yield return node;
                }
            }
        }

        private void AddChildren(CADAssembly assembly)
        {
            Assembly = assembly;
            List<CADNode> children = new List<CADNode>();
            foreach (Transform child in Node.transform)
            {
                if (child.GetComponent<CADModel.MeshNodeViewModel>() != null)
                {
                    CADNode node = new CADNode { Node = child.gameObject, Type = Type, Parent = this };
                    node.AddChildren(assembly);
                    children.Add(node);
                }
            }
            Children = children.ToArray();
            for (int i = 0; i < Children.Length; i++)
            {
                Children[i].PreviousSibling = i > 0 ? Children[i - 1] : null;
                Children[i].NextSibling = i < Children.Length - 1 ? Children[i + 1] : null;
            }
        }
    }
}
