using System;
using System.Collections.Generic;
using Theorem.InteractionMenu;
using UnityEngine;
using XR.External;
using XR.General;
using XR.ModelSelect;
using XR.ProductionLayout;

/// <summary>
/// The interaction menu: the gesture and mode controls on the screen.
/// </summary>
public class InteractionMenuManager : MonoBehaviour
{
    [SerializeField] private CanvasGroup _menuCanvasGroup;
    [SerializeField] private SelectModelViewModel _selectModelViewModel;
    [SerializeField] private ProgressPanelViewModel _progressIndicator;
    [SerializeField] private QuestionDialogViewModel _questionDlg;
    [SerializeField] private SaveSessionViewModel _saveSessionVM;

    private readonly Dictionary<string, List<InteractionMenuToggle>> _interactionToggleGroups = new Dictionary<string, List<InteractionMenuToggle>>();

    public static InteractionMenuManager Instance { get; private set; }

    public SelectModelViewModel SelectModelViewModel => _selectModelViewModel;

    public IProgressIndicator ProgressIndicatorInterface => _progressIndicator;

    public QuestionDialogViewModel QuestionDlg => _questionDlg;

    public SaveSessionViewModel SaveSessionVM => _saveSessionVM;

    public InteractionMenuMode InteractionMenuMode { get; private set; }

    /// <summary>
    /// Told of the new mode whenever the menu's mode is set.
    /// </summary>
    public event Action<InteractionMenuMode> MenuModeChanged;

    /// <summary>
    /// The menu's buttons for the shown model: each calls the action that the viewer registered.
    /// </summary>
    public void ShowModelSelection() => ApplicationManager.Instance.OnShowModelSelection?.Invoke();

    public void ResetScale() => ApplicationManager.Instance.OnResetScale?.Invoke();

    public void ResetOrientation() => ApplicationManager.Instance.OnResetOrientation?.Invoke();

    public void SetViewDirection(int direction) => ApplicationManager.Instance.OnSetViewDirection?.Invoke((XR.CADModel.ViewDirection)direction);

    /// <summary>
    /// Offers the controls of a mode; with no interaction the menu is hidden.
    /// </summary>
    public void SetInteractionMenuMode(InteractionMenuMode mode)
    {
        InteractionMenuMode = mode;
        _menuCanvasGroup.gameObject.SetActive(mode != InteractionMenuMode.NoInteraction);
        MenuModeChanged?.Invoke(mode);
    }

    /// <summary>
    /// While blocked, none of the menu's controls can be used.
    /// </summary>
    public void SetBlockUIInteractionState(bool blockUIInteraction)
    {
        _menuCanvasGroup.interactable = !blockUIInteraction;
    }

    /// <summary>
    /// The toggles of a group are exclusive: one turned on turns the others of its group off.
    /// </summary>
    public void AddToInteractionToggleGroup(string key, List<InteractionMenuToggle> toggles)
    {
        if (!_interactionToggleGroups.ContainsKey(key))
        {
            _interactionToggleGroups[key] = new List<InteractionMenuToggle>();
        }
        _interactionToggleGroups[key].AddRange(toggles);
    }

    public void RemoveFromInteractionToggleGroup(string key, List<InteractionMenuToggle> toggles)
    {
        if (_interactionToggleGroups.TryGetValue(key, out List<InteractionMenuToggle> group))
        {
            group.RemoveAll(toggles.Contains);
        }
    }

    public void InteractionToggleTurnedOn(string key, InteractionMenuToggle toggle)
    {
        if (_interactionToggleGroups.TryGetValue(key, out List<InteractionMenuToggle> group))
        {
            group.FindAll(other => other != toggle).ForEach(other => other.SetToggleState(false));
        }
    }

    /// <summary>
    /// While the user spectates, the menu's controls cannot be used.
    /// </summary>
    public void OnSpectatingStateChanged(bool isSpectating) => SetBlockUIInteractionState(isSpectating);

    private void Awake()
    {
        Instance = this;
    }
}
