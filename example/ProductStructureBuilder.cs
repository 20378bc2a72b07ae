/*
 * Creates the product structure panel in code under the given canvas and puts its open button on
 * the interaction menu. Each component's references are filled by field name. The window holds the
 * model listing on the left and the node tree on the right, each given a rows container and the
 * row prefabs it needs. Rows are root objects made into prefabs, and the model and node rows each
 * carry their own three-swatch picker, whose ColourPicked event reaches the row. The window and
 * the panel's default colour picker both start hidden.
 */
using Theorem.Panels;
using UnityEngine;
using UnityEngine.UI;
using XR.ProductStructure;
using static Inspector;

/// <summary>
/// Builds the viewer's product structure panel as the scene file would: the panel, its window
/// with the model listing, the node tree, the default colour picker, and the rows they are made
/// of; the interaction menu's control opens it.
/// </summary>
public static class ProductStructureBuilder
{
    /// <summary>
    /// canvas parents the panel, while menu parents only its open button, which is placed at 300,
    /// 200 on the menu.
    /// </summary>
    public static void Build(Transform canvas, Transform menu)
    {
        ProductStructurePanel panel = Ui("ProductStructurePanel", canvas, 400f, 0f).AddComponent<ProductStructurePanel>();
        Set(panel, "_openControl", Button("ProductStructure", menu, 300f, 200f, "Product Structure", panel.OpenPanel));
        GameObject window = Ui("Window", panel.transform);
        Set(panel, "_window", window);
        // Close and Auto Position call the panel directly, and only the auto-position button is
        // kept, by the title bar.
        Button("Close", window.transform, 300f, 250f, "Close", panel.ClosePanel);
        PanelTitleBar titleBar = Ui("TitleBar", window.transform, 0f, 250f).AddComponent<PanelTitleBar>();
        Set(titleBar, "_autoPositionButton", Button("AutoPosition", titleBar.transform, 200f, 0f, "Auto Position", panel.SetAutoPosition).gameObject);
        Set(panel, "_panelTitleBar", titleBar);

        // The listing sits 200 to the left of the window's centre, and the tree sits 200 to the
        // right.
        ModelListingOverlay listing = Ui("ModelListing", window.transform, -200f, 0f).AddComponent<ModelListingOverlay>();
        Set(listing, "_canvasGroup", listing.gameObject.AddComponent<CanvasGroup>());
        Set(listing, "_rows", Ui("Rows", listing.transform).transform);
        // Three prefabs feed the listing: group buttons, model buttons and group nodes. The tree
        // uses only the node prefab.
        Set(listing, "_groupButtonPrefab", GroupButtonPrefab());
        Set(listing, "_modelButtonPrefab", ModelButtonPrefab());
        Set(listing, "_groupNodePrefab", GroupNodePrefab());
        Set(panel, "_modelListingOverlay", listing);
        ProductStructureOverlay tree = Ui("ProductStructure", window.transform, 200f, 0f).AddComponent<ProductStructureOverlay>();
        Set(tree, "_rows", Ui("Rows", tree.transform).transform);
        Set(tree, "_nodePrefab", NodePrefab());
        Set(panel, "_productStructureOverlay", tree);

        // The default colour button also gets an Image, which is stored as
        // _defaultColourPickerImage.
        ButtonBehaviour defaultColour = Button("DefaultColour", window.transform, 0f, -250f, "Default Colour", panel.DefaultColourPickerPressed);
        Set(panel, "_defaultColourPickerImage", defaultColour.gameObject.AddComponent<Image>());
        ProductStructureColorPicker picker = ColourPicker(window.transform);
        picker.gameObject.SetActive(false);
        Set(panel, "_colourPicker", picker);
        // The cast throws InvalidCastException unless the picker's transform is a RectTransform,
        // which the sizeDelta cast in ColourPicker also needs.
        Set(panel, "_colourPickerRect", (RectTransform)picker.transform);
        // The whole window starts hidden.
        window.SetActive(false);
    }

