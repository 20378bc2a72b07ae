using System;

namespace XR.External
{
    /// <summary>
    /// One experience of a model on the server: its kind, name and file.
    /// </summary>
    public class Experience
    {
        public Experience()
        {
        }

        public Experience(Experience other)
        {
            Id = other.Id;
            ExperienceType = other.ExperienceType;
            Name = other.Name;
            File = other.File;
        }

        public Guid Id { get; set; }

        public EExperienceType ExperienceType { get; set; }

        /// <summary>
        /// The kind by its name.
        /// </summary>
        public string Type
        {
            set { ExperienceType = (EExperienceType)Enum.Parse(typeof(EExperienceType), value); }
        }

        public string Name { get; set; }

        public string File { get; set; }
    }
}
