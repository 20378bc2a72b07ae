using System.Collections.Generic;
using UnityEngine;
using Constants;

/// <summary>
/// Handles the generation of a list of controls based on the application context
/// Scrollrect popular with the information, title and a list of controls that 
/// the user can be referenced by
/// </summary>
public class ControlsListingPanel : MonoBehaviour
{
    [SerializeField] private ControlsListingRow _controlsListingRowPrefab;
    [SerializeField] private ControlsTitleRow _controlsTitleRowPrefab;
    [SerializeField] private Transform _rowParent;

    private List<ControlCategory> _categoryList = new List<ControlCategory>();

    /// <summary>
    /// Height in pixels given to the blank spacer row that separates one category from the next.
    /// </summary>
    private int _emptyRowHeight = 25;

    /// <summary>
    /// Guards Initialise so that repeated calls do not instantiate a second copy of every row under
    /// the same parent.
    /// </summary>
    private bool _hasInitialised = false;

    /// <summary>
    /// Uses the control helper to gather all information and displays the information in list form
    /// </summary>
    public void Initialise()
    {
        // Only the first call builds rows. Later calls do nothing, so the panel never picks up
        // later changes to the helper's lists.
        if (_hasInitialised == false)
        {
            _categoryList = ControlsListingPanelHelper.GatherAllControlInformation();
            DisplayControlInformation(_categoryList);
            _hasInitialised = true;
        }
    }
    
    /// <summary>
    /// Displays the categories list as a list made of text rows that represent the categories and control pairs
    /// </summary>
    /// <param name="categoryList"></param>
    public void DisplayControlInformation(List<ControlCategory> categoryList)
    {
        // Rows are appended to _rowParent in call order, so title, control rows and spacer appear
        // in the order the categories are listed. Calling this again adds rows rather than
        // replacing them.
        foreach(ControlCategory category in categoryList)
        {
            ControlsTitleRow categoryTitleRow = Instantiate(_controlsTitleRowPrefab, _rowParent);
            categoryTitleRow.SetText(category._categoryName);
            // Counts rows within this category only, so the stripe colouring restarts with the
            // light colour under every title.
            int categoryRowsCount = 0;
            foreach(ActionKeyPairing actionKeyPair in category._controlsForCategory)
            {
                ControlsListingRow actionKeyPairRow = Instantiate(_controlsListingRowPrefab, _rowParent);
                actionKeyPairRow.SetText(actionKeyPair._action, actionKeyPair._key);
                actionKeyPairRow.SetColour(categoryRowsCount);
                categoryRowsCount++;
            }

            // The spacer takes the next index in the stripe sequence. For a category with 10 rows
            // (indices 0 to 9) it gets index 10 and is drawn light grey.
            InsertEmptyRows(1, categoryRowsCount);
        }
    }

    /// <summary>
    /// Adds blank rows that reuse the listing row prefab. Every one gets the same rowIndex, so all
    /// of them share one stripe colour. Zero or a negative count adds nothing.
    /// </summary>
    public void InsertEmptyRows(int numberOfEmptyRows, int rowIndex)
    {
        for(int i = 0; i < numberOfEmptyRows; i++)
        {
            ControlsListingRow row = Instantiate(_controlsListingRowPrefab, _rowParent);
            row.SetText("", "");
            row.SetHeight(_emptyRowHeight);
            row.SetColour(rowIndex);
        }
    }

    public void SetEnabled(bool enabled) => gameObject.SetActive(enabled);
}

/// <summary>
/// A helper class that sets up information regarding controls and returns in a list
/// in easily intepretable form that can be modified with ease as required
/// </summary>
public static class ControlsListingPanelHelper
{
    /// <summary>
    /// Rebuilt on every gather call, so the list returned earlier is not the one held here
    /// afterwards.
    /// </summary>
    private static List<ControlCategory> _categoriesList;

    /// <summary>
    /// Populate all information regarding all categories, used for when the user is in the overall startup panel and can select all/none
    /// </summary>
    /// <returns></returns>
    public static List<ControlCategory> GatherAllControlInformation()
    {
        // The categories are displayed in the order they are added below.
        _categoriesList = new List<ControlCategory>();
        _categoriesList.Add(PopulateMovementControls());
        _categoriesList.Add(PopulateInteractionControls());
        _categoriesList.Add(PopulateLayoutsControls());
        _categoriesList.Add(Populate3DControls());

        return _categoriesList;
    }

