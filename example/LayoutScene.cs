/*
 * Creates the layout experience in code. One Layout object carries the grab, selection, delete,
 * grouping and action behaviours, while separate root objects hold the screen menus and prompts.
 * Each component's references are filled by field name through Set, which returns the component it
 * was given so calls can chain. Build makes the LayoutBehaviour first because the menu's increment
 * options and the unlock prompt both take it. The save panel looks up the error panel under
 * Canvas, so the viewer canvas must be built first.
 */
using System.Collections.Generic;
using System.Linq;
using MeshLineRenderer;
using Theorem.InteractionMenu;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XR.CharactersPosed;
using XR.General;
using XR.ProductionLayout;
using static Inspector;

/// <summary>
/// Builds the layout experience scene as its scene file would: the layout's behaviours with their
/// materials and layers, the posed characters' controls, the layout's menu (Grab, Delete and the
/// increments), the save panel, the unlock prompt, the 3D cursor and the hand tools.
/// </summary>
public static class LayoutScene
{
    public static void Build()
    {
        GameObject layout = new GameObject("Layout");
        LayoutBehaviour behaviour = layout.AddComponent<LayoutBehaviour>();
        // The poseable prefab is built before anything else in the layout, and Set returns the
        // manager so the next line can fill its save panel.
        ProductionLayoutManager manager = Set(layout.AddComponent<ProductionLayoutManager>(), "_poseablePrefab", PoseablePrefab());
        Set(manager, "_saveCustomNamePanel", BuildSavePanel());
        // ComponentManager goes on its own Components child rather than on Layout itself.
        Child("Components", layout.transform).AddComponent<ComponentManager>();
        layout.AddComponent<LayoutActionHandler>();
        Set(layout.AddComponent<GroupingManager>(), "_groupMaterial", new Material("Group"));
        // The floor indicator is a bare MeshRenderer child, and GrabBehaviour is given the object
        // rather than the renderer.
        GameObject floorIndicator = Child("FloorIndicator", layout.transform);
        floorIndicator.AddComponent<MeshRenderer>();
        GrabBehaviour grab = Set(layout.AddComponent<GrabBehaviour>(), "floorIndicator", floorIndicator);
        Set(grab, "boxHierarchyMaterial", new Material("Hierarchy"));
        Set(grab, "boxLockedMaterial", new Material("Locked"));
        Set(grab, "boxMoveMaterial", new Material("Move"));
        // A LayerMask of 1 has only bit 0 set, which is Unity's Default layer.
        Set(grab, "layerMask", (LayerMask)1);
        // Shifting 1 by the layer index gives a mask holding just that layer; for example, layer 8
        // becomes 256. The index comes from ViewerScene, so the viewer and the layout use the same
        // model layer.
        Set(grab, "_cadModelLayer", (LayerMask)(1 << ViewerScene.ModelLayer));
        // NameToLayer returns the built-in Ignore Raycast layer, index 2, so the mask here is 1 <<
        // 2 = 4.
        Set(grab, "_ignoreRaycastLayer", (LayerMask)(1 << LayerMask.NameToLayer("Ignore Raycast")));
        Set(layout.AddComponent<SelectionBehaviour>(), "highlightMaterial", new Material("Highlight"));
        DeleteBehaviour delete = Set(layout.AddComponent<DeleteBehaviour>(), "boxDeleteMaterial", new Material("Delete"));
        // The menu and the unlock prompt both receive the LayoutBehaviour made at the start of
        // Build.
        BuildLayoutMenu(grab, delete, behaviour);
        BuildUnlockPrompt(behaviour);
        // The cursor is a root object with FollowPointer, created inline as the parent of its
        // Marker, which holds the MeshRenderer.
        Child("Marker", new GameObject("Cursor3D", typeof(FollowPointer)).transform).AddComponent<MeshRenderer>();
        BuildTools(layout.transform);
    }

