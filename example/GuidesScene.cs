/*
 * Creates the guide experience in code and fills each component's references through Set, by field
 * name, so each name string must match a field on that component. Build first makes one object
 * that carries all the guide managers. It then makes a root GuidesUI and, under it, the start,
 * step, end and outline panels, each from a helper that returns the panel component for Build to
 * store on GuidesUI. The start panel looks up the progress and error panels under Canvas, so the
 * viewer canvas must be built before Build runs.
 */
using Tallafen.Guides;
using Tallafen.Guides.AutoPlayback;
using Tallafen.Guides.UI;
using Tallafen.Guides.Utility;
using UnityEngine;
using UnityEngine.UI;
using XR.General;
using static Inspector;

/// <summary>
/// Builds the guides experience scene as its scene file would: the guide's managers, its start,
/// step, end and outline panels (the start panel reports on the viewer's progress and error
/// panels), and the author menu.
/// </summary>
public static class GuidesScene
{
    /// <summary>
    /// Order matters wherever one object is handed to another: the outline is built before its
    /// toggle so the toggle can call it.
    /// </summary>
    public static void Build()
    {
        // All the managers share this one GameObject, and nothing in this method keeps a reference
        // to it.
        new GameObject("Guides", typeof(GuidesManager), typeof(StepTracker), typeof(DifficultyManager), typeof(AutoPlaybackManager), typeof(GestureManager), typeof(GuidesSettings));
        // With no parent this is a root object, placed at 960, 540, and every guide panel below is
        // parented to it.
        GuidesUI ui = Ui("GuidesUI", null, 960f, 540f).AddComponent<GuidesUI>();
        Set(ui, "_startPanel", StartPanel(ui.transform));
        // The step panel sits 400 below the UI's origin. Its inner Panel child holds the
        // description and the Next button, and is stored as _panelObj.
        StepPanel steps = Ui("StepPanel", ui.transform, 0f, -400f).AddComponent<StepPanel>();
        GameObject stepPanel = Ui("Panel", steps.transform);
        Set(steps, "_panelObj", stepPanel);
        Set(steps, "_stepDescription", Label("Description", stepPanel.transform, ""));
        // Next is the one button in this file that gets its action at build time. Start, Home,
        // Yes, No, Restart and Exit are only stored on their panels.
        Button("Next", stepPanel.transform, 300f, 0f, "Next", steps.Next);
        Set(ui, "_stepPanel", steps);
        Set(ui, "_guideEndPanel", EndPanel(ui.transform));
        // The outline is built before its toggle, because the toggle's listener needs the outline
        // component.
        OutlinePanelViewModel outline = Outline(ui.transform);
        Set(ui, "_outlinePanel", outline);
        Toggle outlineToggle = Ui("Outline", stepPanel.transform, 300f, -50f).AddComponent<Toggle>();
        // isOn is set before the listener is added, so this assignment triggers no
        // SetOutlinePanelActive call during the build.
        outlineToggle.isOn = true;
        outlineToggle.onValueChanged.AddListener(outline.SetOutlinePanelActive);
        AuthorMenuBuilder.Build(ui.transform);
    }

    /// <summary>
    /// The start panel: the guide's name and description, the mode, the level, Start, and Home
    /// with the question it asks.
    /// </summary>
    private static GuideStartPanel StartPanel(Transform ui)
    {
        GuideStartPanel start = Ui("StartPanel", ui).AddComponent<GuideStartPanel>();
        GameObject panel = Ui("Panel", start.transform);
        Set(start, "_panelObj", panel);
        GameObject info = Ui("GuideInfo", panel.transform, 0f, 200f);
        Set(start, "_guideDescArea", info);
        Set(start, "_guideTitle", Label("Title", info.transform, ""));
        Set(start, "_guideDesc", Label("Description", info.transform, ""));
        GameObject modes = Ui("ModeSelection", panel.transform, 0f, 100f);
        Set(start, "_modeSelectionArea", modes);
        Set(start, "_authorModeToggle", LabelledToggle("Author", modes.transform, -100f));
        Set(start, "_operatorModeToggle", LabelledToggle("Operator", modes.transform, 100f));
        GameObject levels = Ui("DifficultySelection", panel.transform);
        Set(start, "_difficultySelectionArea", levels);
        // Level 0 gets its own area at x -200, holding its toggle at 0. That is the position the
        // loop's formula would give it.
        GameObject level0 = Ui("Level0Area", levels.transform, -200f, 0f);
        Set(start, "_level0ToggleArea", level0);
        Set(start, "_level0Toggle", LabelledToggle("Level0", level0.transform, 0f));
        // Levels 1 to 4 go straight under DifficultySelection at x = -200 + 100 × level, which
        // gives -100, 0, 100 and 200. Their field names are built as _level1Toggle to
        // _level4Toggle, so changing the loop bounds needs matching fields on GuideStartPanel.
        for (int level = 1; level <= 4; level++)
        {
            Set(start, "_level" + level + "Toggle", LabelledToggle("Level" + level, levels.transform, -200f + 100f * level));
        }
        GameObject startArea = Ui("StartArea", panel.transform, 0f, -100f);
        Set(start, "_startArea", startArea);
        Set(start, "_startButton", Button("Start", startArea.transform, 0f, 0f, "Start"));
        Set(start, "_homeButton", Button("Home", panel.transform, 300f, -100f, "Home"));
        GameObject exit = Ui("ExitPanel", panel.transform, 0f, -200f);
        // The question label isn't stored; only its panel and the Yes and No buttons are.
        Label("Question", exit.transform, "Leave the guide?");
        Set(start, "_exitPanel", exit);
        Set(start, "_exitYesButton", Button("Yes", exit.transform, -100f, -50f, "Yes"));
        Set(start, "_exitNoButton", Button("No", exit.transform, 100f, -50f, "No"));
        // Both lookups expect ProgressPanel and ErrorPanel to exist under Canvas already, because
        // GetComponent is called directly on the lookup's result.
        Set(start, "_progressPanel", EngineHost.Find("Canvas/ProgressPanel").GetComponent<ProgressPanelViewModel>());
        // Set hands back the start panel, which is what this method returns.
        return Set(start, "_errorPanel", EngineHost.Find("Canvas/ErrorPanel").GetComponent<ErrorPanelViewModel>());
    }

