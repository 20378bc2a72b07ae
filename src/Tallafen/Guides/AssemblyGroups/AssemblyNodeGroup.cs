namespace Tallafen.Guides.AssemblyGroups
{
    /// <summary>
    /// A named group of assembly nodes that a guide treats as one.
    /// </summary>
    public class AssemblyNodeGroup : GuidesObject
    {
        public string Name { get; set; }
    }
}
