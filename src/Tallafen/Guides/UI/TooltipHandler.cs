namespace Tallafen.Guides.UI
{
    /// <summary>
    /// The guides' way to the program's tooltip.
    /// </summary>
    public static class TooltipHandler
    {
        public static void HideTooltip() => TooltipManager.Instance.HideTooltip();
    }
}
