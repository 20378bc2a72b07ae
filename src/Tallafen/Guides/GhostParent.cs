using UnityEngine;
using XR.Assembly;
using XR.General;
using XR.ProductionLayout;

namespace Tallafen.Guides
{
    /// <summary>
    /// A component or assembly node that can have a ghost: a copy of it, left where it stands, that
    /// shows the operator where it goes.
    /// </summary>
    public class GhostParent : GuidesObject
    {
        public GhostParent(GuideObjectType objectType, Transform activeTransform, CADNode node, ComponentInstance compInstance) : base(objectType, activeTransform, node, compInstance)
        {
        }

        public GameObject Ghost { get; private set; }

        public bool HasGhost => Ghost != null;

        public void CreateGhost(Material ghostMaterial)
        {
            if (!HasGhost)
            {
                Ghost = ObjectDuplicator.DuplicateObject(ActiveTransform.gameObject, ghostMaterial);
                Ghost.name = Name + " Ghost";
            }
        }
    }
}