    /// <summary>
    /// Places the toggle at x on its parent's row and labels it with its own object name, so
    /// Author, Level3 and the rest show their names as text.
    /// </summary>
    private static Toggle LabelledToggle(string name, Transform parent, float x)
    {
        Toggle toggle = Ui(name, parent, x, 0f).AddComponent<Toggle>();
        Label("Label", toggle.transform, name);
        return toggle;
    }

    /// <summary>
    /// The end panel: the guide's name, passed or failed, the grading with its failure details,
    /// Restart and Exit.
    /// </summary>
    private static GuideEndPanel EndPanel(Transform ui)
    {
        GuideEndPanel end = Ui("EndPanel", ui).AddComponent<GuideEndPanel>();
        GameObject panel = Ui("Panel", end.transform);
        Set(end, "_panelObj", panel);
        Set(end, "_guideTitle", Label("Title", panel.transform, ""));
        Set(end, "_passFailMessage", Label("PassFail", panel.transform, ""));
        // Grading starts hidden, and Details is nested inside it and hidden too. A child is only
        // visible in the hierarchy while its parent is active, so details can show only while
        // grading does.
        GameObject grading = Ui("Grading", panel.transform, 0f, -50f);
        grading.SetActive(false);
        Set(end, "_gradingArea", grading);
        Set(end, "_summaryTextArea", Label("Summary", grading.transform, ""));
        GameObject details = Ui("Details", grading.transform, 0f, -50f);
        details.SetActive(false);
        Set(end, "_detailsArea", details);
        Set(end, "_detailsTextArea", Label("Text", details.transform, ""));
        // ShowDetails lives inside Grading, beside the summary, and passes its on/off value to
        // ToggleFailureDetails.
        Toggle showDetails = Ui("ShowDetails", grading.transform, 200f, 0f).AddComponent<Toggle>();
        showDetails.onValueChanged.AddListener(end.ToggleFailureDetails);
        Set(end, "_restartButton", Button("Restart", panel.transform, -100f, -200f, "Restart"));
        // As in the start panel, the last Set returns the end panel.
        return Set(end, "_exitButton", Button("Exit", panel.transform, 100f, -200f, "Exit"));
    }

    /// <summary>
    /// The outline: a row a task (its number, description and failure flag) with its step rows,
    /// each a button (number, description and failure flag).
    /// </summary>
    private static OutlinePanelViewModel Outline(Transform ui)
    {
        // The outline is placed 600 to the left of the UI's origin.
        OutlinePanelViewModel outline = Ui("OutlinePanel", ui, -600f, 0f).AddComponent<OutlinePanelViewModel>();
        GameObject panel = Ui("Panel", outline.transform);
        Set(outline, "_outlinePanelObj", panel);
        Set(outline, "_tasksContainer", Ui("Tasks", panel.transform));

        // The step row is built first because the task row stores it as _stepPrefab. Both rows are
        // root objects, with no parent, when MakePrefab is called on them.
        GameObject step = Ui("Step", null);
        EngineHost.MakePrefab(step);
        // The step row gets a Button, but no listener is added to it here.
        step.AddComponent<Button>();
        UIStepPrefab stepRow = step.AddComponent<UIStepPrefab>();
        Set(stepRow, "_stepNumber", Label("Number", step.transform, ""));
        Set(stepRow, "_stepDesc", Label("Description", step.transform, ""));
        Set(stepRow, "_errorFlag", ErrorFlag(step.transform));

        GameObject task = Ui("Task", null);
        EngineHost.MakePrefab(task);
        // The TaskBehaviour is added inside this expression so that its OnClick can be the
        // listener. The next line fetches that same component back.
        task.AddComponent<Button>().onClick.AddListener(task.AddComponent<TaskBehaviour>().OnClick);
        TaskBehaviour taskRow = task.GetComponent<TaskBehaviour>();
        Set(taskRow, "_taskNumber", Label("Number", task.transform, ""));
        Set(taskRow, "_taskString", Label("Description", task.transform, ""));
        Set(taskRow, "_errorFlag", ErrorFlag(task.transform));
        // Steps sits 50 below the task's own labels and is stored as the task row's step
        // container.
        Set(taskRow, "_stepContainer", Ui("Steps", task.transform, 0f, -50f));
        Set(taskRow, "_stepPrefab", step);
        Set(outline, "_taskPrefab", task);
        return outline;
    }

    /// <summary>
    /// Each row's flag is a hidden "!" label, and the row component receives its GameObject rather
    /// than the label.
    /// </summary>
    private static GameObject ErrorFlag(Transform row)
    {
        GameObject flag = Label("ErrorFlag", row, "!").gameObject;
        flag.SetActive(false);
        return flag;
    }
}
