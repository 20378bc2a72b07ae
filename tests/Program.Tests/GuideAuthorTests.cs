/*
 * Drives the guide's author menu through the test scene's command runner. The constructor shows
 * the layout, and each test calls StartGuide, which adds the guides scene, sets the menu hand,
 * loads "Line Check" and clicks through the start panel in the chosen mode. The helpers turn a
 * component's instance id into a world point to click, and read UI state by hierarchy path:
 * whether a path is active, which tabs are visible, and whether a button can be pressed. The tests
 * then click objects in the world or paths in the menu. They assert the selected object's name and
 * type, the tabs shown, the open panel, and the constraint records kept in
 * GuidesManager.Instance.DataManager.
 */
using System.Linq;
using Tallafen.Guides;
using Tallafen.Guides.UI;
using Tallafen.Guides.Utility;
using UnityEngine;
using UnityEngine.SceneManagement;
using XR.ProductionLayout;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Authoring the Gearbox's guide "Line Check" on its layout: each test begins as the guide tests do
/// (behind the layout's licence check), then starts the guide in author mode; the handheld menu's
/// tests first put on the headset stand-in (VR on, a hand for the menu).
/// </summary>
public class GuideAuthorTests : TestScene
{
    /// <summary>
    /// Each path is built from the one before it, so Shape comes out as
    /// "GuidesUI/AuthorMenu/Info/Tabs/Panels/Main/Shape/". The trailing slash lets a caller append
    /// a child's name directly.
    /// </summary>
    private const string Start = "GuidesUI/StartPanel/Panel/", Menu = "GuidesUI/AuthorMenu/", Info = Menu + "Info/", Tabs = Info + "Tabs/", Panels = Tabs + "Panels/", Shape = Panels + "Main/Shape/";

    public GuideAuthorTests()
    {
        ShowModel("Gearbox", "Line 1");
    }

    /// <summary>
    /// Loads the guides scene and the guide, then starts it in the mode; with a hand, the headset
    /// stand-in is on first.
    /// </summary>
    private static void StartGuide(string mode = "Author", Transform hand = null)
    {
        // This flag is set before the scene loads and is true only when a hand is given. That is
        // why the hand tests and OnTheDesktopTheHandheldMenuStaysAsBuilt get different menu
        // layouts from the same clicks.
        UnityEngine.XR.XRSettings.isDeviceActive = hand != null;
        SceneManager.LoadSceneAsync("ExperienceGuides", LoadSceneMode.Additive);
        // The scene loads asynchronously, so the test pumps frames until the manager singleton
        // exists; without the wait, Instance would still be null on the lines below.
        RunUntil(() => GuidesManager.Instance != null);
        // Writes the private field "_menuHand" by its name. When no hand is given, it is written
        // as null.
        Inspector.Set(GestureManager.Instance, "_menuHand", hand);
        GuidesManager.Instance.LoadGuide("Line Check");
        // Clicks go by path, so the test waits until the start panel is active before it clicks
        // anything on it.
        RunUntil(() => Find("GuidesUI/StartPanel/Panel").activeSelf);
        Run("click " + Start + "ModeSelection/" + mode);
        // Operator mode also needs a level: GuideTests shows that the start area appears only
        // after one is chosen. Author mode goes straight to the start area.
        if (mode == "Operator")
        {
            Run("click " + Start + "DifficultySelection/Level1");
        }
        // The extra frame lets the started guide update before the caller's first assertion runs.
        Run("click " + Start + "StartArea/Start", "frames 1");
    }

    /// <summary>
    /// Single throws when no component, or more than one, has the id, so a missing or duplicate id
    /// fails the test at once.
    /// </summary>
    private static ComponentInstance Component(int instanceId) => Object.FindObjectsOfType<ComponentInstance>().Single(instance => instance.InstanceId == instanceId);

    /// <summary>
    /// A Primary Click with the pointer on a point of the world.
    /// </summary>
    private static void ClickAt(Vector3 point) => Run(PointAt(point), "hold Primary Click", "release Primary Click");

    /// <summary>
    /// The point lies 0.05 up and 0.2 toward local -z in the component's own space, the front of
    /// the bracket's base, the same point LayoutTests.OnBase uses.
    /// </summary>
    private static void ClickBracket(int instanceId) => ClickAt(Component(instanceId).transform.TransformPoint(new Vector3(0f, 0.05f, -0.2f)));

    private static bool Active(string path) => Find(path).activeInHierarchy;