    /// <summary>
    /// Represents the full list of control devices that are used in each respectively state of the application
    /// </summary>
    public static ControlCategory PopulateMovementControls()
    {
        string topBarTitle = "Movement";

        List<ActionKeyPairing> contentText = new List<ActionKeyPairing>();
        
        contentText.Add(new ActionKeyPairing("Move Forward", "W"));
        contentText.Add(new ActionKeyPairing("Move Back", "S"));
        contentText.Add(new ActionKeyPairing("Move Left", "A"));
        contentText.Add(new ActionKeyPairing("Move Right", "D"));
        contentText.Add(new ActionKeyPairing("Rotate View", "Mouse Movement"));
        contentText.Add(new ActionKeyPairing("Move Faster (Hold)", "Left Shift"));
        contentText.Add(new ActionKeyPairing("Toggle Fly Mode", "Middle Mouse Click"));
        contentText.Add(new ActionKeyPairing("Fly Up", "Space"));
        contentText.Add(new ActionKeyPairing("Fly Down", "Left Ctrl"));
        contentText.Add(new ActionKeyPairing("Return To The Floor", "B"));

        return new ControlCategory(topBarTitle, contentText);
    }

    /// <summary>
    /// Represents the full list of control devices that are used in each respectively state of the application
    /// </summary>
    public static ControlCategory PopulateInteractionControls()
    {
        string topBarTitle = "Interaction";

        List<ActionKeyPairing> contentText = new List<ActionKeyPairing>();

        contentText.Add(new ActionKeyPairing("Select", "Left Mouse Click"));
        contentText.Add(new ActionKeyPairing("Toggle Mouse Lock", "Tab"));
        contentText.Add(new ActionKeyPairing("Next Scene", "F"));
        contentText.Add(new ActionKeyPairing("Hide Component", "Q"));
        contentText.Add(new ActionKeyPairing("Show Component", "E"));
        contentText.Add(new ActionKeyPairing("Show All Components", "R"));
        contentText.Add(new ActionKeyPairing("Drop To Floor", "V"));
        contentText.Add(new ActionKeyPairing("Model Follow (Hold) (In Placement or Move Mode)", "Right Mouse Click"));
        contentText.Add(new ActionKeyPairing("Model Follow Pull In", "Mouse Scroll Down / Down Arrow"));
        contentText.Add(new ActionKeyPairing("Model Follow Push Away", "Mouse Scroll Up / Up Arrow"));
        contentText.Add(new ActionKeyPairing("Model Rotate Up (Rotate or Manipulation Box)", "Up Arrow"));
        contentText.Add(new ActionKeyPairing("Model Rotate Down (Rotate or Manipulation Box)", "Down Arrow"));
        contentText.Add(new ActionKeyPairing("Model Rotate Left (Rotate, Revolve or Manipulation Box)", "Left Arrow"));
        contentText.Add(new ActionKeyPairing("Model Rotate Right (Rotate, Revolve or Manipulation Box)", "Right Arrow"));
        contentText.Add(new ActionKeyPairing("Zoom", "Mouse Scroll / Up and Down Arrow Keys"));
        contentText.Add(new ActionKeyPairing("Open / Close Overlay Menu", "Escape"));
        contentText.Add(new ActionKeyPairing("Toggle Fullscreen", "F11 / Alt + Enter"));

        return new ControlCategory(topBarTitle, contentText);
    }

    /// <summary>
    /// Represents the full list of control devices that are used in each respectively state of the application
    /// </summary>
    public static ControlCategory PopulateLayoutsControls()
    {
        string topBarTitle = "Interaction - Layouts";

        List<ActionKeyPairing> contentText = new List<ActionKeyPairing>();

        contentText.Add(new ActionKeyPairing("Grab Mode - Locked Orientation Move (Hold)", "Left Mouse Click"));
        contentText.Add(new ActionKeyPairing("Grab Mode - Free Orientation Move (Hold)", "Right Mouse Click"));
        contentText.Add(new ActionKeyPairing("Grab Mode - Product Structure Traversal", "Mouse Scroll / Arrow Keys"));
        contentText.Add(new ActionKeyPairing("Measure - Create Point-to-Point Ruler (Hold)", "Left Mouse Click"));
        contentText.Add(new ActionKeyPairing("Undo Last Action", "Q"));
        contentText.Add(new ActionKeyPairing("Redo", "E"));

        return new ControlCategory(topBarTitle, contentText);
    }

    /// <summary>
    /// Represents the full list of control devices that are used in each respectively state of the application
    /// </summary>
    public static ControlCategory Populate3DControls()
    {
        string topBarTitle = "3D";

        List<ActionKeyPairing> contentText = new List<ActionKeyPairing>();

        contentText.Add(new ActionKeyPairing("Toggle 3D Enabled", "3"));
        contentText.Add(new ActionKeyPairing("Decrease Eye Separation", "O"));
        contentText.Add(new ActionKeyPairing("Increase Eye Separation", "P"));
        contentText.Add(new ActionKeyPairing("Decrease Focal Distance", "K"));
        contentText.Add(new ActionKeyPairing("Increase Focal Distance", "L"));

        return new ControlCategory(topBarTitle, contentText);
    }
}
