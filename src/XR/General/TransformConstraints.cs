using System.Xml.Serialization;
using UnityEngine;

namespace XR.General
{
    /// <summary>
    /// How an object may be moved and turned: translation and rotation locks by axis, and the
    /// rotation limits in degrees about each axis from its original rotation.
    /// </summary>
    public class TransformConstraints
    {
        public TransformConstraints()
        {
        }

        public TransformConstraints(Quaternion originalRotation)
        {
            OriginalRotation = originalRotation;
        }

        public bool LockTranslationX { get; set; }
        public bool LockTranslationY { get; set; }
        public bool LockTranslationZ { get; set; }
        public bool LockRotationX { get; set; }
        public bool LockRotationY { get; set; }
        public bool LockRotationZ { get; set; }
        public float LocalMinXRotation { get; set; }
        public float LocalMaxXRotation { get; set; }
        public float LocalMinYRotation { get; set; }
        public float LocalMaxYRotation { get; set; }
        public float LocalMinZRotation { get; set; }
        public float LocalMaxZRotation { get; set; }
        public Quaternion OriginalRotation { get; set; }

        [XmlIgnore]
        public Vector3 OriginalRotationEuler => OriginalRotation.eulerAngles;
    }
}
