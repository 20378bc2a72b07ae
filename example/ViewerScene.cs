using System.Collections.Generic;
using Theorem.InteractionMenu;
using TheoremDesktop.InteractionSystem;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XR.General;
using XR.Player;
using static Inspector;

/// <summary>
/// Builds the viewer scene as its scene file would: the objects, their components, their serialized
/// fields and the events wired in the inspector. It holds no logic of its own.
/// </summary>
public static class ViewerScene
{
    public const int ModelLayer = 8;

    public static void Build()
    {
        new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModuleWrapper));
        GameObject app = new GameObject("ApplicationManager");
        ApplicationManager applicationManager = app.AddComponent<ApplicationManager>();
        Set(app.AddComponent<WorldSceneManager>(), "_lastLoadedWorldScene", "WorldScene");
        app.AddComponent<WorldSceneViewModel>();
        UINavigationManager navigation = new GameObject("UINavigationManager").AddComponent<UINavigationManager>();

        Camera uiCamera = new GameObject("UICamera").AddComponent<Camera>();
        GazeManagerDesktop gaze = new GameObject("GazeManager").AddComponent<GazeManagerDesktop>();
        Set(gaze, "_uiCamera", uiCamera);
        Set(gaze, "_hologramLayers", (LayerMask)(1 << ModelLayer));
        GameObject gestures = new GameObject("GestureManager", typeof(GestureManagerDesktop));
        Set(gestures.AddComponent<MouseGesture>(), "_maxSwipeTime", 0.3f);
        Set(gestures.GetComponent<MouseGesture>(), "_minSwipeDistance", 50f);
        GameObject player = new GameObject("Player");
        Set(gaze, "_fpsCamera", Child("FPSCamera", player.transform).AddComponent<Camera>());

        Transform canvas = Ui("Canvas", null, 960f, 540f).transform;
        canvas.gameObject.AddComponent<Canvas>();
        canvas.gameObject.AddComponent<CanvasScaler>();
        ((RectTransform)canvas).sizeDelta = new Vector2(1920f, 1080f);
        CanvasGroup menuGroup = BuildPlayer(player, applicationManager, gaze, canvas);
        Set(app.AddComponent<InteractionMenuManager>(), "_menuCanvasGroup", menuGroup);

        ButtonBehaviour controls = BuildControlsPanel(canvas);
        List<InputSubmitPair> pairs = BuildForm(canvas);
        BuildInteractionMenu(menuGroup.transform);
        BuildTooltip(canvas);
        GameObject overlay = Ui("OverlayMenu", canvas);
        Label("Title", overlay.transform, "Menu");
        overlay.SetActive(false);
        Set(canvas.gameObject.AddComponent<OverlayMenuManager>(), "_overlayMenu", overlay);

        Set(navigation, "_sceneDefaultSelectable", controls);
        Set(navigation, "_listOfInputSubmitPairs", pairs);
        BuildAxes();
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
        player.layer = LayerMask.NameToLayer("Ignore Raycast");
        player.AddComponent<BoxCollider>().size = new Vector3(0.5f, 1.8f, 0.5f);
        player.AddComponent<PlayerCollider>();
        Set(navigation, "_gazeManager", gaze);
        Set(navigation, "_teleportationManager", teleport);
        GameObject marker = Child("TeleportMarker", player.transform);
        Transform head = Child("HeadIndicator", marker.transform).transform;
        head.localScale = new Vector3(0.2f, 0.2f, 0.2f);
        marker.SetActive(false);
        Set(teleport, "_navigationBehaviour", navigation);
        Set(teleport, "_teleportMarker", marker);
        Set(teleport, "_headEndPositionIndicator", head);
        Set(teleport, "_headEndPositionLineRenderer", head.gameObject.AddComponent<LineRenderer>());

        CrosshairBehaviour hud = Ui("Hud", canvas).AddComponent<CrosshairBehaviour>();
        Set(hud, "_crosshair", Label("Crosshair", hud.transform, "+").gameObject);
        Set(hud, "_navigationModeHintText", Label("NavigationModeHint", hud.transform, ""));

        GameObject menu = Ui("InteractionMenu", canvas, -800f, 0f);
        CanvasGroup menuGroup = menu.AddComponent<CanvasGroup>();
        Set(playerManager, "_canvasGroupsToFade", new List<CanvasGroup> { menuGroup });

        GameObject settings = Ui("Settings", menu.transform, 0f, -300f);
        Toggle toggle = Ui("ShowAvatars", settings.transform).AddComponent<Toggle>();
        Label("Label", toggle.transform, "Show Avatars");
        toggle.isOn = true;
        InteractionMenuToggle avatarToggle = Set(toggle.gameObject.AddComponent<InteractionMenuToggle>(), "_linkedToggle", toggle);
        AvatarControlBehaviour avatars = Set(settings.AddComponent<AvatarControlBehaviour>(), "_avatarToggle", avatarToggle);
        toggle.onValueChanged.AddListener(avatars.ShowAvatars);
        return menuGroup;
    }

    /// <summary>
    /// The gesture buttons of the interaction menu, with their tooltips, and a hover label.
    /// </summary>
    private static void BuildInteractionMenu(Transform menu)
    {
        (string, GestureAction, string)[] gestures =
        {
            ("Select", GestureAction.Tap, "Click a part to select it."),
            ("Zoom", GestureAction.Zoom, "Scroll or use the arrow keys to zoom."),
            ("Revolve", GestureAction.RotateAboutY, "Turn the model about its vertical axis."),
            ("Rotate", GestureAction.RotateHV, "Drag to turn the model in any direction."),
            ("Move", GestureAction.Follow, "Hold to move the model with the pointer.")
        };
        float y = 200f;
        foreach ((string name, GestureAction gesture, string description) in gestures)
        {
            ButtonBehaviour button = Button(name, menu, 0f, y, name, () => BaseGestureManager.Instance.SetGesture(gesture));
            Set(button.gameObject.AddComponent<TooltipBehaviour>(), "_tooltipName", name);
            Set(button.GetComponent<TooltipBehaviour>(), "_tooltipDescription", description);
            y -= 50f;
        }
        TextHoverTooltip hover = Label("Version", menu, "Version 1.0").gameObject.AddComponent<TextHoverTooltip>();
        Set(hover, "_textToHover", hover.GetComponent<TextMeshProUGUI>());
        Set(hover, "_tooltipOther", "The version of this viewer.");
    }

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
        axes.transform.localPosition = new Vector3(0f, 1.7f, 8f);
        AxesBehaviour behaviour = axes.AddComponent<AxesBehaviour>();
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
        foreach ((string field, AxisType axis, Vector3 position, Vector3 turn) in handles)
        {
            GameObject handle = Child(axis.ToString(), axes.transform);
            handle.transform.localPosition = position;
            handle.transform.localRotation = Quaternion.Euler(turn);
            handle.transform.localScale = axis <= AxisType.TranslateZ ? new Vector3(0.05f, 0.6f, 0.05f) : new Vector3(0.2f, 0.2f, 0.05f);
            handle.AddComponent<BoxCollider>();
            Set(handle.AddComponent<AxisHandleBehaviour>(), "_axis", axis);
            Set(handle.GetComponent<AxisHandleBehaviour>(), "_axesBehaviour", behaviour);
            Set(behaviour, field, handle);
        }
        GameObject testObject = new GameObject("TestObject", typeof(BoxCollider));
        testObject.transform.localPosition = new Vector3(2f, 1.7f, 6f);
        testObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        Set(axes.GetComponent<AxesController>(), "_testObject", testObject);
    }

    private static ButtonBehaviour BuildControlsPanel(Transform canvas)
    {
        ControlsListingPanel controlsPanel = Ui("ControlsPanel", canvas).AddComponent<ControlsListingPanel>();
        ButtonBehaviour controls = Button("Controls", canvas, -300f, 250f, "Controls", controlsPanel.Initialise, () => controlsPanel.SetEnabled(true));
        Label("Title", controlsPanel.transform, "Controls");
        Button("Close", controlsPanel.transform, 300f, 250f, "Close", () => controlsPanel.SetEnabled(false));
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
        ButtonBehaviour open = Button("Open", canvas, -300f, 200f, "Open Form", () => form.SetActive(true));
        TMP_InputField nameField = Ui("NameField", form.transform, -100f, 100f).AddComponent<InputFieldBehaviour>().GetComponent<TMP_InputField>();
        ButtonBehaviour save = Button("Save", form.transform, 100f, 100f, "Save", () => form.SetActive(false));
        TMP_InputField searchField = Ui("SearchField", form.transform, -100f, 50f).AddComponent<InputFieldBehaviour>().GetComponent<TMP_InputField>();
        ButtonBehaviour search = Button("Search", form.transform, 100f, 50f, "Search");
        search.interactable = false;
        Set(form.AddComponent<UIPanel>(), "SelectOnOpen", nameField);
        Set(form.GetComponent<UIPanel>(), "SelectOnClose", open);
        form.SetActive(false);
        return new List<InputSubmitPair> { Pair("Name", nameField, save), Pair("Search", searchField, search) };
    }

    private static InputSubmitPair Pair(string name, TMP_InputField field, Button button)
    {
        InputSubmitPair pair = new InputSubmitPair();
        Set(pair, "_pairName", name);
        Set(pair, "_inputField", field);
        return Set(pair, "_submitButton", button);
    }

    private static ControlsTitleRow TitleRowPrefab()
    {
        GameObject row = Ui("ControlsTitleRow", null);
        EngineHost.MakePrefab(row);
        return Set(row.AddComponent<ControlsTitleRow>(), "_titleLabel", Label("Title", row.transform, ""));
    }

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
