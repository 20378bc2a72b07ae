namespace XR.Measurement
{
    /// <summary>
    /// What a press does while measuring: start a new ruler, or drag the ruler end under the pointer.
    /// </summary>
    public enum MeasurementMode
    {
        CreateRuler,
        ModifyNode
    }
}
