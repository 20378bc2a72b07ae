using TMPro;
using UnityEngine;

namespace Tallafen.Guides
{
    /// <summary>
    /// Makes and changes the shapes an author places: an area on the floor, its colour, its label.
    /// </summary>
    public static class ShapeMethods
    {
        private const float LabelHeight = 0.2f;

        /// <summary>
        /// A 1 x 1 m area on the floor, centred below the position.
        /// </summary>
        public static AreaShape CreateAreaShape(Vector3 position)
        {
            GameObject area = new GameObject("Area", typeof(MeshRenderer), typeof(BoxCollider));
            area.transform.position = new Vector3(position.x, 0f, position.z);
            area.transform.localScale = new Vector3(1f, 0.01f, 1f);
            area.GetComponent<MeshRenderer>().material = new Material("Area");
            return new AreaShape(area.transform);
        }

        public static void SetShapeColor(AreaShape shape, Color colour)
        {
            shape.AreaShapeColor = colour;
            shape.ActiveTransform.GetComponent<Renderer>().material.color = colour;
        }

        /// <summary>
        /// Puts a text above the shape.
        /// </summary>
        public static void AddShapeLabel(GuidesShape shape, string text)
        {
            GameObject label = new GameObject("Label", typeof(TextMeshPro));
            label.transform.position = shape.ActiveTransform.position + Vector3.up * LabelHeight;
            label.transform.SetParent(shape.ActiveTransform, true);
            label.GetComponent<TextMeshPro>().text = text;
            shape.Label = label;
        }
    }
}
