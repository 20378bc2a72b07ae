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
            ExperienceType = other.ExperienceType;
            Name = other.Name;
            File = other.File;
        }

        public EExperienceType ExperienceType { get; set; }

        public string Name { get; set; }

        public string File { get; set; }
    }
}