    /// <summary>
    /// The hand tools in their container, the lines they draw, and the closed tool panel: its
    /// drop-down, the erase button (shown with a tool in hand) and each tool's info.
    /// </summary>
    private static void BuildTools(Transform layout)
    {
        // Tools, MeshLines and SealerGunLines are siblings under Layout, and each tool becomes a
        // child of Tools.
        GameObject tools = Child("Tools", layout);
        // The tool panel is a root screen object at 1700, 900, not a child of Layout.
        ToolSelector panel = Ui("ToolPanel", null, 1700f, 900f).AddComponent<ToolSelector>();
        ToolManager manager = Set(tools.AddComponent<ToolManager>(), "_meshLineManager", Child("MeshLines", layout).AddComponent<DrawMeshLineManager>());
        Set(manager, "_toolContainer", tools.transform);
        Set(manager, "_sealerGunLineParent", Child("SealerGunLines", layout).transform);
        Set(manager, "_toolSelector", panel);
        Set(manager, "_noToolInfo", Label("NoToolInfo", panel.transform, "No Tool").gameObject);
        TMP_Dropdown dropdown = Ui("Tool", panel.transform, 0f, -50f).AddComponent<TMP_Dropdown>();
        // The option order fixes the indices: 0 No Tool, 1 Pen, 2 Sealer Gun, 3 Pointed Tip Sealer
        // Gun, 4 Spray Gun. The option texts match the names the tools are given below.
        dropdown.options = new[] { "No Tool", "Pen", "Sealer Gun", "Pointed Tip Sealer Gun", "Spray Gun" }.Select(option => new TMP_Dropdown.OptionData(option)).ToList();
        Set(manager, "_dropdown", dropdown);
        Set(manager, "_eraseLinesButton", Button("EraseLines", panel.transform, 0f, -100f, "Erase Lines"));
        // The erase button is found again by its object name and hidden, so renaming it in the
        // Button call above would break this lookup.
        panel.transform.Find("EraseLines").gameObject.SetActive(false);
        // The pen uses a zero hand rotation, so its ray origin keeps the model's own orientation.
        Pen pen = Tool<Pen>("Pen", tools.transform, panel.transform, Vector3.zero);
        // The pen's LineRenderer sits on a Tip object under the Model child, which exists because
        // Tool creates it under that name.
        Set(pen, "_lineRenderer", Child("Tip", pen.transform.Find("Model")).AddComponent<LineRenderer>());
        Set(manager, "_pen", pen);
        // Each gun passes its own hand rotation in Euler degrees, and Tool inverts it for the
        // gun's ray origin.
        Set(manager, "_sealerGun", Tool<SealerGun>("Sealer Gun", tools.transform, panel.transform, new Vector3(270f, 180f, 0f)));
        Set(manager, "_pointedTipSealerGun", Tool<PointedTipSealerGun>("Pointed Tip Sealer Gun", tools.transform, panel.transform, new Vector3(247f, 177f, 6.8f)));
        Set(manager, "_sprayGun", Tool<SprayGun>("Spray Gun", tools.transform, panel.transform, new Vector3(235.51f, 181.5f, -0.851f)));
        // The panel is closed only after all its children have been made.
        panel.gameObject.SetActive(false);
    }

    /// <summary>
    /// A tool: its physical object (the tool hides it as it starts), whose ray origin points ahead
    /// of the hand the tool is held in at its hand rotation, and its info on the panel.
    /// </summary>
    private static T Tool<T>(string name, Transform container, Transform panel, Vector3 handRotation) where T : LayoutTool
    {
        // The tool component sits on an object named after the tool, under the container; T must
        // derive from LayoutTool.
        T tool = Child(name, container).AddComponent<T>();
        GameObject toolObject = Child("Model", tool.transform);
        // The ray origin's local rotation is the inverse of the hand rotation, so applying that
        // hand rotation on top of it gives the identity again. With Vector3.zero the inverse is
        // the identity as well.
        Child("RayOrigin", toolObject.transform).transform.localRotation = Quaternion.Inverse(Quaternion.Euler(handRotation));
        Set(tool, "_toolObject", toolObject);
        // Find fetches the RayOrigin child made two lines above by its name, so the name and this
        // lookup must stay in step.
        Set(tool, "_rayOrigin", toolObject.transform.Find("RayOrigin"));
        // The info label is named after the tool plus " Info" and shows the tool's name as its
        // text.
        Set(tool, "_toolInfo", Label(name + " Info", panel, name).gameObject);
        // Each tool's info starts hidden.
        tool.ToolInfo.SetActive(false);
        return tool;
    }

