namespace XR.General
{
    /// <summary>
    /// Which set of controls the interaction menu offers.
    /// </summary>
    public enum InteractionMenuMode
    {
        NoInteraction,
        SingleUserVisualisation,
        SingleUserInspection,
        ProductionLayout,
        PanoramicImages
    }
}
