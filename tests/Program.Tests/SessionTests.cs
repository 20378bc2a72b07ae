using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using XR.Assembly;
using XR.Comments;
using XR.External;
using XR.MultiUserClient;
using XRServer;
using Xunit;

/// <summary>
/// The multi-user session's scene, started as the lobby would with the session server stand-in.
/// Loads are licensed (the user who picks checks, and every user again when the load arrives),
/// so what follows a load begins behind the checks, with the calls each side makes after them.
/// </summary>
public class SessionTests : TestScene
{
    private static readonly Guid Bracket = new Guid("8d1c2f3a-4b5e-4f60-9a71-b2c3d4e5f601");

    private static MultiUserManager Session => MultiUserManager.Instance;

    private static void StartSession(Action beforeJoining = null)
    {
        Scenes.StartSession("Review", Guid.Empty, null);
        beforeJoining?.Invoke();
        RunUntil(() => NetworkClientMain.Instance.IsConnected || NetworkClientMain.Instance.IsError);
        Run("frames 2");
    }

    private static Guid ModelId(string name) => WebClientManager.Instance.GetModelsAsync().Result.First(model => model.Name == name).Id;

    private static Experience ExperienceOf(string model, string name) => WebClientManager.Instance.GetModelsAsync().Result.First(file => file.Name == model).GetExperienceByName(name);

    /// <summary>
    /// What follows the checks: the user who picked is the load's originator, and the load that
    /// arrives loads the model and starts the experience, then asks for the session's state.
    /// </summary>
    private static void LoadBehindTheChecks(Guid model, EMainExperienceType type = EMainExperienceType.Visualization, Guid experience = default, params Guid[] additive)
    {
        typeof(MultiUserManager).GetField("_isOriginatorOfLoad", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Session, true);
        Session.StartCoroutine(Session.LoadModel(model, additive.ToList()));
        NetworkClientMain.Instance.ExperienceBehaviour.StartExperience(type, experience.ToString(), false);
        NetworkClientMain.Instance.RequestState(type != EMainExperienceType.Layout);
        RunUntil(() => !Session.IsLoading && ApplicationManager.Instance.IsEverythingLoaded || Find("Canvas/ErrorPanel").activeSelf);
    }

    [Fact]
    public void EnteringShowsConnectingUntilTheServerAnswersAndFailsWithoutServerOrPresenter()
    {
        Scenes.StartSession("Review", Guid.Empty, null);
        Assert.Equal("Connecting to server...", Text("Canvas/ProgressPanel/Message"));
        RunUntil(() => Find("Canvas/ModelSelection/Rows/Bracket") != null);
        Assert.False(Find("Canvas/ProgressPanel").activeSelf);
        Assert.True(Session.IsPresenter);

        StartSession(() => SessionServer.Instance.Stop());
        Assert.Equal("Connecting to server", Text("Canvas/ErrorPanel/Title"));

        StartSession(() => SessionServer.Instance.AnswersPresenter = false);
        Run("frames 590");
        Assert.False(Find("Canvas/ErrorPanel").activeSelf);
        Run("frames 20");
        Assert.Equal("Communication problem", Text("Canvas/ErrorPanel/Title"));
    }

    [Fact]
    public void ThePresenterGetsTheModelSelectionAndAnotherUserTheClientMenu()
    {
        StartSession();
        RunUntil(() => Find("Canvas/ModelSelection/Rows/Bracket") != null);
        LoadBehindTheChecks(Bracket);
        Assert.Equal(InteractionMenuMode.MultiUserHost, InteractionMenuManager.Instance.InteractionMenuMode);

        StartSession(() => SessionServer.Instance.AddRemoteUser("Ann"));
        Assert.False(Session.IsPresenter);
        Assert.Equal(InteractionMenuMode.MultiUserClient, InteractionMenuManager.Instance.InteractionMenuMode);
        Assert.Null(Find("Canvas/ModelSelection/Rows/Bracket"));
    }

    [Fact]
    public void PickingAModelChecksTheLicenceAndTheRefusalReopensTheSelection()
    {
        StartSession();
        RunUntil(() => Find("Canvas/ModelSelection/Rows/Bracket") != null);
        Run("click Canvas/ModelSelection/Rows/Bracket/View", "frames 1");
        Assert.Equal("Checking for License...", Text("Canvas/ProgressPanel/Message"));
        RunUntil(() => Find("Canvas/ErrorPanel").activeSelf);
        Assert.Equal("Experience License Check", Text("Canvas/ErrorPanel/Title"));
        Run("click Canvas/ErrorPanel/Close");
        Assert.True(Find("Canvas/ModelSelection").GetComponent<CanvasGroup>().interactable);
    }

    [Fact]
    public void ALoadPlacesTheModelCentredWithItsAddOnExperiencesAndAnUnknownIdIsReported()
    {
        StartSession();
        Guid gearbox = ModelId("Gearbox");
        LoadBehindTheChecks(gearbox, EMainExperienceType.Visualization, default, ExperienceOf("Gearbox", "Shift Gears").Id, ExperienceOf("Gearbox", "Tolerances").Id);
        Transform root = AssemblyManager.Instance.RootNode.transform;
        Assert.Same(Find("Session/Model/ModelContainer").transform, root.parent);
        Assert.Equal(Vector3.zero, root.parent.InverseTransformPoint(AssemblyManager.Instance.RootNode.RendererBounds.center));
        Assert.True(ApplicationManager.Instance.IsAnimationAvailable && ApplicationManager.Instance.IsPMIAvailable);

        Session.StartCoroutine(Session.LoadModel(Guid.NewGuid(), new List<Guid>()));
        RunUntil(() => Find("Canvas/ErrorPanel").activeSelf);
        Assert.Equal("Unrecognised File ID", Text("Canvas/ErrorPanel/Title"));
    }
}
