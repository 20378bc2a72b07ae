using UnityEngine;
using XR.External;

namespace XR.ProductionLayout
{
    /// <summary>
    /// A model placed in a layout as scenery, with the file it came from.
    /// </summary>
    public class SceneryAssembly : MonoBehaviour
    {
        public CADFile CadFile { get; set; }
    }
}
