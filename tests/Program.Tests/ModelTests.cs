/*
 * Exercises the shown Bracket model: hiding and showing parts with pointer buttons, and what a
 * primary click does in each interaction mode. It also covers the part-name tooltip, the model
 * menu's turn and scale controls with the overlay toggle, and Undo All. The constructor keeps the
 * transform returned by ShowModel, so tests can check its rotation, scale and position directly.
 * Parts are found by path under the assembly root.
 */
using UnityEngine;
using XR.Assembly;
using Xunit;

/// <summary>
/// A model shown in the viewer: hide and show, clicks by mode, the part tooltip, the model menu and
/// Undo All. A model is shown only behind the licence check, so each test begins there: it loads
/// the Bracket with the calls the viewer makes once the check has passed.
/// </summary>
public class ModelTests : TestScene
{
    // The pointer on the Bracket's base, and on its left arm, from where the player starts.
    private const string OnBase = "mouse 960 387", OnLeftArm = "mouse 841 489";

    /// <summary>
    /// The model's transform, which the model menu and Undo All act on.
    /// </summary>
    private readonly Transform _model;

    public ModelTests()
    {
        _model = ShowModel("Bracket");
    }

    private static GameObject Part(string name) => AssemblyManager.Instance.Root.transform.Find("Bracket/" + name).gameObject;

    [Fact]
    public void HideComponentHidesThePartUnderThePointerAndShowBringsThemBack()
    {
        // Hiding with the pointer on empty space changes nothing.
        Run("mouse 100 100", "button Hide Component");
        Assert.True(Part("Base").activeSelf);

        Run(OnBase, "button Hide Component", OnLeftArm, "button Hide Component");
        Assert.False(Part("Base").activeSelf || Part("LeftArm").activeSelf);
        // Show Component brings back only the last part hidden, the left arm, while the base stays
        // hidden; Show All brings back every part.
        Run("button Show Component");
        Assert.True(Part("LeftArm").activeSelf);
        Assert.False(Part("Base").activeSelf);
        Run(OnLeftArm, "button Hide Component", "button Show All Components");
        Assert.True(Part("Base").activeSelf && Part("LeftArm").activeSelf);
    }

    [Fact]
    public void ClickingAPartHidesItSelectsItForAMaterialOrShowsItsDataByMode()
    {
        Run("click Canvas/InteractionMenu/Modes/ShowInfo", OnBase, "button Primary Click");
        // The data arrives after the click, so the test waits until the placeholder text has gone.
        RunUntil(() => Text("Canvas/MetaDataPanel/Data") != "Loading...");
        Assert.Equal(("MESH_Base", "Material: Steel\nMass: 2.4 kg"), (Text("Canvas/MetaDataPanel/Title"), Text("Canvas/MetaDataPanel/Data")));

        // The pointer has stayed on the base, so each mode acts on the same mesh.
        Run("click Canvas/InteractionMenu/Modes/SwapMaterial", "button Primary Click");
        Assert.Equal("MESH_Base", Text("Canvas/MaterialPanel/Selection"));

        Run("click Canvas/InteractionMenu/Modes/SelectToHide", "button Primary Click");
        // Select to hide hides only the clicked mesh and leaves its parent part active.
        Assert.False(Part("Base/MESH_Base").activeSelf);
        Assert.True(Part("Base").activeSelf);
    }

    [Fact]
    public void PointingAtAPartShowsItsNameInThePointerTooltip()
    {
        Run(OnLeftArm);
        Assert.True(Find("Canvas/PointerTooltip/Text").activeSelf);
        Assert.Equal("LeftArm", Text("Canvas/PointerTooltip/Text"));
        Run("mouse 100 100");
        Assert.False(Find("Canvas/PointerTooltip/Text").activeSelf);
    }

    [Fact]
    public void TheModelMenuTurnsAndScalesTheModelAndGivesWayToTheOverlay()
    {
        Run("click Canvas/ModelMenu/TransformControls/Left");
        Assert.Equal(new Vector3(0f, 90f, 0f), _model.localRotation.eulerAngles);
        Run("click Canvas/ModelMenu/TransformControls/Top");
        Assert.Equal(new Vector3(90f, 0f, 0f), _model.localRotation.eulerAngles);
        Run("click Canvas/ModelMenu/TransformControls/ResetOrientation");
        Assert.Equal(Vector3.zero, _model.localRotation.eulerAngles);
        // No menu step changes scale, so it is set directly; ResetScale must bring it back to one.
        _model.localScale = new Vector3(2f, 2f, 2f);
        Run("click Canvas/ModelMenu/TransformControls/ResetScale");
        Assert.Equal(Vector3.one, _model.localScale);

        // The overlay button toggles the model menu off and then on again.
        Run("button Overlay Menu");
        Assert.False(Find("Canvas/ModelMenu").activeSelf);
        Run("button Overlay Menu");
        Assert.True(Find("Canvas/ModelMenu").activeSelf);
    }

    [Fact]
    public void UndoAllPutsTheModelBackAsLoaded()
    {
        Vector3 loaded = _model.localPosition;
        // Undo All must reverse four changes: a hidden part, a material selection, a turn by Back,
        // and a move made directly on the transform.
        Run(OnBase, "button Hide Component", "click Canvas/InteractionMenu/Modes/SwapMaterial", OnLeftArm, "button Primary Click", "click Canvas/ModelMenu/TransformControls/Back");
        _model.localPosition += new Vector3(1f, 0f, 0f);

        Run("click Canvas/InteractionMenu/Modes/UndoAll");
        Assert.Equal(loaded, _model.localPosition);
        Assert.Equal(Vector3.zero, _model.localRotation.eulerAngles);
        Assert.True(Part("Base").activeSelf);
        // The material selection is cleared to empty text.
        Assert.Equal("", Text("Canvas/MaterialPanel/Selection"));
    }
}
