/*
 * Runs a collaborative session scene. Awake wires the application-wide callbacks, menus and error
 * handling, and Start and MonitorStart wait for the server connection and the first presenter
 * notification before clearing _isInitialising, which the load coroutines wait on. A model load
 * runs from LoadModel through MonitorModelLoad, GetCADFileAsyncCoroutine and MonitorCADFileLoad to
 * FinaliseModelLoad, which places the assembly under modelContainer and starts any additive
 * experiences. The client that requested a load checks the license in RequestFileLoad and sends
 * LoadServerRpc. LoadExperience then waits and runs InitialiseExperience, which swaps the additive
 * experience scene and sets the host or client menu. ExitSession may save the session, waits for
 * network shutdown and returns to the StartUp scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Dissonance;
using MeshLineRenderer;
using TS_PMI;
using Theorem.BootFiles;
using Theorem.InteractionMenu;
using Theorem.Minimap;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;
using XR;
using XR.Animation;
using XR.Assembly;
using XR.CADLoad;
using XR.CADModel;
using XR.Comments;
using XR.External;
using XR.ModelSelect;
using XR.General;
using XR.MetaData;
using XR.MultiUserClient;
using XR.ProductStructure;
using XR.ProductionLayout;
using XR.Measurement;
using XR.RoomTransition;
using XR.SwapMaterial;
using XR.UI;
using XR.UndoRedo;
using XR.Visibility;
using XRServer;
using AsyncOperation = UnityEngine.AsyncOperation;

[RequireComponent(typeof(AudioSource))]
public class MultiUserManager : MonoBehaviour
{
    /// <summary>
    /// Parent that each loaded model root is re-parented under in MonitorCADFileLoad;
    /// FinaliseModelLoad sets its local rotation from the assembly axis rotation.
    /// </summary>
    [SerializeField]
    private Transform modelContainer;
    [SerializeField]
    private CADModelViewModel modelVM;
    [SerializeField]
    private CommentsManager commentsManager;
    [SerializeField]
    [Tooltip("The View Model for the Meta-data panel.")]
    private MetaDataManager dataPanelManager;
    /// <summary>
    /// Assigned from ApplicationManager.PointerTooltip in Awake and used only while the local user
    /// is the active host, in the gaze enter and exit handlers.
    /// </summary>
    private TooltipViewModel laserTooltipVM;
    [SerializeField]
    private TransitionManager transitionManager;
    /// <summary>
    /// Reset before each load, seeded with the loaded instances in FinaliseModelLoad, and used both
    /// for the presenter's own hide/show and for the mirrored calls that non-host clients receive.
    /// </summary>
    [Tooltip("Hide Show Manager")]
    [SerializeField]
    private HideShowManager _hideShowManager;


    /// <summary>
    /// Gets the Hide Show Manager Component.
    /// </summary>
    public HideShowManager GetComponentManager => _hideShowManager;

    /// <summary>
    /// Played when this user becomes presenter, except on the very first presenter notification.
    /// </summary>
    [Header("Sounds")]
    [SerializeField]
    private AudioClip presenterClip;
    /// <summary>
    /// Played when this user stops being presenter, except on the very first presenter
    /// notification.
    /// </summary>
    [SerializeField]
    private AudioClip presenterChangedClip;

    [Header("Pointer Pin")]
    [SerializeField]
    private GameObject pointerPin;
    [SerializeField]
    private Material pointerPinMaterial;

    /// <summary>
    /// Optional; Start initialises it and OnDestroy destroys it only when it is assigned.
    /// </summary>
    [Header("Multi User Management Panel")]
    [SerializeField]
    private MultiUserManagementPanel _multiUserManagementPanel;


    private readonly Dictionary<Guid, CADFile> _models = new();
    private readonly Dictionary<Guid, CADFile> _outputModels = new();
    /// <summary>
    /// Keyed by instance name and filled by AssemblyManager.GetAllComponents after each successful
    /// load; the network hide/show callbacks in Awake look names up here and ignore names that are
    /// not present.
    /// </summary>
    private readonly Dictionary<string, MeshNodeViewModel> _instances = new();
    // set to true at start, and false after everything is setup
    private bool _isInitialising = true;
    private readonly bool _isFirstModelRequest = true;
    private SelectModelViewModel selectModelVM;
    private IProgressIndicator progressPanelVM;
    private ErrorPanelViewModel errorPanelVM;
    private AudioSource _audioSource;
    /// <summary>
    /// True until the first PresenterStateChanged call. It suppresses the role-change sounds for
    /// that first call, and MonitorStart waits up to 10 seconds for it to clear.
    /// </summary>
    private bool _firstPresenterChange = true;
    /// <summary>
    /// Cleared after connection or licence errors and after an auto-save; ExitWhenDisconnected
    /// offers a save only while it is still true.
    /// </summary>
    private bool _canSaveSession = true;
    /// <summary>
    /// Consumed by the next SaveSession call, which then skips the server check and goes straight
    /// to the save prompt.
    /// </summary>
    private bool _forceSaveSession;
    private bool _isPresenter;
    /// <summary>
    /// Set when this client asked for the current load. It decides where the licence is checked and
    /// whether the host calls ShowModel or SetModel, and InitialiseExperience clears it for any
    /// experience type other than None.
    /// </summary>
    private bool _isOriginatorOfLoad;
    private bool _isLoading;
    private bool _isProcessing;
    private bool _isExiting;
    private bool _hasWorkerCompleted;
    private bool _isSessionSaved;
    /// <summary>
    /// Handshake flag: RequestFileLoad clears it and waits, and InitialiseExperience or the
    /// failed-load branch of LoadExperienceWhenReady sets it again.
    /// </summary>
    private bool _hasInitialisedExperience;
    private bool _hasHideShowEvents;
    /// <summary>
    /// Chooses between the production-layout host menu and the plain host menu in
    /// ShowMultiUserHostMenu.
    /// </summary>
    private bool _isLayoutExperience;
    private GazeManagerDesktop _gazeManager;
    private LoadModelSelection _modelSelection;
    private SaveSessionViewModel saveSessionVM;
    private NetworkedActionManager _networkedBehaviour;
    private SwapMaterialManager _swapMaterialManager;
    /// <summary>
    /// Name of the additive experience scene currently loaded, or empty; InitialiseExperience
    /// unloads it before loading the next one.
    /// </summary>
    private string _loadedScene;
    /// <summary>
    /// Together with _initialModelRefreshComplete, this lets MonitorInitialModelRefresh start the
    /// listing refresh only once while several callers wait for it.
    /// </summary>
    private bool _performingInitialRefresh;

    private bool _initialModelRefreshComplete;

    /// <summary>
    /// The static instance of this class
    /// </summary>
    public static MultiUserManager Instance
    {
        get;
        private set;
    }

    public bool IsPresenter => _isPresenter;

    /// <summary>
    /// Changed only by TransmitClientPointer, which also raises TransmittingPointerAction with the
    /// same value.
    /// </summary>
    public bool IsTransmittingPointer { get; private set; }

    public bool IsLoading => _isLoading;

    /// <summary>
    /// Called from file browser to exit
    /// </summary>
    public void ExitSession()
    {
        // Set before disconnecting so that ClientDisconnected, if it is called during this
        // shutdown, shows no lost-server error and leaves saving allowed.
        _isExiting = true;
        if (DissonanceClient.Instance != null && DissonanceClient.Instance.gameObject != null)
        {
            // The voice-chat client object is destroyed before the network disconnect is
            // requested.
            Destroy(DissonanceClient.Instance.gameObject);
        }

        BaseNetworkClientMain.Instance.Disconnect();
        // The rest of the exit, including the optional save prompt and the wait for shutdown, runs
        // over several frames in ExitWhenDisconnected.
        StartCoroutine(ExitWhenDisconnected());
    }

    /// <summary>
    /// Treats a disconnect as a lost server only when the user is not exiting and the client is not
    /// still connecting. It then shows the error and blocks saving, so the later exit offers no
    /// save prompt.
    /// </summary>
    public void ClientDisconnected()
    {
        if (!_isExiting && !BaseNetworkClientMain.Instance.IsConnecting)
        {
            errorPanelVM.ShowError("Server Error", "Communication with the server has been lost.\nLeaving session.", true);
            _canSaveSession = false;
        }

    }

    /// <summary>
    /// Tears down the current model and then loads id. This overload passes no id list, so
    /// FinaliseModelLoad starts no additive experiences here; the bool only travels into
    /// MonitorModelLoad.
    /// </summary>
    public IEnumerator LoadModel(Guid id, bool additiveExperiences)
    {
        PlayerManager.Instance.MouseLocked = true;
        // A load that can still be cancelled is cancelled and awaited until IsComplete, so the
        // clears below do not run while the old load is still writing into the managers.
        if (BaseLoadManager.Instance.CanCancel)
        {
            BaseLoadManager.Instance.CancelLoad();
            if (PreferenceManager.Instance.IsVerboseDebug) Debug.Log($"LoadModel: cancelling loadManager...");
            yield return new WaitUntil(() => BaseLoadManager.Instance.IsComplete);
        }
        _isLoading = true;
        // remove geometry
        if (PreferenceManager.Instance.IsVerboseDebug && AssemblyManager.Instance.Id != Guid.Empty)
            Debug.Log("Clearing data for model: " + AssemblyManager.Instance.Name);
        GameObject root = AssemblyManager.Instance.Root;
        if (root != null)
        {
            // The old root is detached from its parent before the managers are cleared.
            root.transform.parent = null;
        }

        BaseLoadManager.Instance.Clear();
        AssemblyManager.Instance.Clear();
        AssemblyDictionary.Instance.Clear();
        _hideShowManager.Reset();
        _swapMaterialManager.ResetMaterialPanel(false);
        // The returned task is discarded, so the coroutine goes on without waiting for the undo
        // history to finish clearing.
        _ = UndoManager.Instance.Clear();

        // Unity destroys objects at the end of a frame, so yielding once before GC.Collect lets
        // the cleared geometry be released before the collection, and the second yield spreads the
        // work over another frame.
        yield return null;

        GC.Collect();

        yield return null;
        // A load requested before MonitorStart has finished waits here until _isInitialising is
        // cleared.
        yield return new WaitWhile(() => _isInitialising);

        yield return StartCoroutine(MonitorModelLoad(id, additiveExperiences, null));
    }

    /// <summary>
    /// Same teardown as the other overload, plus a reset of the model view rotation. The id list
    /// reaches FinaliseModelLoad, where only ids that match the file's Animation,
    /// MaterialConfiguration or PMI experiences are started.
    /// </summary>
    public IEnumerator LoadModel(Guid id, List<Guid> additiveExperiences)
    {
        PlayerManager.Instance.MouseLocked = true;
        if (BaseLoadManager.Instance.CanCancel)
        {
            BaseLoadManager.Instance.CancelLoad();
            if (PreferenceManager.Instance.IsVerboseDebug) Debug.Log($"LoadModel: cancelling loadManager...");
            yield return new WaitUntil(() => BaseLoadManager.Instance.IsComplete);
        }
        _isLoading = true;
        // remove geometry
        if (PreferenceManager.Instance.IsVerboseDebug && AssemblyManager.Instance.Id != Guid.Empty)
            Debug.Log("Clearing data for model: " + AssemblyManager.Instance.Name);
        GameObject root = AssemblyManager.Instance.Root;
        if (root != null)
        {
            root.transform.parent = null;
        }

        BaseLoadManager.Instance.Clear();
        AssemblyManager.Instance.Clear();
        AssemblyDictionary.Instance.Clear();
        _hideShowManager.Reset();
        _swapMaterialManager.ResetMaterialPanel(false);
        _ = UndoManager.Instance.Clear();

        yield return null;

        GC.Collect();

        yield return null;

        modelVM.transform.rotation = Quaternion.identity;

        yield return new WaitWhile(() => _isInitialising);

        yield return StartCoroutine(MonitorModelLoad(id, false, additiveExperiences));
    }

    /// <summary>
    /// Resolves id to a CADFile and starts MonitorCADFileLoad without waiting for it, so _isLoading
    /// stays true until that coroutine's finally block clears it.
    /// </summary>
    private IEnumerator MonitorModelLoad(Guid id, bool useAdditiveExperiences, List<Guid> additiveExperiences)
    {
        // With non-paged listing, the initial model refresh has to finish before the id is looked
        // up.
        if (!PreferenceManager.Instance.UsePagedModelListing) yield return MonitorInitialModelRefresh();

        AcquireCADFileResult acquisitionResult = null;
        // An iterator cannot return a value, so the lookup result comes back through the callback;
        // false allows a cached entry to be used.
        yield return GetCADFileAsyncCoroutine(id, result => acquisitionResult = result, false);
        CADFile file = acquisitionResult.CADFile;
        if (file != null)
        {
            try
            {
                _ = StartCoroutine(MonitorCADFileLoad(file, useAdditiveExperiences, additiveExperiences));
            }
            catch (Exception ex)
            {
                progressPanelVM.SetProgress(1, true);
                errorPanelVM.ShowError(file.Name, "Failed to download file:\n" + ex.Message, true);
                if (BaseNetworkClientMain.Instance.LocalUserBehaviour.IsActiveHost) selectModelVM.Show();
                _isLoading = false;
            }
            finally
            {
                // Runs whether the coroutine started or the catch branch ran, so the file becomes
                // the current base CAD file in both cases.
                ApplicationManager.Instance.SetCurrentBaseCADFile(file);
            }
        }
        else if (!string.IsNullOrEmpty(acquisitionResult.Error))
        {
            errorPanelVM.ShowError("Failed to acquire File", acquisitionResult.Error, true);
        }
        else
        {
            errorPanelVM.ShowError("Unrecognised File ID", "The requested CAD model could not be found!", true);
        }

        yield return null;
    }

    /// <summary>
    /// Starts the listing refresh at most once and lets any number of callers wait for it. Only the
    /// first caller subscribes the completion handlers, triggers RefreshModels and removes the
    /// handlers afterwards; later callers just poll _initialModelRefreshComplete each frame.
    /// </summary>
    private IEnumerator MonitorInitialModelRefresh()
    {
        // Both flags are true after a refresh has run, so the call returns at once. In the paged
        // case Start sets only the complete flag; the block below is then skipped and the loop
        // exits on its first check.
        if (_performingInitialRefresh && _initialModelRefreshComplete) yield break;

        bool initialRefreshRequired = false;
        if (!_initialModelRefreshComplete && !_performingInitialRefresh)
        {
            initialRefreshRequired = true;
            _performingInitialRefresh = true;
            // Success and failure both mark the refresh complete, so waiting callers go on even
            // when the listing failed.
            BaseSelectableRefreshManager.Instance.OnRefreshCompleteAction += OnInitialRefreshComplete;
            BaseSelectableRefreshManager.Instance.OnRefreshErrorAction += OnInitialRefreshFailed;
            BaseSelectableRefreshManager.Instance.RefreshModels();
        }

        while (!_initialModelRefreshComplete) yield return null;

        if (initialRefreshRequired)
        {
            BaseSelectableRefreshManager.Instance.OnRefreshCompleteAction -= OnInitialRefreshComplete;
            BaseSelectableRefreshManager.Instance.OnRefreshErrorAction -= OnInitialRefreshFailed;
        }
    }

    private void OnInitialRefreshComplete()
    {
        _initialModelRefreshComplete = true;
    }

    /// <summary>
    /// The error details are dropped; completion is flagged exactly as on success.
    /// </summary>
    private void OnInitialRefreshFailed(string errorTitle, string errorMessage, bool onErrorAction)
    {
        _initialModelRefreshComplete = true;
    }

    /// <summary>
    /// Only the Layout type requests a fixed model origin. The rest of the setup waits for
    /// readiness in LoadExperienceWhenReady.
    /// </summary>
    public void LoadExperience(NetworkedActionManager tallafenBehaviour, EMainExperienceType tallafenType, Guid tallafenId, bool useLayoutHeightOffset = false)
    {
        ApplicationManager.Instance.SetFixedModelOrigin(tallafenType == EMainExperienceType.Layout);

        StartCoroutine(LoadExperienceWhenReady(tallafenBehaviour, tallafenType, tallafenId, useLayoutHeightOffset));
    }

    /// <summary>
    /// Makes the next SaveSession skip the server lookup and show the save prompt directly.
    /// </summary>
    public void ForceSaveSession()
    {
        _forceSaveSession = true;
    }

    /// <summary>
    /// The null-conditional call lets this run with no subscribers.
    /// </summary>
    public void TransmitClientPointer(bool value)
    {
        IsTransmittingPointer = value;
        TransmittingPointerAction?.Invoke(value);
    }

    public GameObject GetPointerPin()
    {
        return pointerPin;
    }
    public Material GetPointerPinMaterial()
    {
        return pointerPinMaterial;
    }

    /// <summary>
    /// Saves without asking the user. When a layout manager exists and CommentsSaveLayout is set,
    /// the layout is saved as a new experience first and the session save starts from its callback,
    /// so this coroutine ends without waiting for that save. Either way saving is disabled
    /// afterwards, so the exit path does not prompt again.
    /// </summary>
    public IEnumerator AutoSaveCurrentSession()
    {
        if (ProductionLayoutManager.Instance)
        {
            if (PreferenceManager.Instance.CommentsSaveLayout)
            {
                ProductionLayoutManager.Instance.SaveAsNewExperience(() => StartCoroutine(AutoSaveSession()));
            }
            else
            {
                yield return AutoSaveSession();
            }
        }
        else
        {
            yield return AutoSaveSession();
        }
        _canSaveSession = false;
    }

    /// <summary>
    /// Shows an error and also decides whether a later exit may save. The close action, null
    /// included, is handed to the panel before the error is shown.
    /// </summary>
    public void ShowErrorPanelMessage(string errorTitle, string errorMessage, bool canSaveSession, Action onCloseAction = null)
    {
        _canSaveSession = canSaveSession;
        errorPanelVM.SetCloseAction(onCloseAction);
        errorPanelVM.ShowError(errorTitle, errorMessage, true);
    }


    /// <summary>
    /// Raised by TransmitClientPointer with the new transmitting state.
    /// </summary>
    public Action<bool> TransmittingPointerAction;

    /// <summary>
    /// Offers a save only while saving is still allowed and no error panel is in the hierarchy,
    /// then waits for network shutdown. The finally block runs even if a step throws, so the
    /// cleanup and the switch to the StartUp scene with the lobby requested still happen.
    /// </summary>
    private IEnumerator ExitWhenDisconnected()
    {
        try
        {
            if (_canSaveSession && !errorPanelVM.gameObject.activeInHierarchy)
            {
                yield return SaveSession();
            }
            else
            {
                yield return null;
            }

            progressPanelVM.ShowProgress("Closing session...", null, true);

            ApplicationManager.Instance.SetCurrentBaseCADFile(null);
            BaseLoadManager.Instance.Clear();
            AssemblyManager.Instance.Clear();

            if (!BaseNetworkClientMain.Instance.HasShutdown && !BaseNetworkClientMain.Instance.IsError)
            {
                // The timeout is in seconds, summed from Time.deltaTime; at 60 frames per second
                // it lasts about 300 frames. The wait is skipped entirely when the client has
                // already shut down or is in error.
                float timeout = 5;
                float elapsedTime = 0;
                while (elapsedTime < timeout && !BaseNetworkClientMain.Instance.HasShutdown)
                {
                    yield return null;
                    elapsedTime += Time.deltaTime;
                }
            }
        }
        finally
        {
            InteractionMenuManager.Instance.SetInteractionMenuMode(InteractionMenuMode.NoInteraction);
            BaseAnimationManager.Instance.ClearAnimationPanels();
            _ = MenuRowMeasure.Instance.ResetRow();
            // The comments manager object is destroyed here, before the StartUp scene is loaded.
            Destroy(commentsManager.gameObject);
            ApplicationManager.Instance.ShowMultiUserLobby = true;
            ApplicationManager.Instance.SetCurrentBaseCADFile(null);
            SceneManager.LoadScene("StartUp");
            progressPanelVM.SetProgress(1, true);
        }
    }

    /// <summary>
    /// Unless a save is forced, asks the server whether a session with the current session name
    /// already exists. If none is found, or the save is forced, the save dialog is shown; when the
    /// user chooses to save, the save runs on a BackgroundWorker while the coroutine polls IsBusy
    /// each frame.
    /// </summary>
    private IEnumerator SaveSession()
    {
        _isSessionSaved = false;

        if (!_forceSaveSession)
        {
            progressPanelVM.ShowProgress("Checking session...", null, true);
            // Task.Run moves the web call off the main thread, and WaitUntil polls it each frame,
            // so Result is read only after completion and does not block the frame.
            Task<bool> isSavedTask = Task.Run(() => IsSessionSavedAsync());
            yield return new WaitUntil(() => isSavedTask.IsCompleted);
            progressPanelVM.SetProgress(1, true);
            _isSessionSaved = isSavedTask.Result;
        }
        else
        {
            // The forced path consumes the flag and leaves _isSessionSaved false, so the prompt
            // below is shown.
            _forceSaveSession = false;
        }

        if (!_isSessionSaved)
        {
            saveSessionVM.Show();
            yield return new WaitUntil(() => saveSessionVM.HasAnswer);
            if (saveSessionVM.IsSaved)
            {
                progressPanelVM.ShowProgress("Saving session...", null, true);
                BackgroundWorker worker = new();
                worker.DoWork += SaveSession;
                worker.RunWorkerAsync();
                yield return new WaitWhile(() => worker.IsBusy);
                // Unsubscribed after the worker finishes, so a later worker for the same handler
                // is not affected.
                worker.DoWork -= SaveSession;
                progressPanelVM.SetProgress(1, true);
            }
        }
    }

    /// <summary>
    /// Returns true at the first session whose name equals MultiUserGlobalData.SessionName under
    /// exact string equality. The CancellationTokenSource is created inline and never cancelled, so
    /// the request runs to its end.
    /// </summary>
    private async Task<bool> IsSessionSavedAsync()
    {
        (SessionData[] sessions, string error) = await WebClientManager.Instance.GetSavedSessionsAsync(true, new System.Threading.CancellationTokenSource().Token);
        if (sessions != null && sessions.Length > 0)
        {
            foreach (SessionData session in sessions)
            {
                if (session.name == MultiUserGlobalData.SessionName)
                {
                    return true;
                }
            }
        }
        // Reached both when the list has no matching name and when the request failed, so the log
        // appears in either case with whatever error holds.
        Debug.Log($"Error checking if session is saved ({MultiUserGlobalData.SessionName}): " + error);
        return false;
    }

    /// <summary>
    /// DoWork handler that runs on the worker's thread and blocks there on Result until the async
    /// save finishes. It saves the session name, the current base file id and the experience name,
    /// or null when no experience is set; a failure is only logged as a warning.
    /// </summary>
    private void SaveSession(object sender, DoWorkEventArgs e)
    {
        string error = Task.Run(() => WebClientManager.Instance.SaveSessionAsync(MultiUserGlobalData.SessionName, ApplicationManager.Instance.CurrentBaseCADFile.Id, ExperienceData.Experience == null ? null : ExperienceData.Experience.Name)).Result;
        if (!string.IsNullOrEmpty(error))
        {
            Debug.LogWarning("Failed to save session: " + error);
        }
    }

    /// <summary>
    /// _hasHideShowEvents makes both directions idempotent: two SetHideShow(true) calls subscribe
    /// the gesture handlers once, and a false call with nothing subscribed does nothing. The show
    /// callbacks act only for the presenter and record their changes for undo.
    /// </summary>
    public void SetHideShow(bool isAvailable)
    {
        if (isAvailable)
        {
            if (!_hasHideShowEvents)
            {
                _hasHideShowEvents = true;
                BaseGestureManager.Instance.HideButtonPressed += HideComponent;
                BaseGestureManager.Instance.ShowButtonPressed += ApplicationManager.Instance.ComponentShow;
                BaseGestureManager.Instance.ShowAllButtonPressed += ApplicationManager.Instance.ComponentShowAll;
                ApplicationManager.Instance.OnShowComponent = () =>
                {
                    if (!IsPresenter) return;
                    _hideShowManager.Show(addToUndo: true);
                };
                ApplicationManager.Instance.OnShowAllComponents = () =>
                {
                    if (!IsPresenter) return;
                    _hideShowManager.ShowAll(addToUndo: true);
                };
            }
        }
        else
        {
            if (_hasHideShowEvents)
            {
                _hasHideShowEvents = false;
                BaseGestureManager.Instance.HideButtonPressed -= HideComponent;
                BaseGestureManager.Instance.ShowButtonPressed -= ApplicationManager.Instance.ComponentShow;
                BaseGestureManager.Instance.ShowAllButtonPressed -= ApplicationManager.Instance.ComponentShowAll;
                ApplicationManager.Instance.OnShowComponent = null;
                ApplicationManager.Instance.OnShowAllComponents = null;
            }
        }

    }

    /// <summary>
    /// Closing the model selection dialog brings the application menu back.
    /// </summary>
    private void SelectModelViewClosed()
    {
        ApplicationManager.Instance.ShowMenu();
    }

    /// <summary>
    /// Presenters get the model picker; any other user leaves the session instead.
    /// </summary>
    private void ShowModelSelection()
    {
        PlayerManager.Instance.MouseLocked = false;
        dataPanelManager.Close();
        if (_isPresenter)
        {
            selectModelVM.Show();
        }
        else
        {
            ExitSession();
        }
    }

    /// <summary>
    /// Acts on the first notification or when the role actually changes, so a repeated true or
    /// false is ignored. Becoming presenter clears pointer pins and enables undo. It then either
    /// auto-loads a model, when nothing is loaded or loading, or shows the host menu and activates
    /// networked actions. Losing the role disables networked actions and undo. On the very first
    /// call no sound plays, and a non-presenter's menu waits for initialisation through
    /// ShowMenuWhenReady.
    /// </summary>
    private void PresenterStateChanged(bool isPresenter)
    {
        if (_firstPresenterChange || _isPresenter != isPresenter)
        {
            _isPresenter = isPresenter;
            if (isPresenter)
            {
                if (!_firstPresenterChange)
                {
                    _audioSource.clip = presenterClip;
                    _audioSource.Play();
                }
                if (PointerPlacementBehaviour.Instance != null)
                {
                    PointerPlacementBehaviour.Instance.ClearPointerPins();
                }
                ApplicationManager.Instance.SetCommentsPartSelectMode(false);
                UndoManager.Instance.SetState(true);


                // An empty assembly id with no load in progress means no model: AutoLoadOrSelect
                // either finds a model from session or comments data or opens model selection.
                if (AssemblyManager.Instance.Id == Guid.Empty && !_isLoading)
                {
                    _ = StartCoroutine(AutoLoadOrSelect());
                }
                else
                {
                    // Menus are left alone during a load; InitialiseExperience sets them when it
                    // finishes for any experience type other than None.
                    if (!_isLoading)
                    {
                        ApplicationManager.Instance.ShowMenu();
                        if (PreferenceManager.Instance.IsVerboseDebug) Debug.Log("Menu: Showing Active Menu");
                        ShowMultiUserHostMenu();
                    }

                    if (_networkedBehaviour != null)
                    {
                        _networkedBehaviour.SetActiveState(true);
                    }
                }

            }
            else
            {
                if (!_firstPresenterChange)
                {
                    _audioSource.clip = presenterChangedClip;
                    _audioSource.Play();
                }

                ApplicationManager.Instance.SetCommentsPartSelectMode(false);
                if (_networkedBehaviour != null)
                {
                    _networkedBehaviour.SetActiveState(false);
                }
                UndoManager.Instance.SetState(false);

                if (!_firstPresenterChange)
                {
                    if (!_isLoading)
                    {
                        ApplicationManager.Instance.ShowMenu();
                        if (PreferenceManager.Instance.IsVerboseDebug) Debug.Log("Menu: Showing inactive Menu");
                        ShowMultiUserClientMenu();
                    }
                }
                else
                {
                    StartCoroutine(ShowMenuWhenReady());
                }
            }
        }
        // Cleared after the role is handled, which ends MonitorStart's wait for the first
        // presenter notification.
        if (_firstPresenterChange)
        {
            _firstPresenterChange = false;
        }
    }

    /// <summary>
    /// Handler for SelectModelViewModel.ModelSelected. When comments exist, the load waits for a
    /// Yes in the question dialog; otherwise it starts at once.
    /// </summary>
    private void LoadModel(CADFile file, Experience experience, bool enableGrab = true, Action<Transform> onCompleteAction = null)
    {

        if (BaseCommentsManager.Instance.HasComments)
        {
            InteractionMenuManager.Instance.QuestionDlg.Show("Replacing the model will lose all comment references\n\nAre you sure?", EDialogButtons.YesNo, () =>
            {
                LoadNewModel(file, experience);
            });
        }
        else
        {
            LoadNewModel(file, experience);
        }
    }

    /// <summary>
    /// Records this client as the originator and starts RequestFileLoad with the file;
    /// RequestFileLoad replaces the Guid.Empty id with file.Id.
    /// </summary>
    private void LoadNewModel(CADFile file, Experience experience)
    {
        ApplicationManager.Instance.SetCurrentBaseCADFile(file);
        _isOriginatorOfLoad = true;
        _ = StartCoroutine(RequestFileLoad(file, experience, Guid.Empty));
    }

    /// <summary>
    /// Returns null when the comments file names no model, that is when the id is Guid.Empty;
    /// AutoLoadOrSelect then keeps its own values.
    /// </summary>
    private async Task<SessionFileData> ObtainCommentedModelAsync()
    {
        CommentedModelResult result = await commentsManager.GetCommentedModelAsync();
        if (result.modelId != Guid.Empty)
        {
            return new SessionFileData
            {
                modelId = result.modelId,
                experienceName = result.experienceName
            };
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// The presenter state is read after initialisation ends, not when the coroutine was started,
    /// so a role change in between picks the right menu.
    /// </summary>
    private IEnumerator ShowMenuWhenReady()
    {
        yield return new WaitWhile(() => _isInitialising);
        if (_isPresenter)
        {
            if (PreferenceManager.Instance.IsVerboseDebug) Debug.Log("Menu: Showing active Menu (ready)");
            ShowMultiUserHostMenu();
        }
        else
        {
            if (PreferenceManager.Instance.IsVerboseDebug) Debug.Log("Menu: Showing inactive Menu (ready)");
            ShowMultiUserClientMenu();
        }
    }

    private IEnumerator LoadExperienceWhenReady(NetworkedActionManager networkedBehaviour, EMainExperienceType tallafenType, Guid tallafenId, bool useLayoutHeightOffset = false)
    {
        // wait for experience details and model to be received
        _networkedBehaviour = networkedBehaviour;

        // For any type other than None, waits in turn for the listing refresh, for any running
        // model load and for the local user behaviour. Without these, InitialiseExperience could
        // look up files or host status too early.
        if (tallafenType != EMainExperienceType.None)
        {
            if (!_initialModelRefreshComplete)
            {
                if (PreferenceManager.Instance.IsVerboseDebug) Debug.Log("LoadTallafen: Waiting for model files...");
                yield return new WaitUntil(() => _initialModelRefreshComplete);
                if (PreferenceManager.Instance.IsVerboseDebug) Debug.Log("LoadTallafen: ...model files set");
            }
            else
            {
                if (PreferenceManager.Instance.IsVerboseDebug) Debug.Log("LoadTallafen: _initialModelRefreshComplete is true");
            }

            if (_isLoading)
            {
                if (PreferenceManager.Instance.IsVerboseDebug) Debug.Log("LoadTallafen: Waiting for model to load...");
                yield return new WaitWhile(() => _isLoading);
                if (PreferenceManager.Instance.IsVerboseDebug) Debug.Log("LoadTallafen: ...model loaded");
            }
            else
            {
                if (PreferenceManager.Instance.IsVerboseDebug) Debug.Log("LoadTallafen: model has loaded");
            }

            if (BaseNetworkClientMain.Instance.LocalUserBehaviour == null)
            {
                if (PreferenceManager.Instance.IsVerboseDebug) Debug.Log("LoadTallafen: Waiting for LocalUserBehaviour...");
                yield return new WaitWhile(() => BaseNetworkClientMain.Instance.LocalUserBehaviour == null);
                if (PreferenceManager.Instance.IsVerboseDebug) Debug.Log("LoadTallafen: ...LocalUserBehaviour set");
            }
            else
            {
                if (PreferenceManager.Instance.IsVerboseDebug) Debug.Log("LoadTallafen: LocalUserBehaviour is available");
            }

        }
        else if (PreferenceManager.Instance.IsVerboseDebug) Debug.Log("LoadTallafen: tallafenType is None");

        // Only initialise Experience, if load sucessful. If not, we'll remain in selection mode
        if (BaseLoadManager.Instance.IsComplete && !BaseLoadManager.Instance.IsError)
        {
            // Only a load manager that completed without error leads to experience initialisation;
            // otherwise the user stays in model selection.
            if (PreferenceManager.Instance.IsVerboseDebug) Debug.LogFormat("LoadTallafen: Calling InitialiseExperience({0},{1})", tallafenType, tallafenId);

            yield return StartCoroutine(InitialiseExperience(tallafenType, tallafenId, useLayoutHeightOffset));
        }
        else
        {
            // A cancelled or failed load clears ExperienceData, marks everything loaded and sets
            // _hasInitialisedExperience, so a RequestFileLoad waiting on that flag goes on.
            if (PreferenceManager.Instance.IsVerboseDebug) Debug.LogFormat("LoadTallafen: Load cancelled");

            ExperienceData.ModelId = Guid.Empty;
            ExperienceData.Experience = null;
            ApplicationManager.Instance.SetEverythingLoaded(true);
            _hasInitialisedExperience = true;
        }
    }

    /// <summary>
    /// Picks the model in this order: the session's global data, then the model and experience
    /// named in the comments file, else model selection. The experience is resolved by name only
    /// when the file lookup succeeds; otherwise it stays null and a plain model load is requested.
    /// </summary>
    private IEnumerator AutoLoadOrSelect()
    {
        Guid modelId = MultiUserGlobalData.ModelId;
        string experienceName = MultiUserGlobalData.Experience;

        // if we aren't loading from a user session data, attempt to find one from the comments file
        if (modelId == Guid.Empty)
        {
            Task<SessionFileData> task = ObtainCommentedModelAsync();
            yield return new WaitUntil(() => task.IsCompleted);
            if (task.Result != null)
            {
                modelId = task.Result.modelId;
                experienceName = task.Result.experienceName;
            }
        }

        // The comments lookup above may run while the scene is still initialising, but the file
        // lookup and the load wait for it.
        yield return new WaitWhile(() => _isInitialising);

        AcquireCADFileResult acquisitionResult = null;
        // The lookup runs even when modelId is Guid.Empty, and its result is then unused because
        // that case goes to model selection.
        yield return GetCADFileAsyncCoroutine(modelId, result => acquisitionResult = result, true);
        CADFile file = acquisitionResult.CADFile;
        Experience experience = null;
        if (file != null)
        {
            experience = file.GetExperienceByName(experienceName);
        }

        if (modelId != Guid.Empty)
        {
            if (BaseNetworkClientMain.Instance.LocalUserBehaviour.IsActiveHost) ShowMultiUserHostMenu();
            else ShowMultiUserClientMenu();

            yield return StartCoroutine(RequestFileLoad(modelId, experience));
        }
        else
        {
            ShowModelSelection();
        }
    }

    /// <summary>
    /// With an experience, the file is fetched again after the listing refresh and passed on.
    /// Without an experience, or when the file is not found, only the id is sent, so the load goes
    /// out as Visualization with no experience and an empty additive list.
    /// </summary>
    private IEnumerator RequestFileLoad(Guid modelId, Experience experience)
    {
        _isOriginatorOfLoad = true;

        if (experience != null)
        {
            yield return new WaitUntil(() => _initialModelRefreshComplete);
            AcquireCADFileResult acquisitionResult = null;
            yield return GetCADFileAsyncCoroutine(modelId, result => acquisitionResult = result, false);
            CADFile file = acquisitionResult.CADFile;
            if (file != null)
            {
                yield return StartCoroutine(RequestFileLoad(file, experience, modelId));
                yield break;
            }
            else
            {
                Debug.LogWarning("Failed to find model...");
            }
        }
        yield return StartCoroutine(RequestFileLoad(null, null, modelId));
    }

    private IEnumerator RequestFileLoad(CADFile file, Experience experience, Guid modelId)
    {
        EMainExperienceType tallafenType = EMainExperienceType.Visualization;
        Experience tallafen = null;
        List<string> additiveExps = new();
        // A given Snapshots or Layout experience sets the main type; any other experience type is
        // logged and the main type stays Visualization, while that experience is still sent as the
        // main one.
        if (file != null && file.Experiences != null)
        {
            if (experience != null)
            {
                tallafen = experience;
                switch (experience.ExperienceType)
                {
                    case EExperienceType.Snapshots:
                        tallafenType = EMainExperienceType.Snapshots;
                        break;
                    case EExperienceType.Layout:
                        tallafenType = EMainExperienceType.Layout;
                        break;
                    default:
                        Debug.LogWarning($"Unrecognised experience: {experience.ExperienceType}");
                        break;
                }
            }
            else if (file.Experiences.Length > 0)
            {
                // find any animation and pmi experience and pass them through
                foreach (Experience additiveTallafen in file.Experiences)
                {
                    switch (additiveTallafen.ExperienceType)
                    {
                        case EExperienceType.Animation:
                        case EExperienceType.PMI:
                            {
                                additiveExps.Add(additiveTallafen.Id.ToString());
                                break;
                            }
                    }
                }

                if (additiveExps.Count == 0)
                {
                    additiveExps = null;
                }
            }

            // Layout can be chosen only in the experience branch above, where additiveExps is
            // never set to null, so the MaterialConfiguration ids can be added here safely.
            if (file.Experiences != null && tallafenType == EMainExperienceType.Layout && file.Experiences.Length > 0)
            {
                // find any materialconfiguration experiences
                foreach (Experience additiveTallafen in file.Experiences)
                {
                    if (additiveTallafen.ExperienceType == EExperienceType.MaterialConfiguration)
                    {
                        additiveExps.Add(additiveTallafen.Id.ToString());
                    }
                }
            }
        }

        // Only the client that asked for the load checks the licence here; other clients check it
        // in InitialiseExperience. Each of the three main types maps to a feature, for example
        // Layout to ProductionLayout.
        if (_isOriginatorOfLoad)
        {
            if (tallafenType == EMainExperienceType.Snapshots || tallafenType == EMainExperienceType.Layout || tallafenType == EMainExperienceType.Visualization)
            {
                EFeatureType feature = tallafenType switch
                {
                    EMainExperienceType.Snapshots => EFeatureType.ProductBuild,
                    EMainExperienceType.Layout => EFeatureType.ProductionLayout,
                    EMainExperienceType.Visualization => EFeatureType.Visualization,
                    _ => EFeatureType.Unsupported
                };
                string licenseMessage = "Checking for License...";
                InteractionMenuManager.Instance.ProgressIndicatorInterface.ShowProgress(licenseMessage);
                InteractionMenuManager.Instance.ProgressIndicatorInterface.SetProgress(0);
                yield return StartCoroutine(BaseLicensingManager.Instance.CheckFeatureLicense(feature));
                // On failure, closing the error panel re-enables the model menu and then restores
                // ExitSession as the close action for later errors; no load RPC is sent.
                if (!BaseLicensingManager.Instance.IsValid)
                {
                    errorPanelVM.SetCloseAction(() =>
                    {
                        selectModelVM.EnableMenu();
                        errorPanelVM.SetCloseAction(ExitSession);
                    });
                    errorPanelVM.ShowError("Experience License Check", BaseLicensingManager.Instance.Error, true);
                    _ = BaseLicensingManager.Instance.ClearError();
                    // The progress bar is closed only if it still shows this message, so a
                    // progress display that replaced it is left alone.
                    if (InteractionMenuManager.Instance.ProgressIndicatorInterface.Message == licenseMessage)
                    {
                        InteractionMenuManager.Instance.ProgressIndicatorInterface.SetProgress(1, true);
                    }
                    yield break;
                }

                if (InteractionMenuManager.Instance.ProgressIndicatorInterface.Message == licenseMessage)
                {
                    InteractionMenuManager.Instance.ProgressIndicatorInterface.SetProgress(1, true);
                }
            }
        }

        // A known file overrides the id passed in, so the id sent to the server matches the file.
        if (file != null)
        {
            modelId = file.Id;
        }

        // Handshake step: the flag is cleared, an empty None load is sent, and the real load is
        // sent only after InitialiseExperience or the failed-load branch of
        // LoadExperienceWhenReady sets the flag again.
        _hasInitialisedExperience = false;
        BaseNetworkClientMain.Instance.LocalUserBehaviour.LoadServerRpc(string.Empty, ExperienceType.None, string.Empty);
        yield return new WaitUntil(() => _hasInitialisedExperience);
        // ExperienceData gets a copy of the main experience, and the height-offset choice is taken
        // from the model selection dialog.
        if (tallafen != null)
        {
            ExperienceData.ModelId = modelId;
            ExperienceData.Experience = new Experience(tallafen);
            ExperienceData.HonourHeightOffset = selectModelVM.UseLayoutHeightOffset;
        }
        else
        {
            ExperienceData.ModelId = Guid.Empty;
            ExperienceData.Experience = null;
            ExperienceData.HonourHeightOffset = false;
        }
        // initialise syncvars
        BaseNetworkClientMain.Instance.LocalUserBehaviour.LoadServerRpc(
            modelId.ToString(),
            ExperienceTypeExtensions.ToXRServerType(tallafenType),
            ExperienceData.Experience == null ? Guid.Empty.ToString() : ExperienceData.Experience.Id.ToString(),
            ExperienceData.HonourHeightOffset,
            additiveExps == null ? null : additiveExps.ToArray().ToNGOArray()
        );
    }
    /// <summary>
    /// Non-originators check the licence here: Snapshots needs ProductBuild, and Layout needs
    /// ProductionLayout or, failing that, DesignReview. The method then unloads the previous
    /// additive scene, resolves ExperienceData from the file, loads the new scene, attaches the
    /// model and sets the menu. Every path ends with _hasInitialisedExperience set to true.
    /// </summary>
    private IEnumerator InitialiseExperience(EMainExperienceType tallafenType, Guid tallafenId, bool useLayoutHeightOffset = false)
    {
        // dispose of comments to prevent menu clash
        if (BaseCommentsManager.Instance != null && BaseCommentsManager.Instance.CommentsViewModel != null)
        {
            BaseCommentsManager.Instance.CommentsViewModel.StopViewingComment();
        }

        // Reset before anything else so the menu choice below reflects only this experience.
        _isLayoutExperience = false;

        // Let main client check license
        if (!_isOriginatorOfLoad)
        {
            if (tallafenType == EMainExperienceType.Snapshots || tallafenType == EMainExperienceType.Layout)
            {
                EFeatureType feature = tallafenType switch
                {
                    EMainExperienceType.Snapshots => EFeatureType.ProductBuild,
                    EMainExperienceType.Layout => EFeatureType.ProductionLayout,
                    EMainExperienceType.Visualization => EFeatureType.Visualization,
                    _ => EFeatureType.Unsupported
                };

                yield return StartCoroutine(BaseLicensingManager.Instance.CheckFeatureLicense(feature));
                if (!BaseLicensingManager.Instance.IsValid && tallafenType == EMainExperienceType.Layout)
                {
                    yield return StartCoroutine(BaseLicensingManager.Instance.CheckFeatureLicense(EFeatureType.DesignReview));
                }
                // On licence failure, closing the panel exits the session, saving is blocked, and
                // the handshake flag is still set so RequestFileLoad does not wait forever.
                if (!BaseLicensingManager.Instance.IsValid)
                {
                    errorPanelVM.SetCloseAction(ExitSession);
                    errorPanelVM.ShowError("Experience License Check", BaseLicensingManager.Instance.Error, true);
                    _ = BaseLicensingManager.Instance.ClearError();
                    _hasInitialisedExperience = true;
                    _canSaveSession = false;
                    yield break;
                }
            }
        }

        // unload previous scene
        if (!string.IsNullOrEmpty(_loadedScene))
        {
            // The unload is awaited before the new scene is loaded additively, so two experience
            // scenes are never loaded at once through this field.
            AsyncOperation unloader = SceneManager.UnloadSceneAsync(_loadedScene);
            yield return new WaitUntil(() => unloader.isDone);
            _loadedScene = string.Empty;
        }

        // Cleared before the lookup, so a None type or an empty id leaves no experience behind.
        ExperienceData.ModelId = Guid.Empty;
        ExperienceData.Experience = null;

        if (tallafenType != EMainExperienceType.None && tallafenId != Guid.Empty)
        {
            // load experience details from model
            ExperienceData.ModelId = ApplicationManager.Instance.CurrentBaseCADFile.Id;
            ExperienceData.HonourHeightOffset = useLayoutHeightOffset;
            CADFile file = null;
            // Forces a server fetch, so the experience list reflects the current file rather than
            // a cached entry.
            yield return GetCADFileAsyncCoroutine(ExperienceData.ModelId, result => file = result.CADFile, true);

            bool found = false;
            if (file.Experiences != null)
            {
                for (int i = 0; i < file.Experiences.Length; i++)
                {
                    if (file.Experiences[i].Id == tallafenId)
                    {
                        ExperienceData.Experience = new Experience(file.Experiences[i]);
                        found = true;
                        break;
                    }
                }
            }
            // An id missing from the file still yields a placeholder Experience carrying the id
            // and type name, so ExperienceData.Experience is set for any non-None type with a
            // non-empty id.
            if (!found)
            {
                Debug.LogWarning($"Experience not found {tallafenId}");
                ExperienceData.Experience = new Experience();
                ExperienceData.Experience.Id = tallafenId;
                ExperienceData.Experience.Type = tallafenType.ToString();
                ExperienceData.Experience.File = "missingexp";
            }
        }

        // set up hideShow state
        SetHideShow(tallafenType != EMainExperienceType.Layout);
        // The hide/show gestures set just above are turned on for every type except Layout; the
        // minimap is switched off for every type.
        MinimapManager.Instance.SetMinimapAvailability(false);

        // switch to the proper mode
        if (tallafenType != EMainExperienceType.None)
        {
            // Host status is read once here and decides whether this client shows the model and
            // host menu or takes the client role.
            bool isHost = BaseNetworkClientMain.Instance.LocalUserBehaviour.IsActiveHost;
            _isLayoutExperience = false;
            // Snapshots and Layout load their own scene additively and record its name for the
            // next unload; other types record none.
            if (tallafenType == EMainExperienceType.Snapshots)
            {
                _loadedScene = "ExperienceSnapshots";
                SceneManager.LoadScene("ExperienceSnapshots", LoadSceneMode.Additive);
            }
            else if (tallafenType == EMainExperienceType.Layout)
            {
                _loadedScene = "ExperienceLayout";
                _isLayoutExperience = true;
                SceneManager.LoadScene("ExperienceLayout", LoadSceneMode.Additive);
            }
            else
            {
                _loadedScene = string.Empty;
            }

            // A host that started the load shows the model, while a host that did not, and every
            // client, calls SetModel. _networkedBehaviour was stored earlier by
            // LoadExperienceWhenReady.
            if (isHost)
            {
                // attach model to host
                if (_isOriginatorOfLoad) modelVM.ShowModel();
                else modelVM.SetModel();

                if (PreferenceManager.Instance.IsVerboseDebug) Debug.Log("Menu: Showing Active Menu (tallafen)");
                ShowMultiUserHostMenu();
                _networkedBehaviour.SetActiveState(true);
            }
            else
            {
                modelVM.SetModel();

                if (PreferenceManager.Instance.IsVerboseDebug) Debug.Log("Menu: Showing inactive Menu (tallafen)");
                ShowMultiUserClientMenu();
                _networkedBehaviour.SetActiveState(false);
            }
            // The originator flag is consumed here, so the next announced load is treated as
            // coming from elsewhere unless this client requests it.
            _isOriginatorOfLoad = false;
        }

        // Layout skips both the undo-all handler and the everything-loaded signal here.
        if (tallafenType != EMainExperienceType.Layout)
        {
            UndoManager.Instance.UndoAllAction = ResetToInitialState;
            ApplicationManager.Instance.SetEverythingLoaded(true);
        }

        if (tallafenType != EMainExperienceType.None)
        {
            // start updating comments
            commentsManager.InitialiseComments();
        }
        // Releases any RequestFileLoad waiting on the handshake.
        _hasInitialisedExperience = true;
    }

    /// <summary>
    /// Shows progress, runs the listing lookup on the thread pool and polls it each frame, then
    /// hands the result to the callback, since an iterator cannot return a value.
    /// </summary>
    private IEnumerator GetCADFileAsyncCoroutine(Guid modelId, Action<AcquireCADFileResult> resultCallback, bool forceAcquireFromServer = false)
    {
        progressPanelVM.ShowProgress("Acquiring Model Info...", null, true);
        Task<AcquireCADFileResult> task = Task.Run(() => ListingManager.Instance.GetModelByIDAsync(modelId, forceAcquireFromServer));
        yield return new WaitUntil(() => task.IsCompleted);
        AcquireCADFileResult result = task.Result;
        progressPanelVM.SetProgress(1, true);
        resultCallback(result);
    }

    private IEnumerator MonitorCADFileLoad(CADFile file, bool additiveExperiences, List<Guid> additiveExperienceIds)
    {
        // The progress bar opened here is closed in the finally block whatever the outcome.
        progressPanelVM.ShowProgress("Downloading " + file.Name, null, true);
        try
        {
            Task<LoadManagerResult> loadTask = BaseLoadManager.Instance.ManageAsync(file);
            if (PreferenceManager.Instance.IsVerboseDebug) Debug.Log("MonitorCADFileLoad: waiting for loadManager...");
            yield return new WaitUntil(() => loadTask.IsCompleted);
            if (PreferenceManager.Instance.IsVerboseDebug) Debug.Log("MonitorCADFileLoad: ...model loaded.");

            // A task that faulted or was cancelled has no Result, so its exception gives the error.
            // The finally block clears _isLoading.
            string error = loadTask.IsCompletedSuccessfully ? loadTask.Result.Error : loadTask.Exception?.GetBaseException().Message ?? "Loading failed";
            if (!loadTask.IsCompletedSuccessfully || loadTask.Result.IsError)
            {
                if (PreferenceManager.Instance.IsVerboseDebug) Debug.Log($"MonitorCADFileLoad: Error - {error}");
                errorPanelVM.ShowError("Model Load", error, true);
                errorPanelVM.SetCloseAction(ExitSession);
            }
            else
            {
                if (PreferenceManager.Instance.IsVerboseDebug) Debug.Log($"MonitorCADFileLoad: Initialising model - isOriginatorOfLoad={_isOriginatorOfLoad}");
                // Only a file with no base model file updates the selection view model.
                if (file.BaseModelCADFile == null)
                {
                    // set to update viewmodel
                    selectModelVM.SelectedModelLoaded(file);
                }
                // _instances is refilled from the new assembly before the root is moved under the
                // model container.
                Transform root = AssemblyManager.Instance.GetChildren;
                _ = AssemblyManager.Instance.GetAllComponents(_instances);
                modelVM.ResetTransform();
                MeshNodeViewModel mn = root.GetComponent<MeshNodeViewModel>();
                mn.SetParent(modelContainer, false);
                // Only the client that asked for the load resets the model rotation; others keep
                // theirs.
                if (_isOriginatorOfLoad)
                {
                    modelVM.ResetRotation();
                }
                BaseLoadManager.Instance.SetModelLayers(root);
                _swapMaterialManager.AddModelReferences(root, file.Id);
                // Awaited inside the try, so _isLoading stays true until finalisation, including
                // any transition setup, has finished.
                yield return FinaliseModelLoad(root, mn.CentreR, file, additiveExperienceIds);
            }
        }
        finally
        {
            progressPanelVM.SetProgress(1, true);
            _isLoading = false;
        }
    }

    /// <summary>
    /// Unless the origin is fixed, the root is moved so the model centre lands on the container
    /// origin, using the x scale for all axes. For example, a centre of (2, 0, 1) at scale 0.5
    /// gives a local position of (-1, 0, -0.5).
    /// </summary>
    private IEnumerator FinaliseModelLoad(Transform root, Vector3 centre, CADFile file, List<Guid> additiveExperienceIds)
    {
        if (!ApplicationManager.Instance.IsFixedOrigin)
        {
            // centre model
            root.localPosition = -centre * root.localScale.x;
        }
        else
        {
            root.localPosition = Vector3.zero;
        }

        modelContainer.localRotation = AssemblyManager.Instance.AxisRotation;
        modelVM.gameObject.SetActive(true);
        _hideShowManager.SetInitialInstances(_instances);
        ApplicationManager.Instance.ModelLoaded(file.Diameter);
        // Applies the component currently selected in the networked model state, so a late joiner
        // sees the existing selection.
        ApplicationManager.Instance.ComponentSelected(BaseNetworkClientMain.Instance.ModelBehaviour.SelectedComponent);

        // A frame is yielded after the transition setup only when a transition manager exists and
        // transition mode is on.
        if (transitionManager != null && ApplicationManager.Instance.IsTransitionMode)
        {
            BaseTransitionInterfaceManager.Instance.ResetInnerOuterLimits();
            transitionManager.Initialise(AssemblyManager.Instance.RootNode.RendererBounds,AssemblyManager.Instance.Root);
            yield return new WaitForEndOfFrame();
        }

        // Clean up all potential ongoing animations
        BaseAnimationManager.Instance.ClearAnimationPanels();
        BasePMIManager.Instance.ClearPMIPanels();

        // Each requested id is matched against every file experience. Unknown ids and matching
        // experiences of other types are skipped, and an id listed twice adds its experience
        // twice. Each type list is handed to its manager once, only when it is non-empty.
        if (additiveExperienceIds != null && file.Experiences != null && file.Experiences.Length > 0)
        {
            List<Experience> animationExperiences = new();
            List<Experience> materialconfigExperiences = new();
            List<Experience> pmiExperiences = new();
            // find desired additive experiences
            for (int j = 0; j < additiveExperienceIds.Count; j++)
            {
                foreach (Experience additiveTallafen in file.Experiences)
                {
                    if (additiveTallafen.Id == additiveExperienceIds[j])
                    {
                        switch (additiveTallafen.ExperienceType)
                        {
                            case EExperienceType.Animation:
                                animationExperiences.Add(additiveTallafen);
                                break;
                            case EExperienceType.MaterialConfiguration:
                                materialconfigExperiences.Add(additiveTallafen);
                                break;
                            case EExperienceType.PMI:
                                pmiExperiences.Add(additiveTallafen);
                                break;
                        }
                    }
                }
            }

            if (animationExperiences.Count > 0)
            {
                _ = BaseAnimationManager.Instance.ManageNewAnimationExperience(-1, AssemblyManager.Instance.Root.transform, file, animationExperiences);
            }

            if (materialconfigExperiences.Count > 0)
            {
                BaseSwapMaterialManager.Instance.ManageMaterialConfigurationExperiences(file.Id, materialconfigExperiences);
            }

            if (pmiExperiences.Count > 0)
            {
                _ = BasePMIManager.Instance.ManageNewPMIExperience(-1, AssemblyManager.Instance.Root.transform, file, pmiExperiences);
            }
        }
    }

    private void ResetScale()
    {
        modelVM.ResetScale();
    }

    private void ResetOrientation()
    {
        modelVM.ResetOrientation();
    }

    /// <summary>
    /// For the host, hide mode takes priority over material swap, and material swap over the info
    /// panel; other users can only open the info panel.
    /// </summary>
    private void ModelSelect(Transform item)
    {
        if (BaseNetworkClientMain.Instance.LocalUserBehaviour.IsActiveHost)
        {
            if (ApplicationManager.Instance.IsSelectToHide)
            {
                _ = _hideShowManager.Hide(item.gameObject);
                ModelGazeExit();
            }
            else if (ApplicationManager.Instance.IsSwapMaterialMode)
            {
                _swapMaterialManager.SelectComponent(item);
                BaseNetworkClientMain.Instance.ModelBehaviour.SelectComponent(item.name);
            }
            else if (ApplicationManager.Instance.IsShowInfoMode)
            {
                DetermineShowMetaDataProperties(item);
            }
        }
        else if (ApplicationManager.Instance.IsShowInfoMode)
        {
            DetermineShowMetaDataProperties(item);
        }
    }

    /// <summary>
    /// Picks the model id for the metadata lookup. In a layout scene it uses the nearest
    /// SceneryAssembly's file, else the nearest ComponentInstance's model; outside one, and when
    /// neither is found, it uses the loaded assembly id or, if that is empty, the current base file
    /// id.
    /// </summary>
    private void DetermineShowMetaDataProperties(Transform item)
    {
        // Find out which model this part belongs to.
        string instanceName = item.name;
        if (LayoutBehaviour.Instance != null)
        {
            SceneryAssembly sceneryAssembly = item.GetComponentInParent<SceneryAssembly>();
            if (sceneryAssembly != null)
            {
                ShowMetaData(true, sceneryAssembly.CadFile.Id, instanceName);
            }
            else
            {
                ComponentInstance compInstance = item.GetComponentInParent<ComponentInstance>();
                if (compInstance != null)
                {
                    ShowMetaData(true, compInstance.ModelId, instanceName);
                }
                else
                {
                    if (AssemblyManager.Instance.Id != Guid.Empty)
                    {
                        ShowMetaData(true, AssemblyManager.Instance.Id, instanceName);
                    }
                    else
                    {
                        ShowMetaData(true, ApplicationManager.Instance.CurrentBaseCADFile.Id, instanceName);
                    }
                }
            }
        }
        else
        {
            if (AssemblyManager.Instance.Id != Guid.Empty)
            {
                ShowMetaData(true, AssemblyManager.Instance.Id, instanceName);
            }
            else
            {
                ShowMetaData(true, ApplicationManager.Instance.CurrentBaseCADFile.Id, instanceName);
            }
        }
    }

    /// <summary>
    /// Only the active host shows gaze tooltips; a mesh node gets its richer tooltip and any other
    /// handler shows its name.
    /// </summary>
    private void ModelGazeEnter(IGazeEnterExitHandler gazeHandler)
    {
        if (BaseNetworkClientMain.Instance.LocalUserBehaviour.IsActiveHost)
        {
            if (gazeHandler is MeshNodeViewModel mn)
            {
                laserTooltipVM.ShowTooltipForMNVM(mn);
            }
            else
            {
                laserTooltipVM.ShowTooltip(gazeHandler.GetName());
            }
        }
    }

    private void ModelGazeExit()
    {
        if (BaseNetworkClientMain.Instance.LocalUserBehaviour.IsActiveHost)
        {
            laserTooltipVM.HideTooltip();
        }
    }

    /// <summary>
    /// Only a focused object whose name starts with MESH_ is handled: its parent's
    /// MeshNodeViewModel is hidden and the change is reported to HideShowActionListener by instance
    /// name. The tooltip is hidden even when no view model was found.
    /// </summary>
    private void HideComponent()
    {
        if (BaseNetworkClientMain.Instance.LocalUserBehaviour.IsActiveHost)
        {
            if (_gazeManager.IsOnHologram && _gazeManager.FocusedObject.name.StartsWith("MESH_"))
            {
                MeshNodeViewModel partInstance = _gazeManager.FocusedObject.transform.parent.GetComponent<MeshNodeViewModel>();
                if (partInstance != null)
                {
                    _ = _hideShowManager.Hide(partInstance.gameObject);
                    ApplicationManager.Instance.HideShowActionListener.SetInstanceVisibility(false, partInstance.InstanceName);
                }
                ModelGazeExit();
            }
        }
    }

    /// <summary>
    /// The item data request is passed as a delegate, so the data panel decides when to fetch it.
    /// </summary>
    private void ShowMetaData(bool isShowing, Guid id, string instance)
    {
        if (isShowing)
        {
            dataPanelManager.ShowData(instance, () => Managers.Get<FileCacheManager>().RequestItemDataAsync(id, instance));
        }
        else
        {
            dataPanelManager.Close();
        }
    }

    /// <summary>
    /// Each call sends the loaded assembly id with a Layout type and a freshly generated experience
    /// id.
    /// </summary>
    private void StartAuthoring()
    {
        // Configuration Mode
        BaseNetworkClientMain.Instance.LocalUserBehaviour.LoadServerRpc(AssemblyManager.Instance.Id.ToString(), XRServer.ExperienceType.Layout, Guid.NewGuid().ToString());
    }

    /// <summary>
    /// Layout experiences get the production-layout host mode; everything else gets the plain host
    /// mode.
    /// </summary>
    private void ShowMultiUserHostMenu()
    {
        InteractionMenuMode interactionMenuMode = _isLayoutExperience ? InteractionMenuMode.MultiUserHostProductionLayout : InteractionMenuMode.MultiUserHost;
        InteractionMenuManager.Instance.SetInteractionMenuMode(interactionMenuMode);
    }

    private void ShowMultiUserClientMenu()
    {
        InteractionMenuManager.Instance.SetInteractionMenuMode(InteractionMenuMode.MultiUserClient);
    }

    /// <summary>
    /// Same worker pattern as the prompted save, but with no dialog and no progress display.
    /// </summary>
    private IEnumerator AutoSaveSession()
    {
        BackgroundWorker worker = new();
        worker.DoWork += SaveSession;
        worker.RunWorkerAsync();
        yield return new WaitWhile(() => worker.IsBusy);
        worker.DoWork -= SaveSession;
        Debug.LogWarning("AutoSavedSession Complete");
    }

    /// <summary>
    /// Undo-all handler installed for non-Layout experiences; it acts only for the presenter. It
    /// resets the model, moves it to position and clears measurements, materials, outlines, hidden
    /// parts and drawn lines. The work is synchronous, so a completed task is returned.
    /// </summary>
    private Task ResetToInitialState(Vector3 position)
    {
        if (_isPresenter)
        {
            if (InteractionMenuManager.Instance != null)
            {
                InteractionMenuManager.Instance.SetInteractionMenuMode(InteractionMenuMode.MultiUserHost);
            }
            modelVM.ResetModel();
            modelVM.transform.localPosition = position;
            if (BaseMeasurementBehaviour.Instance != null)
            {
                BaseMeasurementBehaviour.Instance.RemoveAllMeasurements();
            }
            if (BaseSwapMaterialManager.Instance != null)
            {
                BaseSwapMaterialManager.Instance.ResetAllMaterials(false);
            }
            ActiveOutlineEffects.RemoveAll();
            if (BaseProductStructurePanel.Instance != null)
            {
                BaseProductStructurePanel.Instance.ResetOutlineColours();
            }
            if (BaseHideShowManager.Instance != null)
            {
                BaseHideShowManager.Instance.ShowAll(false);
            }
            if (DrawMeshLineManager.Instance != null)
            {
                DrawMeshLineManager.Instance.EraseLines();
            }
        }
        return Task.CompletedTask;
    }

    private void Awake()
    {
        // Set first so other components reached during the wiring below can find this manager.
        Instance = this;
        commentsManager.PreparePanelInstance();
        selectModelVM = ApplicationManager.Instance.ModelSelectionMenu as SelectModelViewModel;
        progressPanelVM = ApplicationManager.Instance.ProgressIndicator;
        errorPanelVM = ApplicationManager.Instance.ErrorDisplay as ErrorPanelViewModel;
        saveSessionVM = InteractionMenuManager.Instance.SaveSessionVM;
        _audioSource = GetComponent<AudioSource>();
        // The ModelSelected subscription goes to the LoadModel overload that takes a CADFile and
        // an Experience.
        selectModelVM.ModelSelected += LoadModel;
        selectModelVM.ExitScene += ExitSession;
        selectModelVM.SetCloseAction(SelectModelViewClosed);
        ApplicationManager app = ApplicationManager.Instance;
        // what are our capabilities
        app.OperationMode = OperationMode.Collaborative;
        app.SetActions(null, ShowModelSelection, ResetScale, ModelSelect,
            ModelGazeEnter, ModelGazeExit, (direction) => modelVM.SetView(direction), ShowMetaData, ResetOrientation);
        app.SetProgressIndicator(progressPanelVM);
        // The network hide, show, show-all and selection callbacks act only on non-host clients,
        // which mirror the host. Names missing from _instances are ignored, and an empty selection
        // name removes the comment highlight.
        app.OnComponentHidden = (instanceName) =>
        {
            if (!BaseNetworkClientMain.Instance.LocalUserBehaviour.IsActiveHost)
            {
                if (_instances.ContainsKey(instanceName))
                {
                    _ = _hideShowManager.Hide(_instances[instanceName].gameObject, true, false);
                }
            }
        };
        app.OnComponentShown = (instanceName) =>
        {
            if (!BaseNetworkClientMain.Instance.LocalUserBehaviour.IsActiveHost)
            {
                if (_instances.ContainsKey(instanceName))
                {
                    _ = _hideShowManager.Show(_instances[instanceName].gameObject, true, false);
                }
            }
        };
        app.OnComponentAllShown = () =>
        {
            if (!BaseNetworkClientMain.Instance.LocalUserBehaviour.IsActiveHost)
            {
                _hideShowManager.ShowAll(addToUndo: false);
            }
        };
        app.OnComponentSelected = (instanceName) =>
        {
            if (!BaseNetworkClientMain.Instance.LocalUserBehaviour.IsActiveHost)
            {
                if (string.IsNullOrEmpty(instanceName))
                {
                    commentsManager.RemoveHighlight();
                }
                else
                {
                    commentsManager.SetHighlight(instanceName);
                }
            }
        };

        laserTooltipVM = app.PointerTooltip;
        app.OnShowMenu = ShowMultiUserHostMenu;
        app.OnStartAuthoringMode = StartAuthoring;
        // ExitSession is the default close action for errors; some paths replace it temporarily.
        errorPanelVM.SetCloseAction(ExitSession);
    }

    /// <summary>
    /// Undoes the subscriptions made in Awake, Start and SetHideShow, and returns the application
    /// to Configuration mode with no actions or interaction menu.
    /// </summary>
    private void OnDestroy()
    {
        selectModelVM.ModelSelected -= LoadModel;
        selectModelVM.ExitScene -= ExitSession;
        selectModelVM.SetCloseAction(null);

        ApplicationManager app = ApplicationManager.Instance;
        app.OperationMode = OperationMode.Configuration;
        app.SetProgressIndicator(null);
        app.SetActions(null, null, null, null, null, null, null, null, null);

        app.OnShowMenu = null;
        app.OnStartAuthoringMode = null;
        // Configuration
        app.OnShowComponent = null;
        app.OnShowAllComponents = null;

        app.OnComponentShown = null;
        app.OnComponentHidden = null;
        app.OnComponentAllShown = null;
        app.OnComponentSelected = null;



        if (_multiUserManagementPanel != null)
        {
            _multiUserManagementPanel.DestroyPanel();
        }

        BaseNetworkClientMain.Instance.OnPresenterStateChange -= PresenterStateChanged;
        BaseNetworkClientMain.Instance.ClearOnPresenterStateChangeEvents();

        _swapMaterialManager.ResetMaterialPanel(true);
        BaseProductStructurePanel.Instance.ClearPanel(true);

        app.MediaCaptureManager.ClearCurrentMediaCaptureManagers();

        // Same teardown as SetHideShow(false), needed when the scene ends with the gestures still
        // subscribed.
        if (_hasHideShowEvents)
        {
            _hasHideShowEvents = false;
            BaseGestureManager.Instance.HideButtonPressed -= HideComponent;
            BaseGestureManager.Instance.ShowButtonPressed -= app.ComponentShow;
            BaseGestureManager.Instance.ShowAllButtonPressed -= app.ComponentShowAll;
            app.OnShowComponent = null;
            app.OnShowAllComponents = null;
        }
        InteractionMenuManager.Instance.SetInteractionMenuMode(InteractionMenuMode.NoInteraction);
    }

    private void Start()
    {
        _gazeManager = BaseGazeManager.Instance;
        _swapMaterialManager = BaseSwapMaterialManager.Instance;
        // Paged listing needs no initial refresh, so it is marked complete at once for the waits
        // elsewhere.
        if (!PreferenceManager.Instance.UsePagedModelListing)
        {
            StartCoroutine(MonitorInitialModelRefresh());
        }
        else
        {
            _initialModelRefreshComplete = true;
        }

        if (BaseBootFilesManager.Instance.StartAsShareLink)
        {
            BaseBootFilesManager.Instance.OnShareLinkSuccessfullyOpened();
        }

        // Subscribed before MonitorStart runs, so the first presenter notification can clear
        // _firstPresenterChange.
        BaseNetworkClientMain.Instance.OnPresenterStateChange += PresenterStateChanged;
        if (_multiUserManagementPanel != null)
        {
            _multiUserManagementPanel.Initialise();
        }

        Camera.main.clearFlags = CameraClearFlags.Skybox;
        StartCoroutine(MonitorStart());
    }

    /// <summary>
    /// Shows connection progress for up to 60 seconds; for example, 15 seconds elapsed gives 0.25.
    /// An empty progress message means another display closed the bar, so it is shown again, while
    /// a different message is left alone. A connection still pending, or an error, shows an error;
    /// otherwise the coroutine waits up to 10 seconds for the first presenter notification, and
    /// only success clears _isInitialising.
    /// </summary>
    private IEnumerator MonitorStart()
    {
        if (BaseNetworkClientMain.Instance.IsConnecting)
        {
            // attempt to connect
            string progressMessage = "Connecting to server...";
            progressPanelVM.ShowProgress(progressMessage, null, true);
            float startTime = Time.time;
            float elapsedTime = 0;
            try
            {
                while (BaseNetworkClientMain.Instance.IsConnecting && elapsedTime < 60)
                {
                    elapsedTime = Time.time - startTime;
                    if (elapsedTime > 60) elapsedTime = 60;

                    // Reset when another progress bar overrode this one
                    if (progressPanelVM.Message == string.Empty)
                    {
                        progressPanelVM.ShowProgress(progressMessage, null, true);
                        progressPanelVM.SetProgress(elapsedTime / 60, true);
                    }
                    else if (progressPanelVM.Message == progressMessage)
                    {
                        progressPanelVM.SetProgress(elapsedTime / 60, true);

                    }

                    yield return null;
                }
            }
            finally
            {
                progressPanelVM.SetProgress(1, true);
            }
        }

        // Covers both the 60-second timeout, when the client is still connecting, and a connection
        // that ended in error; saving is then blocked and initialisation never completes.
        if (BaseNetworkClientMain.Instance.IsConnecting || BaseNetworkClientMain.Instance.IsError)
        {
            errorPanelVM.ShowError("Connecting to server", $"A connection to the server could not be made.\n[{BaseNetworkClientMain.Instance.Error}]\nPlease check that all required network settings are in place and try again.", true);
            _canSaveSession = false;
            yield break;
        }
        else if (_firstPresenterChange)
        {
            // Deadline measured in Time.time seconds; the wait ends early as soon as
            // PresenterStateChanged clears the flag.
            float timeout = Time.time + 10;
            yield return new WaitWhile(() => _firstPresenterChange && Time.time < timeout);
            if (_firstPresenterChange)
            {
                errorPanelVM.ShowError("Communication problem", $"A problem was detected while communicating with the server.\n[{BaseNetworkClientMain.Instance.Error}]\nPlease check that all required network settings and software version requirements are met.", true);
                _canSaveSession = false;
                yield break;
            }
        }


        // all will have to wait for this until first presenter change is called or times out
        _isInitialising = false;
    }

    /// <summary>
    /// Model id and experience name read from the comments file; ObtainCommentedModelAsync returns
    /// null instead of an instance when no model is named.
    /// </summary>
    private sealed class SessionFileData
    {
        public Guid modelId;
        public string experienceName;
    }
}
