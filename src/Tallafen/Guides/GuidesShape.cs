using UnityEngine;

namespace Tallafen.Guides
{
    /// <summary>
    /// A shape the author places in a guide: its type, label, animation, arrow curvature and hand.
    /// </summary>
    public class GuidesShape : GuidesObject
    {
        public GuidesShape(ShapeType type, Transform shapeTransform)
        {
            Type = type;
            ObjectType = GuideObjectType.Shape;
            ActiveTransform = shapeTransform;
            Name = shapeTransform.name;
        }

        public ShapeType Type { get; }

        public GameObject Label { get; set; }

        public bool HasLabel => Label != null;

        public Color AreaShapeColor { get; set; } = Color.white;

        public ShapeAnimationType CurrentAnimation { get; set; }

        public ArrowCurvature CurrentCurvature { get; set; }

        public HandType HandType { get; set; }
    }
}
