using UnityEngine;

/// <summary>
/// The scenes the program loads by name, and the player's start: the first scene loaded and its
/// first frame run. The experience scenes hold what their code needs (the layout's, its layout;
/// the guides', their panels;
/// the panorama's, its downloader); others (the home scene, the other experiences) load empty.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The world scene that the viewer loads: the room, unless the host is told another name.
    /// </summary>
    public static string WorldScene { get; set; } = "WorldScene";

    public static void Start()
    {
        EngineHost.Reset();
        EngineHost.NameLayer(ViewerScene.ModelLayer, "CADModel");
        EngineHost.RegisterScene("Viewer", ViewerScene.Build);
        EngineHost.RegisterScene("WorldScene", global::WorldScene.Build);
        EngineHost.RegisterScene("ExperienceLayout", LayoutScene.Build);
        EngineHost.RegisterScene("ExperienceGuides", GuidesScene.Build);
        EngineHost.RegisterScene("ExperiencePanorama", () => new GameObject("PanoramicDownloadManager", typeof(XR.External.PanoramicDownloadManager)));
        EngineHost.LoadScene("Viewer");
        EngineHost.Frame();
    }
}