    /// <summary>
    /// Returns the names of the Tabs children that carry a PanelTab and are themselves active, in
    /// hierarchy order. Children without a PanelTab, such as Header, are never listed.
    /// </summary>
    private static string[] VisibleTabs() => Find(Tabs).transform.Cast<Transform>().Where(child => child.GetComponent<PanelTab>() != null && child.gameObject.activeSelf).Select(child => child.name).ToArray();

    /// <summary>
    /// Throws if the object at the path has no ButtonBehaviour.
    /// </summary>
    private static bool Interactable(string path) => Find(path).GetComponent<ButtonBehaviour>().interactable;

    [Fact]
    public void TheAuthorMenuShowsInAuthorModeOnlyAtTheUiScaleWithTheGuideInItsMediaPanel()
    {
        Transform hand = new GameObject("Hand").transform;
        StartGuide("Operator", hand);
        // In Operator mode the menu stays off, even with a hand, but it already has the 0.001
        // scale.
        Assert.False(Find(Menu).activeSelf);
        Assert.Equal(Vector3.one * 0.001f, Find(Menu).transform.localScale);

        // Reopening the start panel lets the same loaded guide be started again, this time in
        // Author mode.
        GuidesUI.Instance.ShowGuideStartPanel();
        Run("click " + Start + "ModeSelection/Author", "click " + Start + "StartArea/Start", "frames 1");
        Assert.True(Find(Menu).activeSelf);
        Assert.True(Active(Info));
        // With a hand only one panel is open at a time, so Info shows and Media stays hidden.
        Assert.False(Active(Menu + "Media"));
        Assert.Equal("Line Check", Text(Menu + "Media/GuideName"));
    }

    [Fact]
    public void APanelButtonOpensItsPanelAloneHidesTheTooltipAndTheMenuFollowsTheHand()
    {
        Transform hand = new GameObject("Hand").transform;
        StartGuide(hand: hand);
        // Hovering Zoom for six frames raises the tooltip's alpha to 1, so the next step has a
        // visible tooltip for the panel button to hide.
        Run("mouse 400 300", "enter Canvas/InteractionMenu/Zoom", "frames 6");
        Assert.Equal(1f, Find("Canvas/Tooltip").GetComponent<CanvasGroup>().alpha);

        Run("click " + Menu + "MediaButton");
        Assert.True(Active(Menu + "Media"));
        Assert.False(Active(Info));
        // The pressed button is tinted (0, 0.5, 1) and the other button goes back to white.
        Assert.Equal(new Color(0f, 0.5f, 1f), Find(Menu + "MediaButton").GetComponent<UnityEngine.UI.Image>().color);
        Assert.Equal(Color.white, Find(Menu + "InfoButton").GetComponent<UnityEngine.UI.Image>().color);
        Assert.Equal(0f, Find("Canvas/Tooltip").GetComponent<CanvasGroup>().alpha);

        // The hand is moved and one frame passes; the menu then takes the hand's rotation tilted
        // 60° about x, and sits within 0.06 of the hand.
        hand.position = new Vector3(1f, 1f, 1f);
        Run("frames 1");
        Assert.Equal(hand.rotation * Quaternion.Euler(60f, 0f, 0f), Find(Menu).transform.rotation);
        Assert.True(Vector3.Distance(hand.position, Find(Menu).transform.position) < 0.06f);
    }

    [Fact]
    public void OnTheDesktopTheHandheldMenuStaysAsBuilt()
    {
        StartGuide();
        Run("click " + Menu + "MediaButton");
        // On the desktop both panels stay shown together and the scale stays at 1, unlike the
        // 0.001 used with a hand.
        Assert.True(Active(Info) && Active(Menu + "Media"));
        Assert.Equal(Vector3.one, Find(Menu).transform.localScale);
    }

