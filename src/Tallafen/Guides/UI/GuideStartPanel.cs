/*
 * Drives the start screen for a guide. It shows the guide's title and description, takes an Author
 * or Operator mode choice, and for Operator also takes a difficulty choice, then passes both to
 * GuidesManager.StartGuide when Start is clicked. Initialise wires every button and toggle
 * listener once, runs lazily from Start or the first SetStartPanelActive call, and then hides the
 * panel. SetStartPanelActive(true) resets the panel to the mode choice, and each later choice
 * reveals the next area before the layout is rebuilt. The panel also forwards loading progress and
 * errors to its progress and error view models, and shows an exit confirmation.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Tallafen.Guides.AutoPlayback;
using XR.General;

namespace Tallafen.Guides.UI
{
    public class GuideStartPanel : MonoBehaviour
    {
        /// <summary>
        /// Set only by the first instance to run Awake and never cleared, so later instances are
        /// not reachable through it.
        /// </summary>
        public static GuideStartPanel Instance { get; private set; }

        [Header("Panel Object")]
        [SerializeField] private GameObject _panelObj;

        [Header("Rect Transforms for Layout Rebuilding")]
        [SerializeField] private RectTransform[] _rects;

        [Header("Guide Info")]
        [SerializeField] private GameObject _guideDescArea;
        [SerializeField] private TextMeshProUGUI _guideTitle;
        [SerializeField] private TextMeshProUGUI _guideDesc;

        [Header("Mode Selection")]
        [SerializeField] private GameObject _modeSelectionArea;
        [SerializeField] private Toggle _authorModeToggle;
        [SerializeField] private Toggle _operatorModeToggle;

        [Header("Difficulty Selection")]
        [SerializeField] private GameObject _difficultySelectionArea;
        [SerializeField] private GameObject _level0ToggleArea;
        [SerializeField] private Toggle _level0Toggle;
        [SerializeField] private Toggle _level1Toggle;
        [SerializeField] private Toggle _level2Toggle;
        [SerializeField] private Toggle _level3Toggle;
        [SerializeField] private Toggle _level4Toggle;

        [Header("Start Area")]
        [SerializeField] private GameObject _startArea;
        [SerializeField] private Button _startButton;
        [SerializeField] private Button _homeButton;

        [Header("Exit Panel")]
        [SerializeField] private GameObject _exitPanel;
        [SerializeField] private Button _exitYesButton;
        [SerializeField] private Button _exitNoButton;

        [Header("Error/Progress Panels")]
        [SerializeField] private ProgressPanelViewModel _progressPanel;
        [SerializeField] private ErrorPanelViewModel _errorPanel;

        /// <summary>
        /// Cached from GuidesManager.Instance in Initialise, and fetched again in
        /// SetStartPanelActive if it is still missing.
        /// </summary>
        private GuidesManager _guidesManager;
        /// <summary>
        /// Holds the enum's default value until a mode toggle is switched on. It is not reset when
        /// the panel is shown again.
        /// </summary>
        private GuidesManager.Mode _modeSetting;
        /// <summary>
        /// Defaults to Level1 and is never reset by SetStartPanelActive or ModeToggled. An Author
        /// start therefore passes Level1 or whatever difficulty was chosen last.
        /// </summary>
        private GuideDifficulty _selectedDifficulty = GuideDifficulty.Level1;

        private bool _initialised;

        /// <summary>
        /// Resets progress to 0 before showing the message, then rebuilds the layout so the panel
        /// is sized for the new text.
        /// </summary>
        public void ShowLoadingProgressPanel(string message)
        {
            _progressPanel.SetProgress(0f, true);
            _progressPanel.ShowProgress(message, null, true);

            RebuildLayout();
        }

        /// <summary>
        /// Changes only the message; the progress value stays where it was.
        /// </summary>
        public void UpdateProgressPanel(string message)
        {
            _progressPanel.ShowProgress(message, null, true);
        }

        /// <summary>
        /// When closeAction is null, SetCloseAction is skipped and the error panel keeps any close
        /// action it already had.
        /// </summary>
        public void ShowErrorPanel(string title, string message, Action closeAction)
        {
            _errorPanel.ShowError(title, message, true);
            if (closeAction != null)
            {
                _errorPanel.SetCloseAction(closeAction);
            }
        }

        /// <summary>
        /// Marks progress complete with 1f. No separate hide call is made here.
        /// </summary>
        public void HideProgressPanel()
        {
            _progressPanel.SetProgress(1f, true);
        }

        /// <summary>
        /// Calls Initialise first so that listeners exist before any toggle is reset. Showing the
        /// panel reloads the guide text and returns it to the mode choice, with the exit,
        /// difficulty and start areas hidden.
        /// </summary>
        public void SetStartPanelActive(bool active)
        {

            Initialise();

            if (active)
            {
                if (!_guidesManager)
                    _guidesManager = GuidesManager.Instance;

                _guideTitle.text = _guidesManager.DataManager.GuideName;
                _guideDesc.text = _guidesManager.DataManager.GuideDescription;

                _guideDescArea.SetActive(true);
                _modeSelectionArea.SetActive(true);
                _exitPanel.SetActive(false);
                _difficultySelectionArea.SetActive(false);
                _startArea.SetActive(false);

                // Clears both mode toggles without notifying, so ModeToggled does not run and
                // _modeSetting keeps its old value until the user picks again.
                _authorModeToggle.SetIsOnWithoutNotify(false);
                _operatorModeToggle.SetIsOnWithoutNotify(false);

                // With an operator license but no author license, the Author toggle is made
                // non-interactable. It is not made interactable again anywhere in this class.
                if (BaseLicensingManager.Instance.GuidesOperatorLicense && !BaseLicensingManager.Instance.GuidesAuthorLicense)
                {
                    _authorModeToggle.interactable = false;
                }

                if (AutoPlaybackManager.Instance.IsAutoPlaybackMode)
                {
                    AutoPlaybackManager.Instance.SetAutoPlaybackModeOn(false);
                }
            }

            // The root object is switched last, after the text and the sub-areas have been set.
            _panelObj.SetActive(active);
        }



        /// <summary>
        /// Runs its body once, guarded by _initialised, so repeated calls do not stack duplicate
        /// listeners.
        /// </summary>
        private void Initialise()
        {
            if (!_initialised)
            {
                _guidesManager = GuidesManager.Instance;

                _startButton.onClick.AddListener(() => StartClicked());
                _homeButton.onClick.AddListener(() => ShowExitPrompt());
                _exitYesButton.onClick.AddListener(() => Exit(true));
                _exitNoButton.onClick.AddListener(() => Exit(false));

                _authorModeToggle.onValueChanged.AddListener((value) => ModeToggled(_authorModeToggle, value));
                _operatorModeToggle.onValueChanged.AddListener((value) => ModeToggled(_operatorModeToggle, value));

                _level0Toggle.onValueChanged.AddListener((value) => LevelButtonToggled(value, _level0Toggle));
                _level1Toggle.onValueChanged.AddListener((value) => LevelButtonToggled(value, _level1Toggle));
                _level2Toggle.onValueChanged.AddListener((value) => LevelButtonToggled(value, _level2Toggle));
                _level3Toggle.onValueChanged.AddListener((value) => LevelButtonToggled(value, _level3Toggle));
                _level4Toggle.onValueChanged.AddListener((value) => LevelButtonToggled(value, _level4Toggle));

                _initialised = true;

                // Hides the panel. This calls back into SetStartPanelActive, which calls
                // Initialise again, but that call does nothing because _initialised is already
                // true.
                SetStartPanelActive(false);
            }
        }

        /// <summary>
        /// Forces an immediate rebuild of each listed rect, in array order, so sizes match the
        /// areas that were just shown or hidden.
        /// </summary>
        private void RebuildLayout()
        {
            foreach (RectTransform rect in _rects)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
            }
        }

        // Handle mode selection
        private void ModeToggled(Toggle toggle, bool isOn)
        {
            // Switching off the toggle that is already on is undone silently, so a mode cannot be
            // deselected and the method returns with nothing else changed.
            if (!isOn) {

                toggle.SetIsOnWithoutNotify(true);
                return;
            }

            // Past the guard isOn is always true. Each branch records the mode, turns auto
            // playback off and clears the other mode toggle without notifying it.
            if (toggle == _authorModeToggle)
            {
                _modeSetting = GuidesManager.Mode.Author;
                AutoPlaybackManager.Instance.SetAutoPlaybackModeOn(false);
                if (isOn)
                {
                    _operatorModeToggle.SetIsOnWithoutNotify(!isOn);
                }
            }
            else if (toggle == _operatorModeToggle)
            {
                _modeSetting = GuidesManager.Mode.Operator;
                AutoPlaybackManager.Instance.SetAutoPlaybackModeOn(false);
                if (isOn)
                {
                    _authorModeToggle.SetIsOnWithoutNotify(!isOn);
                }
            }

            // The auto-playback option, level 0, is offered only off VR and only when playback is
            // available.
            _level0ToggleArea.SetActive(!PlatformHandler.IsVR && AutoPlaybackManager.Instance.PlaybackAvailable);
            // Clears every level toggle on a mode change. _selectedDifficulty itself keeps its
            // previous value.
            _level0Toggle.SetIsOnWithoutNotify(false);

            _level1Toggle.SetIsOnWithoutNotify(false);
            _level2Toggle.SetIsOnWithoutNotify(false);
            _level3Toggle.SetIsOnWithoutNotify(false);
            _level4Toggle.SetIsOnWithoutNotify(false);
            // Operator goes on to difficulty selection, while Author goes straight to the Start
            // button.
            _difficultySelectionArea.SetActive(_modeSetting == GuidesManager.Mode.Operator);
            _startArea.SetActive(_modeSetting == GuidesManager.Mode.Author);

            RebuildLayout();
        }

        private void StartClicked()
        {
            _guidesManager.StartGuide(_modeSetting, _selectedDifficulty);
        }

        /// <summary>
        /// Acts as a single-choice group: all level toggles are cleared, then only the clicked one
        /// is set back on. Level 0 switches auto playback on and uses Level1 as its difficulty.
        /// </summary>
        private void LevelButtonToggled(bool isOn, Toggle levelToggle)
        {
            // Initially set all buttons to false
            _level0Toggle.SetIsOnWithoutNotify(false);
            _level1Toggle.SetIsOnWithoutNotify(false);
            _level2Toggle.SetIsOnWithoutNotify(false);
            _level3Toggle.SetIsOnWithoutNotify(false);
            _level4Toggle.SetIsOnWithoutNotify(false);

            // Set selected button to true
            if (isOn)
            {
                if (levelToggle == _level0Toggle)
                {
                    AutoPlaybackManager.Instance.SetAutoPlaybackModeOn(true);
                    _selectedDifficulty = GuideDifficulty.Level1;
                    _level0Toggle.SetIsOnWithoutNotify(true);
                }
                else
                {
                    AutoPlaybackManager.Instance.SetAutoPlaybackModeOn(false);
                    if (levelToggle == _level1Toggle)
                    {
                        _selectedDifficulty = GuideDifficulty.Level1;
                        _level1Toggle.SetIsOnWithoutNotify(true);
                    }
                    else if (levelToggle == _level2Toggle)
                    {
                        _selectedDifficulty = GuideDifficulty.Level2;
                        _level2Toggle.SetIsOnWithoutNotify(true);
                    }
                    else if (levelToggle == _level3Toggle)
                    {
                        _selectedDifficulty = GuideDifficulty.Level3;
                        _level3Toggle.SetIsOnWithoutNotify(true);
                    }
                    else if (levelToggle == _level4Toggle)
                    {
                        _selectedDifficulty = GuideDifficulty.Level4;
                        _level4Toggle.SetIsOnWithoutNotify(true);
                    }
                }
            }
            else
            {
                // This runs when the active toggle was clicked off. Setting isOn, rather than
                // calling SetIsOnWithoutNotify, fires onValueChanged and re-enters this method
                // with isOn true for level 1. For example, clicking an active Level3 falls back to
                // Level1 with auto playback off, and the start area and layout are then set twice.
                _level1Toggle.isOn = true;
            }

            _startArea.SetActive(true);
            RebuildLayout();
        }

        /// <summary>
        /// Hides every section of the start screen so that only the exit confirmation is visible.
        /// </summary>
        private void ShowExitPrompt()
        {
            _guideDescArea.SetActive(false);
            _modeSelectionArea.SetActive(false);
            _difficultySelectionArea.SetActive(false);
            _startArea.SetActive(false);
            _exitPanel.SetActive(true);

            RebuildLayout();
        }

        /// <summary>
        /// Declining re-shows the start screen through SetStartPanelActive(true), which clears the
        /// mode and level toggles, so the user chooses again.
        /// </summary>
        private void Exit(bool yes)
        {
            if (yes)
            {
                _guidesManager.ExitGuides();
            }
            else
            {
                _exitPanel.SetActive(false);
                SetStartPanelActive(true);
            }
        }

        /// <summary>
        /// Keeps the first instance. Any later instance still runs, but Instance does not point to
        /// it.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        /// <summary>
        /// Ensures listeners are wired and the panel is hidden even if SetStartPanelActive is never
        /// called.
        /// </summary>
        private void Start()
        {
            Initialise();
        }
    }
}
