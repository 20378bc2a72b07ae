using XR.External;

namespace XR.ProductionLayout
{
    /// <summary>
    /// A model placed in a layout as scenery, with the file it came from: the main layout model is
    /// one, with the shown model's file.
    /// </summary>
    public class SceneryAssembly : LayoutModelInstance
    {
        public void Initialise(CADFile file) => CadFile = file;
    }
}
