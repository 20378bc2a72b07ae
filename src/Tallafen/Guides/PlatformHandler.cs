namespace Tallafen.Guides
{
    /// <summary>
    /// The platform the guides run on: this build is the desktop one.
    /// </summary>
    public static class PlatformHandler
    {
        public static bool IsVR => false;
    }
}
