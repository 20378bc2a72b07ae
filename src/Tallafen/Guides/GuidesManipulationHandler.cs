/*
 * Tracks the single guides object under manipulation and draws a bounding box on its component
 * instance. ManipulateObject always calls EndManipulation first, so the earlier object's box is
 * hidden before the new object is stored, and at most one box shows at a time.
 */
using UnityEngine;

namespace Tallafen.Guides
{
    /// <summary>
    /// The guides object the author is manipulating, shown with the manipulation box around it.
    /// </summary>
    public static class GuidesManipulationHandler
    {
        private static Material _boxMaterial;
        private static GuidesObject _manipulatedObject;

        public static bool IsManipulating => _manipulatedObject != null;

        public static void ManipulateObject(GuidesObject guidesObject)
        {
            EndManipulation();
            _manipulatedObject = guidesObject;
            if (guidesObject.CompInstance != null)
            {
                // The box material is created on first use and reused by every later manipulation.
                guidesObject.CompInstance.ShowBoundingBox(_boxMaterial ??= new Material("Manipulation Box"));
            }
        }

        public static void EndManipulation()
        {
            if (_manipulatedObject != null && _manipulatedObject.CompInstance != null)
            {
                _manipulatedObject.CompInstance.HideBoundingBox();
            }
            _manipulatedObject = null;
        }
    }
}
