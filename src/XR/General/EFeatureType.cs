/*
 * Lists feature kinds. Since no values are given, ProductBuild is 0 and each later member adds 1,
 * so Unsupported is 7.
 */
namespace XR.General
{
    /// <summary>
    /// The licensed features.
    /// </summary>
    public enum EFeatureType
    {
        ProductBuild,
        ProductionLayout,
        Visualization,
        GuidesOperator,
        GuidesAuthor,
        Comments,
        DesignReview,
        Unsupported
    }
}
