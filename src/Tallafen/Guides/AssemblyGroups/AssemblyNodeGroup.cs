namespace Tallafen.Guides.AssemblyGroups
{
    /// <summary>
    /// A named group of assembly nodes that a guide treats as one; the guide's file lists them.
    /// </summary>
    public class AssemblyNodeGroup : GuidesObject
    {
        public AssemblyNodeGroup()
        {
            ObjectType = GuideObjectType.AssemblyNodeGroup;
        }
    }
}
