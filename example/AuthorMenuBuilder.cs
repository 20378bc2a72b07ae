/*
 * Builds the author menu under the given UI parent: the menu with its info and media panels, the
 * info panel's tree navigation row, and a tab row over four side panels. Each piece is created
 * with Ui, Label or Button, gets its component, and is then filled through Set with the string
 * naming the field it fills, so every string must match a field on that component. Later steps use
 * objects made by earlier ones (the menu, the info panel, the constraints panel), so the order of
 * the steps matters. Only GameObject trees are made here; their behaviour lives in the components
 * added.
 */
using Tallafen.Guides;
using Tallafen.Guides.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Inspector;

/// <summary>
/// Builds the guides' author menu as the scene file would: the info panel of the highlighted
/// object with its tree buttons and tabs (Main with the shape area, Ghosts, Transform Constraints,
/// Groups), the media panel, the buttons that open each, and the rotation limits' visualiser.
/// </summary>
public static class AuthorMenuBuilder
{
    public static void Build(Transform ui)
    {
        // The menu is placed at x 600. Its panel button colours are white by default and (0, 0.5,
        // 1) when selected, the same pair the tabs use below.
        AuthorMenu menu = Ui("AuthorMenu", ui, 600f, 0f).AddComponent<AuthorMenu>();
        Set(menu, "_defaultPanelButtonColor", Color.white);
        Set(menu, "_selectedPanelButtonColor", new Color(0f, 0.5f, 1f));
        AuthorMenuInfoPanel info = Ui("Info", menu.transform).AddComponent<AuthorMenuInfoPanel>();
        Set(info, "_objectName", Label("Name", info.transform, ""));
        Set(info, "_objectType", Label("Type", info.transform, ""));
        MediaPanel media = Ui("Media", menu.transform).AddComponent<MediaPanel>();
        Set(media, "_guideName", Label("GuideName", media.transform, ""));
        // Only the info and media panels are listed as switchable panels, and the info panel is
        // the default one shown.
        Set(menu, "_menuPanelObjects", new[] { info.gameObject, media.gameObject });
        Set(menu, "_defaultPanelObject", info.gameObject);
        // Each panel gets the button that opens it. The two buttons sit at x -100 and 100 on the
        // row at y -300 made by PanelButton.
        Set(info, "_handheldMenuPanelButton", PanelButton("InfoButton", menu, info.gameObject, -100f));
        Set(media, "_handheldMenuPanelButton", PanelButton("MediaButton", menu, media.gameObject, 100f));

        // One navigation button is made for every ButtonType value, in declaration order, 100
        // apart from x -200: the first at -200, the second at -100, and so on. Adding a value to
        // the enum adds a button with no further change here.
        GameObject tree = Ui("Tree", info.transform, 0f, 150f);
        float x = -200f;
        foreach (TreeNavigationButton.ButtonType type in System.Enum.GetValues(typeof(TreeNavigationButton.ButtonType)))
        {
            TreeNavigationButton button = Button(type.ToString(), tree.transform, x, 0f, type.ToString()).gameObject.AddComponent<TreeNavigationButton>();
            button.NavigationButtonType = type;
            // The handler object and the method name are stored, not a listener, so NavigateTree
            // is found by name on the info panel. Renaming it through nameof keeps this string in
            // step.
            Set(button, "_buttonHandlers", info);
            Set(button, "_buttonHandlerMethod", nameof(AuthorMenuInfoPanel.NavigateTree));
            x += 100f;
        }

        GameObject tabs = Ui("Tabs", info.transform, 0f, 100f);
        // The panels hang under the tab row at y -100 from it, so the tabs and the panels they
        // switch share one parent chain.
        GameObject panels = Ui("Panels", tabs.transform, 0f, -100f);
        MainSideBarPanel main = Ui("Main", panels.transform).AddComponent<MainSideBarPanel>();
        // Add Area calls straight into the Main panel. The shape controls below are built under
        // Main too.
        Button("AddArea", main.transform, 0f, 0f, "Add Area", main.AddAreaShape);
        ShapeArea(main.transform);
        GhostArea ghosts = Ui("Ghosts", panels.transform).AddComponent<GhostArea>();
        Set(ghosts, "_addGhostButton", Button("AddGhost", ghosts.transform, 0f, 0f, "Add Ghost", ghosts.AddGhost));
        Set(ghosts, "_ghostMaterial", new Material("Ghost"));
        // The constraints panel is built with its own visualiser and is also handed to the info
        // panel, which holds it apart from the tab manager.
        GuidesTransformConstraintsPanel constraints = TransformConstraints(panels.transform);
        Set(info, "_transformConstraintsPanel", constraints);
        GroupsPanel groups = Ui("Groups", panels.transform).AddComponent<GroupsPanel>();
        Label("Title", groups.transform, "Groups");

        // The manager is filled only after all four panels exist, because it refers to each of
        // them and to the info panel.
        AuthorMenuTabbedPanelManager manager = tabs.AddComponent<AuthorMenuTabbedPanelManager>();
        Set(manager, "_header", Label("Header", tabs.transform, ""));
        Set(manager, "_authorMenu", info);
        Set(manager, "_mainTab", main);
        Set(manager, "_ghostsTab", ghosts);
        Set(manager, "_transformConstraintsTab", constraints);
        Set(manager, "_groupsTab", groups);
        // Tab returns its PanelTab, so the Main tab, at x -150, is the one the manager shows
        // first. The other three tabs follow at -50, 50 and 150.
        Set(manager, "_defaultTabToShowOnStart", Tab("MainTab", tabs.transform, main.gameObject, -150f));
        Tab("GhostsTab", tabs.transform, ghosts.gameObject, -50f);
        Tab("TransformTab", tabs.transform, constraints.gameObject, 50f);
        Tab("GroupsTab", tabs.transform, groups.gameObject, 150f);
        // The manager is handed back to the info panel last, closing the link between the two.
        Set(info, "_tabbedPanelManager", manager);
    }

