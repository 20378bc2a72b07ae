namespace XR.Measurement
{
    /// <summary>
    /// The kind of ruler being made: from a point to the floor, a position marker, or between two
    /// points.
    /// </summary>
    public enum MeasurementType
    {
        Floor,
        Position,
        PointToPoint
    }
}
