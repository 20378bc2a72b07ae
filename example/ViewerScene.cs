/*
 * Assembles the whole viewer scene in code by adding components and writing their serialized
 * fields by name through Set, which hands back the object it was given so calls can be chained.
 * Build first makes the managers, the player and the canvas with its menus and panels. It calls
 * the root builder last, because the root's model and metadata managers find panels such as
 * ModelMenu and MetaDataPanel on the canvas by path. The parameterless Build uses the viewer root
 * plus the axes gizmo; other callers can pass their own root and reuse BuildModel and ErrorPanel.
 * Row, button and ruler templates are made without a parent and passed to EngineHost.MakePrefab.
 */
using System.Collections.Generic;
using Theorem.InteractionMenu;
using Theorem.Minimap;
using TheoremDesktop.InteractionSystem;
using TMPro;
using TS_PMI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XR.Animation;
using XR.Assembly;
using XR.CADLoad;
using XR.CADModel;
using XR.External;
using XR.General;
using XR.MediaCapture;
using XR.Measurement;
using XR.MetaData;
using XR.ModelSelect;
using XR.Player;
using XR.ProductStructure;
using XR.ProductionLayout;
using XR.RoomTransition;
using XR.SwapMaterial;
using XR.UndoRedo;
using XR.Visibility;
using static Inspector;

/// <summary>
/// Builds the viewer scene as its scene file would: the objects, their components, their serialized
/// fields and the events wired in the inspector. It holds no logic of its own.
/// </summary>
public static class ViewerScene
{
    /// <summary>
    /// Models are put on this layer; the masks below shift 1 by it, so 1 &lt;&lt; 8 gives 256.
    /// </summary>
    public const int ModelLayer = 8;

    /// <summary>
    /// The layer of the rulers' ends, which rulers are not measured on.
    /// </summary>
    public const int RulerLayer = 9;

    /// <summary>
    /// The root built here is the viewer plus the axes gizmo, which sits outside the viewer object.
    /// </summary>
    public static void Build() => Build((canvas, undo) =>
    {
        BuildViewer(canvas, undo);
        BuildAxes();
    });

