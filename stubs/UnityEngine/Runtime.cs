// Stand-in for the Unity engine's Time, Screen, Cursor, audio source and XR settings: a fixed 1/60 s
// frame, a 1920x1080 window at 96 dpi, the cursor state the program sets, sounds played listed (the
// clips themselves are in Media.cs), no headset.
namespace UnityEngine
{
    /// <summary>
    /// Frame time: every frame and every physics step lasts 1/60 s.
    /// </summary>
    public static class Time
    {
        public static float time { get; internal set; }

        public static float deltaTime => 1f / 60f;

        public static float fixedDeltaTime => 1f / 60f;
    }

    /// <summary>
    /// The running application's folders.
    /// </summary>
    public static class Application
    {
        public static string temporaryCachePath => System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-standin-" + System.Environment.ProcessId);
    }

    /// <summary>
    /// The player window.
    /// </summary>
    public static class Screen
    {
        public static int width => 1920;

        public static int height => 1080;

        public static float dpi => 96f;

        public static bool fullScreen { get; set; }
    }

    /// <summary>
    /// How the cursor is held.
    /// </summary>
    public enum CursorLockMode
    {
        None,
        Locked
    }

    /// <summary>
    /// The mouse cursor's lock and visibility.
    /// </summary>
    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }

        public static bool visible { get; set; } = true;
    }

    /// <summary>
    /// Plays sounds: here a sound played is written to the host's list of sounds.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public void Play() => EngineHost.PlayedClips.Add(clip.name);

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => EngineHost.PlayedClips.Add(clip.name + " at " + position);
    }
}

namespace UnityEngine.XR
{
    /// <summary>
    /// The XR (headset) settings: this stand-in has no headset unless the host connects one.
    /// </summary>
    public static class XRSettings
    {
        public static bool isDeviceActive { get; set; }
    }
}
