/*
 * Maps to the XML root element layout, adding a teleport entry and one more component element.
 */
using UnityEngine;
using System.Xml.Serialization;
using XR.General;

namespace XR.ProductionLayout
{
    [XmlRoot("layout")]
    public class Layout : BaseLayout
    {
        public LayoutTeleport teleport;

        [XmlElement("CintooComponent")]
        public LayoutCintooComponent CintooComponent;
    }
}