    /// <summary>
    /// The layout's menu: Grab and Delete (one on at a time, each label with its text tip), and the
    /// Increments toggle that opens the increment options.
    /// </summary>
    private static void BuildLayoutMenu(GrabBehaviour grab, DeleteBehaviour delete, LayoutBehaviour behaviour)
    {
        // The menu is a root screen object at 150, 900.
        GameObject menu = Ui("LayoutMenu", null, 150f, 900f);
        InteractionMenuLayoutManager manager = menu.AddComponent<InteractionMenuLayoutManager>();
        // One ToggleGroup on the menu holds both Grab and Delete, so turning one on turns the
        // other off.
        ToggleGroup group = menu.AddComponent<ToggleGroup>();
        Toggle grabToggle = TippedToggle("Grab", menu.transform, 0f, group);
        // Each toggle's on/off value goes straight to its mode setter. A switch between them fires
        // both listeners: the one turning off and the one turning on.
        grabToggle.onValueChanged.AddListener(manager.SetGrabMode);
        Toggle deleteToggle = TippedToggle("Delete", menu.transform, 100f, group);
        deleteToggle.onValueChanged.AddListener(manager.SetDeleteMode);
        Set(manager, "_grabToggle", grabToggle);
        Set(manager, "_grabBehaviour", grab);
        Set(manager, "_deleteBehaviour", delete);

        // Increments stays outside the group, so it can be on at the same time as Grab or Delete.
        Toggle increments = Ui("Increments", menu.transform, 200f, 0f).AddComponent<Toggle>();
        // The InteractionMenuToggle on the same object is linked back to this Toggle and carries
        // the tooltip name and description.
        InteractionMenuToggle incrementsToggle = Set(increments.gameObject.AddComponent<InteractionMenuToggle>(), "_linkedToggle", increments);
        Set(incrementsToggle, "_tooltipName", "Increments");
        Set(incrementsToggle, "_tooltipDescription", "Move components in steps.");
        IncrementalOptionsViewModel options = BuildIncrementalOptions(menu.transform, behaviour, incrementsToggle);
        // The toggle's value drives the options object directly: on shows it and off hides it.
        increments.onValueChanged.AddListener(options.gameObject.SetActive);
        Set(menu.AddComponent<MenuRowLayoutManipulate>(), "_incrementalOptions", options);
    }

    /// <summary>
    /// Adds a toggle to the given group with a label carrying a TextTipBehaviour.
    /// GetComponentInChildren searches the toggle and then its children depth-first, so _text gets
    /// the label's text as long as nothing earlier under the toggle has a TextMeshProUGUI.
    /// </summary>
    private static Toggle TippedToggle(string name, Transform menu, float x, ToggleGroup group)
    {
        Toggle toggle = Ui(name, menu, x, 0f).AddComponent<Toggle>();
        toggle.group = group;
        Set(Label("Label", toggle.transform, name).gameObject.AddComponent<TextTipBehaviour>(), "_text", toggle.GetComponentInChildren<TextMeshProUGUI>());
        return toggle;
    }

