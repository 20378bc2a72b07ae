/*
 * Drives a multi-user session scene end to end through the shared `TestScene` helpers. Each test
 * starts a session with `StartSession`, and may pass a setup action that shapes the session server
 * first, such as stopping it or adding a remote user. It then either waits for the model list or
 * loads a model with `LoadBehindTheChecks`. The tests push input, key and click commands through
 * `Run` and `RunUntil`, and read state back from the singletons and from named scene objects. A
 * test that calls `StartSession` a second time starts a fresh session, so its second half begins
 * from a clean server, often with another user already present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    /// <summary>
    /// Fixed id for the Bracket model. It is passed to every plain load, and a saved session is
    /// later expected to carry it as its `modelId`.
    /// </summary>
    private static readonly Guid Bracket = new Guid("8d1c2f3a-4b5e-4f60-9a71-b2c3d4e5f601");

    /// <summary>
    /// Shorthand for the session singleton, read again after each `StartSession` so a second
    /// session in the same test gets the new instance.
    /// </summary>
    private static MultiUserManager Session => MultiUserManager.Instance;

    [Fact]
    public void EnteringShowsConnectingUntilTheServerAnswersAndFailsWithoutServerOrPresenter()
    {
        // The fresh Guid in the name keeps each run's session name unique, so later lookups by
        // name can't match an earlier run.
        Scenes.StartSession("Entering " + Guid.NewGuid(), Guid.Empty, null);
        Assert.Equal("Connecting to server...", Text("Canvas/ProgressPanel/Message"));
        Assert.True(Find("Canvas/ProgressPanel").activeSelf);
        // The Bracket row appears only once the server has answered and the presenter's model list
        // has been built, so this wait also ends the connecting phase.
        RunUntil(() => Find("Canvas/ModelSelection/Rows/Bracket") != null);
        Assert.False(Find("Canvas/ProgressPanel").activeSelf);
        Assert.True(Session.IsPresenter);

        // Stopping the server before the session starts makes the connect attempt fail, which
        // shows the connecting error instead of the progress panel.
        StartSession(() => SessionServer.Instance.Stop());
        Assert.Equal("Connecting to server", Text("Canvas/ErrorPanel/Title"));

        // With the presenter answer withheld, the client waits and then gives up. No error shows
        // after 590 frames, but one shows after 20 more, so the timeout falls between frame 590
        // and frame 610.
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
        // Closing the selection before loading shows that a load still arrives and sets the host
        // menu even when the panel is hidden.
        Run("click Canvas/ModelSelection/Close");
        Assert.False(Find("Canvas/ModelSelection").activeSelf);
        LoadBehindTheChecks(Bracket);
        Assert.Equal(InteractionMenuMode.MultiUserHost, InteractionMenuManager.Instance.InteractionMenuMode);

        // A remote user added before this user joins means someone else already holds the
        // presenter role, so this user gets the client menu and no model rows.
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
        // One frame lets the licence check post its progress message before it is read.
        Run("click Canvas/ModelSelection/Rows/Bracket/View", "frames 1");
        Assert.Equal("Checking for License...", Text("Canvas/ProgressPanel/Message"));
        RunUntil(() => Find("Canvas/ErrorPanel").activeSelf);
        Assert.Equal("Experience License Check", Text("Canvas/ErrorPanel/Title"));
        Run("click Canvas/ErrorPanel/Close");
        // After the refusal is closed, the selection must accept input again so another model can
        // be picked.
        Assert.True(Find("Canvas/ModelSelection").GetComponent<CanvasGroup>().interactable);
    }

    [Fact]
    public void ALoadPlacesTheModelCentredWithItsAddOnExperiencesAndAnUnknownIdIsReported()
    {
        StartSession();
        Guid gearbox = ModelId("Gearbox");
        // Loads Gearbox as a Visualization with no layout id and two add-on experiences. Those
        // add-ons are what should make animation and PMI available.
        LoadBehindTheChecks(gearbox, EMainExperienceType.Visualization, default, ExperienceOf("Gearbox", "Shift Gears").Id, ExperienceOf("Gearbox", "Tolerances").Id);
        Transform root = AssemblyManager.Instance.RootNode.transform;
        Assert.Same(Find("Session/Model/ModelContainer").transform, root.parent);
        // The bounds centre mapping to the container's origin means the loader offsets the root so
        // the model sits centred in the container.
        Assert.Equal(Vector3.zero, root.parent.InverseTransformPoint(AssemblyManager.Instance.RootNode.RendererBounds.center));
        Assert.True(ApplicationManager.Instance.IsAnimationAvailable && ApplicationManager.Instance.IsPMIAvailable);

        // Calling `LoadModel` directly skips the licence checks, so an id the server doesn't know
        // reaches the loader and is reported as an unrecognised file.
        Session.StartCoroutine(Session.LoadModel(Guid.NewGuid(), new List<Guid>()));
        RunUntil(() => Find("Canvas/ErrorPanel").activeSelf);
        Assert.Equal("Unrecognised File ID", Text("Canvas/ErrorPanel/Title"));
    }

    [Fact]
    public void ALayoutLoadsItsSceneAndTheHostMenuInitialisesCommentsTurnsTheHideKeysOffAndIsUnloadedOnSwitchingAuthoringAsksTheServer()
    {
        StartSession();
        Guid gearbox = ModelId("Gearbox");
        LoadBehindTheChecks(gearbox, EMainExperienceType.Layout, ExperienceOf("Gearbox", "Line 1").Id);
        // The layout manager only exists once the layout scene has loaded, so the null test must
        // come first. The short-circuit keeps `HasLayoutLoaded` from being read on a null
        // instance.
        RunUntil(() => XR.ProductionLayout.ProductionLayoutManager.Instance != null && XR.ProductionLayout.ProductionLayoutManager.Instance.HasLayoutLoaded);
        Assert.Contains("ExperienceLayout", EngineHost.LoadedScenes());
        Assert.Equal(InteractionMenuMode.MultiUserHostProductionLayout, InteractionMenuManager.Instance.InteractionMenuMode);
        Assert.NotNull(BaseCommentsManager.Instance.CommentsViewModel);
        PointAtPart("Housing");
        Assert.Equal("MESH_Housing", XR.General.BaseGazeManager.Instance.FocusedObject.name);
        // The part is focused, as the assert above shows, yet stays active after the key press. In
        // the layout host menu the hide keys are therefore switched off.
        Run("button Hide Component", "frames 1");
        Assert.True(Part("Housing").activeSelf);

        // Loading the plain model over the layout must unload the ExperienceLayout scene and
        // restore the ordinary host menu.
        LoadBehindTheChecks(gearbox);
        Assert.DoesNotContain("ExperienceLayout", EngineHost.LoadedScenes());
        Assert.Equal(InteractionMenuMode.MultiUserHost, InteractionMenuManager.Instance.InteractionMenuMode);

        // Entering authoring asks the server for the ProductionLayout licence. The refusal comes
        // back in the same error panel as the load checks.
        ApplicationManager.Instance.OnStartAuthoringMode();
        RunUntil(() => Find("Canvas/ErrorPanel").activeSelf);
        Assert.Equal(("Experience License Check", "This machine holds no licence for ProductionLayout."), (Text("Canvas/ErrorPanel/Title"), Text("Canvas/ErrorPanel/Message")));
    }

    [Fact]
    public void TheMenuActsOnTheModelAndAUserWhoDoesNotPresentAskingForTheSelectionLeaves()
    {
        StartSession();
        LoadBehindTheChecks(Bracket);
        Transform model = Find("Session/Model").transform;
        // The model is scaled and turned first, so the two resets have something to undo.
        model.localScale = Vector3.one * 2f;
        model.localRotation = Quaternion.Euler(0f, 40f, 0f);
        ApplicationManager.Instance.OnResetScale();
        ApplicationManager.Instance.OnResetOrientation();
        Assert.Equal((Vector3.one, Quaternion.identity), (model.localScale, model.localRotation));
        // The Back view direction is a 180° turn about the vertical axis, checked against the
        // rotation set by the reset above.
        ApplicationManager.Instance.OnSetViewDirection(XR.CADModel.ViewDirection.Back);
        Assert.Equal(Quaternion.Euler(0f, 180f, 0f), model.localRotation);
        // Metadata arrives asynchronously, so the test waits until the panel text holds the
        // material of `MESH_Base`.
        ApplicationManager.Instance.OnShowMetaData(true, Bracket, "MESH_Base");
        RunUntil(() => Text("Canvas/MetaDataPanel/Data").Contains("Steel"));

        StartSession(() => SessionServer.Instance.AddRemoteUser("Ann"));
        // A user who does not present asks for the selection. Instead of a model list they get the
        // save prompt, and answering No leaves to the StartUp scene with the lobby flag set.
        ApplicationManager.Instance.OnShowModelSelection();
        RunUntil(() => Find("Canvas/SaveSession").activeSelf);
        Run("click Canvas/SaveSession/No");
        RunUntil(() => EngineHost.LoadedScenes().Contains("StartUp"));
        Assert.True(ApplicationManager.Instance.ShowMultiUserLobby);
    }

    [Fact]
    public void ThePresentersUndoAllPutsTheModelBackAndShowsEveryPart()
    {
        StartSession();
        LoadBehindTheChecks(Bracket);
        Transform model = Find("Session/Model").transform;
        // The position is captured right after the load, because UndoAll is expected to return
        // exactly there and not to the origin.
        Vector3 loaded = model.localPosition;
        GameObject arm = AssemblyManager.Instance.RootNode.transform.Find("LeftArm").gameObject;
        XR.Visibility.BaseHideShowManager.Instance.Hide(arm);
        model.localPosition += Vector3.right;
        model.localScale = Vector3.one * 3f;
        // A single UndoAll has to undo the hide, the move and the scale together, whatever order
        // they happened in.
        Run("click Canvas/InteractionMenu/Modes/UndoAll");
        Assert.Equal((loaded, Vector3.one), (model.localPosition, model.localScale));
        Assert.True(arm.activeSelf);
    }

    [Fact]
    public void LeavingAsksToSaveSavesClosesAndReturnsToTheLobbyAndAutoSavingDoesNotAsk()
    {
        // `StartSession` returns the session name, which is the key used to find the saved session
        // afterwards.
        string name = StartSession();
        LoadBehindTheChecks(Bracket);
        Run("click Canvas/InteractionMenu/Models", "click Canvas/ModelSelection/Exit");
        RunUntil(() => Find("Canvas/SaveSession").activeSelf);
        Run("click Canvas/SaveSession/Yes");
        RunUntil(() => Text("Canvas/ProgressPanel/Message") == "Closing session...");
        RunUntil(() => EngineHost.LoadedScenes().Contains("StartUp"));
        Assert.True(ApplicationManager.Instance.ShowMultiUserLobby);
        (SessionData[] sessions, string error) = WebClientManager.Instance.GetSavedSessionsAsync(true, default).Result;
        Assert.Equal(Bracket, sessions.First(session => session.name == name).modelId);

        name = StartSession();
        LoadBehindTheChecks(Bracket);
        // The auto-save coroutine is started by hand, and its completion is detected only through
        // the warning it logs.
        System.Collections.IEnumerator save = Session.AutoSaveCurrentSession();
        Session.StartCoroutine(save);
        RunUntil(() => EngineHost.Log.Contains("Warning: AutoSavedSession Complete"));
        // No click on a save prompt comes between exit and the wait for StartUp, so this half
        // relies on exit not asking after an auto-save.
        Session.ExitSession();
        RunUntil(() => EngineHost.LoadedScenes().Contains("StartUp"));
        Assert.Contains(WebClientManager.Instance.GetSavedSessionsAsync(true, default).Result.Item1, session => session.name == name);
    }

    [Fact]
    public void ALostConnectionShowsTheServerErrorAndClosingItLeaves()
    {
        StartSession();
        RunUntil(() => Find("Canvas/ModelSelection/Rows/Bracket") != null);
        LoadBehindTheChecks(Bracket);
        // The error is read with no frames run after `Stop`, so losing the server must raise the
        // panel straight away.
        SessionServer.Instance.Stop();
        Assert.Equal(("Server Error", "Communication with the server has been lost.\nLeaving session."), (Text("Canvas/ErrorPanel/Title"), Text("Canvas/ErrorPanel/Message")));
        Run("click Canvas/ErrorPanel/Close");
        RunUntil(() => EngineHost.LoadedScenes().Contains("StartUp"));
    }

    /// <summary>
    /// Adds a remote user and places it at a fixed point, so spectating can be checked by comparing
    /// the view camera's position with that point.
    /// </summary>
    private static ClientNetworkBehaviour Joined(string userName)
    {
        // The `User` of the returned remote user carries the `ClientNetworkBehaviour` that
        // spectating and avatar lookups expect.
        UserNetworkBehaviour user = SessionServer.Instance.AddRemoteUser(userName).User;
        user.transform.position = new Vector3(4f, 1.7f, -2f);
        return user.GetComponent<ClientNetworkBehaviour>();
    }

    [Fact]
    public void SpectatingAnotherUserViewsFromTheirAvatarUntilStoppedOrTheyLeaveAndAUserWatchedBeforeLeavingLaterStopsNothing()
    {
        StartSession();
        ClientNetworkBehaviour ann = Joined("Ann");
        MultiUserSpectate.Instance.StartSpectatingUser(ann);
        Assert.Equal(new Vector3(4f, 1.7f, -2f), ApplicationManager.Instance.CurrentViewCamera.transform.position);
        Assert.Equal("Spectating User Ann", Text("Canvas/SpectatingOverlay/Status"));
        MultiUserSpectate.Instance.StopSpectating();
        Assert.Same(Find("Player/FPSCamera").GetComponent<Camera>(), ApplicationManager.Instance.CurrentViewCamera);

        // Spectating a comment author instead of the joined user means that user leaving must not
        // end spectating. The next frame shows it still running.
        MultiUserSpectate.Instance.StartSpectatingComment(new GameObject("Author").AddComponent<AvatarViewModel>());
        SessionServer.Instance.Leave(ann.GetComponent<UserNetworkBehaviour>());
        Run("frames 1");
        Assert.True(ApplicationManager.Instance.IsSpectating);
        ClientNetworkBehaviour bob = Joined("Bob");
        // A second user is watched and then leaves, and this time spectating must stop, with its
        // overlay hidden.
        MultiUserSpectate.Instance.StartSpectatingUser(bob);
        SessionServer.Instance.Leave(bob.GetComponent<UserNetworkBehaviour>());
        Run("frames 1");
        Assert.False(Find("Canvas/SpectatingOverlay").activeSelf);
        Assert.False(ApplicationManager.Instance.IsSpectating);
    }

    [Fact]
    public void ShowAvatarsShowsAndHidesTheOtherUsersAvatarAndOneWhoJoinsFollowsIt()
    {
        StartSession();
        ClientNetworkBehaviour ann = Joined("Ann");
        // The toggle hides the other users' avatars but never the local one.
        Run("click Canvas/InteractionMenu/Settings/ShowAvatars");
        Assert.False(ann.transform.Find("Avatar").gameObject.activeSelf);
        Assert.True(NetworkClientMain.Instance.LocalUserBehaviour.transform.Find("Avatar").gameObject.activeSelf);
        // Someone joining after the toggle follows the current setting, so their avatar starts
        // hidden.
        Assert.False(Joined("Bob").transform.Find("Avatar").gameObject.activeSelf);
        Run("click Canvas/InteractionMenu/Settings/ShowAvatars");
        Assert.True(ann.transform.Find("Avatar").gameObject.activeSelf);
    }

    /// <summary>
    /// `Transform.Find` returns null for an unknown name, so `.gameObject` then throws. The name
    /// must be a path that exists under the model root.
    /// </summary>
    private static GameObject Part(string name) => AssemblyManager.Instance.RootNode.transform.Find(name).gameObject;

    /// <summary>
    /// The load locks the cursor; the user frees it and points at the part.
    /// </summary>
    private static void PointAtPart(string name)
    {
        PlayerManager.Instance.MouseLocked = false;
        // Aims at the centre of the part's renderer bounds. The one frame lets the gaze update the
        // focused object before anything reads it.
        Run(PointAt(Part(name).GetComponent<XR.CADModel.MeshNodeViewModel>().RendererBounds.center), "frames 1");
    }

    [Fact]
    public void ThePresentersHideAndShowByKeyReachTheOthersWithUndoAndTheirKeysDoNothing()
    {
        StartSession();
        RemoteUser ann = SessionServer.Instance.AddRemoteUser("Ann");
        LoadBehindTheChecks(Bracket);
        PointAtPart("LeftArm");
        Run("button Hide Component", "frames 1");
        Assert.False(Part("LeftArm").activeSelf);
        // The remote user's copy of the model shows the hide reached the server, not only the
        // local scene.
        Assert.Contains("LeftArm", ann.Model.HiddenComponents);
        Run("button Show Component", "frames 1");
        Assert.True(Part("LeftArm").activeSelf);
        Assert.Empty(ann.Model.HiddenComponents);
        // Undo reverts the last action, the Show, so the arm is hidden again. Show All then clears
        // every hidden component.
        Run("click Canvas/InteractionMenu/Modes/Undo");
        Assert.False(Part("LeftArm").activeSelf);
        Run("button Show All Components", "frames 1");
        Assert.True(Part("LeftArm").activeSelf);
        Assert.Empty(ann.Model.HiddenComponents);

        StartSession(() => ann = SessionServer.Instance.AddRemoteUser("Ann"));
        // The selection is sent before the model loads. Its outline shows on Base afterwards, so a
        // selection received early is applied once the model exists.
        ann.SelectComponent("Base");
        LoadBehindTheChecks(Bracket);
        PointAtPart("Base");
        // This user does not present, so the hide key changes nothing locally. A hide sent by the
        // presenting remote user still takes effect.
        Run("button Hide Component", "frames 1");
        Assert.True(Part("Base").activeSelf);
        ann.HideComponent("LeftArm");
        Assert.False(Part("LeftArm").activeSelf);
        Assert.True(Part("Base").GetComponent<XR.General.OutlineEffect>().enabled);
    }

    [Fact]
    public void ThePresentersModelMovesReachTheServerAndTheOtherUsersModelFollowsWhatItReceives()
    {
        StartSession();
        RemoteUser ann = SessionServer.Instance.AddRemoteUser("Ann");
        LoadBehindTheChecks(Bracket);
        Transform container = Find("Session/Model/ModelContainer").transform;
        container.localPosition = new Vector3(1f, 0f, 0f);
        // Six frames give the pose update time to reach the server before the remote copy is
        // compared.
        Run("frames 6");
        Assert.Equal(new Vector3(1f, 0f, 0f), ann.Model.Position);

        StartSession(() => ann = SessionServer.Instance.AddRemoteUser("Ann"));
        LoadBehindTheChecks(Bracket);
        container = Find("Session/Model/ModelContainer").transform;
        // A received move is eased rather than jumped to. Three frames in, the height lies
        // strictly between start and target, and after 120 more frames it has reached (0, 2, 0).
        ann.MoveModel(new Vector3(0f, 2f, 0f), Vector3.zero, 1f);
        Run("frames 3");
        Assert.InRange(container.localPosition.y, 0.1f, 1.9f);
        Run("frames 120");
        Assert.Equal(new Vector3(0f, 2f, 0f), container.localPosition);
    }

    [Fact]
    public void TheServersObjectsGetTheClientsComponentsAndEachActionTypeItsBehaviour()
    {
        StartSession();
        Assert.NotNull(NetworkClientMain.Instance.LocalUserBehaviour.GetComponent<ClientNetworkBehaviour>());
        Assert.True(NetworkClientMain.Instance.ModelBehaviour.IsHosting);
        // Takes the first pointer found, which in a one-user session is this user's. The
        // presenter's pointer starts as reticle only.
        PointerNetworkBehaviour pointer = UnityEngine.Object.FindObjectsOfType<PointerNetworkBehaviour>()[0];
        Assert.Equal(LaserVisualState.ReticleOnly, pointer.CurrentLaserVisualState.Value);
        Assert.True(pointer.GetComponentInChildren<PointerBehaviour>().IsHosting);
        Assert.Equal(typeof(NetworkedHideShowBehaviour), NetworkClientMain.Instance.ClientManager.GetNetworkBehaviour(NetworkedActionType.HideShow));
        Assert.NotNull(NetworkClientMain.Instance.ExperienceBehaviour.GetComponent<XR.ProductionLayout.NetworkedLayoutBehaviour>());
        Assert.NotNull(NetworkClientMain.Instance.ExperienceBehaviour.GetComponent<NetworkedUndoBehaviour>());

        StartSession(() => SessionServer.Instance.AddRemoteUser("Ann"));
        // With another user present there is more than one pointer, and every pointer must have
        // been given its client behaviour.
        Assert.All(UnityEngine.Object.FindObjectsOfType<PointerNetworkBehaviour>(), pointer => Assert.NotNull(pointer.GetComponentInChildren<PointerBehaviour>()));
    }

    [Fact]
    public void TransmittingThePointerSetsItsStateAndTellsItsListeners()
    {
        StartSession();
        bool told = false;
        // The listener records the flag it is handed, so the assert checks both the stored state
        // and that the event fired with true.
        Session.TransmittingPointerAction += isTransmitting => told = isTransmitting;
        Session.TransmitClientPointer(true);
        Assert.True(Session.IsTransmittingPointer && told);
    }

    [Fact]
    public void ThePresentersClickSelectsHidesOrShowsInfoByModeAndHoverShowsTheTooltipAnotherUserOnlyGetsInfo()
    {
        StartSession();
        RemoteUser ann = SessionServer.Instance.AddRemoteUser("Ann");
        LoadBehindTheChecks(Bracket);
        // In SwapMaterial mode a click selects the part, and the selection reaches the remote user
        // as the mesh name.
        Run("click Canvas/InteractionMenu/Modes/SwapMaterial");
        PointAtPart("Base");
        Run("hold Primary Click", "release Primary Click");
        Assert.Equal("MESH_Base", ann.Model.SelectedComponent);
        Run("click Canvas/InteractionMenu/Modes/SelectToHide");
        PointAtPart("LeftArm");
        // Hovering in SelectToHide shows the pointer tooltip before any click.
        Assert.True(Find("Canvas/PointerTooltip/Text").activeSelf);
        Run("hold Primary Click", "release Primary Click");
        Assert.False(Part("LeftArm/MESH_LeftArm").activeSelf);

        StartSession(() => SessionServer.Instance.AddRemoteUser("Ann"));
        LoadBehindTheChecks(Bracket);
        Run("click Canvas/InteractionMenu/Modes/SelectToHide");
        PointAtPart("LeftArm");
        // Someone who does not present clicking in SelectToHide hides nothing. ShowInfo still
        // gives them the metadata.
        Run("hold Primary Click", "release Primary Click");
        Assert.True(Part("LeftArm/MESH_LeftArm").activeSelf);
        Run("click Canvas/InteractionMenu/Modes/ShowInfo");
        PointAtPart("LeftArm");
        Run("hold Primary Click", "release Primary Click");
        RunUntil(() => Text("Canvas/MetaDataPanel/Data").Contains("Aluminium"));
    }

    [Fact]
    public void InALayoutPointCloudsAndTheProjectComeBackThroughTheServerThePresentersPoseReachesThisUserAndThePoseUiAndToolPanelFollowThePresenter()
    {
        RemoteUser ann = null;
        StartSession(() => ann = SessionServer.Instance.AddRemoteUser("Ann"));
        // Sets a private preference list so the tools are enabled. Without it the tool panel would
        // have no reason to appear later.
        Inspector.Set(PreferenceManager.Instance, "_enabledPreferences", new List<string> { "ToolsEnabled" });
        LoadBehindTheChecks(ModelId("Gearbox"), EMainExperienceType.Layout, ExperienceOf("Gearbox", "Line 1").Id);
        RunUntil(() => XR.ProductionLayout.ProductionLayoutManager.Instance != null && XR.ProductionLayout.ProductionLayoutManager.Instance.HasLayoutLoaded);
        string controls = "Layout/Components/Operator/Poseable(Clone)";
        // While another user presents, this user's pose UI and tool panel stay hidden.
        Assert.False(Find(controls + "/PoseUIManager/PoseUI").activeSelf || Find("ToolPanel").activeSelf);
        // A pose-change layout action from the presenter, sent with the ints {6, 1}, leaves the
        // operator's animator with `PoseIndex` 1.
        ann.SendAnyAction((int)BHVR_TYPE.LAYOUT_ACTION, 0, (int)Theorem.Collaboration.LayoutAction.PoseChange, new bool[0], new[] { 6, 1 }, new string[0], new Vector3[0]);
        Assert.Equal(1, Find(controls).GetComponent<Animator>().GetInteger("PoseIndex"));

        XR.ProductionLayout.NetworkedLayoutBehaviour layout = NetworkClientMain.Instance.ExperienceBehaviour.GetComponent<XR.ProductionLayout.NetworkedLayoutBehaviour>();
        XR.ProductionLayout.LayoutActionHandler handler = Find("Layout").GetComponent<XR.ProductionLayout.LayoutActionHandler>();
        Guid cloud = Guid.NewGuid();
        // Point clouds are keyed by slot. Adding to slot 3 stores the id with the unsigned value
        // 2, and removing slot 3 empties the table.
        layout.PointCloudAdd(3, cloud, 2);
        layout.OpenCintooProject("Hall");
        Assert.Equal(((cloud, 2u), "Hall"), (handler.PointClouds[3], handler.CintooProject));
        layout.PointCloudRemove(3);
        layout.CloseCintooProject();
        Assert.Equal((0, ""), (handler.PointClouds.Count, handler.CintooProject));

        // Once the presenter leaves, this user takes over, and the pose UI and tool panel appear.
        ann.Leave();
        Assert.True(Find(controls + "/PoseUIManager/PoseUI").activeSelf && Find("ToolPanel").activeSelf);
    }
}
