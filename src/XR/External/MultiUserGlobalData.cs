using System;

namespace XR.External
{
    /// <summary>
    /// What the lobby leaves for the session it starts: the session's name, and the model and
    /// experience to load when given.
    /// </summary>
    public static class MultiUserGlobalData
    {
        public static string SessionName { get; set; }
        public static Guid ModelId { get; set; }
        public static string Experience { get; set; }
    }
}
