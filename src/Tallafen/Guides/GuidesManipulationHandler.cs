using UnityEngine;

namespace Tallafen.Guides
{
    /// <summary>
    /// The guides object the author is manipulating, shown with the manipulation box around it.
    /// </summary>
    public static class GuidesManipulationHandler
    {
        private static Material _boxMaterial;

        public static GuidesObject ManipulatedObject { get; private set; }

        public static bool IsManipulating => ManipulatedObject != null;

        public static void ManipulateObject(GuidesObject guidesObject)
        {
            EndManipulation();
            ManipulatedObject = guidesObject;
            if (guidesObject.CompInstance != null)
            {
                guidesObject.CompInstance.ShowBoundingBox(_boxMaterial ??= new Material("Manipulation Box"));
            }
        }

        public static void EndManipulation()
        {
            if (ManipulatedObject != null && ManipulatedObject.CompInstance != null)
            {
                ManipulatedObject.CompInstance.HideBoundingBox();
            }
            ManipulatedObject = null;
        }
    }
}