    /// <summary>
    /// The increment options: three preset steps, a step from the slider and a typed one (one at a
    /// time, the medium preset first), with their labels.
    /// </summary>
    private static IncrementalOptionsViewModel BuildIncrementalOptions(Transform menu, LayoutBehaviour behaviour, InteractionMenuToggle incrementsToggle)
    {
        IncrementalOptionsViewModel options = Ui("IncrementalOptions", menu, 200f, -100f).AddComponent<IncrementalOptionsViewModel>();
        Set(options, "layoutBehaviour", behaviour);
        Set(options, "_incrementalToggle", incrementsToggle);
        ToggleGroup group = options.gameObject.AddComponent<ToggleGroup>();
        (string, string, UnityEngine.Events.UnityAction)[] presets = { ("Small", "smallLabel", options.SetSmallValue), ("Medium", "mediumLabel", options.SetMediumValue), ("Large", "largeLabel", options.SetLargeValue) };
        // y steps down 50 for each preset: Small at 0, Medium at -50 and Large at -100. That
        // leaves y at -150 for Custom and the slider, with CustomText at -200.
        float y = 0f;
        foreach ((string name, string label, UnityEngine.Events.UnityAction set) in presets)
        {
            Toggle preset = Ui(name, options.transform, 0f, y).AddComponent<Toggle>();
            preset.group = group;
            // Only Medium starts on. isOn is set before the listener is added, so no setter runs
            // during the build.
            preset.isOn = name == "Medium";
            // The toggle's bool is dropped because the preset setters take no argument. Each
            // lambda keeps its own iteration's setter.
            preset.onValueChanged.AddListener(_ => set());
            Set(options, label, Label("Label", preset.transform, ""));
            y -= 50f;
        }
        // mediumToggle is fetched by the name given in the loop, since the loop keeps no
        // references to its toggles.
        Set(options, "mediumToggle", options.transform.Find("Medium").GetComponent<Toggle>());
        Toggle custom = Ui("Custom", options.transform, 0f, y).AddComponent<Toggle>();
        custom.group = group;
        custom.onValueChanged.AddListener(_ => options.SetCustomValue());
        Set(options, "customToggle", custom);
        Slider slider = Ui("Slider", options.transform, 100f, y).AddComponent<Slider>();
        slider.minValue = 1f;
        slider.maxValue = 50f;
        // The slider runs from 1 to 50 and starts at 10. The value is set before the listener is
        // added, so this start value calls nothing.
        slider.value = 10f;
        slider.onValueChanged.AddListener(options.OnIncrementalMoveSliderValueChanged);
        // A PointerUp trigger reports the release separately from the per-move value changes sent
        // through onValueChanged.
        EventTrigger.Entry released = new EventTrigger.Entry { eventID = EventTriggerType.PointerUp };
        released.callback.AddListener(_ => options.OnIncrementalMoveSliderReleased());
        slider.gameObject.AddComponent<EventTrigger>().triggers.Add(released);
        Set(options, "_incrementalMoveSlider", slider);
        Set(options, "_incrementalMoveValueText", Label("Value", slider.transform, ""));
        Toggle customText = Ui("CustomText", options.transform, 0f, y - 50f).AddComponent<Toggle>();
        customText.group = group;
        customText.onValueChanged.AddListener(_ => options.SetCustomValueText());
        Set(options, "_customTextToggle", customText);
        TMP_InputField field = Ui("Field", customText.transform, 100f, 0f).AddComponent<TMP_InputField>();
        // Every edit of the typed field passes the field's whole text string to
        // OnIncrementalCustomValueChanged.
        field.onValueChanged.AddListener(options.OnIncrementalCustomValueChanged);
        Set(options, "_customInputField", field);
        Set(options, "_customValueLabel", Label("Unit", customText.transform, ""));
        // The options start hidden; the Increments toggle's listener shows them.
        options.gameObject.SetActive(false);
        return options;
    }

    /// <summary>
    /// The panel that names a layout to save.
    /// </summary>
    private static LayoutSaveCustomNamePanel BuildSavePanel()
    {
        // The save panel is a root screen object at 960, 540.
        LayoutSaveCustomNamePanel panel = Ui("SaveLayoutPanel", null, 960f, 540f).AddComponent<LayoutSaveCustomNamePanel>();
        Set(panel, "_saveAsText", Label("SaveAs", panel.transform, ""));
        Set(panel, "_customNameInputField", Ui("Name", panel.transform, 0f, -50f).AddComponent<TMP_InputField>());
        // The forced-save text is stored as its GameObject rather than as the label.
        Set(panel, "_forcedSaveText", Label("ForcedSave", panel.transform, "The layout must be saved.").gameObject);
        // Save calls Confirm and isn't stored, while Cancel calls Cancel and is stored as a
        // GameObject.
        Button("Save", panel.transform, -100f, -100f, "Save", panel.Confirm);
        Set(panel, "_cancelButton", Button("Cancel", panel.transform, 100f, -100f, "Cancel", panel.Cancel).gameObject);
        // The ErrorPanel is expected to exist under Canvas already.
        Set(panel, "_errorPanelVM", EngineHost.Find("Canvas/ErrorPanel").GetComponent<ErrorPanelViewModel>());
        panel.gameObject.SetActive(false);
        return panel;
    }

