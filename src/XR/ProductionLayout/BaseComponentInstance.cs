using System;
using UnityEngine;
using XR.CADModel;

namespace XR.ProductionLayout
{
    /// <summary>
    /// A model placed in a layout as a component, with the id of its model.
    /// </summary>
    public class BaseComponentInstance : MonoBehaviour
    {
        public Guid ModelId { get; set; }

        public MeshNodeViewModel MeshNodeVM { get; set; }
    }
}
