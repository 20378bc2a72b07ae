using System;

namespace XR.External
{
    /// <summary>
    /// The model and experience being opened, for the experience scene to read.
    /// </summary>
    public static class ExperienceData
    {
        public static Guid ModelId { get; set; }

        public static Experience Experience { get; set; }

        /// <summary>
        /// Whether a layout keeps the height offset chosen in the model selection menu.
        /// </summary>
        public static bool HonourHeightOffset { get; set; }
    }
}
