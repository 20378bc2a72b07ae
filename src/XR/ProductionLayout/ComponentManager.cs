namespace XR.ProductionLayout
{
    /// <summary>
    /// The layout's components in this program.
    /// </summary>
    public class ComponentManager : BaseComponentManagerBase
    {
    }
}
