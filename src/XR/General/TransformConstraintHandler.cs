namespace XR.General
{
    /// <summary>
    /// Names the axes that transform constraints are set about.
    /// </summary>
    public static class TransformConstraintHandler
    {
        public enum Axis
        {
            X,
            Y,
            Z
        }
    }
}
