namespace XR.Measurement
{
    /// <summary>
    /// The units that ruler labels give distances in.
    /// </summary>
    public enum MeasurementUnitType
    {
        Millimeters,
        Inches,
        Meters
    }
}
