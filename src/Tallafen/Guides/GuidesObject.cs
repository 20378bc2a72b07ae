namespace Tallafen.Guides
{
    /// <summary>
    /// Something a guide is about: a component, an assembly node, a group of nodes or the assembly.
    /// </summary>
    public class GuidesObject
    {
    }
}