    /// <summary>
    /// A picker of three swatches: red, green and blue.
    /// </summary>
    private static ProductStructureColorPicker ColourPicker(Transform parent)
    {
        ProductStructureColorPicker picker = Ui("ColourPicker", parent).AddComponent<ProductStructureColorPicker>();
        ((RectTransform)picker.transform).sizeDelta = new Vector2(150f, 50f);
        (string, Color)[] swatches = { ("Red", new Color(1f, 0f, 0f)), ("Green", new Color(0f, 1f, 0f)), ("Blue", new Color(0f, 0f, 1f)) };
        // Three 50-wide slots sit inside a 150 by 50 picker: Red at -50, Green at 0 and Blue at
        // 50.
        float x = -50f;
        foreach ((string name, Color colour) in swatches)
        {
            ButtonBehaviour swatch = Button(name, picker.transform, x, 0f, name);
            // Each swatch's Image shows the colour it picks.
            swatch.gameObject.AddComponent<Image>().color = colour;
            // Each foreach iteration has its own colour variable, so each lambda passes its own
            // swatch's colour rather than the last one.
            swatch.onClick.AddListener(() => picker.PickColour(colour));
            x += 50f;
        }
        return picker;
    }

    private static ProductStructurePanelModelGroupButton GroupButtonPrefab()
    {
        GameObject row = Ui("GroupButton", null);
        EngineHost.MakePrefab(row);
        ProductStructurePanelModelGroupButton group = row.AddComponent<ProductStructurePanelModelGroupButton>();
        Set(group, "_nameText", Label("Name", row.transform, ""));
        // Find fetches the Name label by the name given in the line above and stores its
        // RectTransform as the text area.
        Set(group, "_textArea", (RectTransform)group.transform.Find("Name"));
        Toggle lockToggle = Ui("Lock", row.transform, 150f, 0f).AddComponent<Toggle>();
        Set(group, "_lockToggle", lockToggle);
        // Set returns the group component, which is this method's result.
        return Set(group, "_lockToggleTooltip", lockToggle.gameObject.AddComponent<TooltipBehaviour>());
    }

    /// <summary>
    /// A guide's group row: a click selects it.
    /// </summary>
    private static ProductStructurePanelGroupNode GroupNodePrefab()
    {
        GameObject row = Ui("GroupNode", null);
        EngineHost.MakePrefab(row);
        ProductStructurePanelGroupNode group = row.AddComponent<ProductStructurePanelGroupNode>();
        // The row's own Button calls OnNodeSelected on the group component on the same object.
        row.AddComponent<Button>().onClick.AddListener(group.OnNodeSelected);
        Set(group, "_groupNameText", Label("Name", row.transform, ""));
        return Set(group, "_backgroundImage", row.AddComponent<Image>());
    }

    /// <summary>
    /// A model's row: a click shows its tree; its lock toggle and manipulation box button; the
    /// swatches that colour its outline.
    /// </summary>
    private static ProductStructurePanelModelButton ModelButtonPrefab()
    {
        GameObject row = Ui("ModelButton", null);
        EngineHost.MakePrefab(row);
        // The Button is added before the model component and handed to it as _button after its
        // listener is attached.
        Button button = row.AddComponent<Button>();
        ProductStructurePanelModelButton model = row.AddComponent<ProductStructurePanelModelButton>();
        button.onClick.AddListener(model.OnModelSelected);
        Set(model, "_button", button);
        Set(model, "_nameText", Label("Name", row.transform, ""));
        Set(model, "_instanceIdText", Label("InstanceId", row.transform, ""));
        Toggle lockToggle = Ui("Lock", row.transform, 150f, 0f).AddComponent<Toggle>();
        Set(model, "_lockToggle", lockToggle);
        // The lock toggle also carries a ButtonBehaviour, a tooltip and an Image, and the Locked
        // and Unlocked sprites are stored beside them.
        Set(model, "_lockToggleButtonBehaviour", lockToggle.gameObject.AddComponent<ButtonBehaviour>());
        Set(model, "_lockToggleTooltip", lockToggle.gameObject.AddComponent<TooltipBehaviour>());
        Set(model, "_lockToggleImage", lockToggle.gameObject.AddComponent<Image>());
        Set(model, "_lockOnImage", new Sprite { name = "Locked" });
        Set(model, "_lockOffImage", new Sprite { name = "Unlocked" });
        ButtonBehaviour manipulationBox = Ui("ManipulationBox", row.transform, 200f, 0f).AddComponent<ButtonBehaviour>();
        Set(model, "_manipulationBoxButtonBehaviour", manipulationBox);
        Set(model, "_manipulationBoxTooltip", manipulationBox.gameObject.AddComponent<TooltipBehaviour>());
        ProductStructureColorPicker picker = ColourPicker(row.transform);
        // Moves the picker 300 to the right of the row's origin, past the lock at 150 and the box
        // button at 200.
        picker.transform.localPosition = new Vector3(300f, 0f, 0f);
        // The row listens to the picker's ColourPicked event.
        picker.ColourPicked.AddListener(model.OnConfirmColourChange);
        return model;
    }

