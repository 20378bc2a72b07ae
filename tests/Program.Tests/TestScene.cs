using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using XR.MultiUserClient;
using System.Threading.Tasks;
using UnityEngine;
using XR.Assembly;
using XR.CADLoad;
using XR.CADModel;
using XR.External;
using XR.UndoRedo;
using XR.Visibility;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: a fresh viewer scene built and started as the host does it, driven with the
/// host's commands.
/// </summary>
public abstract class TestScene
{
    protected TestScene()
    {
        Scenes.Start();
    }

    protected static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Assert.Null(Commands.Run(command));
        }
    }

    protected static GameObject Find(string path) => EngineHost.Find(path);

    /// <summary>
    /// Shows a model of the server as the viewer does once the licence check has passed: loads it,
    /// then makes the calls that follow the check, for the model alone or for one of its layouts
    /// (which loads the layout's scene and waits for the layout). Returns the model's transform.
    /// </summary>
    protected static Transform ShowModel(string name, string layout = null)
    {
        CADFile file = WebClientManager.Instance.GetModelsAsync().Result.First(model => model.Name == name);
        ApplicationManager.Instance.SetCurrentBaseCADFile(file);
        ExperienceData.ModelId = file.Id;
        ExperienceData.Experience = layout == null ? null : new Experience(file.Experiences.First(experience => experience.Name == layout));
        Task<LoadManagerResult> load = Task.Run(() => BaseLoadManager.Instance.ManageAsync(file));
        RunUntil(() => load.IsCompleted);

        VRStart viewer = VRStart.Instance;
        Type viewType = typeof(VRStart).GetNestedType("ViewType", BindingFlags.NonPublic);
        typeof(VRStart).GetField("_view", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(viewer, Enum.Parse(viewType, layout == null ? "Visualization" : "Layout"));
        ApplicationManager.Instance.ModelSelectionMenu.SelectedModelLoaded(file);
        ApplicationManager.Instance.SetFixedModelOrigin(layout != null);
        viewer.SetHideShow(layout == null);
        ApplicationManager.Instance.ModelLoaded(file.Diameter);
        BaseLoadManager.Instance.SetModelLayers(AssemblyManager.Instance.Root.transform);
        Transform model = Find("Viewer/Model").transform;
        if (layout == null)
        {
            model.GetComponent<CADModelViewModel>().ShowModel();
            AssemblyManager.Instance.Root.transform.SetParent(Find("Viewer/Model/ModelContainer").transform, false);
            UndoManager.Instance.UndoAllAction = (Func<Vector3, Task>)Delegate.CreateDelegate(typeof(Func<Vector3, Task>), viewer, "ResetToInitialState");
            ApplicationManager.Instance.SetProductStructureViewAvailable(true);
            InteractionMenuManager.Instance.SetInteractionMenuMode(InteractionMenuMode.SingleUserVisualisation);
        }
        else
        {
            MethodInfo startExperience = typeof(VRStart).GetMethod("StartExperience", BindingFlags.Instance | BindingFlags.NonPublic);
            viewer.StartCoroutine((System.Collections.IEnumerator)startExperience.Invoke(viewer, new object[] { "ExperienceLayout", false, false }));
            RunUntil(() => XR.ProductionLayout.ProductionLayoutManager.Instance != null && XR.ProductionLayout.ProductionLayoutManager.Instance.HasLayoutLoaded);
        }
        Dictionary<string, MeshNodeViewModel> components = new Dictionary<string, MeshNodeViewModel>();
        AssemblyManager.Instance.GetAllComponents(components);
        Find("Viewer/HideShow").GetComponent<HideShowManager>().SetInitialInstances(components);
        return model;
    }

    /// <summary>
    /// Each session has a name of its own: the model server keeps the sessions saved.
    /// </summary>
    protected static string StartSession(Action beforeJoining = null)
    {
        string name = "Review " + Guid.NewGuid();
        Scenes.StartSession(name, Guid.Empty, null);
        beforeJoining?.Invoke();
        RunUntil(() => NetworkClientMain.Instance.IsConnected || NetworkClientMain.Instance.IsError);
        Run("frames 2");
        return name;
    }

    protected static Guid ModelId(string name) => WebClientManager.Instance.GetModelsAsync().Result.First(model => model.Name == name).Id;

    protected static Experience ExperienceOf(string model, string name) => WebClientManager.Instance.GetModelsAsync().Result.First(file => file.Name == model).GetExperienceByName(name);

    /// <summary>
    /// What follows the checks: the user who picked is the load's originator, and the load that
    /// arrives (loading marked incomplete before its check) loads the model and starts the
    /// experience, then asks for the session's state. A layout's loading is completed by its scene.
    /// </summary>
    protected static void LoadBehindTheChecks(Guid model, EMainExperienceType type = EMainExperienceType.Visualization, Guid experience = default, params Guid[] additive)
    {
        ApplicationManager.Instance.SetEverythingLoaded(false);
        typeof(MultiUserManager).GetField("_isOriginatorOfLoad", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(MultiUserManager.Instance, true);
        MultiUserManager.Instance.StartCoroutine(MultiUserManager.Instance.LoadModel(model, additive.ToList()));
        NetworkClientMain.Instance.ExperienceBehaviour.StartExperience(type, experience.ToString(), false);
        NetworkClientMain.Instance.RequestState(type != EMainExperienceType.Layout);
        RunUntil(() => !MultiUserManager.Instance.IsLoading && (ApplicationManager.Instance.IsEverythingLoaded || type == EMainExperienceType.Layout) || Find("Canvas/ErrorPanel").activeSelf);
    }

    /// <summary>
    /// Runs frames until the condition holds, letting work off the main thread go on meanwhile;
    /// fails after 10 s.
    /// </summary>
    protected static void RunUntil(Func<bool> condition)
    {
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(clock.Elapsed.TotalSeconds < 10, "timed out");
            EngineHost.Frame();
            System.Threading.Thread.Sleep(2);
        }
    }

    /// <summary>
    /// The mouse command that puts the pointer on a point of the world, as the camera sees it.
    /// </summary>
    protected static string PointAt(Vector3 point)
    {
        Vector3 local = Find("Player/FPSCamera").transform.InverseTransformPoint(point);
        float tan = (float)Math.Tan(Math.PI / 6);
        float x = 960f + 960f * local.x / local.z / (tan * 16f / 9f), y = 540f + 540f * local.y / local.z / tan;
        return string.Format(System.Globalization.CultureInfo.InvariantCulture, "mouse {0} {1}", x, y);
    }

    protected static int LogCount(string line) => EngineHost.Log.Count(logged => logged == line);

    protected static string Text(string path) => Find(path).GetComponent<TMPro.TMP_Text>().text;
}
