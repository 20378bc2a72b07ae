/*
 * Shared unit choice read by RulerDisplayManager when formatting distance labels.
 */
namespace XR.Measurement
{
    public static class MeasurementConfiguration
    {
        public static MeasurementUnitType DimensionUnits { get; set; }
    }
}