    /// <summary>
    /// A node's row: a click selects it; its expand, hide and show buttons, and the swatches that
    /// colour its outline.
    /// </summary>
    private static ProductStructurePanelNode NodePrefab()
    {
        GameObject row = Ui("Node", null);
        EngineHost.MakePrefab(row);
        Button button = row.AddComponent<Button>();
        ProductStructurePanelNode node = row.AddComponent<ProductStructurePanelNode>();
        button.onClick.AddListener(node.OnNodeSelected);
        Set(node, "_backgroundImage", row.AddComponent<Image>());
        Set(node, "_rowGroup", row.AddComponent<CanvasGroup>());
        Set(node, "_nameText", Label("Name", row.transform, ""));
        // The Name label is both the text scroller's host and _remainingSpace, and it is found
        // again by its name.
        Set(node, "_textScroller", row.transform.Find("Name").gameObject.AddComponent<TextScroller>());
        Set(node, "_remainingSpace", (RectTransform)row.transform.Find("Name"));
        GameObject highlight = Ui("Highlight", row.transform);
        highlight.SetActive(false);
        Set(node, "_highlight", highlight);
        // The colours are RGB floats from 0 to 1: two light greys, 0.9 and 0.8, and a light blue
        // for the selected colour.
        Set(node, "_defaultColour", new Color(0.9f, 0.9f, 0.9f));
        Set(node, "_alternateColour", new Color(0.8f, 0.8f, 0.8f));
        Set(node, "_selectedColour", new Color(0.5f, 0.7f, 1f));
        // Expand has no text. Its image and CanvasGroup are stored separately, along with the
        // Collapsed and Expanded sprites.
        ButtonBehaviour expand = Button("Expand", row.transform, -150f, 0f, "", node.OnExpandPressed);
        Set(node, "_expandCollapseCanvasGroup", expand.gameObject.AddComponent<CanvasGroup>());
        Set(node, "_expandCollapseImage", expand.gameObject.AddComponent<Image>());
        Set(node, "_collapsedImage", new Sprite { name = "Collapsed" });
        Set(node, "_expandedImage", new Sprite { name = "Expanded" });
        // HideShow sits at 150, with Hide at 0 and Show at 50 inside it, so the buttons land at
        // 150 and 200 in the row. Its CanvasGroup covers both buttons.
        GameObject hideShow = Ui("HideShow", row.transform, 150f, 0f);
        Set(node, "_hideShowCanvasGroup", hideShow.AddComponent<CanvasGroup>());
        Button("Hide", hideShow.transform, 0f, 0f, "Hide", node.OnHidePressed);
        Button("Show", hideShow.transform, 50f, 0f, "Show", node.OnShowPressed);
        ProductStructureColorPicker picker = ColourPicker(row.transform);
        picker.transform.localPosition = new Vector3(300f, 0f, 0f);
        // The picker's CanvasGroup, covering all three swatches, is stored as _outlineCanvasGroup.
        Set(node, "_outlineCanvasGroup", picker.gameObject.AddComponent<CanvasGroup>());
        picker.ColourPicked.AddListener(node.OnConfirmColourChange);
        return node;
    }
}
