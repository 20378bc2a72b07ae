namespace XR.External
{
    /// <summary>
    /// Which set of controls the interaction menu offers. A layout's mode goes by two names, alone
    /// and for a session's host.
    /// </summary>
    public enum InteractionMenuMode
    {
        NoInteraction,
        SingleUserVisualisation,
        SingleUserInspection,
        ProductionLayout,
        SingleUserLayouts = ProductionLayout,
        PanoramicImages,
        MultiUserHost,
        MultiUserHostProductionLayout,
        MultiUserHostLayouts = MultiUserHostProductionLayout,
        MultiUserClient,
        AssemblyAddModuleNavigation,
        AssemblyModuleSelected,
        AssemblyMovingComponent
    }
}
