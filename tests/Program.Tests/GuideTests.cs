/*
 * Runs a guide the way a viewer does, from the start panel to the end panel. The constructor shows
 * the layout, adds the guides scene, waits for the manager, loads "Line Check" and waits for the
 * start panel, so every test begins there. Tests click by path through Run, or invoke outline
 * buttons directly. They check shown text, the mode and difficulty held on the GuidesManager and
 * DifficultyManager singletons, and which scenes remain loaded.
 */
using System.Linq;
using Tallafen.Guides;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The Gearbox's guide "Line Check" on its layout: the layout is licensed, so each test begins
/// behind the check with the layout loaded, then does what the viewer does for a guide.
/// </summary>
public class GuideTests : TestScene
{
    /// <summary>
    /// Both paths end with a slash, so a child's name can be appended directly.
    /// </summary>
    private const string Start = "GuidesUI/StartPanel/Panel/", Outline = "GuidesUI/OutlinePanel/Panel/Tasks/";

    public GuideTests()
    {
        ShowModel("Gearbox", "Line 1");
        // The order matters: the scene is added, the manager must exist before LoadGuide, and
        // clicks can only go to the start panel once it is active.
        SceneManager.LoadSceneAsync("ExperienceGuides", LoadSceneMode.Additive);
        RunUntil(() => GuidesManager.Instance != null);
        GuidesManager.Instance.LoadGuide("Line Check");
        RunUntil(() => Find("GuidesUI/StartPanel/Panel").activeSelf);
    }

    /// <summary>
    /// Uses activeInHierarchy, so an object under a hidden parent counts as inactive.
    /// </summary>
    private static bool Active(string path) => Find(path).activeInHierarchy;

    [Fact]
    public void TheStartPanelShowsTheGuideAndStartsItInTheModeAndLevelChosen()
    {
        Assert.Equal(("Line Check", "Walk the Gearbox line and check how its brackets stand."), (Text(Start + "GuideInfo/Title"), Text(Start + "GuideInfo/Description")));
        // Before a mode is picked, neither the level list nor the start area is shown.
        Assert.False(Active(Start + "DifficultySelection") || Active(Start + "StartArea"));
        Run("click " + Start + "ModeSelection/Operator");
        // Operator mode shows the levels from 0, which sits inside Level0Area, up to 4; the start
        // area still waits for a level.
        Assert.True(Active(Start + "DifficultySelection/Level0Area") && Active(Start + "DifficultySelection/Level4"));
        Assert.False(Active(Start + "StartArea"));
        Run("click " + Start + "DifficultySelection/Level3", "click " + Start + "StartArea/Start");
        // Mode and difficulty are kept on two separate singletons; starting the guide also hides
        // the start panel.
        Assert.Equal((GuidesManager.Mode.Operator, GuideDifficulty.Level3), (GuidesManager.Instance.CurrentMode, DifficultyManager.Instance.Difficulty));
        Assert.False(Active("GuidesUI/StartPanel/Panel"));

        Tallafen.Guides.UI.GuidesUI.Instance.ShowGuideStartPanel();
        // Author mode needs no level, so the start area appears directly and the level list stays
        // hidden.
        Run("click " + Start + "ModeSelection/Author");
        Assert.True(Active(Start + "StartArea"));
        Assert.False(Active(Start + "DifficultySelection"));
        Run("click " + Start + "StartArea/Start");
        Assert.True(GuidesManager.Instance.IsAuthorMode);
    }

    [Fact]
    public void HomeAsksAndYesLeavesTheGuideWhileNoShowsTheStartPanelAgain()
    {
        // Home swaps the mode selection for ExitPanel, even with a mode already chosen.
        Run("click " + Start + "ModeSelection/Operator", "click " + Start + "Home");
        Assert.True(Active(Start + "ExitPanel"));
        Assert.False(Active(Start + "ModeSelection"));
        // No brings back the mode selection and drops the earlier Operator choice, so the level
        // list is hidden again.
        Run("click " + Start + "ExitPanel/No");
        Assert.True(Active(Start + "ModeSelection"));
        Assert.False(Active(Start + "DifficultySelection") || Active(Start + "ExitPanel"));
        // Yes, after two frames, unloads ExperienceGuides but keeps ExperienceLayout loaded.
        Run("click " + Start + "Home", "click " + Start + "ExitPanel/Yes", "frames 2");
        Assert.DoesNotContain("ExperienceGuides", EngineHost.LoadedScenes());
        Assert.Contains("ExperienceLayout", EngineHost.LoadedScenes());
    }

    [Fact]
    public void TheStartPanelShowsTheLoadingProgressAndAnErrorWithItsCloseAction()
    {
        Tallafen.Guides.UI.GuideStartPanel start = Tallafen.Guides.UI.GuideStartPanel.Instance;
        start.ShowLoadingProgressPanel("Loading guide");
        Assert.True(Active("Canvas/ProgressPanel"));
        start.UpdateProgressPanel("Loading steps");
        Assert.Equal("Loading steps", Text("Canvas/ProgressPanel/Message"));
        start.HideProgressPanel();
        Assert.False(Active("Canvas/ProgressPanel"));
        bool closed = false;
        // The callback runs only when Close is clicked, so closed is still false until then.
        start.ShowErrorPanel("Guide", "The guide is damaged.", () => closed = true);
        Assert.Equal(("Guide", "The guide is damaged."), (Text("Canvas/ErrorPanel/Title"), Text("Canvas/ErrorPanel/Message")));
        Run("click Canvas/ErrorPanel/Close");
        Assert.True(closed);
    }

