/*
 * Checks the product structure panel. It covers the model listing, the node tree of a chosen
 * model, and per-row hide, show and outline colour. It also covers the default highlight colour
 * with its undo, and when the panel and its auto-position button are offered. ShowModel loads one
 * model, or a layout's models when given a layout name. Tests then click through paths built from
 * the Window, Listing and Tree prefixes and read tooltips through TooltipBehaviour.
 */
using System.Linq;
using Tallafen.Guides;
using UnityEngine;
using XR.Assembly;
using XR.External;
using XR.General;
using XR.ProductStructure;
using Xunit;

/// <summary>
/// The product structure panel, on the model the viewer shows or on a layout's models; both are
/// shown only behind the licence check, so each test begins there.
/// </summary>
public class ProductStructureTests : TestScene
{
    /// <summary>
    /// Listing and Tree end in a slash, so a row path is the prefix followed by the row name.
    /// </summary>
    private const string Window = "Canvas/ProductStructurePanel/Window", Listing = Window + "/ModelListing/Rows/", Tree = Window + "/ProductStructure/Rows/";

    private static GameObject Part(string name) => AssemblyManager.Instance.Root.transform.Find("Bracket/" + name).gameObject;

    /// <summary>
    /// Reads the tooltip text shown for the UI object at that path.
    /// </summary>
    private static string Tooltip(string path) => Find(path).GetComponent<TooltipBehaviour>().Description;

    [Fact]
    public void TheListingShowsTheModelAndInALayoutItsModelsGroupedWithTheirLocks()
    {
        ShowModel("Gearbox", "Line 1");
        Run("click Canvas/InteractionMenu/ProductStructure");
        // Rows must appear in this order, with each group row directly before its models.
        Assert.Equal(new[] { "GearboxGroup", "Gearbox", "BracketGroup", "Bracket 1", "Bracket 2", "Bracket 3", "Bracket 4", "Bracket 5", "OperatorGroup", "Operator 6" }, Find(Window + "/ModelListing/Rows").transform.Cast<Transform>().Select(row => row.name));
        // A group's name row shows how many models it holds.
        Assert.Equal("Bracket (5)", Text(Listing + "BracketGroup/Name"));
        // A group made only of scenery gets a disabled lock with a tooltip giving the reason.
        Assert.Equal("This group consists only of Scenery. Scenery cannot be locked", Tooltip(Listing + "GearboxGroup/Lock"));
        Assert.False(Find(Listing + "GearboxGroup/Lock").GetComponent<UnityEngine.UI.Toggle>().interactable);
        Assert.Equal("Scenery cannot be locked", Tooltip(Listing + "Gearbox/Lock"));
        // Bracket 3 is locked in this layout, so its manipulation box is disabled, while unlocked
        // Bracket 1 keeps its box usable.
        Assert.True(Find(Listing + "Bracket 3/Lock").GetComponent<UnityEngine.UI.Toggle>().isOn);
        Assert.False(Find(Listing + "Bracket 3/ManipulationBox").GetComponent<ButtonBehaviour>().interactable);
        Assert.Equal("Unavailable whilst locked", Tooltip(Listing + "Bracket 3/ManipulationBox"));
        Assert.True(Find(Listing + "Bracket 1/ManipulationBox").GetComponent<ButtonBehaviour>().interactable);
    }

    [Fact]
    public void ChoosingAModelShowsItsNodesWhichExpandCollapseAndAreSelected()
    {
        ShowModel("Bracket");
        Run("click Canvas/InteractionMenu/ProductStructure", "click " + Listing + "Bracket");
        // Only the root node row is shown until it is expanded.
        Assert.True(Find(Tree + "Bracket").activeSelf);
        Assert.False(Find(Tree + "LeftArm").activeSelf);
        Run("click " + Tree + "Bracket/Expand");
        Assert.True(Find(Tree + "Base").activeSelf && Find(Tree + "LeftArm").activeSelf && Find(Tree + "RightArm").activeSelf);
        Run("click " + Tree + "LeftArm");
        Assert.True(Find(Tree + "LeftArm/Highlight").activeSelf);
        Assert.True(Part("LeftArm").GetComponent<OutlineEffect>().enabled);
        // Selecting another node moves both the highlight and the outline to it, so only one node
        // is selected at a time.
        Run("click " + Tree + "Base");
        Assert.False(Find(Tree + "LeftArm/Highlight").activeSelf);
        Assert.False(Part("LeftArm").GetComponent<OutlineEffect>().enabled);
        Run("click " + Tree + "Bracket/Expand");
        Assert.False(Find(Tree + "LeftArm").activeSelf);
        // Clicking the model in the listing again leaves no outline on the base, the node selected
        // last.
        Run("click " + Listing + "Bracket");
        Assert.False(Part("Base").GetComponent<OutlineEffect>().enabled);
    }

