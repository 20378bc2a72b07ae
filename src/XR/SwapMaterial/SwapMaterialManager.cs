namespace XR.SwapMaterial
{
    /// <summary>
    /// The viewer's material panel.
    /// </summary>
    public class SwapMaterialManager : BaseSwapMaterialManager
    {
    }
}