    /// <summary>
    /// Makes a button at x on the menu's row at y -300 that opens a panel. Its label text is the
    /// object's name. The HandheldMenuPanelButton is told which menu and which panel it belongs to
    /// and gets an Image to colour. Pressing it calls OnPanelButtonPressed.
    /// </summary>
    private static HandheldMenuPanelButton PanelButton(string name, HandheldMenu menu, GameObject panel, float x)
    {
        ButtonBehaviour button = Button(name, menu.transform, x, -300f, name);
        HandheldMenuPanelButton panelButton = button.gameObject.AddComponent<HandheldMenuPanelButton>();
        Set(panelButton, "_menu", menu);
        Set(panelButton, "_correspondingPanelObject", panel);
        Set(panelButton, "_buttonImage", button.gameObject.AddComponent<Image>());
        button.onClick.AddListener(panelButton.OnPanelButtonPressed);
        return panelButton;
    }

    /// <summary>
    /// Makes one tab button at x on the tab row. It points the PanelTab at the panel it shows,
    /// gives it an Image to colour (selected (0, 0.5, 1), default white), and calls SelectTab on
    /// click.
    /// </summary>
    private static PanelTab Tab(string name, Transform tabs, GameObject panel, float x)
    {
        ButtonBehaviour button = Button(name, tabs, x, 0f, name);
        PanelTab tab = button.gameObject.AddComponent<PanelTab>();
        Set(tab, "_iSideBarPanelObject", panel);
        Set(tab, "_bgImage", button.gameObject.AddComponent<Image>());
        Set(tab, "_selectedColor", new Color(0f, 0.5f, 1f));
        Set(tab, "_defaultColor", Color.white);
        button.onClick.AddListener(tab.SelectTab);
        return tab;
    }

