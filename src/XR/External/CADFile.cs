using System;

namespace XR.External
{
    /// <summary>
    /// A model on the server: its id, name, size and experiences.
    /// </summary>
    public class CADFile
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The size of the model: the diameter of the sphere around it.
        /// </summary>
        public float Diameter { get; set; }

        public Experience[] Experiences { get; set; }

        public Experience GetExperienceByName(string name) => Experiences == null ? null : System.Array.Find(Experiences, experience => experience.Name == name);

        /// <summary>
        /// The model this file derives from; null for a model of its own.
        /// </summary>
        public CADFile BaseModelCADFile { get; set; }

        /// <summary>
        /// The model's picture, if it has one.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public UnityEngine.Sprite ImageSprite { get; set; }

        public bool HasImage => ImageSprite != null;
    }
}
