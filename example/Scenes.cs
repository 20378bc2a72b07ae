using UnityEngine;

/// <summary>
/// The scenes the program loads by name, and the player's start: the first scene loaded and its
/// first frame run.
/// </summary>
public static class Scenes
{
    public static void Start()
    {
        EngineHost.Reset();
        EngineHost.RegisterScene("Viewer", ViewerScene.Build);
        EngineHost.RegisterScene("WorldScene", WorldScene.Build);
        EngineHost.LoadScene("Viewer");
        EngineHost.Frame();
    }
}