    /// <summary>
    /// The shape area: the label's Add and Remove with its input panel, the colour swatch with its
    /// picker, the scaling toggles with the axes and the slider, and the shape's captions.
    /// </summary>
    private static void ShapeArea(Transform main)
    {
        ShapeArea area = Ui("Shape", main, 0f, -100f).AddComponent<ShapeArea>();
        // The area is listed as shown only for objects of type Shape.
        Set(area, "_shownFor", new[] { GuideObjectType.Shape });
        // Add and Remove share the spot at x -100. Add opens the label input panel. Remove is
        // stored without a listener.
        Set(area, "_addLabelButton", Button("AddLabel", area.transform, -100f, 0f, "Add Label", () => area.SetShapeLabelInputPanelActive(true)).gameObject);
        Set(area, "_removeLabelButton", Button("RemoveLabel", area.transform, -100f, 0f, "Remove Label").gameObject);
        GameObject labelInput = Ui("LabelInput", area.transform, 0f, -50f);
        // The input panel starts hidden until Add Label shows it.
        labelInput.SetActive(false);
        TMP_InputField field = Ui("Field", labelInput.transform).AddComponent<TMP_InputField>();
        // The lambda reads field.text when Done is pressed, not when it is built, so the typed
        // label reaches OnShapeLabelKeyboardClosed.
        Button("Done", labelInput.transform, 100f, 0f, "Done", () => area.OnShapeLabelKeyboardClosed(field.text));
        Set(area, "_shapeLabelInputPanel", labelInput);
        Set(area, "_shapeLabelInputField", field);

        ButtonBehaviour colour = Button("Colour", area.transform, 100f, 0f, "Colour", () => area.SetColorPickerAreaActive(true));
        Set(area, "_colorButton", colour.gameObject.AddComponent<Image>());
        ColorPicker picker = Ui("ColourPicker", area.transform, 100f, -50f).AddComponent<ColorPicker>();
        // The picker's change event is a fresh UnityEvent whose one listener is the area, so a
        // picked colour reaches OnColorPickerValueChanged.
        UnityEvent changed = new UnityEvent();
        changed.AddListener(area.OnColorPickerValueChanged);
        Set(picker, "_onValueChanged", changed);
        (string, Color)[] swatches = { ("Red", new Color(1f, 0f, 0f)), ("Green", new Color(0f, 1f, 0f)), ("Blue", new Color(0f, 0f, 1f)) };
        float x = -50f;
        // Three swatches are placed at x -50, 0 and 50. Each lambda captures its own image,
        // because a foreach variable is new on every pass, so a click picks that swatch's colour.
        foreach ((string name, Color swatchColour) in swatches)
        {
            ButtonBehaviour swatch = Button(name, picker.transform, x, 0f, name);
            Image image = swatch.gameObject.AddComponent<Image>();
            image.color = swatchColour;
            swatch.onClick.AddListener(() => picker.PickColour(image));
            x += 50f;
        }
        // The picker is hidden only after its swatches exist. The Colour button shows it again.
        picker.gameObject.SetActive(false);
        Set(area, "_colorPickerObject", picker.gameObject);
        Set(area, "_colorPicker", picker);

        TransformScaler scaler = area.gameObject.AddComponent<TransformScaler>();
        Set(area, "_scaler", scaler);
        Toggle uniform = Ui("ScaleUniform", area.transform, -100f, -100f).AddComponent<Toggle>();
        // Each toggle passes its new state together with the mode it stands for: uniform, or along
        // X only.
        uniform.onValueChanged.AddListener(isOn => area.SetScalingModeActive(isOn, TransformScaler.ScalingMode.Uniform));
        Toggle alongX = Ui("ScaleX", area.transform, 0f, -100f).AddComponent<Toggle>();
        alongX.onValueChanged.AddListener(isOn => area.SetScalingModeActive(isOn, TransformScaler.ScalingMode.X));
        GameObject axesArea = Label("ScaleAxes", area.transform, "Axes").gameObject;
        axesArea.SetActive(false);
        Set(area, "_scaleAxesArea", axesArea);
        GameObject sliderArea = Ui("ScaleSlider", area.transform, 0f, -150f);
        sliderArea.SetActive(false);
        Slider slider = Ui("Slider", sliderArea.transform).AddComponent<Slider>();
        // The slider runs from 0.1 to 5. It starts at 1 without notifying, so building it does not
        // call scaler.Scale. Later moves call Scale with the new value.
        slider.minValue = 0.1f;
        slider.maxValue = 5f;
        slider.SetValueWithoutNotify(1f);
        slider.onValueChanged.AddListener(scaler.Scale);
        Set(area, "_scaleSliderArea", sliderArea);

        // These three labels start empty.
        Set(area, "_animationButtonText", Label("Animation", area.transform, ""));
        Set(area, "_arrowCurvatureText", Label("Curvature", area.transform, ""));
        Set(area, "_handTypeText", Label("Hand", area.transform, ""));
    }