    [Fact]
    public void TheTabsFollowTheObjectClickedAndATabClickSwitchesThePanelAndEndsTheManipulation()
    {
        StartGuide();
        // Clicking bracket 1 selects it and also starts a manipulation that shows its bounding
        // box.
        ClickBracket(1);
        Assert.Equal(("Bracket", "Component"), (Text(Info + "Name"), Text(Info + "Type")));
        // The tab set follows the selected object's type; a Component gets Main, Ghosts and
        // Transform.
        Assert.Equal(new[] { "MainTab", "GhostsTab", "TransformTab" }, VisibleTabs());
        Assert.True(GuidesManipulationHandler.IsManipulating);
        Assert.True(Component(1).IsBoundingBoxShowing);

        Run("click " + Tabs + "TransformTab");
        Assert.True(Active(Panels + "Transform"));
        Assert.False(Active(Panels + "Main"));
        Assert.Equal("Transform Constraints", Text(Tabs + "Header"));
        // Pressing a tab ends the manipulation and hides the bounding box.
        Assert.False(GuidesManipulationHandler.IsManipulating || Component(1).IsBoundingBoxShowing);

        // This world point selects the node Output, an AssemblyNode, which adds GroupsTab. The
        // Transform panel stays open because the new selection still has that tab.
        ClickAt(new Vector3(0f, 1.5f, 2.6f));
        Assert.Equal(("Output", "AssemblyNode"), (Text(Info + "Name"), Text(Info + "Type")));
        Assert.Equal(new[] { "MainTab", "GhostsTab", "TransformTab", "GroupsTab" }, VisibleTabs());
        Assert.True(Active(Panels + "Transform"));

        // Top selects the root, Gearbox, an Assembly. Its tabs lack Transform, so the open panel
        // falls back to Main and the header reads "Main".
        Run("click " + Info + "Tree/Top");
        Assert.Equal(("Gearbox", "Assembly"), (Text(Info + "Name"), Text(Info + "Type")));
        Assert.Equal(new[] { "MainTab", "GroupsTab" }, VisibleTabs());
        Assert.True(Active(Panels + "Main"));
        Assert.Equal("Main", Text(Tabs + "Header"));
    }

    [Fact]
    public void TreeButtonsAreInteractableWhereTheNodeHasThatNeighbourAndMoveTheHighlightThere()
    {
        StartGuide();
        ClickAt(new Vector3(0f, 1.5f, 2.6f));
        string tree = Info + "Tree/";
        // For Output the buttons read Top and Up on, Left and Down off, Right on.
        Assert.Equal(new[] { true, true, false, false, true }, new[] { "Top", "Up", "Left", "Down", "Right" }.Select(button => Interactable(tree + button)));
        // Right moves to Input. There Left becomes available and Right does not, so Input has no
        // further sibling to the right.
        Run("click " + tree + "Right");
        Assert.Equal("Input", Text(Info + "Name"));
        Assert.True(Interactable(tree + "Left"));
        Assert.False(Interactable(tree + "Right"));
        // Up from Input reaches Shafts, and Down from Shafts lands on Input again.
        Run("click " + tree + "Up");
        Assert.Equal("Shafts", Text(Info + "Name"));
        Assert.True(Interactable(tree + "Down"));
        Run("click " + tree + "Down");
        Assert.Equal("Input", Text(Info + "Name"));
        // At the root neither Top nor Up can be pressed.
        Run("click " + tree + "Top");
        Assert.False(Interactable(tree + "Top") || Interactable(tree + "Up"));
    }

