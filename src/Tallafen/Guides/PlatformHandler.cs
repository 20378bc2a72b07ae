using UnityEngine.XR;

namespace Tallafen.Guides
{
    /// <summary>
    /// The platform the guides run on: VR while a headset is in use, otherwise the desktop.
    /// </summary>
    public static class PlatformHandler
    {
        public static bool IsVR => XRSettings.isDeviceActive;
    }
}
