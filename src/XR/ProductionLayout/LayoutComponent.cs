using System;
using System.Xml.Serialization;
using UnityEngine;

namespace XR.ProductionLayout
{
    /// <summary>
    /// A component of a layout file: the model placed, its instance id, where it stands (a position
    /// and a turn in degrees), whether it can be moved, and its group (-1 for none).
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(LayoutComponentPoseable))]
    public class LayoutComponent
    {
        public int InstanceId { get; set; }
        public Guid ModelId { get; set; }
        public Vector3 Position { get; set; }
        public Vector3 Rotation { get; set; }
        public ComponentType Type { get; set; }
        public int Group { get; set; } = -1;
    }
}
