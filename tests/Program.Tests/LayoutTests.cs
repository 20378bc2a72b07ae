/*
 * Checks layout editing in the viewer: placement from the file, hover boxes, dragging, snapping
 * increments, unlocking, scenery hierarchy, pick and delete modes, teleporting, save-as, the
 * cursor, a posed character, and hand tools. The constructor enables the tools preference and
 * shows the layout; tests then drive input through Run, using commands such as pointer placement,
 * held buttons, axis pulses, frame waits, clicks, slides and typing. Component finds an object by
 * its instance id, OnBase aims the pointer at the front of its base, and Box reports which
 * bounding-box material is showing. Undo and Redo act on the shared interaction menu, so they
 * reverse the moves made earlier in the same test.
 */
using System.Linq;
using UnityEngine;
using Theorem.InteractionMenu;
using XR.ProductionLayout;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// A production layout: the Gearbox's "Line 1", with four movable brackets (two of them group 1)
/// and a locked one, the hand tools enabled. A layout is licensed, so each test begins behind the
/// check, with the calls the viewer makes once it has passed.
/// </summary>
public class LayoutTests : TestScene
{
    public LayoutTests()
    {
        // Writes the private list by its name, with ToolsEnabled as the only enabled preference,
        // before the layout is shown.
        Inspector.Set(XR.External.PreferenceManager.Instance, "_enabledPreferences", new System.Collections.Generic.List<string> { "ToolsEnabled" });
        ShowModel("Gearbox", "Line 1");
    }

    /// <summary>
    /// Single throws unless exactly one component has the id.
    /// </summary>
    private static ComponentInstance Component(int instanceId) => Object.FindObjectsOfType<ComponentInstance>().Single(instance => instance.InstanceId == instanceId);

    /// <summary>
    /// The pointer on the front of a bracket's base.
    /// </summary>
    private static string OnBase(int instanceId) => PointAt(Component(instanceId).transform.TransformPoint(new Vector3(0f, 0.05f, -0.2f)));

    /// <summary>
    /// Returns the material name of the child "&lt;BoundingBox&gt;" while that child is active, or
    /// null when there is none or it is hidden. The tests compare the name with the box styles:
    /// Move, Locked, Hierarchy and Delete.
    /// </summary>
    private static string Box(ComponentInstance instance)
    {
        Transform box = instance.transform.Find("<BoundingBox>");
        return box != null && box.gameObject.activeSelf ? box.GetComponent<MeshRenderer>().material.name : null;
    }

