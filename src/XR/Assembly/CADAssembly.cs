using XR.External;
using XR.ProductionLayout;

namespace XR.Assembly
{
    /// <summary>
    /// A model shown: its file, its tree of nodes, and, in a layout, its component (none for the
    /// scenery).
    /// </summary>
    public class CADAssembly
    {
        public CADAssembly(CADFile cadFile, CADNode topNode, ComponentInstance component)
        {
            CadFile = cadFile;
            TopNode = topNode;
            Component = component;
        }

        public CADFile CadFile { get; }

        public CADNode TopNode { get; }

        public ComponentInstance Component { get; }

        public bool IsScenery => Component == null;
    }
}
