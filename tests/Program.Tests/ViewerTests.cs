/*
 * Checks the single-user viewer from start to exit. It covers the model list from the server, the
 * world scene, the licence check on picking a model, the loader that builds the model tree,
 * panorama packages, going back to the selection and fading out to Home. Tests wait on rows, log
 * lines or loaded scenes with `RunUntil` because server calls, loads and scene changes finish
 * across frames.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using XR.Assembly;
using XR.CADLoad;
using XR.External;
using Xunit;

/// <summary>
/// The viewer: its start, the model selection behind the licence check, loading, panoramas, going
/// back and leaving.
/// </summary>
public class ViewerTests : TestScene
{
    /// <summary>
    /// Rows are looked up on every read because the list is rebuilt as the server answers.
    /// </summary>
    private static Transform Rows => Find("Canvas/ModelSelection/Rows").transform;

    [Fact]
    public void TheViewerListsTheServersModelsAndLoadsTheWorldScene()
    {
        // Rows come in name order. Each row's first child is skipped because the buttons after it
        // are the experiences, such as View, Assembly Steps and Finishes.
        RunUntil(() => Rows.childCount == 4);
        Assert.Equal(new[] { "Bracket", "Factory Tour", "Gearbox", "Operator" }, Rows.Cast<Transform>().Select(row => row.name));
        Assert.Equal(new[] { "View", "Assembly Steps", "Finishes" }, Rows.GetChild(0).Cast<Transform>().Skip(1).Select(button => button.name));
        Assert.Contains("WorldScene", EngineHost.LoadedScenes());
        // The world scene sets the navigation bounds, so their far edge in z should land between
        // 20 and 20.2.
        Assert.InRange(NavigationBehaviourDesktop.Instance.MovementBounds.max.z, 20f, 20.2f);
    }

    [Fact]
    public void AWorldSceneThatCannotLoadShowsTheErrorAndClosingItLeavesTheViewer()
    {
        // The scene name is restored in `finally` so later tests load the real world scene even if
        // `Start` throws.
        Scenes.WorldScene = "NoSuchWorld";
        try
        {
            Scenes.Start();
        }
        finally
        {
            Scenes.WorldScene = "WorldScene";
        }
        RunUntil(() => Find("Canvas/ErrorPanel").activeSelf);
        Assert.Equal(("World Scene", "A valid scene could not be loaded."), (Text("Canvas/ErrorPanel/Title"), Text("Canvas/ErrorPanel/Message")));
        Run("click Canvas/ErrorPanel/Close");
        // Closing the error leaves the viewer, and Home must be the only scene left loaded.
        RunUntil(() => EngineHost.LoadedScenes().SequenceEqual(new[] { "Home" }));
    }

    [Fact]
    public void PickingAModelChecksTheLicenceAndShowsTheRefusal()
    {
        RunUntil(() => Rows.childCount == 4);
        Run("click Canvas/ModelSelection/Rows/Bracket/View");
        Assert.Equal("Checking for License...", Text("Canvas/ProgressPanel/Message"));
        RunUntil(() => Find("Canvas/ErrorPanel").activeSelf);
        // The refusal names the experience type. The selection accepts input again and the
        // progress panel is hidden.
        Assert.Equal(("Experience License Check", "This machine holds no licence for Visualization."), (Text("Canvas/ErrorPanel/Title"), Text("Canvas/ErrorPanel/Message")));
        Assert.True(Find("Canvas/ModelSelection").GetComponent<CanvasGroup>().interactable);
        Assert.False(Find("Canvas/ProgressPanel").activeSelf);

        // Picking a layout experience checks the ProductionLayout licence instead of
        // Visualization.
        Run("click Canvas/ErrorPanel/Close", "click Canvas/ModelSelection/Rows/Gearbox/Line 1");
        RunUntil(() => Find("Canvas/ErrorPanel").activeSelf);
        Assert.Equal("This machine holds no licence for ProductionLayout.", Text("Canvas/ErrorPanel/Message"));
    }

    [Fact]
    public void BehindTheLicenceTheLoaderBuildsTheModelTreeOrEndsInItsError()
    {
        CADFile bracket = WebClientManager.Instance.GetModelsAsync().Result.First(file => file.Name == "Bracket");
        // Runs the load on a worker thread so `RunUntil` can keep advancing frames until the task
        // completes.
        Task<LoadManagerResult> load = Task.Run(() => BaseLoadManager.Instance.ManageAsync(bracket));
        RunUntil(() => load.IsCompleted);
        Assert.False(load.Result.IsError);
        // Layers are assigned in a separate step after the load, so the mesh is checked only after
        // this call.
        BaseLoadManager.Instance.SetModelLayers(AssemblyManager.Instance.Root.transform);
        GameObject mesh = AssemblyManager.Instance.Root.transform.Find("Bracket/LeftArm/MESH_LeftArm").gameObject;
        Assert.Equal(ViewerScene.ModelLayer, mesh.layer);
        Assert.NotNull(mesh.GetComponent<MeshRenderer>());
        Assert.Equal(new Vector3(-0.4f, 0.1f, -0.25f), mesh.GetComponent<Collider>().bounds.min);
        // The dictionary keys are sorted before comparing, so the order of registration doesn't
        // matter.
        Assert.Equal(new[] { "Base", "LeftArm", "RightArm" }, AssemblyDictionary.Instance.Components.Keys.OrderBy(name => name));

        CADFile missing = new CADFile { Id = Guid.NewGuid(), Name = "Pump" };
        // A file the server doesn't have ends the load with an error carrying the server's 404
        // answer instead of throwing.
        load = Task.Run(() => BaseLoadManager.Instance.ManageAsync(missing));
        RunUntil(() => load.IsCompleted);
        Assert.StartsWith("Could not load Pump: The server answered 404", load.Result.Error);
    }

    [Fact]
    public void PickingAPanoramaLoadsItsSceneAndDownloadsThePackageWithNoLicenceCheck()
    {
        string package = Path.Combine(Managers.Get<FileCacheManager>().CachePath, "Factory Tour");
        // Deleting the cached package first forces a real download, which the log line then
        // confirms.
        File.Delete(package);
        RunUntil(() => Rows.childCount == 4);
        Run("click Canvas/ModelSelection/Rows/Factory Tour/Factory Tour");
        // A panorama needs no licence check, so no error panel appears.
        RunUntil(() => EngineHost.Log.Contains("Log: Panorama package downloaded to " + package));
        Assert.Contains("ExperiencePanorama", EngineHost.LoadedScenes());
        Assert.True(ApplicationManager.Instance.IsInPanoramic);
        Assert.StartsWith("id 5a6b7c8d", File.ReadAllText(package));
        Assert.False(Find("Canvas/ErrorPanel").activeSelf);

        // The Models button unloads the panorama, reopens an interactable selection and clears the
        // current CAD file.
        Run("click Canvas/InteractionMenu/Models");
        RunUntil(() => !EngineHost.LoadedScenes().Contains("ExperiencePanorama"));
        Assert.True(Find("Canvas/ModelSelection").activeSelf);
        Assert.True(Find("Canvas/ModelSelection").GetComponent<CanvasGroup>().interactable);
        Assert.Null(ApplicationManager.Instance.CurrentBaseCADFile);
    }

    [Fact]
    public void ExitFadesThenLeavesTheViewerForTheHomeScene()
    {
        // After nine frames the fade is complete but the viewer is still loaded. Three frames
        // later only Home remains.
        Run("click Canvas/ModelSelection/Exit", "frames 9");
        Assert.Equal(1f, Find("Canvas/Fade").GetComponent<CanvasGroup>().alpha);
        Assert.Contains("Viewer", EngineHost.LoadedScenes());
        Run("frames 3");
        Assert.Equal(new[] { "Home" }, EngineHost.LoadedScenes());
    }
}