    /// <summary>
    /// The scene's managers, player, canvas, menus and panels, with the root that runs them: the
    /// viewer's, or the session's.
    /// </summary>
    public static void Build(System.Action<Transform, UndoManager> buildRoot)
    {
        // UI clicks and navigation need this event system with its input module.
        new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModuleWrapper));
        GameObject app = new GameObject("ApplicationManager");
        ApplicationManager applicationManager = app.AddComponent<ApplicationManager>();
        // Each Set writes the named private serialized field, as the scene file's inspector values
        // would.
        Set(applicationManager, "_customUrl", Servers.ModelServerUrl);
        Set(app.AddComponent<WorldSceneManager>(), "_lastLoadedWorldScene", Scenes.WorldScene);
        Set(app.AddComponent<BaseLicensingManager>(), "_licenceServerUrl", Servers.LicenceServerUrl);
        Set(app.AddComponent<BaseLoadManager>(), "_modelLayer", ModelLayer);
        app.AddComponent<AssemblyManager>();
        app.AddComponent<PreferenceManager>();
        // Kept so the root builder can tie the undo manager to its model.
        UndoManager undo = app.AddComponent<UndoManager>();
        app.AddComponent<BaseAnimationManager>();
        app.AddComponent<BasePMIManager>();
        app.AddComponent<BaseProductStructureManager>();
        Set(applicationManager, "_mediaCaptureManager", app.AddComponent<MediaCaptureManager>());
        // Its default selectable and input pairs are filled in at the end, once the controls
        // button and the form exist.
        UINavigationManager navigation = new GameObject("UINavigationManager").AddComponent<UINavigationManager>();

        Camera uiCamera = new GameObject("UICamera").AddComponent<Camera>();
        GazeManagerDesktop gaze = new GameObject("GazeManager").AddComponent<GazeManagerDesktop>();
        Set(gaze, "_uiCamera", uiCamera);
        // The gaze targets only the model layer: 1 << 8 = 256.
        Set(gaze, "_hologramLayers", (LayerMask)(1 << ModelLayer));
        Set(gaze, "_fpsPointerManagerTransform", new GameObject("FPSPointerManager").transform);
        // The MouseGesture is added next to the GestureManagerDesktop, and its swipe limits of 0.3
        // and 50 are read back through GetComponent on the same object.
        GameObject gestures = new GameObject("GestureManager", typeof(GestureManagerDesktop));
        Set(gestures.AddComponent<MouseGesture>(), "_maxSwipeTime", 0.3f);
        Set(gestures.GetComponent<MouseGesture>(), "_minSwipeDistance", 50f);
        MeasurementBehaviour measurement = BuildMeasurement();
        GameObject player = new GameObject("Player");
        // The first-person camera is a child of the player, so it moves with the player.
        Set(gaze, "_fpsCamera", Child("FPSCamera", player.transform).AddComponent<Camera>());
        // The MainCamera tag lets Unity's Camera.main find this camera.
        gaze.FPSCamera.gameObject.tag = "MainCamera";

        // The canvas is sized 1920 by 1080 below, so 960 and 540 are half of each side.
        Transform canvas = Ui("Canvas", null, 960f, 540f).transform;
        canvas.gameObject.AddComponent<Canvas>();
        canvas.gameObject.AddComponent<CanvasScaler>();
        ((RectTransform)canvas).sizeDelta = new Vector2(1920f, 1080f);
        // The player builder creates the interaction menu's CanvasGroup, so the
        // InteractionMenuManager can only be given it afterwards.
        CanvasGroup menuGroup = BuildPlayer(player, applicationManager, gaze, canvas);
        InteractionMenuManager interactionMenu = app.AddComponent<InteractionMenuManager>();
        Set(interactionMenu, "_menuCanvasGroup", menuGroup);

        ButtonBehaviour controls = BuildControlsPanel(canvas);
        List<InputSubmitPair> pairs = BuildForm(canvas);
        // Menu rows go under the menu group's transform, so they fade with the group when the
        // player manager fades it.
        BuildInteractionMenu(menuGroup.transform, undo);
        BuildMeasureRow(menuGroup.transform, measurement);
        Button("Models", menuGroup.transform, 150f, 200f, "Models", interactionMenu.ShowModelSelection);
        BuildTooltip(canvas);
        GameObject overlay = Ui("OverlayMenu", canvas);
        Label("Title", overlay.transform, "Menu");
        // The overlay starts hidden, and its manager is given the object to show.
        overlay.SetActive(false);
        Set(canvas.gameObject.AddComponent<OverlayMenuManager>(), "_overlayMenu", overlay);
        // This must run before the root builder, which looks up ModelMenu and MetaDataPanel on the
        // canvas by name.
        BuildViewerPanels(canvas, applicationManager, interactionMenu, gaze);
        ProductStructureBuilder.Build(canvas, menuGroup.transform);

        Set(navigation, "_sceneDefaultSelectable", controls);
        Set(navigation, "_listOfInputSubmitPairs", pairs);
        // Runs last, once every panel the root's managers look up already exists.
        buildRoot(canvas, undo);
    }

    /// <summary>
    /// The viewer itself, under a root that is unloaded as a whole: VRStart, the model's view model
    /// and container, and the viewer's managers.
    /// </summary>
    private static void BuildViewer(Transform canvas, UndoManager undo)
    {
        GameObject viewer = new GameObject("Viewer", typeof(KeepLoadedBehaviour));
        (CADModelViewModel model, Transform container, MetaDataManager metaData) = BuildModel(viewer.transform, canvas, undo);
        // VRStart gets its references as separate children of the viewer object.
        VRStart start = Child("VRStart", viewer.transform).AddComponent<VRStart>();
        Set(start, "dataPanelManager", metaData);
        Set(start, "modelContainer", container);
        Set(start, "modelVM", model);
        Set(start, "transitionManager", Child("Transition", viewer.transform).AddComponent<TransitionManager>());
        Set(start, "worldSceneVM", Child("WorldScene", viewer.transform).AddComponent<WorldSceneViewModel>());
        Set(start, "_hideShowManager", Child("HideShow", viewer.transform).AddComponent<HideShowManager>());
    }

    /// <summary>
    /// What a root that shows models holds: the model's view model and container, the metadata
    /// manager and the feedback sounds.
    /// </summary>
    public static (CADModelViewModel, Transform, MetaDataManager) BuildModel(Transform root, Transform canvas, UndoManager undo)
    {
        // The model sits 1.2 up and 3 forward of the root's origin.
        CADModelViewModel model = Child("Model", root).AddComponent<CADModelViewModel>();
        model.transform.localPosition = new Vector3(0f, 1.2f, 3f);
        // Loaded geometry goes under this container, which the view model knows as _model.
        Transform container = Child("ModelContainer", model.transform).transform;
        Set(model, "_model", container.gameObject);
        // canvas.Find takes a path under the canvas, so these panels must already exist when this
        // runs; Transform.Find also finds children that are inactive.
        Set(model, "_menu", canvas.Find("ModelMenu").gameObject);
        Set(model, "_transformControls", canvas.Find("ModelMenu/TransformControls").gameObject);
        // Each call points the shared undo manager at this root's model, so the last root built
        // wins.
        Set(undo, "_model", model.transform);
        MetaDataManager metaData = Child("MetaData", root).AddComponent<MetaDataManager>();
        Set(metaData, "_panel", canvas.Find("MetaDataPanel").gameObject);
        // The Title and Data names must match the labels created for MetaDataPanel.
        Set(metaData, "_title", canvas.Find("MetaDataPanel/Title").GetComponent<TextMeshProUGUI>());
        Set(metaData, "_data", canvas.Find("MetaDataPanel/Data").GetComponent<TextMeshProUGUI>());
        // The inner Set returns the AudioFeedbackManager, so the outer Set writes _tapClip on the
        // same component.
        Set(Set(Child("AudioFeedback", root).AddComponent<AudioFeedbackManager>(), "_failClip", new AudioClip { name = "Fail" }), "_tapClip", new AudioClip { name = "Tap" });
        return (model, container, metaData);
    }

    /// <summary>
    /// The viewer's panels on the canvas: model selection, error, progress, pointer tooltip,
    /// metadata, the model's menu, the material panel, the minimap and the fade.
    /// </summary>
    private static void BuildViewerPanels(Transform canvas, ApplicationManager applicationManager, InteractionMenuManager interactionMenu, GazeManagerDesktop gaze)
    {
        // The selection panel's CanvasGroup becomes its _menu, and its Exit and Close buttons call
        // the view model directly.
        SelectModelViewModel selection = Ui("ModelSelection", canvas, 500f, 300f).AddComponent<SelectModelViewModel>();
        Set(selection, "_menu", selection.gameObject.AddComponent<CanvasGroup>());
        Set(selection, "_status", Label("Status", selection.transform, ""));
        Set(selection, "_rows", Ui("Rows", selection.transform).transform);
        Button("Exit", selection.transform, 300f, 0f, "Exit", selection.Exit);
        Button("Close", selection.transform, 300f, -50f, "Close", selection.Close);
        // The row and button are made with no parent and passed to MakePrefab, then given to the
        // selection view model as templates.
        GameObject row = Ui("Row", null);
        EngineHost.MakePrefab(row);
        Label("Name", row.transform, "");
        Set(selection, "_rowPrefab", row);
        ButtonBehaviour buttonPrefab = Button("Button", null, 0f, 0f, "");
        EngineHost.MakePrefab(buttonPrefab.gameObject);
        Set(selection, "_buttonPrefab", buttonPrefab);
        // The application manager and the interaction menu share the same selection view model.
        Set(applicationManager, "_modelSelectionMenu", selection);
        Set(interactionMenu, "_selectModelViewModel", selection);

        Set(applicationManager, "_errorDisplay", ErrorPanel(canvas));

        // The progress panel starts hidden and is shared by the application manager and the
        // interaction menu.
        ProgressPanelViewModel progress = Ui("ProgressPanel", canvas, 0f, -200f).AddComponent<ProgressPanelViewModel>();
        Set(progress, "_panel", progress.gameObject);
        Set(progress, "_message", Label("Message", progress.transform, ""));
        Set(progress, "_progress", Label("Progress", progress.transform, ""));
        progress.gameObject.SetActive(false);
        Set(applicationManager, "_progressIndicator", progress);
        Set(interactionMenu, "_progressIndicator", progress);

        TooltipViewModel pointerTooltip = Ui("PointerTooltip", canvas).AddComponent<TooltipViewModel>();
        Set(pointerTooltip, "_tooltip", Label("Text", pointerTooltip.transform, "").gameObject);
        // Read before the text is deactivated, because GetComponentInChildren skips inactive
        // children by default.
        Set(pointerTooltip, "_text", pointerTooltip.GetComponentInChildren<TextMeshProUGUI>());
        pointerTooltip.transform.Find("Text").gameObject.SetActive(false);
        Set(applicationManager, "_pointerTooltip", pointerTooltip);

        QuestionDialogViewModel question = Ui("QuestionDialog", canvas, 0f, 100f).AddComponent<QuestionDialogViewModel>();
        Set(question, "_questionText", Label("Question", question.transform, ""));
        Button("Yes", question.transform, -100f, -50f, "Yes", question.Yes);
        Button("No", question.transform, 100f, -50f, "No", question.No);
        question.gameObject.SetActive(false);
        Set(interactionMenu, "_questionDlg", question);

        // Title and Data are the names BuildModel looks up; the panel starts hidden.
        GameObject metaData = Ui("MetaDataPanel", canvas, 700f, -100f);
        Label("Title", metaData.transform, "");
        Label("Data", metaData.transform, "");
        metaData.SetActive(false);

        // ModelMenu/TransformControls is the path BuildModel finds, so both names must stay as
        // they are.
        GameObject modelMenu = Ui("ModelMenu", canvas, 700f, 100f);
        Transform transformControls = Ui("TransformControls", modelMenu.transform).transform;
        Button("ResetScale", transformControls, 0f, 50f, "Reset Scale", interactionMenu.ResetScale);
        Button("ResetOrientation", transformControls, 0f, 0f, "Reset Orientation", interactionMenu.ResetOrientation);
        // One button per ViewDirection value, stacked 50 down per value: 0 sits at y 0, 1 at -50,
        // 2 at -100.
        foreach (ViewDirection direction in System.Enum.GetValues(typeof(ViewDirection)))
        {
            // The foreach variable is new on each pass, so each button's lambda passes its own
            // direction.
            Button(direction.ToString(), transformControls, 100f, -50f * (int)direction, direction.ToString(), () => interactionMenu.SetViewDirection((int)direction));
        }
        modelMenu.SetActive(false);

        SwapMaterialManager materials = Ui("MaterialPanel", canvas, 700f, -300f).AddComponent<SwapMaterialManager>();
        Set(materials, "_selectionText", Label("Selection", materials.transform, ""));
        Set(materials, "_configurationsText", Label("Configurations", materials.transform, ""));

        MinimapManager minimap = Ui("Minimap", canvas, 800f, 400f).AddComponent<MinimapManager>();
        Set(minimap, "_minimap", Ui("Map", minimap.transform));
        // The map camera is its own object, not a child of the canvas.
        Set(minimap, "_mapCamera", new GameObject("MapCamera").AddComponent<Camera>());

        CanvasGroup fade = Ui("Fade", canvas).AddComponent<CanvasGroup>();
        // The fade starts transparent, and the gaze manager is given it to fade.
        fade.alpha = 0f;
        Set(gaze, "_fadeCanvas", fade);
    }

    /// <summary>
    /// An error panel, closed by its Close.
    /// </summary>
    public static ErrorPanelViewModel ErrorPanel(Transform parent)
    {
        // Usable under any parent; the panel starts hidden and is its own _panel, so Close can
        // hide it.
        ErrorPanelViewModel error = Ui("ErrorPanel", parent, 0f, -300f).AddComponent<ErrorPanelViewModel>();
        Set(error, "_panel", error.gameObject);
        Set(error, "_title", Label("Title", error.transform, ""));
        Set(error, "_message", Label("Message", error.transform, ""));
        Button("Close", error.transform, 200f, 0f, "Close", error.Close);
        error.gameObject.SetActive(false);
        return error;
    }

    /// <summary>
    /// The player with its camera, navigation and teleport, the HUD and the settings panel. Returns
    /// the interaction menu's group, which fades with the mouse lock.
    /// </summary>
    private static CanvasGroup BuildPlayer(GameObject player, ApplicationManager applicationManager, GazeManagerDesktop gaze, Transform canvas)
    {
        Set(applicationManager, "_playerTransform", player.transform);
        player.AddComponent<Player>();
        Set(player.AddComponent<DesktopInputModule>(), "_cameraTransform", gaze.FPSCamera.transform);
        PlayerManager playerManager = player.AddComponent<PlayerManager>();
        NavigationBehaviourDesktop navigation = player.AddComponent<NavigationBehaviourDesktop>();
        TeleportationManagerDesktop teleport = player.AddComponent<TeleportationManagerDesktop>();
        // Unity's built-in Ignore Raycast layer keeps raycasts with the default mask from hitting
        // the player's own box.
        player.layer = LayerMask.NameToLayer("Ignore Raycast");
        // The box is 0.5 wide, 1.8 tall and 0.5 deep.
        player.AddComponent<BoxCollider>().size = new Vector3(0.5f, 1.8f, 0.5f);
        player.AddComponent<PlayerCollider>();
        Set(navigation, "_gazeManager", gaze);
        Set(navigation, "_teleportationManager", teleport);
        // The head indicator is a child of the teleport marker, so hiding the marker hides both.
        GameObject marker = Child("TeleportMarker", player.transform);
        Transform head = Child("HeadIndicator", marker.transform).transform;
        head.localScale = new Vector3(0.2f, 0.2f, 0.2f);
        marker.SetActive(false);
        Set(teleport, "_navigationBehaviour", navigation);
        Set(teleport, "_teleportMarker", marker);
        Set(teleport, "_headEndPositionIndicator", head);
        // The line renderer is added on the head indicator, not on the marker.
        Set(teleport, "_headEndPositionLineRenderer", head.gameObject.AddComponent<LineRenderer>());

        CrosshairBehaviour hud = Ui("Hud", canvas).AddComponent<CrosshairBehaviour>();
        Set(hud, "_crosshair", Label("Crosshair", hud.transform, "+").gameObject);
        Set(hud, "_navigationModeHintText", Label("NavigationModeHint", hud.transform, ""));

        GameObject menu = Ui("InteractionMenu", canvas, -800f, 0f);
        CanvasGroup menuGroup = menu.AddComponent<CanvasGroup>();
        // Only the interaction menu's group is in the player manager's fade list.
        Set(playerManager, "_canvasGroupsToFade", new List<CanvasGroup> { menuGroup });

        GameObject settings = Ui("Settings", menu.transform, 0f, -300f);
        Toggle toggle = Ui("ShowAvatars", settings.transform).AddComponent<Toggle>();
        Label("Label", toggle.transform, "Show Avatars");
        // isOn is set before the listener is added, so building calls no ShowAvatars.
        toggle.isOn = true;
        // Set returns the new InteractionMenuToggle, which then becomes the avatar behaviour's
        // _avatarToggle.
        InteractionMenuToggle avatarToggle = Set(toggle.gameObject.AddComponent<InteractionMenuToggle>(), "_linkedToggle", toggle);
        AvatarControlBehaviour avatars = Set(settings.AddComponent<AvatarControlBehaviour>(), "_avatarToggle", avatarToggle);
        toggle.onValueChanged.AddListener(avatars.ShowAvatars);
        return menuGroup;
    }

    /// <summary>
    /// The interaction menu: the mode toggles (a click on a part hides it, selects it for a
    /// material swap, or shows its data), Undo All, the gesture buttons with their tooltips, and a
    /// hover label.
    /// </summary>
    private static void BuildInteractionMenu(Transform menu, UndoManager undo)
    {
        Transform modes = Ui("Modes", menu, 150f, 0f).transform;
        Toggle selectToHide = Ui("SelectToHide", modes, 0f, 100f).AddComponent<Toggle>();
        // The mode toggles read ApplicationManager.Instance each time they change, not when the
        // menu is built.
        selectToHide.onValueChanged.AddListener(isOn => ApplicationManager.Instance.IsSelectToHide = isOn);
        Toggle swapMaterial = Ui("SwapMaterial", modes, 0f, 50f).AddComponent<Toggle>();
        swapMaterial.onValueChanged.AddListener(isOn => ApplicationManager.Instance.IsSwapMaterialMode = isOn);
        Toggle showInfo = Ui("ShowInfo", modes).AddComponent<Toggle>();
        showInfo.onValueChanged.AddListener(isOn => ApplicationManager.Instance.IsShowInfoMode = isOn);
        // The undo buttons call the undo manager that BuildModel points at the model.
        Button("UndoAll", modes, 0f, -50f, "Undo All", undo.UndoAll);
        Button("Undo", modes, 0f, -100f, "Undo", undo.Undo);
        Button("Redo", modes, 60f, -100f, "Redo", undo.Redo);
        (string, GestureAction, string)[] gestures =
        {
            ("Select", GestureAction.Tap, "Click a part to select it."),
            ("Zoom", GestureAction.Zoom, "Scroll or use the arrow keys to zoom."),
            ("Revolve", GestureAction.RotateAboutY, "Turn the model about its vertical axis."),
            ("Rotate", GestureAction.RotateHV, "Drag to turn the model in any direction."),
            ("Move", GestureAction.Follow, "Hold to move the model with the pointer.")
        };
        // The gesture buttons step down 50 from 200: Select at 200, Zoom 150, Revolve 100, Rotate
        // 50, Move 0.
        float y = 200f;
        foreach ((string name, GestureAction gesture, string description) in gestures)
        {
            // Each lambda captures its own gesture, and the gesture manager is looked up when the
            // button is clicked.
            ButtonBehaviour button = Button(name, menu, 0f, y, name, () => BaseGestureManager.Instance.SetGesture(gesture));
            // The name shown on the tooltip is the same as the button's label.
            Set(button.gameObject.AddComponent<TooltipBehaviour>(), "_tooltipName", name);
            Set(button.GetComponent<TooltipBehaviour>(), "_tooltipDescription", description);
            y -= 50f;
        }
        TextHoverTooltip hover = Label("Version", menu, "Version 1.0").gameObject.AddComponent<TextHoverTooltip>();
        Set(hover, "_textToHover", hover.GetComponent<TextMeshProUGUI>());
        Set(hover, "_tooltipOther", "The version of this viewer.");
    }

    /// <summary>
    /// The interaction menu's measure row: measuring and deleting rulers (one at a time), and
    /// vertex snapping.
    /// </summary>
    private static void BuildMeasureRow(Transform menu, MeasurementBehaviour measurement)
    {
        // The ToggleGroup keeps Measure and Delete from being on together; VertexSnap stays
        // outside it.
        GameObject row = Ui("Measure", menu, 150f, -150f);
        ToggleGroup group = row.AddComponent<ToggleGroup>();
        Toggle measure = Ui("Measure", row.transform).AddComponent<Toggle>();
        measure.group = group;
        measure.onValueChanged.AddListener(measurement.SetMeasureMode);
        Toggle delete = Ui("Delete", row.transform, 0f, -50f).AddComponent<Toggle>();
        delete.group = group;
        delete.onValueChanged.AddListener(measurement.MeasureDelete);
        Toggle vertexSnap = Ui("VertexSnap", row.transform, 0f, -100f).AddComponent<Toggle>();
        // isOn is set before the listener is added, so building pushes no value to IsVertexSnapOn;
        // only later changes do.
        vertexSnap.isOn = true;
        vertexSnap.onValueChanged.AddListener(isOn => measurement.IsVertexSnapOn = isOn);
        // MenuRowMeasure gets all three toggles so it can read and set their states.
        MenuRowMeasure menuRow = Set(row.AddComponent<MenuRowMeasure>(), "_measureToggle", measure);
        Set(menuRow, "_deleteToggle", delete);
        Set(menuRow, "_vertexSnapToggle", vertexSnap);
    }

    /// <summary>
    /// The measurement behaviour, with the rulers' display settings and the ruler it makes: the
    /// room (the default layer) and the models can be measured, the room as scene geometry.
    /// </summary>
    private static MeasurementBehaviour BuildMeasurement()
    {
        // The RulerDisplayManager is added when the object is created, next to the
        // MeasurementBehaviour.
        GameObject measurement = new GameObject("Measurement", typeof(RulerDisplayManager));
        MeasurementBehaviour behaviour = measurement.AddComponent<MeasurementBehaviour>();
        // << binds tighter than |, so this is 1 | 256 = 257: layer 0 (Default) and the model
        // layer. RulerLayer 9 is left out.
        Set(behaviour, "measureCompatibleLayers", (LayerMask)(1 | 1 << ModelLayer));
        // Scene geometry is layer 0 alone, mask 1.
        Set(behaviour, "sceneGeometryLayer", (LayerMask)1);
        Set(behaviour, "_CADModelLayer", (LayerMask)(1 << ModelLayer));
        // Set returns the behaviour, so the prefab is stored and the behaviour is returned in one
        // step.
        return Set(behaviour, "_rulerPrefab", RulerPrefab());
    }

    /// <summary>
    /// A ruler: its line, its label (whose text is also the ends' tip), and at each end an
    /// attachment point and a small box of a node on the ruler layer.
    /// </summary>
    private static RulerLine RulerPrefab()
    {
        GameObject ruler = new GameObject("Ruler", typeof(LineRenderer));
        EngineHost.MakePrefab(ruler);
        // The LineRenderer was added when the ruler was created and is fetched here for _line.
        RulerLine line = Set(ruler.AddComponent<RulerLine>(), "_line", ruler.GetComponent<LineRenderer>());
        TextTipBehaviour tip = Child("Label", ruler.transform).AddComponent<TextTipBehaviour>();
        // The inner Set returns the tip; its TextMeshPro is fetched back and becomes the line's
        // _label, so the line and the ends' tip share one text.
        Set(line, "_label", Set(tip, "_text", tip.gameObject.AddComponent<TextMeshPro>()).GetComponent<TextMeshPro>());
        // For Start this makes StartPoint and StartNode, and writes _attachmentPointStart and
        // _startNode.
        foreach (string end in new[] { "Start", "End" })
        {
            Transform point = Child(end + "Point", ruler.transform).transform;
            point.gameObject.AddComponent<RulerAttachPoint>();
            GameObject node = Child(end + "Node", ruler.transform);
            // Ruler nodes get their own layer, which the measurable mask of 257 leaves out.
            node.layer = RulerLayer;
            // Each end is a 0.04 cube collider the pointer can hit.
            node.AddComponent<BoxCollider>().size = new Vector3(0.04f, 0.04f, 0.04f);
            node.AddComponent<MeshRenderer>();
            RulerEndNode endNode = Set(node.AddComponent<RulerEndNode>(), "_attachmentPoint", point);
            Set(endNode, "_textTip", tip);
            Set(line, "_attachmentPoint" + end, point);
            Set(line, "_" + end.ToLowerInvariant() + "Node", endNode);
        }
        return line;
    }

    /// <summary>
    /// A single tooltip of 300 by 80 that TooltipManager shows for the tooltip behaviours on the
    /// menu buttons; it needs the Canvas component that Build adds before this runs.
    /// </summary>
    private static void BuildTooltip(Transform canvas)
    {
        GameObject tooltip = Ui("Tooltip", canvas);
        tooltip.AddComponent<CanvasGroup>();
        ((RectTransform)tooltip.transform).sizeDelta = new Vector2(300f, 80f);
        TooltipManager manager = tooltip.AddComponent<TooltipManager>();
        Set(manager, "_tooltipGameObject", tooltip);
        Set(manager, "_tooltipNameText", Label("Name", tooltip.transform, ""));
        Set(manager, "_tooltipDescriptionText", Label("Description", tooltip.transform, ""));
        Set(manager, "_canvas", canvas.GetComponent<Canvas>());
    }

    /// <summary>
    /// The axes gizmo's handles, each a box that the pointer can grab (the translate handles are
    /// long along their own y, the turn handles flat across their own z), and its test object.
    /// </summary>
    private static void BuildAxes()
    {
        GameObject axes = new GameObject("Axes");
        // The gizmo stands 1.7 up and 8 forward in world space, with no parent.
        axes.transform.localPosition = new Vector3(0f, 1.7f, 8f);
        AxesBehaviour behaviour = axes.AddComponent<AxesBehaviour>();
        // The AxesController is taken from the axes object after the AxesBehaviour is added.
        Set(axes.GetComponent<AxesController>(), "_axesTransform", axes.transform);
        (string, AxisType, Vector3, Vector3)[] handles =
        {
            ("_translateXAxis", AxisType.TranslateX, new Vector3(0.6f, 0f, 0f), new Vector3(0f, 0f, 90f)),
            ("_translateYAxis", AxisType.TranslateY, new Vector3(0f, 0.6f, 0f), Vector3.zero),
            ("_translateZAxis", AxisType.TranslateZ, new Vector3(0f, 0f, 0.6f), new Vector3(90f, 0f, 0f)),
            ("_rotateXAxis", AxisType.RotateX, new Vector3(0f, -0.9f, 0f), new Vector3(0f, 90f, 0f)),
            ("_rotateYAxis", AxisType.RotateY, new Vector3(-0.9f, 0f, 0f), new Vector3(90f, 0f, 0f)),
            ("_rotateZAxis", AxisType.RotateZ, new Vector3(0.65f, 0.65f, 0f), Vector3.zero)
        };
        // Each handle sits at its offset, turned so its shape lies on its axis. TranslateX is
        // turned 90° about z, so its long y lies along x. RotateX is turned 90° about y, so its
        // flat face looks along x.
        foreach ((string field, AxisType axis, Vector3 position, Vector3 turn) in handles)
        {
            GameObject handle = Child(axis.ToString(), axes.transform);
            handle.transform.localPosition = position;
            handle.transform.localRotation = Quaternion.Euler(turn);
            // Relies on the enum order: the three translate values come before the rotate values.
            // Translate handles are 0.05 by 0.6 by 0.05; turn handles are 0.2 by 0.2 by 0.05.
            handle.transform.localScale = axis <= AxisType.TranslateZ ? new Vector3(0.05f, 0.6f, 0.05f) : new Vector3(0.2f, 0.2f, 0.05f);
            handle.AddComponent<BoxCollider>();
            Set(handle.AddComponent<AxisHandleBehaviour>(), "_axis", axis);
            Set(handle.GetComponent<AxisHandleBehaviour>(), "_axesBehaviour", behaviour);
            // The field names in the table must match AxesBehaviour's serialized fields.
            Set(behaviour, field, handle);
        }
        GameObject testObject = new GameObject("TestObject", typeof(BoxCollider));
        // The test object is a half-size box at 2, 1.7, 6, near the gizmo.
        testObject.transform.localPosition = new Vector3(2f, 1.7f, 6f);
        testObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        Set(axes.GetComponent<AxesController>(), "_testObject", testObject);
    }

    /// <summary>
    /// Builds the hidden controls listing with its row templates. It returns the Controls button,
    /// whose click gets both Initialise and a call that enables the panel, and which becomes the
    /// navigation's default selectable.
    /// </summary>
    private static ButtonBehaviour BuildControlsPanel(Transform canvas)
    {
        ControlsListingPanel controlsPanel = Ui("ControlsPanel", canvas).AddComponent<ControlsListingPanel>();
        ButtonBehaviour controls = Button("Controls", canvas, -300f, 250f, "Controls", controlsPanel.Initialise, () => controlsPanel.SetEnabled(true));
        Label("Title", controlsPanel.transform, "Controls");
        Button("Close", controlsPanel.transform, 300f, 250f, "Close", () => controlsPanel.SetEnabled(false));
        // Rows are placed under Rows, 200 above the panel's centre.
        Set(controlsPanel, "_rowParent", Ui("Rows", controlsPanel.transform, 0f, 200f).transform);
        Set(controlsPanel, "_controlsTitleRowPrefab", TitleRowPrefab());
        Set(controlsPanel, "_controlsListingRowPrefab", ListingRowPrefab());
        controlsPanel.gameObject.SetActive(false);
        return controls;
    }

    /// <summary>
    /// A form panel with two text fields, each paired with its submit button.
    /// </summary>
    private static List<InputSubmitPair> BuildForm(Transform canvas)
    {
        GameObject form = Ui("FormPanel", canvas);
        // Open sits on the canvas, not in the form, so it can still be clicked while the form is
        // hidden.
        ButtonBehaviour open = Button("Open", canvas, -300f, 200f, "Open Form", () => form.SetActive(true));
        // The TMP_InputField is read back from the same object after InputFieldBehaviour is added.
        TMP_InputField nameField = Ui("NameField", form.transform, -100f, 100f).AddComponent<InputFieldBehaviour>().GetComponent<TMP_InputField>();
        ButtonBehaviour save = Button("Save", form.transform, 100f, 100f, "Save", () => form.SetActive(false));
        TMP_InputField searchField = Ui("SearchField", form.transform, -100f, 50f).AddComponent<InputFieldBehaviour>().GetComponent<TMP_InputField>();
        // Search has no action and starts non-interactable.
        ButtonBehaviour search = Button("Search", form.transform, 100f, 50f, "Search");
        search.interactable = false;
        // UIPanel selects the name field when the form opens and gives focus back to Open when it
        // closes.
        Set(form.AddComponent<UIPanel>(), "SelectOnOpen", nameField);
        Set(form.GetComponent<UIPanel>(), "SelectOnClose", open);
        form.SetActive(false);
        // Each pair links a field to the button that submits it, in the order Name, then Search.
        return new List<InputSubmitPair> { Pair("Name", nameField, save), Pair("Search", searchField, search) };
    }

    /// <summary>
    /// InputSubmitPair is made with new, and its three fields are written by name; the last Set
    /// returns the pair.
    /// </summary>
    private static InputSubmitPair Pair(string name, TMP_InputField field, Button button)
    {
        InputSubmitPair pair = new InputSubmitPair();
        Set(pair, "_pairName", name);
        Set(pair, "_inputField", field);
        return Set(pair, "_submitButton", button);
    }

    /// <summary>
    /// A parentless title-row template with one label, passed to MakePrefab.
    /// </summary>
    private static ControlsTitleRow TitleRowPrefab()
    {
        GameObject row = Ui("ControlsTitleRow", null);
        EngineHost.MakePrefab(row);
        return Set(row.AddComponent<ControlsTitleRow>(), "_titleLabel", Label("Title", row.transform, ""));
    }

    /// <summary>
    /// A parentless listing-row template: a background Image, Action and Key labels, and the light
    /// (0.9) and dark (0.7) greys.
    /// </summary>
    private static ControlsListingRow ListingRowPrefab()
    {
        GameObject row = Ui("ControlsListingRow", null);
        EngineHost.MakePrefab(row);
        ControlsListingRow listingRow = row.AddComponent<ControlsListingRow>();
        Set(listingRow, "_backgroundColour", row.AddComponent<Image>());
        Set(listingRow, "_actionTextLabel", Label("Action", row.transform, ""));
        Set(listingRow, "_keyTextLabel", Label("Key", row.transform, ""));
        Set(listingRow, "_lightGrey", new Color(0.9f, 0.9f, 0.9f));
        return Set(listingRow, "_darkGrey", new Color(0.7f, 0.7f, 0.7f));
    }
}
