namespace Tallafen.Guides
{
    /// <summary>
    /// What a guides object stands for.
    /// </summary>
    public enum GuideObjectType
    {
        Component,
        AssemblyNode,
        AssemblyNodeGroup,
        Assembly,
        Shape
    }
}
