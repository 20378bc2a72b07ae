namespace XR.Measurement
{
    /// <summary>
    /// Unit conversions: millimetres and inches to metres.
    /// </summary>
    public static class GeneralConstants
    {
        public const float MM2M = 0.001f;
        public const float INCH2M = 0.0254f;
    }
}