    [Fact]
    public void ConstraintsAreSavedAtOnceTheLimitsShowAsArcsAndAGhostParentsTranslationLockIsRefused()
    {
        StartGuide();
        ClickBracket(1);
        // A single toggle click stores a record for the Bracket straight away; no separate save
        // step is needed.
        Run("click " + Tabs + "TransformTab", "click " + Panels + "Transform/LockMoveX");
        GuideObjectConstraints saved = GuidesManager.Instance.DataManager.Constraints.Single();
        Assert.Equal("Bracket", saved.ObjectName);
        Assert.True(saved.Constraints.LockTranslationX);

        // Sliding the limit to 90 sets LocalMaxYRotation to 90, and the visualiser's arc is drawn
        // with 90 points.
        Run("slide " + Panels + "Transform/LimitYMax 90");
        Assert.Equal(90f, GuidesManager.Instance.DataManager.Constraints.Single().Constraints.LocalMaxYRotation);
        LineRenderer arc = Find("RotationalLimitVisualiser").GetComponent<LineRenderer>();
        Assert.True(arc.enabled);
        Assert.Equal(90, arc.positionCount);
        // A turn about y is drawn level, round the object.
        Vector3[] points = (Vector3[])typeof(LineRenderer).GetField("_positions", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(arc);
        Assert.All(points, point => Assert.Equal(points[0].y, point.y, 4));

        // Adding a ghost creates "Bracket Ghost" and hides the limit arc.
        Run("click " + Tabs + "GhostsTab", "click " + Panels + "Ghosts/AddGhost");
        Assert.NotNull(Find("Bracket Ghost"));
        Assert.False(arc.enabled);
        // Once a ghost exists, a translation lock is refused: the toggle flips back off, the
        // record stays false, and the only clip played is one whose name starts with "Fail at ".
        Run("click " + Tabs + "TransformTab", "click " + Panels + "Transform/LockMoveY");
        Assert.False(Find(Panels + "Transform/LockMoveY").GetComponent<UnityEngine.UI.Toggle>().isOn);
        Assert.False(GuidesManager.Instance.DataManager.Constraints.Single().Constraints.LockTranslationY);
        Assert.StartsWith("Fail at ", EngineHost.PlayedClips.Single());
        // A rotation lock is still accepted while the ghost exists.
        Run("click " + Panels + "Transform/LockTurnY");
        Assert.True(GuidesManager.Instance.DataManager.Constraints.Single().Constraints.LockRotationY);

        // A second component gets its own record, bringing the count to two.
        ClickBracket(4);
        Run("click " + Tabs + "TransformTab", "click " + Panels + "Transform/LockTurnX");
        Assert.Equal(2, GuidesManager.Instance.DataManager.Constraints.Count);
    }

    [Fact]
    public void AnAreaShapeTakesALabelAColourAndAScaleAndThePanelShowsItsCaptions()
    {
        StartGuide();
        // AddArea creates a Shape named Area at (0, 0, 2) and selects it, with the captions
        // showing None, Straight and Right Hand.
        Run("click " + Panels + "Main/AddArea");
        Assert.Equal(("Area", "Shape"), (Text(Info + "Name"), Text(Info + "Type")));
        Assert.Equal(("None", "Straight", "Right Hand"), (Text(Shape + "Animation"), Text(Shape + "Curvature"), Text(Shape + "Hand")));
        Transform area = Find("Area").transform;
        Assert.Equal(new Vector3(0f, 0f, 2f), area.position);

        // Done writes the typed text into Area's child Label, hides both AddLabel and the input,
        // and shows RemoveLabel in their place.
        Run("click " + Shape + "AddLabel", "type " + Shape + "LabelInput/Field Stand here", "click " + Shape + "LabelInput/Done");
        Assert.Equal("Stand here", area.Find("Label").GetComponent<TMPro.TMP_Text>().text);
        Assert.False(Active(Shape + "AddLabel") || Active(Shape + "LabelInput"));
        Assert.True(Active(Shape + "RemoveLabel"));

        // Picking Red tints the area's material and the Colour button alike.
        Run("click " + Shape + "Colour", "click " + Shape + "ColourPicker/Red");
        Assert.Equal(new Color(1f, 0f, 0f), area.GetComponent<MeshRenderer>().material.color);
        Assert.Equal(new Color(1f, 0f, 0f), Find(Shape + "Colour").GetComponent<UnityEngine.UI.Image>().color);

        // The slider is hidden until ScaleUniform is pressed. Sliding to 2 then gives (2, 0.02,
        // 2), so only x and z take the value, and a second press hides both the slider and the
        // per-axis controls.
        Assert.False(Active(Shape + "ScaleSlider"));
        Run("click " + Shape + "ScaleUniform", "slide " + Shape + "ScaleSlider/Slider 2");
        Assert.Equal(new Vector3(2f, 0.02f, 2f), area.localScale);
        Run("click " + Shape + "ScaleUniform");
        Assert.False(Active(Shape + "ScaleSlider") || Active(Shape + "ScaleAxes"));

        // Selecting a component instead of a shape hides the Shape section.
        ClickBracket(1);
        Assert.Equal("Bracket", Text(Info + "Name"));
        Assert.False(Active(Shape));
    }

    [Fact]
    public void SelectingAGuideGroupInTheProductStructurePanelShowsItInTheAuthorMenu()
    {
        StartGuide();
        // Choosing the Shafts row in the product structure panel selects it as an
        // AssemblyNodeGroup, with Main, Ghosts and Groups tabs and Top unavailable.
        Run("click Canvas/InteractionMenu/ProductStructure", "click Canvas/ProductStructurePanel/Window/ModelListing/Rows/Shafts");
        Assert.Equal(("Shafts", "AssemblyNodeGroup"), (Text(Info + "Name"), Text(Info + "Type")));
        Assert.Equal(new[] { "MainTab", "GhostsTab", "GroupsTab" }, VisibleTabs());
        Assert.False(Interactable(Info + "Tree/Top"));
    }
}