    [Fact]
    public void ANodeRowsHideAndShowButtonsHideAndShowItsPart()
    {
        ShowModel("Bracket");
        Run("click Canvas/InteractionMenu/ProductStructure", "click " + Listing + "Bracket", "click " + Tree + "Bracket/Expand", "click " + Tree + "Base/HideShow/Hide");
        Assert.False(Part("Base").activeSelf);
        Run("click " + Tree + "Base/HideShow/Show");
        Assert.True(Part("Base").activeSelf);
    }

    [Fact]
    public void AColourPickedOnARowOutlinesThatPartAndIsSentOn()
    {
        ShowModel("Bracket");
        CADNode sent = null;
        // The handler keeps the last node sent, so each colour pick can be checked.
        BaseProductStructureManager.Instance.OutlineColourChanged += (node, colour) => sent = node;
        Run("click Canvas/InteractionMenu/ProductStructure", "click " + Listing + "Bracket", "click " + Tree + "Bracket/Expand", "click " + Tree + "LeftArm/ColourPicker/Red");
        Assert.Equal(new Color(1f, 0f, 0f), Part("LeftArm").GetComponent<OutlineEffect>().OutlineColour);
        Assert.Equal("LeftArm", sent.Name);
        // A colour picked on the listing row goes to the root node rather than to a part.
        Run("click " + Listing + "Bracket/ColourPicker/Blue");
        Assert.Equal(new Color(0f, 0f, 1f), AssemblyManager.Instance.RootNode.GetComponent<OutlineEffect>().OutlineColour);
        Assert.Equal("Bracket", sent.Name);
    }

    [Fact]
    public void TheDefaultColourPickedIsCommittedOnLeavingUndoableAndResetReturnsOutlinesToIt()
    {
        ShowModel("Bracket");
        Color orange = ApplicationManager.Instance.DefaultHighlightColour, green = new Color(0f, 1f, 0f);
        // The picker opens 150 to the left of the pointer, so a pointer at 900,300 places it at
        // 750,300.
        Run("click Canvas/InteractionMenu/ProductStructure", "mouse 900 300", "click " + Window + "/DefaultColour");
        Assert.True(Find(Window + "/ColourPicker").activeSelf);
        Assert.Equal(new Vector3(750f, 300f, 0f), Find(Window + "/ColourPicker").transform.position);
        // Leaving the picker commits the pick: the picker closes, the default becomes green and
        // the button shows it.
        Run("click " + Window + "/ColourPicker/Green", "exit " + Window + "/ColourPicker");
        Assert.False(Find(Window + "/ColourPicker").activeSelf);
        Assert.Equal(green, ApplicationManager.Instance.DefaultHighlightColour);
        Assert.Equal(green, Find(Window + "/DefaultColour").GetComponent<UnityEngine.UI.Image>().color);

        Run("click " + Listing + "Bracket", "click " + Tree + "Bracket/Expand", "click " + Tree + "LeftArm/ColourPicker/Red");
        // ResetOutlineColours sets part outlines back to the current default, green, not to the
        // earlier orange.
        BaseProductStructurePanel.Instance.ResetOutlineColours();
        Assert.Equal(green, Part("LeftArm").GetComponent<OutlineEffect>().OutlineColour);
        // One Undo restores the default colour from before the pick.
        Run("click Canvas/InteractionMenu/Modes/Undo");
        Assert.Equal(orange, ApplicationManager.Instance.DefaultHighlightColour);
    }

    [Fact]
    public void ThePanelIsAvailableInVisualisationAndLayoutsAndWithGuidesHidesItsAutoPositionButton()
    {
        ShowModel("Bracket");
        Run("click Canvas/InteractionMenu/ProductStructure");
        // Panoramic images mode disables the button and closes the open panel; production layout
        // enables the button again.
        InteractionMenuManager.Instance.SetInteractionMenuMode(InteractionMenuMode.PanoramicImages);
        Assert.False(Find("Canvas/InteractionMenu/ProductStructure").GetComponent<ButtonBehaviour>().interactable);
        Assert.False(Find(Window).activeSelf);
        InteractionMenuManager.Instance.SetInteractionMenuMode(InteractionMenuMode.ProductionLayout);
        Assert.True(Find("Canvas/InteractionMenu/ProductStructure").GetComponent<ButtonBehaviour>().interactable);
        Run("click Canvas/InteractionMenu/ProductStructure");
        Assert.True(Find(Window + "/TitleBar/AutoPosition").activeSelf);

        // Once a GuidesManager exists in the scene, the panel no longer shows its auto-position
        // button.
        new GameObject("Guides", typeof(GuidesManager));
        Run("click Canvas/InteractionMenu/ProductStructure");
        Assert.False(Find(Window + "/TitleBar/AutoPosition").activeSelf);
    }
}