    /// <summary>
    /// The controls of a posed character: its animator and, over it, its pose list, delete button
    /// and the toggle that folds them away.
    /// </summary>
    private static PoseController PoseablePrefab()
    {
        // The Animator is created with the object here and is handed to the controller at the end.
        GameObject poseable = new GameObject("Poseable", typeof(Animator));
        EngineHost.MakePrefab(poseable);
        PoseableUIManager uiManager = Child("PoseUIManager", poseable.transform).AddComponent<PoseableUIManager>();
        // Offsets here are small and in the poseable's own space: the pose UI sits 2 above it,
        // Delete 0.2 below the list, and the maximize toggle 0.3 to the side.
        GameObject poseUi = Ui("PoseUI", uiManager.transform, 0f, 2f);
        GameObject maximized = Ui("Maximized", poseUi.transform);
        TMP_Dropdown poses = Ui("Poses", maximized.transform).AddComponent<TMP_Dropdown>();
        // The dropdown indices are 0 Standing, 1 Sitting and 2 Kneeling, and
        // OnPoseDropdownValueChanged receives the chosen index.
        poses.options = new List<TMP_Dropdown.OptionData> { new TMP_Dropdown.OptionData("Standing"), new TMP_Dropdown.OptionData("Sitting"), new TMP_Dropdown.OptionData("Kneeling") };
        poses.onValueChanged.AddListener(uiManager.OnPoseDropdownValueChanged);
        Button("Delete", maximized.transform, 0f, -0.2f, "Delete", uiManager.DeletePoseableModel);
        GameObject minimized = Ui("Minimized", poseUi.transform);
        Label("Label", minimized.transform, "Pose");
        // Minimized is hidden and Maximize is on, so the UI starts expanded. isOn is set before
        // its listener, so SetUIVisibilityState doesn't run during the build.
        minimized.SetActive(false);
        Toggle maximize = Ui("Maximize", poseUi.transform, 0.3f, 0f).AddComponent<Toggle>();
        maximize.isOn = true;
        maximize.onValueChanged.AddListener(uiManager.SetUIVisibilityState);
        Set(uiManager, "_poseableUI", poseUi);
        Set(uiManager, "_maximizedPoseableUI", maximized);
        Set(uiManager, "_minimizedPoseableUI", minimized);
        Set(uiManager, "_posesDropdown", poses);
        // The controller is added last, after the UI manager it holds is complete; the final Set
        // returns it.
        PoseController controller = Set(poseable.AddComponent<PoseController>(), "_uiManager", uiManager);
        return Set(controller, "animator", poseable.GetComponent<Animator>());
    }

    /// <summary>
    /// The prompt to unlock a locked component: its header, picture, message, countdown bar and
    /// buttons. It starts active, so that it wakes, and closes itself.
    /// </summary>
    private static void BuildUnlockPrompt(LayoutBehaviour behaviour)
    {
        // The prompt is a root screen object at 960, 540, like the save panel.
        UnlockPromptQuestionManager prompt = Ui("UnlockPrompt", null, 960f, 540f).AddComponent<UnlockPromptQuestionManager>();
        Set(prompt, "_layoutBehaviour", behaviour);
        Set(prompt, "_headerText", Label("Header", prompt.transform, ""));
        Set(prompt, "_componentImage", Ui("Image", prompt.transform).AddComponent<Image>());
        // The two sprites are told apart only by name: one for a single component and one for a
        // group.
        Set(prompt, "_defaultImage", new Sprite { name = "Component" });
        Set(prompt, "_groupedComponentImage", new Sprite { name = "Group" });
        // Both messages are stored as GameObjects, and their texts differ only in singular and
        // plural.
        Set(prompt, "_singleComponentMessage", Label("SingleMessage", prompt.transform, "This component is locked in place.").gameObject);
        Set(prompt, "_groupedComponentMessage", Label("GroupMessage", prompt.transform, "These components are locked in place.").gameObject);
        // The progress bar's fill Image sits on the bar's own object.
        ProgressBarDisplay progress = Ui("Progress", prompt.transform, 0f, -50f).AddComponent<ProgressBarDisplay>();
        Set(progress, "_fill", progress.gameObject.AddComponent<Image>());
        Set(prompt, "_progressBar", progress);
        // Confirm and Cancel call the prompt directly and aren't stored.
        Button("Confirm", prompt.transform, -100f, -100f, "Confirm", prompt.ConfirmUnlock);
        Button("Cancel", prompt.transform, 100f, -100f, "Cancel", prompt.CancelUnlock);
    }
}
