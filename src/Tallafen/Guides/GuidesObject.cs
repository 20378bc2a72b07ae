using System.Xml.Serialization;
using Tallafen.Guides.ViewModels;
using UnityEngine;
using XR.Assembly;
using XR.ProductionLayout;

namespace Tallafen.Guides
{
    /// <summary>
    /// Something a guide is about: a component, an assembly node, a group of nodes, the assembly,
    /// or a shape the author placed.
    /// </summary>
    public class GuidesObject : IConstrainable
    {
        protected GuidesObject()
        {
        }

        public GuidesObject(GuideObjectType objectType, Transform activeTransform, CADNode node, ComponentInstance compInstance)
        {
            ObjectType = objectType;
            Name = activeTransform.name;
            ActiveTransform = activeTransform;
            Node = node;
            CompInstance = compInstance;
        }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlIgnore]
        public GuideObjectType ObjectType { get; protected set; }

        /// <summary>
        /// The object in the scene that the guide moves and shows.
        /// </summary>
        [XmlIgnore]
        public Transform ActiveTransform { get; protected set; }

        /// <summary>
        /// Its node in the tree of its model (none for a group or a shape).
        /// </summary>
        [XmlIgnore]
        public CADNode Node { get; }

        /// <summary>
        /// The layout's instance of it, which keeps its transform constraints.
        /// </summary>
        [XmlIgnore]
        public ComponentInstance CompInstance { get; }

        public bool IsGhostParent => this is GhostParent;

        public GhostParent AsGhostParent => this as GhostParent;

        public bool IsShape => this is GuidesShape;

        public GuidesShape AsShape => this as GuidesShape;
    }
}