    [Fact]
    public void AnOperatorFollowsTheStepsTheOutlineListsThemAndAClickGoesToOne()
    {
        Run("click " + Start + "ModeSelection/Operator", "click " + Start + "DifficultySelection/Level1", "click " + Start + "StartArea/Start");
        Assert.Equal("Find the two brackets in front of the Gearbox.", Text("GuidesUI/StepPanel/Panel/Description"));
        Transform tasks = Find(Outline).transform;
        // The outline has one row per task, numbered "1" and "2", and each row lists its steps
        // under Steps.
        Assert.Equal(new[] { "1", "2" }, tasks.Cast<Transform>().Select(task => task.Find("Number").GetComponent<TMPro.TMP_Text>().text));
        Assert.Equal("Check the locked bracket", tasks.GetChild(1).Find("Description").GetComponent<TMPro.TMP_Text>().text);
        Assert.Equal("Confirm that it cannot be moved.", tasks.GetChild(1).Find("Steps").GetChild(1).Find("Description").GetComponent<TMPro.TMP_Text>().text);
        Run("click GuidesUI/StepPanel/Panel/Next");
        Assert.Equal("Check that the left one stands square to the line.", Text("GuidesUI/StepPanel/Panel/Description"));
        // Invoking a step button's onClick directly jumps to task 2, step 1.
        tasks.GetChild(1).Find("Steps").GetChild(0).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.Equal("Find the locked bracket behind the Gearbox.", Text("GuidesUI/StepPanel/Panel/Description"));
    }

    [Fact]
    public void AtLevelFourTheOutlineOnlyNumbersTheSteps()
    {
        Run("click " + Start + "ModeSelection/Operator", "click " + Start + "DifficultySelection/Level4", "click " + Start + "StartArea/Start");
        // At Level4 the outline hides the step texts and shows only the numbers, here "Step 2".
        Assert.Equal("Step 2", Find(Outline).transform.GetChild(0).Find("Steps").GetChild(1).Find("Description").GetComponent<TMPro.TMP_Text>().text);
    }

    [Fact]
    public void PastTheLastStepTheEndPanelGradesTheGuide()
    {
        Run("click " + Start + "ModeSelection/Operator", "click " + Start + "DifficultySelection/Level1", "click " + Start + "StartArea/Start");
        // Five Next clicks pass the last of the five steps; with all of them done, the guide
        // passes.
        Run(Enumerable.Repeat("click GuidesUI/StepPanel/Panel/Next", 5).ToArray());
        Assert.Equal(("Well done!", "5 of 5 steps done."), (Text("GuidesUI/EndPanel/Panel/PassFail"), Text("GuidesUI/EndPanel/Panel/Grading/Summary")));
        Assert.False(Active("GuidesUI/StepPanel/Panel"));

        Run("click GuidesUI/EndPanel/Panel/Restart");
        Assert.True(Active("GuidesUI/StartPanel/Panel"));
        Run("click " + Start + "ModeSelection/Operator", "click " + Start + "DifficultySelection/Level1", "click " + Start + "StartArea/Start");
        // Jumping from the first step straight to task 2's second step and pressing Next once ends
        // the guide with only one step counted as done, so it fails.
        Find(Outline).transform.GetChild(1).Find("Steps").GetChild(1).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Run("click GuidesUI/StepPanel/Panel/Next");
        Assert.Equal(("Unfortunately, you failed the guide.", "1 of 5 steps done."), (Text("GuidesUI/EndPanel/Panel/PassFail"), Text("GuidesUI/EndPanel/Panel/Grading/Summary")));
        Run("click GuidesUI/EndPanel/Panel/Grading/ShowDetails");
        // The details begin with the first step that was missed, and task 1's outline row gets its
        // error flag.
        Assert.StartsWith("Task 1, step 1: Find the two brackets", Text("GuidesUI/EndPanel/Panel/Grading/Details/Text"));
        Assert.True(Find(Outline).transform.GetChild(0).Find("ErrorFlag").gameObject.activeSelf);
        Run("click GuidesUI/EndPanel/Panel/Exit", "frames 2");
        Assert.DoesNotContain("ExperienceGuides", EngineHost.LoadedScenes());
    }

    [Fact]
    public void AutomaticPlaybackGoesOnToTheNextStepByItself()
    {
        // Level0 sits inside Level0Area, and 200 frames pass before Start is pressed. During
        // automatic playback the outline's step buttons cannot be pressed.
        Run("click " + Start + "ModeSelection/Operator", "click " + Start + "DifficultySelection/Level0Area/Level0", "frames 200", "click " + Start + "StartArea/Start");
        Assert.False(Find(Outline).transform.GetChild(0).Find("Steps").GetChild(0).GetComponent<UnityEngine.UI.Button>().interactable);
        // After 170 frames the first step is still shown, and after 190 the second one is, so the
        // automatic advance falls between those counts.
        Run("frames 170");
        Assert.Equal("Find the two brackets in front of the Gearbox.", Text("GuidesUI/StepPanel/Panel/Description"));
        Run("frames 20");
        Assert.Equal("Check that the left one stands square to the line.", Text("GuidesUI/StepPanel/Panel/Description"));
    }
}
