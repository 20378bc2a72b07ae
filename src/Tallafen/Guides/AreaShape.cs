using UnityEngine;

namespace Tallafen.Guides
{
    /// <summary>
    /// A flat area on the floor that marks a place, in a colour.
    /// </summary>
    public class AreaShape : GuidesShape
    {
        public AreaShape(Transform shapeTransform) : base(ShapeType.Area, shapeTransform)
        {
        }
    }
}
