namespace XR.Server
{
    /// <summary>
    /// What an assembly node stands for: a part of a model, or a node of the main layout model.
    /// </summary>
    public enum AssemblyNodeType
    {
        Part,
        Layout
    }
}
