using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The scenes the program loads by name, and the player's start: the first scene loaded (the
/// viewer's, or the multi-user session's) and its first frame run. The experience scenes hold
/// what their code needs (the layout's, its layout; the guides', their panels; the panorama's, its
/// downloader); others (the home scene, the lobby's StartUp, the other experiences) load empty.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The world scene that the viewer loads: the room, unless the host is told another name.
    /// </summary>
    public static string WorldScene { get; set; } = "WorldScene";

    public static void Start() => Start("Viewer", false);

    /// <summary>
    /// Starts the multi-user session's scene, as the lobby would: with the session server stand-in
    /// running, and what the lobby leaves for the session (the model server's client, the
    /// session's name, and a model and experience when given).
    /// </summary>
    public static void StartSession(string sessionName, System.Guid modelId, string experience)
    {
        XR.External.WebClientManager.Create(Servers.ModelServerUrl);
        XR.External.MultiUserGlobalData.SessionName = sessionName;
        XR.External.MultiUserGlobalData.ModelId = modelId;
        XR.External.MultiUserGlobalData.Experience = experience;
        Start("SessionApplication", true);
        SceneManager.LoadSceneAsync("Session", LoadSceneMode.Additive);
        EngineHost.Frame();
    }

    private static void Start(string scene, bool withSessionServer)
    {
        XRServer.SessionServer.Instance?.Stop();
        EngineHost.Reset();
        if (withSessionServer)
        {
            XRServer.SessionServer.Start();
        }
        EngineHost.NameLayer(ViewerScene.ModelLayer, "CADModel");
        EngineHost.RegisterScene("Viewer", ViewerScene.Build);
        EngineHost.RegisterScene("SessionApplication", SessionScene.BuildApplication);
        EngineHost.RegisterScene("Session", SessionScene.Build);
        EngineHost.RegisterScene("WorldScene", global::WorldScene.Build);
        EngineHost.RegisterScene("ExperienceLayout", LayoutScene.Build);
        EngineHost.RegisterScene("ExperienceGuides", GuidesScene.Build);
        EngineHost.RegisterScene("ExperiencePanorama", () => new GameObject("PanoramicDownloadManager", typeof(XR.External.PanoramicDownloadManager)));
        EngineHost.LoadScene(scene);
        EngineHost.Frame();
    }
}
