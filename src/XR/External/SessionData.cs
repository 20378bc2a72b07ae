using System;

namespace XR.External
{
    /// <summary>
    /// A saved session as the model server keeps it: its name, its model and experience.
    /// </summary>
    public class SessionData
    {
        public string name { get; set; }
        public Guid modelId { get; set; }
        public string experienceName { get; set; }
    }
}
