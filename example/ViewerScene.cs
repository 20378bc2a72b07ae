using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Inspector;

/// <summary>
/// Builds the viewer scene as its scene file would: the objects, their components, their serialized
/// fields and the events wired in the inspector. It holds no logic of its own.
/// </summary>
public static class ViewerScene
{
    public static void Build() => EngineHost.Build(BuildObjects);

    private static void BuildObjects()
    {
        new GameObject("EventSystem", typeof(EventSystem));
        UINavigationManager navigation = new GameObject("UINavigationManager").AddComponent<UINavigationManager>();
        Transform canvas = Ui("Canvas", null).transform;

        ControlsListingPanel controlsPanel = Ui("ControlsPanel", canvas).AddComponent<ControlsListingPanel>();
        ButtonBehaviour controls = Button("Controls", canvas, -300f, 250f, "Controls", controlsPanel.Initialise, () => controlsPanel.SetEnabled(true));
        Label("Title", controlsPanel.transform, "Controls");
        Button("Close", controlsPanel.transform, 300f, 250f, "Close", () => controlsPanel.SetEnabled(false));
        Set(controlsPanel, "_rowParent", Ui("Rows", controlsPanel.transform, 0f, 200f).transform);
        Set(controlsPanel, "_controlsTitleRowPrefab", TitleRowPrefab());
        Set(controlsPanel, "_controlsListingRowPrefab", ListingRowPrefab());
        controlsPanel.gameObject.SetActive(false);

        GameObject form = Ui("FormPanel", canvas);
        ButtonBehaviour open = Button("Open", canvas, -300f, 200f, "Open Form", () => form.SetActive(true));
        TMP_InputField nameField = Ui("NameField", form.transform, -100f, 100f).AddComponent<TMP_InputField>();
        ButtonBehaviour save = Button("Save", form.transform, 100f, 100f, "Save", () => form.SetActive(false));
        TMP_InputField searchField = Ui("SearchField", form.transform, -100f, 50f).AddComponent<TMP_InputField>();
        ButtonBehaviour search = Button("Search", form.transform, 100f, 50f, "Search");
        search.interactable = false;
        Set(form.AddComponent<UIPanel>(), "SelectOnOpen", nameField);
        Set(form.GetComponent<UIPanel>(), "SelectOnClose", open);
        form.SetActive(false);

        Set(navigation, "_sceneDefaultSelectable", controls);
        Set(navigation, "_listOfInputSubmitPairs", new List<InputSubmitPair>
        {
            Pair("Name", nameField, save),
            Pair("Search", searchField, search)
        });
    }

    private static InputSubmitPair Pair(string name, TMP_InputField field, Button button)
    {
        InputSubmitPair pair = new InputSubmitPair();
        Set(pair, "_pairName", name);
        Set(pair, "_inputField", field);
        return Set(pair, "_submitButton", button);
    }

    private static ControlsTitleRow TitleRowPrefab()
    {
        GameObject row = Ui("ControlsTitleRow", null);
        EngineHost.MakePrefab(row);
        return Set(row.AddComponent<ControlsTitleRow>(), "_titleLabel", Label("Title", row.transform, ""));
    }

    private static ControlsListingRow ListingRowPrefab()
    {
        GameObject row = Ui("ControlsListingRow", null);
        EngineHost.MakePrefab(row);
        ControlsListingRow listingRow = row.AddComponent<ControlsListingRow>();
        Set(listingRow, "_backgroundColour", row.AddComponent<Image>());
        Set(listingRow, "_actionTextLabel", Label("Action", row.transform, ""));
        Set(listingRow, "_keyTextLabel", Label("Key", row.transform, ""));
        Set(listingRow, "_lightGrey", new Color(0.9f, 0.9f, 0.9f));
        return Set(listingRow, "_darkGrey", new Color(0.7f, 0.7f, 0.7f));
    }
}