    /// <summary>
    /// The transform constraints tab: lock toggles for moving and turning about each axis, the
    /// rotation limits' sliders (0 to 360 degrees) and refresh buttons, and the limits' visualiser.
    /// </summary>
    private static GuidesTransformConstraintsPanel TransformConstraints(Transform panels)
    {
        // One row is built for each of X, Y and Z, 50 apart going down: y 0, -50 and -100.
        GuidesTransformConstraintsPanel panel = Ui("Transform", panels).AddComponent<GuidesTransformConstraintsPanel>();
        float y = 0f;
        foreach (string axis in new[] { "X", "Y", "Z" })
        {
            Toggle lockMove = Ui("LockMove" + axis, panel.transform, -200f, y).AddComponent<Toggle>();
            // The handler is bound by its built name, for example OnLockManipulationInXToggled.
            // Delegate.CreateDelegate throws if the panel has no such method with a bool
            // parameter.
            lockMove.onValueChanged.AddListener((UnityAction<bool>)System.Delegate.CreateDelegate(typeof(UnityAction<bool>), panel, "OnLockManipulationIn" + axis + "Toggled"));
            Set(panel, "_lockManipulationIn" + axis + "Toggle", lockMove);
            Toggle lockTurn = Ui("LockTurn" + axis, panel.transform, -100f, y).AddComponent<Toggle>();
            lockTurn.onValueChanged.AddListener((UnityAction<bool>)System.Delegate.CreateDelegate(typeof(UnityAction<bool>), panel, "OnLockRotationIn" + axis + "Toggled"));
            Set(panel, "_lockRotationIn" + axis + "Toggle", lockTurn);
            foreach (string end in new[] { "Min", "Max" })
            {
                // The Min slider sits at x 0 and the Max slider at x 100. Each runs from the
                // default minimum 0 up to 360 and calls, for example, OnRotationLimitYMinSet.
                Slider limit = Ui("Limit" + axis + end, panel.transform, end == "Min" ? 0f : 100f, y).AddComponent<Slider>();
                limit.maxValue = 360f;
                limit.onValueChanged.AddListener((UnityAction<float>)System.Delegate.CreateDelegate(typeof(UnityAction<float>), panel, "OnRotationLimit" + axis + end + "Set"));
                Set(panel, "_rotationLimit" + axis + end + "Slider", limit);
            }
            // The refresh button calls a parameterless method with a name built the same way, such
            // as OnRefreshZLimitsPressed.
            Button("Refresh" + axis, panel.transform, 200f, y, "Refresh", (UnityAction)System.Delegate.CreateDelegate(typeof(UnityAction), panel, "OnRefresh" + axis + "LimitsPressed"));
            y -= 50f;
        }
        // The visualiser is made as a new root object, outside the UI tree. It gets one
        // LineRenderer and two materials for each axis.
        RotationalLimitVisualiser visualiser = new GameObject("RotationalLimitVisualiser").AddComponent<RotationalLimitVisualiser>();
        Set(visualiser, "_lineRenderer", visualiser.gameObject.AddComponent<LineRenderer>());
        foreach (string axis in new[] { "X", "Y", "Z" })
        {
            Set(visualiser, "_visualiser" + axis + "Material", new Material("Limit " + axis));
            Set(visualiser, "_lineRenderer" + axis + "Material", new Material("Limit Line " + axis));
        }
        // Set hands back the panel it filled, which is what this method returns.
        return Set(panel, "_limitVisualiser", visualiser);
    }
}
