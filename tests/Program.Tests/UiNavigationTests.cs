/*
 * Checks the controls help list, Tab navigation and Return submission through clicks, key presses
 * and typing. Each test then reads back the selected object's name, the rows built in the controls
 * panel or the logged submit calls.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The controls help list, Tab navigation and Return submitting a text field.
/// </summary>
public class UiNavigationTests : TestScene
{
    [Fact]
    public void ControlsButtonListsEachSectionStripedWithASpacerOnce()
    {
        // Two clicks still leave one set of rows and the panel open, so opening again doesn't
        // build the list twice.
        Run("click Canvas/Controls", "click Canvas/Controls");

        Transform rows = Find("Canvas/ControlsPanel/Rows").transform;
        Assert.True(rows.gameObject.activeInHierarchy);
        // Four section titles, 38 entry rows and four spacers make 46 children.
        Assert.Equal(4 + 38 + 4, rows.childCount);
        string[] titles = rows.GetComponentsInChildren<ControlsTitleRow>().Select(row => row.GetComponentsInChildren<TMP_Text>()[0].text).ToArray();
        Assert.Equal(new[] { "Movement", "Interaction", "Interaction - Layouts", "3D" }, titles);
        // Movement: title, 10 rows, spacer; Interaction starts again with the light colour.
        Assert.Equal(new[] { "Move Forward", "W" }, Texts(rows.GetChild(1)));
        // The spacer after Movement's ten rows is child 11. It has empty labels and is 25 units
        // high.
        Assert.Equal(new[] { "", "" }, Texts(rows.GetChild(11)));
        Assert.Equal(25f, ((RectTransform)rows.GetChild(11)).sizeDelta.y);
        Assert.Equal(new[] { "Select", "Left Mouse Click" }, Texts(rows.GetChild(13)));
        Color light = new Color(0.9f, 0.9f, 0.9f), dark = new Color(0.7f, 0.7f, 0.7f);
        // Rows alternate light and dark within a section. Child 13 is the first Interaction entry,
        // after title 12, and starts again on light.
        Assert.Equal(new[] { light, dark, light, light, dark }, new[] { 1, 2, 11, 13, 14 }.Select(i => rows.GetChild(i).GetComponent<Image>().color));
    }

    [Fact]
    public void TabSelectsThePanelDefaultThenNeighboursAndPanelsSelectOnOpenAndClose()
    {
        // Clearing the selection makes Tab fall back to the panel's default, Controls.
        EventSystem.current.SetSelectedGameObject(null);
        Run("key Tab");
        Assert.Equal("Controls", Selected());
        Run("key Tab");
        Assert.Equal("Open", Selected());

        // Opening the form selects its first field. Tab with nothing selected picks that default,
        // and a second Tab moves on to the next field.
        Run("click Canvas/Open");
        Assert.Equal("NameField", Selected());
        EventSystem.current.SetSelectedGameObject(null);
        Run("key Tab");
        Assert.Equal("NameField", Selected());
        Run("key Tab");
        Assert.Equal("SearchField", Selected());

        // Hiding the form hands the selection back to the button that opened it.
        Find("Canvas/FormPanel").SetActive(false);
        Assert.Equal("Open", Selected());
    }

    [Fact]
    public void TabPastTheEndOfAColumnStartsItAgainAndStaysWhereNothingCanBeSelected()
    {
        Transform column = new GameObject("Column").transform;
        // The column is placed far from the canvas, with buttons 10000 apart vertically, so Tab
        // only ever finds neighbours within the column.
        column.position = new Vector3(10000f, 0f, 0f);
        ButtonBehaviour top = Inspector.Button("Top", column, 0f, 10000f, "Top");
        Inspector.Button("Middle", column, 0f, 0f, "Middle");
        Inspector.Button("Bottom", column, 0f, -10000f, "Bottom");
        top.Select();
        Run("key Tab", "key Tab");
        Assert.Equal("Bottom", Selected());
        // Tab past the bottom button wraps back to the top of the column.
        Run("key Tab");
        Assert.Equal("Top", Selected());

        // With both the canvas and the column non-interactable there is nowhere to go, so the
        // selection stays put.
        Find("Canvas").AddComponent<CanvasGroup>().interactable = false;
        column.gameObject.AddComponent<CanvasGroup>().interactable = false;
        Run("key Tab");
        Assert.Equal("Top", Selected());
    }

    [Fact]
    public void ReturnClicksTheSelectedFieldsSubmitButtonWhenItIsInteractable()
    {
        int searches = 0;
        Find("Canvas/FormPanel/Search").GetComponent<Button>().onClick.AddListener(() => searches++);
        // Return in the search field submits through the button-method call that gets logged. The
        // button's own `onClick` listeners are not invoked, so the count stays 0.
        Run("click Canvas/Open", "type Canvas/FormPanel/SearchField bolt", "key Return");
        Assert.Equal(1, LogCount("Log: In CallButtonMethods for Search, clicking Search"));
        Assert.Equal(0, searches);

        // With Controls selected, Return submits nothing and the form stays open.
        Run("click Canvas/Controls", "key Return");
        Assert.True(Find("Canvas/FormPanel").activeSelf);
        Assert.Equal(0, LogCount("Log: In CallButtonMethods for Name, clicking Save"));

        // Return after typing a name triggers Save, which closes the form.
        Run("type Canvas/FormPanel/NameField Layout A", "key Return");
        Assert.Equal(1, LogCount("Log: In CallButtonMethods for Name, clicking Save"));
        Assert.False(Find("Canvas/FormPanel").activeSelf);
    }

    /// <summary>
    /// Returns null when nothing is selected.
    /// </summary>
    private static string Selected() => EventSystem.current.currentSelectedGameObject?.name;

    private static string[] Texts(Transform row) => row.GetComponentsInChildren<TMP_Text>().Select(label => label.text).ToArray();
}
