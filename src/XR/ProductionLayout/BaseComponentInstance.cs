using System;
using UnityEngine;

namespace XR.ProductionLayout
{
    /// <summary>
    /// A model placed in a layout as a component, with the id of its model.
    /// </summary>
    public class BaseComponentInstance : MonoBehaviour
    {
        public Guid ModelId { get; set; }
    }
}
