namespace XR.General
{
    /// <summary>
    /// The manager of the pointer's tooltip.
    /// </summary>
    public interface ITooltipManager
    {
    }
}
