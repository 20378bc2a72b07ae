using Theorem.BootFiles;
using UnityEngine;
using XR.CADModel;
using XR.General;
using XR.MetaData;
using XR.ModelSelect;
using XR.MultiUserClient;
using XR.RoomTransition;
using XR.UndoRedo;
using XR.Visibility;
using static Inspector;

/// <summary>
/// Builds the multi-user session as the scene files would. The application's scene holds the
/// viewer's managers, player, canvas and menus, and is loaded first (the comments manager reads
/// the gaze manager as it is made); the session's scene is loaded beside it with the session's
/// root in place of the viewer's: MultiUserManager, the session's client and client manager, the
/// model's view model and container, the comments, the save dialog, and the managers the session
/// calls.
/// </summary>
public static class SessionScene
{
    public static void BuildApplication() => ViewerScene.Build((canvas, undo) => { });

    public static void Build()
    {
        Transform canvas = EngineHost.Find("Canvas").transform;
        UndoManager undo = EngineHost.Find("ApplicationManager").GetComponent<UndoManager>();
        GameObject session = new GameObject("Session");
        (CADModelViewModel model, Transform container, MetaDataManager metaData) = ViewerScene.BuildModel(session.transform, canvas, undo);
        Child("BootFiles", session.transform).AddComponent<BaseBootFilesManager>();
        Child("ModelRefresh", session.transform).AddComponent<BaseSelectableRefreshManager>();
        Child("PointerPins", session.transform).AddComponent<PointerPlacementBehaviour>();

        GameObject network = Child("NetworkClient", session.transform);
        ClientManager clientManager = network.AddComponent<ClientManager>();
        Set(clientManager, "modelContainer", container);
        GameObject pointer = new GameObject("Pointer");
        EngineHost.MakePrefab(pointer);
        Set(clientManager, "localPointerPrefab", pointer);
        NetworkClientMain client = network.AddComponent<NetworkClientMain>();
        Set(client, "_clientManager", clientManager);
        Set(client, "_userName", System.Environment.UserName);
        GameObject spectator = new GameObject("SpectatingUser");
        EngineHost.MakePrefab(spectator);
        Set(client, "_spectatingUserPrefab", spectator);

        SaveSessionViewModel save = Ui("SaveSession", canvas, 0f, 150f).AddComponent<SaveSessionViewModel>();
        Set(save, "_panel", save.gameObject);
        Label("Question", save.transform, "Do you want to save this session?");
        Button("Yes", save.transform, -100f, -50f, "Yes", save.Yes);
        Button("No", save.transform, 100f, -50f, "No", save.No);
        save.gameObject.SetActive(false);
        Set(EngineHost.Find("ApplicationManager").GetComponent<InteractionMenuManager>(), "_saveSessionVM", save);

        MultiUserManager manager = Child("MultiUserManager", session.transform).AddComponent<MultiUserManager>();
        manager.gameObject.AddComponent<AudioSource>();
        Set(manager, "modelContainer", container);
        Set(manager, "modelVM", model);
        Set(manager, "commentsManager", CommentsBuilder.Build(canvas, canvas.Find("InteractionMenu")));
        Set(manager, "dataPanelManager", metaData);
        Set(manager, "transitionManager", Child("Transition", session.transform).AddComponent<TransitionManager>());
        Set(manager, "_hideShowManager", Child("HideShow", session.transform).AddComponent<HideShowManager>());
        Set(manager, "presenterClip", new AudioClip { name = "Presenter" });
        Set(manager, "presenterChangedClip", new AudioClip { name = "Presenter Changed" });
    }
}