    [Fact]
    public void PickingTheLayoutPlacesItsComponentsWhereTheFilePutsThem()
    {
        Assert.True(ProductionLayoutManager.Instance.HasLayoutLoaded);
        // The ids are sorted before comparison because FindObjectsOfType gives no set order.
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, Object.FindObjectsOfType<ComponentInstance>().Select(instance => instance.InstanceId).OrderBy(id => id));
        // Component 2 stands at (1.5, 0, 4), turned 90° about y.
        Assert.Equal(new Vector3(1.5f, 0f, 4f), Component(2).transform.position);
        Assert.Equal(new Vector3(0f, 90f, 0f), Component(2).transform.eulerAngles);
        Assert.Equal("Bracket", Component(2).CadFile.Name);
        Assert.Equal(ComponentType.Locked, ComponentManager.Instance.GetLayoutData(Component(3).gameObject).Type);
        // Group 1 holds components 4 and 5, in that order.
        Assert.Equal(new[] { 4, 5 }, GroupingManager.Instance.GetGroupedCollection(1).Select(member => member.ComponentInstance.InstanceId));
        Assert.NotNull(Find("Viewer/Model/ModelContainer/Gearbox").GetComponent<SceneryAssembly>());
    }

    [Fact]
    public void InGrabModeThePointerBoxesWhatItIsOn()
    {
        // In grab mode, hovering a movable bracket shows the Move box. Moving the pointer on
        // removes it, and a locked bracket shows Locked with the tooltip "Bracket - Locked".
        Run("click LayoutMenu/Grab", OnBase(1));
        Assert.Equal("Move", Box(Component(1)));
        Run(OnBase(3));
        Assert.Null(Box(Component(1)));
        Assert.Equal("Locked", Box(Component(3)));
        Assert.Equal("Bracket - Locked", Text("Canvas/PointerTooltip/Text"));
        // Hovering scenery boxes the mesh under the pointer in the Hierarchy style.
        Run(PointAt(new Vector3(0f, 1.5f, 3f)));
        Assert.Equal("Hierarchy", Box(Find("Viewer/Model/ModelContainer/Gearbox/Shafts/Output/MESH_OutputShaft").GetComponent<ComponentInstance>()));
        // Hovering group member 4 lights the group indicator on member 5, and moving to another
        // bracket turns it off.
        Run(OnBase(4));
        Assert.True(Component(5).transform.Find("GroupIndicator").GetComponent<MeshRenderer>().enabled);
        Run(OnBase(1));
        Assert.False(Component(5).transform.Find("GroupIndicator").GetComponent<MeshRenderer>().enabled);
    }

    [Fact]
    public void DraggingAMovableComponentSlidesItOnTheFloorTurnsAndPushesItAndUndoPutsItBack()
    {
        ComponentInstance bracket = Component(1);
        Vector3 start = bracket.transform.position;
        // While held, the bracket slides on the floor, with y kept at 0 and x within 0.1 of the
        // pointed -1.
        Run("click LayoutMenu/Grab", OnBase(1), "hold Primary Click", PointAt(new Vector3(-1f, 0.05f, 3.8f)));
        Assert.Equal(0f, bracket.transform.position.y, 3);
        Assert.InRange(bracket.transform.position.x, -1.1f, -0.9f);
        // One horizontal pulse, then 20 frames, turns the bracket to 270° about y.
        Run("axis Gesture Horizontal 1", "axis Gesture Horizontal 0", "frames 20");
        Assert.Equal(270f, bracket.transform.eulerAngles.y, 2);
        float z = bracket.transform.position.z;
        // Holding the vertical axis for 10 frames pushes the bracket toward +z.
        Run("axis Gesture Vertical 1", "frames 10", "axis Gesture Vertical 0");
        Assert.True(bracket.transform.position.z > z);
        Run("release Primary Click");
        Vector3 moved = bracket.transform.position;
        Assert.NotEqual(start, moved);
        // After release, the bracket is parented under Layout/Components.
        Assert.Equal(Find("Layout/Components").transform, bracket.transform.parent);

        // Undo restores both the start position and a yaw of 0; Redo brings back the moved
        // position.
        Run("click Canvas/InteractionMenu/Modes/Undo");
        Assert.Equal(start, bracket.transform.position);
        Assert.Equal(0f, bracket.transform.eulerAngles.y, 2);
        Run("click Canvas/InteractionMenu/Modes/Redo");
        Assert.Equal(moved, bracket.transform.position);
    }

    [Fact]
    public void TheIncrementOptionsSetTheStepThatADragSnapsTo()
    {
        Run("click LayoutMenu/Increments");
        // The defaults read 20mm, 100mm and 500mm, with the slider at 100mm.
        Assert.Equal(("20mm", "100mm", "500mm", "100mm"), (Text("LayoutMenu/IncrementalOptions/Small/Label"), Text("LayoutMenu/IncrementalOptions/Medium/Label"), Text("LayoutMenu/IncrementalOptions/Large/Label"), Text("LayoutMenu/IncrementalOptions/Slider/Value")));
        Run("click LayoutMenu/IncrementalOptions/Large");
        Assert.True(LayoutBehaviour.Instance.IncrementMove);
        // Large is 500mm, stored as 0.5 metres.
        Assert.Equal(0.5f, MenuRowLayoutManipulate.Instance.IncrementalMoveValue, 5);
        // Slider value 3 reads 30mm, which is 0.03 metres, so each slider step is 10mm.
        Run("slide LayoutMenu/IncrementalOptions/Slider 3");
        Assert.Equal("30mm", Text("LayoutMenu/IncrementalOptions/Slider/Value"));
        Assert.Equal(0.03f, MenuRowLayoutManipulate.Instance.IncrementalMoveValue, 5);
        // A typed 9999 is clamped to 500, and the move value stays at 0.5.
        Run("type LayoutMenu/IncrementalOptions/CustomText/Field 9999");
        Assert.Equal("500", Find("LayoutMenu/IncrementalOptions/CustomText/Field").GetComponent<TMPro.TMP_InputField>().text);
        Assert.Equal(0.5f, MenuRowLayoutManipulate.Instance.IncrementalMoveValue, 5);

        // Small is 20mm, or 0.02 metres. Snapped coordinates are therefore multiples of 0.02, and
        // rounding x·50 and dividing by 50 gives x back only for such a value.
        Run("click LayoutMenu/IncrementalOptions/Small", "click LayoutMenu/Grab", OnBase(1), "hold Primary Click", PointAt(new Vector3(-1.03f, 0.05f, 3.77f)), "release Primary Click");
        Vector3 position = Component(1).transform.position;
        Assert.NotEqual(new Vector3(-1.5f, 0f, 4f), position);
        Assert.Equal(Mathf.RoundToInt(position.x * 50f) / 50f, position.x, 4);
        Assert.Equal(Mathf.RoundToInt(position.z * 50f) / 50f, position.z, 4);
    }

    [Fact]
    public void WithInchUnitsTheIncrementsAreInInches()
    {
        // The unit setting is static, so finally restores millimetres even when an assertion
        // fails, keeping later tests unaffected.
        XR.Measurement.MeasurementConfiguration.DimensionUnits = XR.Measurement.MeasurementUnitType.Inches;
        try
        {
            Run("click LayoutMenu/Increments", "click LayoutMenu/IncrementalOptions/Small");
            Assert.Equal(("1\"", "6\"", "12\"", "10\""), (Text("LayoutMenu/IncrementalOptions/Small/Label"), Text("LayoutMenu/IncrementalOptions/Medium/Label"), Text("LayoutMenu/IncrementalOptions/Large/Label"), Text("LayoutMenu/IncrementalOptions/Slider/Value")));
            // Small is 1 inch, which is 0.0254 metres.
            Assert.Equal(0.0254f, MenuRowLayoutManipulate.Instance.IncrementalMoveValue, 5);
            Run("type LayoutMenu/IncrementalOptions/CustomText/Field 9999");
            // In inches, the typed value is clamped to 50.
            Assert.Equal("50", Find("LayoutMenu/IncrementalOptions/CustomText/Field").GetComponent<TMPro.TMP_InputField>().text);
        }
        finally
        {
            XR.Measurement.MeasurementConfiguration.DimensionUnits = XR.Measurement.MeasurementUnitType.Millimeters;
        }
    }

    [Fact]
    public void TheSectionHoldButtonCarriesAComponentFixedToThePointer()
    {
        ComponentInstance bracket = Component(2);
        Vector3 start = bracket.transform.position;
        // The section hold button carries the bracket with the pointer off the floor, to a y above
        // 0.5, unlike a drag.
        Run("click LayoutMenu/Grab", OnBase(2), "hold Section Hold Button", PointAt(new Vector3(1.5f, 1f, 4f)));
        Assert.True(bracket.transform.position.y > 0.5f);
        Run("release Section Hold Button");
        Assert.Equal(Find("Layout/Components").transform, bracket.transform.parent);
        Run("click Canvas/InteractionMenu/Modes/Undo");
        Assert.Equal(start, bracket.transform.position);
    }

    [Fact]
    public void GrabbingALockedComponentAsksToUnlockItAndConfirmUnlocksIt()
    {
        // Clicking a locked bracket in grab mode opens the unlock prompt, with the bracket's name
        // in the header.
        Run("click LayoutMenu/Grab", OnBase(3), "button Primary Click");
        Assert.Equal("Unlock Bracket?", Text("UnlockPrompt/Header"));
        Run("frames 30");
        // After 30 frames the progress fill lies between 0.9 and 0.99.
        Assert.InRange(Find("UnlockPrompt/Progress").GetComponent<UnityEngine.UI.Image>().fillAmount, 0.9f, 0.99f);
        Run("click UnlockPrompt/Confirm");
        Assert.False(Find("UnlockPrompt").activeSelf);
        Assert.Equal(ComponentType.Movable, ComponentManager.Instance.GetLayoutData(Component(3).gameObject).Type);
    }

    [Fact]
    public void AGroupWithALockedMemberAsksToUnlockAllOfItAndCancelOrTheTimeoutLeavesItLocked()
    {
        // Locking member 4 makes a click on member 5 ask to unlock both members of the group.
        ComponentManager.Instance.GetLayoutDataById(4).Type = ComponentType.Locked;
        Run("click LayoutMenu/Grab", OnBase(5), "button Primary Click");
        Assert.Equal("Unlock 2 Components?", Text("UnlockPrompt/Header"));
        Assert.True(Find("UnlockPrompt/GroupMessage").activeSelf);
        // The pointer is placed again after Cancel, so the next click lands on member 5.
        Run("click UnlockPrompt/Cancel", OnBase(5));
        Assert.False(Find("UnlockPrompt").activeSelf);
        Run("button Primary Click");
        Assert.True(Find("UnlockPrompt").activeSelf);
        // Left alone for 901 frames, the prompt closes by itself and member 4 stays locked.
        Run("frames 901");
        Assert.False(Find("UnlockPrompt").activeSelf);
        Assert.Equal(ComponentType.Locked, ComponentManager.Instance.GetLayoutDataById(4).Type);

        // Confirm unlocks every member of the group.
        Run("button Primary Click", "click UnlockPrompt/Confirm");
        Assert.Equal(new[] { ComponentType.Movable, ComponentType.Movable }, new[] { 4, 5 }.Select(id => ComponentManager.Instance.GetLayoutDataById(id).Type));
    }

    [Fact]
    public void TheArrowPadOverSceneryClimbsItsHierarchyAndTheNextGrabTakesTheLevel()
    {
        Transform shafts = Find("Viewer/Model/ModelContainer/Gearbox/Shafts").transform, housing = Find("Viewer/Model/ModelContainer/Gearbox/Housing").transform;
        Vector3 start = shafts.position, housingStart = housing.position;
        // One up pulse over scenery boxes Shafts, a level above the mesh under the pointer; one
        // down pulse removes that box.
        Run("click LayoutMenu/Grab", PointAt(new Vector3(0f, 1.5f, 3f)), "axis Gesture Vertical 1", "axis Gesture Vertical 0");
        Assert.True(shafts.GetComponent<ComponentInstance>().IsBoundingBoxShowing);
        Run("axis Gesture Vertical -1", "axis Gesture Vertical 0");
        Assert.False(shafts.GetComponent<ComponentInstance>().IsBoundingBoxShowing);
        // Going up again and holding the section button moves only Shafts; Housing stays put, and
        // Undo returns Shafts to its start.
        Run("axis Gesture Vertical 1", "axis Gesture Vertical 0", "hold Section Hold Button", PointAt(new Vector3(0.5f, 1.5f, 3f)), "release Section Hold Button");
        Assert.NotEqual(start, shafts.position);
        Assert.Equal(housingStart, housing.position);
        Run("click Canvas/InteractionMenu/Modes/Undo");
        Assert.Equal(start, shafts.position);
    }

    [Fact]
    public void InMultiSelectTheArrowPadAddsTheHoveredSceneryAndClearsTheSelection()
    {
        GrabBehaviour grab = Find("Layout").GetComponent<GrabBehaviour>();
        Run("click LayoutMenu/Grab", PointAt(new Vector3(0f, 1.5f, 3f)));
        // Multi-select is switched on directly on GrabBehaviour, after grab mode is already
        // active.
        grab.SetMultiSelect(true);
        // The pointer leaves and returns before the up pulse, then moves on to the output shaft,
        // whose box shows.
        Run(PointAt(new Vector3(0f, 4f, 3f)), PointAt(new Vector3(0f, 1.5f, 3f)), "axis Gesture Vertical 1", "axis Gesture Vertical 0", PointAt(new Vector3(0f, 1.85f, 3f)));
        ComponentInstance shaft = Find("Viewer/Model/ModelContainer/Gearbox/Shafts/Output/MESH_OutputShaft").GetComponent<ComponentInstance>();
        Assert.True(shaft.IsBoundingBoxShowing);
        // A down pulse clears the selection, and the shaft's box goes away.
        Run("axis Gesture Vertical -1", "axis Gesture Vertical 0");
        Assert.False(shaft.IsBoundingBoxShowing);
    }

    [Fact]
    public void PickModeBoxesMovableComponentsAndRunsTheCallersActionOnAClick()
    {
        int picked = 0;
        // Pick mode takes the caller's action and a box colour; each click on a movable component
        // runs the action once.
        Find("Layout").GetComponent<SelectionBehaviour>().EnableSelection(() => picked++, new Color(1f, 0f, 0f), false);
        Run(OnBase(1));
        Assert.Equal(("Highlight(Clone)", new Color(1f, 0f, 0f)), (Box(Component(1)), Component(1).transform.Find("<BoundingBox>").GetComponent<MeshRenderer>().material.color));
        Run("button Primary Click");
        Assert.Equal(1, picked);
        Run(PointAt(new Vector3(0f, 1.5f, 3f)));
        // Scenery is refused in pick mode, with a tooltip explaining why.
        Assert.Equal("Scenery cannot be selected.", Text("Canvas/PointerTooltip/Text"));
    }

    [Fact]
    public void DeleteModeBoxesAndDeletesAClickedComponentButNotTheMainLayoutModel()
    {
        // Pressing Delete again leaves the mode, and the hovered box disappears.
        Run("click LayoutMenu/Delete", OnBase(2));
        Assert.Equal("Delete", Box(Component(2)));
        Run("click LayoutMenu/Delete", "frames 1");
        Assert.False(Component(2).IsBoundingBoxShowing);
        Run("click LayoutMenu/Delete", OnBase(1));
        Assert.Equal("Delete", Box(Component(1)));
        // Deleting component 1 removes both its object and its layout data, leaving five
        // components with ids above 0.
        Run("button Primary Click", "frames 1");
        Assert.Equal(5, Object.FindObjectsOfType<ComponentInstance>().Count(instance => instance.InstanceId > 0));
        Assert.Null(ComponentManager.Instance.GetLayoutDataById(1));

        // The main layout model is refused in delete mode, and clicking it leaves the mesh in
        // place.
        Run(PointAt(new Vector3(0f, 1.5f, 3f)));
        Assert.Equal("The main layout model cannot be deleted!", Text("Canvas/PointerTooltip/Text"));
        Run("button Primary Click", "frames 1");
        Assert.NotNull(Find("Viewer/Model/ModelContainer/Gearbox/Shafts/Output/MESH_OutputShaft"));
    }

    [Fact]
    public void InTeleportModeMoveFasterAimsAndPrimaryClickTakesThePlayerThere()
    {
        // With the turbo mesh state on, holding Move Faster shows the teleport marker at the aimed
        // point.
        NavigationBehaviourDesktop.Instance.OnTurboMeshStateChanged(true);
        Vector3 target = Component(1).transform.TransformPoint(new Vector3(0f, 0.1f, -0.1f));
        Run("hold Move Faster", PointAt(target), "frames 2");
        Assert.True(Find("Player/TeleportMarker").activeSelf);
        // A click, then 60 frames, brings the player to within 0.05 of the target. Switching the
        // turbo state off sets the hint to "Walk mode".
        Run("button Primary Click", "release Move Faster", "frames 60");
        Assert.InRange(Vector3.Distance(target, Find("Player").transform.position), 0f, 0.05f);
        NavigationBehaviourDesktop.Instance.OnTurboMeshStateChanged(false);
        Assert.Equal("Walk mode", Text("Canvas/Hud/NavigationModeHint"));
    }

    [Fact]
    public void SaveAsAsksForANameAndSavesTheLayoutAsItStandsAsANewExperience()
    {
        int saved = 0;
        TMPro.TMP_InputField name = Find("SaveLayoutPanel/Name").GetComponent<TMPro.TMP_InputField>();
        ProductionLayoutManager.Instance.SaveAsNewExperience(() => saved++);
        // The proposed name matches the pattern Layout_, two digits, three letters, two digits, a
        // dash and six digits.
        Assert.Matches("^Layout_[0-9]{2}[A-Za-z]{3}[0-9]{2}-[0-9]{6}$", name.text);
        Run("click SaveLayoutPanel/Cancel", "frames 5");
        Assert.False(Find("SaveLayoutPanel").activeSelf);

        ProductionLayoutManager.Instance.SaveAsNewExperience(() => saved++);
        // A name containing "/" and an empty name are both rejected with an error panel, and the
        // callback never runs.
        name.text = "Line/2";
        Run("click SaveLayoutPanel/Save");
        Assert.Equal(("Save As", "Custom Name can not contain the \"/\" character"), (Text("Canvas/ErrorPanel/Title"), Text("Canvas/ErrorPanel/Message")));
        name.text = "";
        Run("click SaveLayoutPanel/Save");
        Assert.Equal("Custom Name can not be empty", Text("Canvas/ErrorPanel/Message"));
        Assert.Equal(0, saved);

        // The bracket is moved before saving, so the file must hold its new position rather than
        // the loaded one.
        Component(1).transform.localPosition = new Vector3(-1f, 0f, 5f);
        name.text = "Line 2";
        Run("click SaveLayoutPanel/Save");
        RunUntil(() => saved == 1);
        // The blocking .Result calls read back, through the web client, that the experience now
        // exists and what its file contains.
        XR.External.CADFile gearbox = XR.External.WebClientManager.Instance.GetModelsAsync().Result.First(model => model.Name == "Gearbox");
        Assert.Contains(gearbox.Experiences, experience => experience.Name == "Line 2" && experience.ExperienceType == XR.External.EExperienceType.Layout);
        string file = XR.External.WebClientManager.Instance.GetExperienceFileAsync(gearbox.Id, "Line 2").Result;
        Assert.Contains("<source>xr_client_save</source>", file);
        // Carriage returns are stripped so the expected text matches whatever line endings the
        // file uses.
        Assert.Contains("<Position>\n      <x>-1</x>\n      <y>0</y>\n      <z>5</z>", file.Replace("\r", ""));
    }

    [Fact]
    public void TheCursorFollowsThePointersHitAndHidesOverTheUi()
    {
        Run(OnBase(1));
        Transform cursor = Find("Cursor3D").transform;
        // The cursor sits at the gaze hit point and faces -z, toward the front face of the base.
        Assert.Equal(GazeManagerDesktop.Instance.Position, cursor.position);
        Assert.Equal(new Vector3(0f, 0f, -1f), cursor.forward);
        // Entering a UI element hides the cursor's marker, and leaving it shows the marker again.
        Run("enter Canvas/InteractionMenu/Select");
        Assert.False(Find("Cursor3D/Marker").activeSelf);
        Run("exit Canvas/InteractionMenu/Select");
        Assert.True(Find("Cursor3D/Marker").activeSelf);
    }

    [Fact]
    public void ALabelWithATextTipShowsItsTextInThePointerTooltip()
    {
        // Hovering the Grab label puts its text in the pointer tooltip, and leaving hides it.
        Run("mouse 100 1000", "enter LayoutMenu/Grab/Label");
        Assert.True(Find("Canvas/PointerTooltip/Text").activeSelf);
        Assert.Equal("Grab", Text("Canvas/PointerTooltip/Text"));
        Run("exit LayoutMenu/Grab/Label");
        Assert.False(Find("Canvas/PointerTooltip/Text").activeSelf);
    }

    [Fact]
    public void APosedCharacterTakesItsPoseFromTheLayoutAndTheDropdownAndCanBeDeleted()
    {
        string controls = "Layout/Components/Operator/Poseable(Clone)";
        Animator animator = Find(controls).GetComponent<Animator>();
        LayoutComponentPoseable layoutData = (LayoutComponentPoseable)ComponentManager.Instance.GetLayoutDataById(6);
        // The layout gives the character pose 2, which appears both as the animator's PoseIndex
        // and as the stored Pose string.
        Assert.Equal((2, "2"), (animator.GetInteger("PoseIndex"), layoutData.Pose));
        Assert.True(Find(controls + "/PoseUIManager/PoseUI/Maximized").activeInHierarchy);
        Run("choose " + controls + "/PoseUIManager/PoseUI/Maximized/Poses Sitting");
        // Commands.Run returns a message for an option that does not exist instead of failing, and
        // the pose stays as it was.
        Assert.Equal("no option Flying at " + controls + "/PoseUIManager/PoseUI/Maximized/Poses\n", Commands.Run("choose " + controls + "/PoseUIManager/PoseUI/Maximized/Poses Flying"));
        Assert.Equal((1, "1"), (animator.GetInteger("PoseIndex"), layoutData.Pose));
        // Maximize toggles between the maximized and minimized controls.
        Run("click " + controls + "/PoseUIManager/PoseUI/Maximize");
        Assert.True(Find(controls + "/PoseUIManager/PoseUI/Minimized").activeSelf);
        Assert.False(Find(controls + "/PoseUIManager/PoseUI/Maximized").activeSelf);
        // Delete removes both the character and its layout data.
        Run("click " + controls + "/PoseUIManager/PoseUI/Maximize", "click " + controls + "/PoseUIManager/PoseUI/Maximized/Delete");
        Assert.Null(Find("Layout/Components/Operator"));
        Assert.Null(ComponentManager.Instance.GetLayoutDataById(6));
    }

    [Fact]
    public void AToolFromThePanelGoesInHandAndDrawsWhilePrimaryClickIsHeldEraseClearsAndNoToolPutsItAway()
    {
        Vector3 start = Component(1).transform.position;
        Assert.False(Find("Layout/Tools/Pen/Model").activeSelf);
        // Choosing Pen turns off the Grab toggle, puts the pointer model in hand, and shows the
        // pen's info and the erase button.
        Run("click LayoutMenu/Grab", "choose ToolPanel/Tool Pen");
        Assert.False(Find("LayoutMenu/Grab").GetComponent<UnityEngine.UI.Toggle>().isOn);
        Assert.True(Find("FPSPointerManager/Model").activeSelf);
        Assert.True(Find("ToolPanel/Pen Info").activeSelf && Find("ToolPanel/EraseLines").activeSelf);
        Assert.False(Find("ToolPanel/NoToolInfo").activeSelf);

        Run(OnBase(1), "hold Primary Click", PointAt(Component(1).transform.TransformPoint(new Vector3(0.1f, 0.05f, -0.2f))), "frames 2", "release Primary Click", "frames 2");
        LineRenderer line = Find("Layout/MeshLines").GetComponentInChildren<LineRenderer>();
        Assert.Equal((1, 0.0075f), (Find("Layout/MeshLines").transform.childCount, line.startWidth));
        Assert.True(line.positionCount >= 2);
        Assert.Equal(start, Component(1).transform.position);
        // EraseLines removes every drawn line.
        Run("click ToolPanel/EraseLines", "frames 1");
        Assert.Equal(0, Find("Layout/MeshLines").transform.childCount);

        // No Tool removes the pointer model and swaps the erase button for the no-tool info.
        Run("choose ToolPanel/Tool No Tool");
        Assert.Null(Find("FPSPointerManager/Model"));
        Assert.True(Find("ToolPanel/NoToolInfo").activeSelf);
        Assert.False(Find("ToolPanel/EraseLines").activeSelf);
    }
}
