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

    public MeasurementTests()
    {
        ShowModel("Bracket");
    }

    private static GameObject Part(string name) => AssemblyManager.Instance.Root.transform.Find("Bracket/" + name).gameObject;

    private static RulerLine[] Rulers => Object.FindObjectsOfType<RulerLine>(true);

    private static void Measure(params string[] pointer)
    {
        Run(pointer[0], "hold Primary Click");
        Run(pointer.Skip(1).ToArray());
        Run("release Primary Click");
    }

    [Fact]
    public void MeasuringFromOnePartToAnotherLeavesARulerLabelledWithTheDistance()
    {
        Run("click Canvas/InteractionMenu/Measure/VertexSnap", "click Canvas/InteractionMenu/Measure/Measure");
        Measure(OnLeftArm, OnRightArm);
        RulerLine ruler = Assert.Single(Rulers);
        Assert.Same(Part("LeftArm/MESH_LeftArm").transform, ruler.AttachmentPointStart.parent);
        Assert.Same(Part("RightArm/MESH_RightArm").transform, ruler.AttachmentPointEnd.parent);
        Assert.Equal("699.77mm", Text("Measurement/Ruler(Clone)/Label"));
    }
}
