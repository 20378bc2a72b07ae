using TMPro;
using UnityEngine;
using UnityEngine.UI;
using XR.General;
using XR.ProductionLayout;
using static Inspector;

/// <summary>
/// Builds the layout experience scene as its scene file would: the layout's behaviours with their
/// materials and layers, the layout's menu (Grab and Delete) and the unlock prompt.
/// </summary>
public static class LayoutScene
{
    public static void Build()
    {
        GameObject layout = new GameObject("Layout");
        LayoutBehaviour behaviour = layout.AddComponent<LayoutBehaviour>();
        layout.AddComponent<ProductionLayoutManager>();
        Child("Components", layout.transform).AddComponent<ComponentManager>();
        Set(layout.AddComponent<GroupingManager>(), "_groupMaterial", new Material("Group"));
        GameObject floorIndicator = Child("FloorIndicator", layout.transform);
        floorIndicator.AddComponent<MeshRenderer>();
        GrabBehaviour grab = Set(layout.AddComponent<GrabBehaviour>(), "floorIndicator", floorIndicator);
        Set(grab, "boxHierarchyMaterial", new Material("Hierarchy"));
        Set(grab, "boxLockedMaterial", new Material("Locked"));
        Set(grab, "boxMoveMaterial", new Material("Move"));
        Set(grab, "layerMask", (LayerMask)1);
        Set(grab, "_cadModelLayer", (LayerMask)(1 << ViewerScene.ModelLayer));
        Set(grab, "_ignoreRaycastLayer", (LayerMask)(1 << LayerMask.NameToLayer("Ignore Raycast")));
        Set(layout.AddComponent<SelectionBehaviour>(), "highlightMaterial", new Material("Highlight"));
        DeleteBehaviour delete = Set(layout.AddComponent<DeleteBehaviour>(), "boxDeleteMaterial", new Material("Delete"));
        BuildLayoutMenu(grab, delete);
        BuildUnlockPrompt(behaviour);
    }

    /// <summary>
    /// The layout's menu: Grab and Delete, one on at a time.
    /// </summary>
    private static void BuildLayoutMenu(GrabBehaviour grab, DeleteBehaviour delete)
    {
        GameObject menu = Ui("LayoutMenu", null, 150f, 900f);
        InteractionMenuLayoutManager manager = menu.AddComponent<InteractionMenuLayoutManager>();
        ToggleGroup group = menu.AddComponent<ToggleGroup>();
        Toggle grabToggle = Ui("Grab", menu.transform).AddComponent<Toggle>();
        grabToggle.group = group;
        grabToggle.onValueChanged.AddListener(manager.SetGrabMode);
        Toggle deleteToggle = Ui("Delete", menu.transform, 100f, 0f).AddComponent<Toggle>();
        deleteToggle.group = group;
        deleteToggle.onValueChanged.AddListener(manager.SetDeleteMode);
        Set(manager, "_grabToggle", grabToggle);
        Set(manager, "_grabBehaviour", grab);
        Set(manager, "_deleteBehaviour", delete);
    }

    /// <summary>
    /// The prompt to unlock a locked component: its header, picture, message, countdown bar and
    /// buttons. It starts active, so that it wakes, and closes itself.
    /// </summary>
    private static void BuildUnlockPrompt(LayoutBehaviour behaviour)
    {
        UnlockPromptQuestionManager prompt = Ui("UnlockPrompt", null, 960f, 540f).AddComponent<UnlockPromptQuestionManager>();
        Set(prompt, "_layoutBehaviour", behaviour);
        Set(prompt, "_headerText", Label("Header", prompt.transform, ""));
        Set(prompt, "_componentImage", Ui("Image", prompt.transform).AddComponent<Image>());
        Set(prompt, "_defaultImage", new Sprite { name = "Component" });
        Set(prompt, "_groupedComponentImage", new Sprite { name = "Group" });
        Set(prompt, "_singleComponentMessage", Label("SingleMessage", prompt.transform, "This component is locked in place.").gameObject);
        Set(prompt, "_groupedComponentMessage", Label("GroupMessage", prompt.transform, "These components are locked in place.").gameObject);
        ProgressBarDisplay progress = Ui("Progress", prompt.transform, 0f, -50f).AddComponent<ProgressBarDisplay>();
        Set(progress, "_fill", progress.gameObject.AddComponent<Image>());
        Set(prompt, "_progressBar", progress);
        Button("Confirm", prompt.transform, -100f, -100f, "Confirm", prompt.ConfirmUnlock);
        Button("Cancel", prompt.transform, 100f, -100f, "Cancel", prompt.CancelUnlock);
    }
}
