/*
 * Checks the ruler tool on the Bracket model from start to finish. Each test drives pointer and
 * menu steps through Run, then asserts on the RulerLine objects in the scene, their attachment
 * parents, and the label and tooltip texts. The constructor shows the model before every test.
 * Measure wraps a drag as a held primary click, any pointer steps in between, and a release.
 * Rulers are read afresh on each access and include inactive ones. The one test that changes the
 * shared units restores them in a finally block.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using XR.Assembly;
using XR.Measurement;
using Xunit;

/// <summary>
/// Rulers on a shown model: made, pointed at, changed, deleted and cleared with the interaction
/// menu's measure row. The model is shown only behind the licence check, so each test begins
/// there.
/// </summary>
public class MeasurementTests : TestScene
{
    // The pointer on the Bracket's left arm, its right arm and its base, and on the floor.
    private const string OnLeftArm = "mouse 841 489", OnRightArm = "mouse 1079 489", OnBase = "mouse 960 387", OnFloor = "mouse 960 300";

    /// <summary>
    /// xUnit makes a new instance for each test, so every test starts with the Bracket freshly
    /// shown.
    /// </summary>
    public MeasurementTests()
    {
        ShowModel("Bracket");
    }

    /// <summary>
    /// Looks a part up by its path under the assembly root's Bracket object; a wrong path makes
    /// Find return null, so reading gameObject throws and fails the test at once.
    /// </summary>
    private static GameObject Part(string name) => AssemblyManager.Instance.Root.transform.Find("Bracket/" + name).gameObject;

    /// <summary>
    /// Passing true includes inactive objects, so rulers hidden in explode mode are still counted.
    /// </summary>
    private static RulerLine[] Rulers => Object.FindObjectsOfType<RulerLine>(true);

    /// <summary>
    /// The first step places the pointer before the button is held and the rest run while it is
    /// held; a call with one step presses and releases in place, and a call with none throws.
    /// </summary>
    private static void Measure(params string[] pointer)
    {
        Run(pointer[0], "hold Primary Click");
        Run(pointer.Skip(1).ToArray());
        Run("release Primary Click");
    }

    [Fact]
    public void MeasuringFromOnePartToAnotherLeavesARulerLabelledWithTheDistance()
    {
        // Snapping starts on (the snapping test never clicks it), so this click turns it off and
        // the ends stay where the pointer hits.
        Run("click Canvas/InteractionMenu/Measure/VertexSnap", "click Canvas/InteractionMenu/Measure/Measure");
        Measure(OnLeftArm, OnRightArm);
        RulerLine ruler = Assert.Single(Rulers);
        // Each end is parented under the hit mesh object rather than the part's group, so the
        // ruler follows that mesh.
        Assert.Same(Part("LeftArm/MESH_LeftArm").transform, ruler.AttachmentPointStart.parent);
        Assert.Same(Part("RightArm/MESH_RightArm").transform, ruler.AttachmentPointEnd.parent);
        // The label uses the default millimetre units; the value is fixed by these two pointer
        // positions on this model.
        Assert.Equal("699.77mm", Text("Measurement/Ruler(Clone)/Label"));
    }

    [Fact]
    public void ARulerIsDiscardedWhenReleasedOverUiOnAnIncompatibleTagOrFromSceneToScene()
    {
        Run("click Canvas/InteractionMenu/Measure/Measure");
        // Three drags that must each leave no ruler: one released over a menu button, one ending
        // on a part tagged as incompatible, and one from floor to floor.
        Measure(OnLeftArm, "enter Canvas/InteractionMenu/Select");
        // The pointer leaves the button so the later drags are not still over UI.
        Run("exit Canvas/InteractionMenu/Select");
        Part("RightArm/MESH_RightArm").tag = "Measurement Incompatible";
        Measure(OnLeftArm, OnRightArm);
        Measure(OnFloor, "mouse 1200 300");
        // A frame passes before counting, so rulers dropped during the drags are gone from the
        // scene.
        Run("frames 1");
        Assert.Empty(Rulers);
        // None of these discard paths may log an exception.
        Assert.DoesNotContain(EngineHost.Log, line => line.StartsWith("Exception"));

        // A drag may start on the floor if it ends on a part; that floor end is parented to the
        // Measurement object.
        Measure(OnFloor, OnLeftArm);
        RulerLine ruler = Assert.Single(Rulers);
        Assert.Same(Find("Measurement").transform, ruler.AttachmentPointStart.parent);
    }

    [Fact]
    public void WithVertexSnappingAnEndGoesToTheNearestCornerOfTheHitTriangle()
    {
        Run("click Canvas/InteractionMenu/Measure/Measure");
        Measure(OnLeftArm, "mouse 1089 557");
        // The expected point is a local vertex of the right arm mesh turned into world space; the
        // end must sit exactly on it.
        Vector3 corner = Part("RightArm/MESH_RightArm").transform.TransformPoint(new Vector3(0.05f, 0.25f, -0.25f));
        Assert.Equal(corner, Assert.Single(Rulers).AttachmentPointEnd.position);
    }

    [Fact]
    public void AFixedRulerEndShowsTheDistanceAsItsTipAndAModifiableOneIsDragged()
    {
        Run("click Canvas/InteractionMenu/Measure/VertexSnap", "click Canvas/InteractionMenu/Measure/Measure");
        Measure(OnLeftArm, OnRightArm);
        RulerLine ruler = Assert.Single(Rulers);
        // Clicking Measure turns measure mode off; hovering the ruler's fixed end then shows its
        // distance as the pointer tooltip.
        Run("click Canvas/InteractionMenu/Measure/Measure", OnBase, OnRightArm);
        Assert.Equal("699.77mm", Text("Canvas/PointerTooltip/Text"));
        // Moving off the ruler hides the tooltip again.
        Run("mouse 100 100");
        Assert.False(Find("Canvas/PointerTooltip/Text").activeSelf);

        // With measure mode back on, hovering an end makes it the active node in ModifyNode mode.
        Run("click Canvas/InteractionMenu/Measure/Measure", OnRightArm);
        Assert.Same(ruler.AttachmentPointEnd, MeasurementBehaviour.Instance.ActiveNode);
        Assert.Equal(MeasurementMode.ModifyNode, MeasurementBehaviour.Instance.Mode);
        // Dragging from that end moves it onto the base; the same ruler remains and no second one
        // is made.
        Measure(OnRightArm, OnBase);
        Assert.Same(Part("Base/MESH_Base").transform, ruler.AttachmentPointEnd.parent);
        Assert.Same(ruler, Assert.Single(Rulers));
    }

    [Fact]
    public void InDeleteModeClickingARulerAsksAndYesRemovesIt()
    {
        Run("click Canvas/InteractionMenu/Measure/VertexSnap", "click Canvas/InteractionMenu/Measure/Measure");
        Measure(OnLeftArm, OnRightArm);
        Run("click Canvas/InteractionMenu/Measure/Delete");
        // Choosing Delete turns the Measure toggle off, so the two modes do not stay on together.
        Assert.False(Find("Canvas/InteractionMenu/Measure/Measure").GetComponent<Toggle>().isOn);
        // Moving from the base onto the ruler's end and clicking asks the question.
        Run(OnBase, OnRightArm, "button Primary Click");
        Assert.Equal("Delete this measurement?", Text("Canvas/QuestionDialog/Question"));
        // No keeps the ruler, the next click asks again, and Yes removes it; a frame passes before
        // the count.
        Run("click Canvas/QuestionDialog/No", "button Primary Click", "click Canvas/QuestionDialog/Yes", "frames 1");
        Assert.Empty(Rulers);

        // A drag in Delete mode makes no ruler. Once Measure is back on, one ruler is made, and
        // turning Measure off again means a click on its end asks nothing.
        Measure(OnLeftArm, OnRightArm);
        Run("click Canvas/InteractionMenu/Measure/Measure");
        Measure(OnLeftArm, OnRightArm);
        Run("click Canvas/InteractionMenu/Measure/Measure", OnBase, OnRightArm, "button Primary Click");
        Assert.False(Find("Canvas/QuestionDialog").activeSelf);
        Assert.Single(Rulers);
    }

    [Fact]
    public void LoadingAModelClearsTheRulersAndTurnsVertexSnappingBackOn()
    {
        Run("click Canvas/InteractionMenu/Measure/VertexSnap", "click Canvas/InteractionMenu/Measure/Measure");
        Measure(OnLeftArm, OnRightArm);
        Run("click Canvas/InteractionMenu/Models");
        // The model list fills over several frames, so the test waits for all four rows.
        RunUntil(() => Find("Canvas/ModelSelection/Rows").transform.childCount == 4);
        // Loading a model again, even the same one, must clear the rulers and reset snapping.
        Run("click Canvas/ModelSelection/Rows/Bracket/View", "frames 1");
        Assert.Empty(Rulers);
        Assert.True(Find("Canvas/InteractionMenu/Measure/VertexSnap").GetComponent<Toggle>().isOn);
        Assert.True(MeasurementBehaviour.Instance.IsVertexSnapOn);
    }

    [Fact]
    public void ARulerGoesWithAPartItIsOn()
    {
        Run("click Canvas/InteractionMenu/Measure/Measure");
        Measure(OnLeftArm, OnRightArm);
        // Destroying the left arm group takes its ruler with it; no end may stay behind as a child
        // of the right arm mesh.
        Object.Destroy(Part("LeftArm"));
        Run("frames 1");
        Assert.Empty(Rulers);
        Assert.Equal(0, Part("RightArm/MESH_RightArm").transform.childCount);
    }

    [Fact]
    public void ExplodingHidesTheRulersAndLeavingBringsBackTheMadeOnes()
    {
        Run("click Canvas/InteractionMenu/Measure/Measure");
        Measure(OnLeftArm, OnRightArm);
        RulerLine made = Assert.Single(Rulers);
        // Holding the click on the base starts a second ruler that is never finished.
        Run(OnBase, "hold Primary Click");
        RulerLine unfinished = Rulers.Single(ruler => ruler != made);

        // Explode mode is switched by calling the handler directly, and it hides finished and
        // unfinished rulers alike.
        MeasurementBehaviour.Instance.OnExplodeModeToggled(true);
        Assert.False(made.gameObject.activeSelf || unfinished.gameObject.activeSelf);
        // Leaving explode mode brings back only the finished ruler; the unfinished one stays
        // hidden.
        MeasurementBehaviour.Instance.OnExplodeModeToggled(false);
        Assert.True(made.gameObject.activeSelf);
        Assert.False(unfinished.gameObject.activeSelf);
    }

    [Fact]
    public void DistancesAreGivenInTheConfiguredUnitsWithTrailingZerosTrimmed()
    {
        RulerDisplayManager display = RulerDisplayManager.Instance;
        try
        {
            // Inputs are in metres: 1.5 gives 1500mm and 0.0005 gives 0.5mm, with trailing zeros
            // trimmed; 0.0254 gives exactly 1in.
            Assert.Equal("1500mm", display.GetDistanceString(1.5f));
            Assert.Equal("0.5mm", display.GetDistanceString(0.0005f));
            MeasurementConfiguration.DimensionUnits = MeasurementUnitType.Inches;
            Assert.Equal("1in", display.GetDistanceString(0.0254f));
            MeasurementConfiguration.DimensionUnits = MeasurementUnitType.Meters;
            // A global scale of 2 halves the shown value, so 2.5 gives 1.25m; with a scale of 0
            // the value is shown unscaled as 2.5m.
            display.SetGlobalScale(2f);
            Assert.Equal("1.25m", display.GetDistanceString(2.5f));
            display.SetGlobalScale(0f);
            Assert.Equal("2.5m", display.GetDistanceString(2.5f));
        }
        finally
        {
            // DimensionUnits is static and shared by other tests, so millimetres are put back even
            // when an assertion fails.
            MeasurementConfiguration.DimensionUnits = MeasurementUnitType.Millimeters;
        }
    }
}
