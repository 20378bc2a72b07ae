/*
 * Runs a single-user model viewer. Start hooks the component to the model selection menu and error
 * display, shows the menu and watches the world scene load. A chosen model reaches LoadModel,
 * which clears the previous model's state, records the chosen experience in ExperienceData and
 * picks a view type. The MonitorModelLoad coroutine then checks the licence, loads the model
 * through BaseLoadManager on a background task and sets up that view, loading an additive scene
 * through StartExperience where needed. The _view field is shared state read by the menu callbacks
 * set in Awake and by both coroutines, and OnDestroy undoes the registrations made in Awake, Start
 * and SetHideShow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Tallafen.Guides;
using TS_PMI;
using Theorem.Minimap;
using UnityEngine;
using UnityEngine.SceneManagement;
// ReSharper disable once RedundantUsingDirective
using XR.Animation;
using XR.Assembly;
using XR.CADLoad;
using XR.CADModel;
using XR.External;
using XR.General;
using XR.Measurement;
using XR.MetaData;
using XR.ProductionLayout;
using XR.ProductStructure;
using XR.RoomTransition;
using XR.SwapMaterial;
using XR.UndoRedo;
using XR.Utility;
using XR.Visibility;

/// <summary>
/// Awake and Start dereference ApplicationManager.Instance and other manager singletons without
/// null checks, so those managers must already exist when this component wakes.
/// </summary>
public class VRStart : MonoBehaviour
{
    /// <summary>
    /// Only the first VRStart to wake sets this, and its OnDestroy clears it again so the next
    /// scene instance can claim it.
    /// </summary>
    public static VRStart Instance { get; private set; }

    /// <summary>
    /// Closed on every model load and on every return to model selection; ShowMetaData opens it
    /// with a deferred request for the item's data.
    /// </summary>
    [SerializeField, Tooltip("The View Model for the Meta-data panel.")]
    private MetaDataManager dataPanelManager;

    public WorldSceneViewModel WorldSceneVM => worldSceneVM;

    /// <summary>
    /// Parent of the loaded assembly root. Each load and each return to model selection empties it
    /// with RemoveContents, and its localRotation is reset to identity before the model is attached
    /// and set to the assembly's axis rotation afterwards.
    /// </summary>
    [SerializeField] private Transform modelContainer;

    [SerializeField, Tooltip("The CAD Model View Model.")]
    private CADModelViewModel modelVM;
    /// <summary>
    /// Optional: it is only used in Visualization when transition mode is on, and a null value
    /// simply skips the transition setup.
    /// </summary>
    [SerializeField] private TransitionManager transitionManager;

    [SerializeField] private WorldSceneViewModel worldSceneVM;

    [SerializeField] private HideShowManager _hideShowManager;

    /// <summary>
    /// Taken from ApplicationManager.PointerTooltip in Awake; the gaze enter and exit handlers and
    /// the hide paths all use it.
    /// </summary>
    private TooltipViewModel laserTooltipVM;

    private IErrorDisplay _errorDisplay;

    /// <summary>
    /// Root objects of the last additive experience scene, each given a KeepLoadedBehaviour with
    /// removeOnReload false; ShowModelSelection destroys them.
    /// </summary>
    private GameObject[] _experienceRoot;

    private GazeManagerDesktop _gazeManager;

    /// <summary>
    /// _hasHideShowEvents stops the gesture handlers being added twice or removed when never added.
    /// _isLoadingGuide is set by a Guide selection, skips the licence check and is cleared once the
    /// guide has been handed to GuidesManager.
    /// </summary>
    private bool _hasHideShowEvents, _isLoadingGuide;

    /// <summary>
    /// Name of the additive scene that StartExperience loaded, or null when none is loaded.
    /// </summary>
    private string _loadedExperienceScene;

    /// <summary>
    /// Guide file saved before ExperienceData.Experience is replaced by the file's Layout
    /// experience, and later passed to GuidesManager.LoadGuide.
    /// </summary>
    private string _guideFile;

    private IModelSelection _selectModelVM;

    /// <summary>
    /// Set only on the panoramic path, so that StartExperience can build the panorama package path
    /// from its name.
    /// </summary>
    private CADFile _file;

    /// <summary>
    /// LoadModel picks Visualization, Snapshots, Layout or PanoramicImages from the experience.
    /// Failures set ErrorView, and showing the menu or closing the error dialog sets SelectModel.
    /// </summary>
    private enum ViewType
    {
        GetModels,
        SelectModel,
        LoadModel,
        ErrorView,
        Visualization,
        Snapshots,
        Layout,
        PanoramicImages
    }

    /// <summary>
    /// Matches Start, which shows model selection right away.
    /// </summary>
    private ViewType _view = ViewType.SelectModel;
    private SwapMaterialManager _swapMaterialManager;

    public bool IsLoadingGuide => _isLoadingGuide;

    /// <summary>
    /// Called after each successful load, with false for Layout and true for every other view. The
    /// flag makes repeated calls with the same value do nothing. Hide presses go to HideComponent,
    /// while Show and ShowAll go to ApplicationManager, which calls back into _hideShowManager
    /// through the two callbacks set here.
    /// </summary>
    public void SetHideShow(bool isAvailable)
    {
        if (isAvailable)
        {
            if (_hasHideShowEvents)
                return;
            _hasHideShowEvents = true;
            BaseGestureManager.Instance.HideButtonPressed += HideComponent;
            BaseGestureManager.Instance.ShowButtonPressed += ApplicationManager.Instance.ComponentShow;
            BaseGestureManager.Instance.ShowAllButtonPressed += ApplicationManager.Instance.ComponentShowAll;
            // These callbacks are assigned, not added, so any earlier handler is replaced, and
            // removal sets them to null.
            ApplicationManager.Instance.OnShowComponent = () => { _hideShowManager.Show(); };
            ApplicationManager.Instance.OnShowAllComponents = () => { _hideShowManager.ShowAll(); };
        }
        else
        {
            if (!_hasHideShowEvents)
                return;
            _hasHideShowEvents = false;
            BaseGestureManager.Instance.HideButtonPressed -= HideComponent;
            BaseGestureManager.Instance.ShowButtonPressed -= ApplicationManager.Instance.ComponentShow;
            BaseGestureManager.Instance.ShowAllButtonPressed -= ApplicationManager.Instance.ComponentShowAll;
            ApplicationManager.Instance.OnShowComponent = null;
            ApplicationManager.Instance.OnShowAllComponents = null;
        }
    }

    /// <summary>
    /// Clears the current file and fades the canvas, then waits 0.2 s before unloading. It handles
    /// the menu's ExitScene event and also serves as the close action for the world scene error.
    /// </summary>
    private void ExitViewer()
    {
        ApplicationManager.Instance.SetCurrentBaseCADFile(null);
        BaseGazeManager.Instance.SetFadeCanvasState(true);
        Invoke(nameof(LoadHomeScene), 0.2f);
    }

    /// <summary>
    /// Acts only when the gaze is on a hologram whose focused object's name starts with MESH_. It
    /// hides that object's parent rather than the mesh itself, then hides the tooltip.
    /// </summary>
    private void HideComponent()
    {
        if (_gazeManager.IsOnHologram && _gazeManager.FocusedObject.name.StartsWith("MESH_"))
        {
            _hideShowManager.Hide(_gazeManager.FocusedObject.transform.parent.gameObject);
            ModelGazeExit();
        }
    }

    private void InitialPositioning() { modelVM.gameObject.SetActive(true); }

    private void Isolate()
    {
        if (_gazeManager.IsOnHologram)
        {
            if (_gazeManager.FocusedObject.transform == null)
                return;
        }
    }

    /// <summary>
    /// GetComponentInParent also searches this object, so a KeepLoadedBehaviour must sit here or on
    /// an ancestor, or Unload is called on null.
    /// </summary>
    private void LoadHomeScene()
    {
        GetComponentInParent<KeepLoadedBehaviour>().Unload();
        ApplicationManager.Instance.Home();
    }

    // ReSharper disable once ParameterHidesMember
    private void LoadModel(CADFile file, Experience experience, bool enableGrab = true,
        Action<Transform> onCompleteAction = null)
    {
        // NB: clear all rulers to ensure sure that none are left over from the previous model being removed.
        BaseMeasurementBehaviour.Instance.ForceClearAllRulers();

        // Handles the menu's ModelSelected event. The current file is recorded before any clearing
        // starts.
        ApplicationManager.Instance.SetCurrentBaseCADFile(file);
        // A load still running from an earlier selection is cancelled before its managers are
        // cleared below.
        if (!BaseLoadManager.Instance.IsComplete)
        {
            BaseLoadManager.Instance.CancelLoad();
        }

        // Stays LoadModel while clearing; if anything below throws, the catch switches the view to
        // ErrorView.
        _view = ViewType.LoadModel;
        try
        {
            // Only the previous experience scene is unloaded here; its root objects are not
            // destroyed as they are in ShowModelSelection.
            if (!string.IsNullOrEmpty(_loadedExperienceScene))
            {
                SceneManager.UnloadSceneAsync(_loadedExperienceScene);
                _loadedExperienceScene = null;
            }

            dataPanelManager.Close();
            modelVM.Clear();
            AssemblyDictionary.Instance.Clear();
            AssemblyManager.Instance.Clear();
            BaseLoadManager.Instance.Clear();
            UndoManager.Instance.Clear();
            _hideShowManager.Reset();
            modelVM.ResetTransform();
            BaseAnimationManager.Instance.ClearAnimationPanels();
            BasePMIManager.Instance.ClearPMIPanels();
            modelContainer.RemoveContents();
            // Default view when no experience changes it below.
            _view = ViewType.Visualization;
            _isLoadingGuide = false;
            if (experience != null)
            {
                // ExperienceData is static, so these values outlive this component and are read
                // after the load.
                ExperienceData.ModelId = file.Id;
                ExperienceData.Experience = new Experience(experience);
                ExperienceData.HonourHeightOffset = InteractionMenuManager.Instance.SelectModelViewModel.UseLayoutHeightOffset;
                // A guide is shown on top of a layout. The guide's file is kept, then the first
                // Layout experience of the same file replaces it, with File set to its Name. For
                // example, Experiences [Guide, Layout "Hall"] give a Layout experience with File
                // "Hall" and the Layout view. With no Layout entry the Guide type reaches the
                // switch's default branch and the view stays Visualization.
                if (ExperienceData.Experience.ExperienceType == EExperienceType.Guide)
                {
                    _guideFile = ExperienceData.Experience.File;
                    _isLoadingGuide = true;
                    for (int i = 0; i < file.Experiences.Length; i++)
                    {
                        if (file.Experiences[i].ExperienceType == EExperienceType.Layout)
                        {
                            ExperienceData.Experience = new Experience(file.Experiences[i]);
                            ExperienceData.Experience.File = ExperienceData.Experience.Name;
                            break;
                        }
                    }
                }

                // For example, a Snapshots experience gives the Snapshots view, while an unlisted
                // type such as Animation only logs a warning and keeps Visualization.
                switch (ExperienceData.Experience.ExperienceType)
                {
                    case EExperienceType.Snapshots:
                        _view = ViewType.Snapshots;
                        break;

                    case EExperienceType.Layout:
                        _view = ViewType.Layout;
                        break;

                    case EExperienceType.PanoramicImages:
                        _view = ViewType.PanoramicImages;
                        break;

                    default:
                        Debug.LogWarning(string.Format("Unrecognised experience: {0}", ExperienceData.Experience.ExperienceType));
                        break;
                }
            }
            else
            {
                // With no chosen experience the file's list is scanned, and the last ShrinkWrap or
                // PanoramicImages entry wins. For [PanoramicImages, ShrinkWrap] the view becomes
                // PanoramicImages but ExperienceData.Experience ends as the ShrinkWrap one.
                ExperienceData.ModelId = file.Id;
                ExperienceData.Experience = null;
                if (file.Experiences != null)
                {
                    foreach (Experience e in file.Experiences)
                    {
                        if (e.ExperienceType == EExperienceType.ShrinkWrap)
                        {
                            ExperienceData.Experience = new Experience(e);
                        }
                        else if (e.ExperienceType == EExperienceType.PanoramicImages)
                        {
                            _view = ViewType.PanoramicImages;
                            ExperienceData.Experience = new Experience(e);
                        }
                    }
                }
            }

            // Loading continues in the coroutine, which reports its own failures through
            // _errorDisplay.
            StartCoroutine(MonitorModelLoad(file));
        }
        catch (Exception ex)
        {
            // The progress indicator is forced to its end so it does not stay on screen while the
            // error is shown.
            ApplicationManager.Instance.ProgressIndicator.SetProgress(1.0f, true);
            _errorDisplay.ShowError(file.Name, "Failed to download file:\n" + ex.Message);
            _view = ViewType.ErrorView;
        }
    }

    /// <summary>
    /// Mesh node view models get their own tooltip; any other handler is shown by its name.
    /// </summary>
    private void ModelGazeEnter(IGazeEnterExitHandler gazeHandler)
    {
        if (gazeHandler is MeshNodeViewModel mnvm)
        {
            laserTooltipVM.ShowTooltipForMNVM(mnvm);   
        }
        else
        {
            laserTooltipVM.ShowTooltip(gazeHandler.GetName());   
        }
    }

    private void ModelGazeExit() { laserTooltipVM.HideTooltip(); }

    /// <summary>
    /// Modes are checked in order: select-to-hide, then material swap, then info mode. Metadata is
    /// shown only in info mode, keyed by the selected transform's name.
    /// </summary>
    private void ModelSelect(Transform item)
    {
        if (ApplicationManager.Instance.IsSelectToHide)
        {
            _hideShowManager.Hide(item.gameObject);
            ModelGazeExit();
            return;
        }

        if (ApplicationManager.Instance.IsSwapMaterialMode)
        {
            _swapMaterialManager.SelectComponent(item);
            return;
        }

        if (!ApplicationManager.Instance.IsShowInfoMode)
            return;

        string subId = item.name;
        // Inside a layout, the ID is taken from the nearest SceneryAssembly's CAD file, then from
        // the nearest ComponentInstance's model, then from a non-empty assembly ID, and finally
        // from the current base CAD file. Outside a layout only the last two steps apply.
        if (LayoutBehaviour.Instance != null)
        {
            SceneryAssembly assembly = item.GetComponentInParent<SceneryAssembly>();
            if (assembly != null)
            {
                ShowMetaData(true, assembly.CadFile.Id, subId);
                return;
            }

            ComponentInstance component = item.GetComponentInParent<ComponentInstance>();
            if (component != null)
            {
                ShowMetaData(true, component.ModelId, subId);
                return;
            }

            if (AssemblyManager.Instance.Id != Guid.Empty)
            {
                ShowMetaData(true, AssemblyManager.Instance.Id, subId);
            }
            else
            {
                ShowMetaData(true, ApplicationManager.Instance.CurrentBaseCADFile.Id, subId);
            }
        }
        else if (AssemblyManager.Instance != null && AssemblyManager.Instance.Id != Guid.Empty)
        {
            ShowMetaData(true, AssemblyManager.Instance.Id, subId);
        }
        else
        {
            ShowMetaData(true, ApplicationManager.Instance.CurrentBaseCADFile.Id, subId);
        }
    }

    /// <summary>
    /// The licence is checked for Layout, Snapshots and Visualization unless a guide is loading.
    /// Panoramic images skip the model load, while other views wait for BaseLoadManager and then
    /// set up their view. Every failure shows an error, sets ErrorView and re-enables the selection
    /// menu.
    /// </summary>
    private IEnumerator MonitorModelLoad(CADFile file)
    {
        if (_view == ViewType.Layout || _view == ViewType.Snapshots || _view == ViewType.Visualization)
        {
            // For example, Snapshots needs the ProductBuild feature and Layout needs
            // ProductionLayout.
            EFeatureType featureType;
            switch (_view)
            {
                case ViewType.Snapshots:
                    featureType = EFeatureType.ProductBuild;
                    break;
                case ViewType.Layout:
                    featureType = EFeatureType.ProductionLayout;
                    break;
                case ViewType.Visualization:
                    featureType = EFeatureType.Visualization;
                    break;
                default: 
                    featureType = EFeatureType.ProductBuild;
                    break;
            }
            var hasFee = false;
            // Guide loads skip the licence check.
            if (_isLoadingGuide)
            {
                hasFee = true;
            }
            if(!hasFee)
            {
                InteractionMenuManager.Instance.ProgressIndicatorInterface.ShowProgress("Checking for License...");
                InteractionMenuManager.Instance.ProgressIndicatorInterface.SetProgress(0.0f);
                // The check runs as a nested coroutine, so IsValid is read only after it finishes.
                // The error is cleared after being shown, so the next check starts without it.
                yield return StartCoroutine(BaseLicensingManager.Instance.CheckFeatureLicense(featureType));
                if (!BaseLicensingManager.Instance.IsValid)
                {
                    _errorDisplay.ShowError("Experience License Check", BaseLicensingManager.Instance.Error);
                    BaseLicensingManager.Instance.ClearError();
                    _view = ViewType.ErrorView;
                    _selectModelVM.EnableMenu();
                    InteractionMenuManager.Instance.ProgressIndicatorInterface.SetProgress(1.0f, true);
                    yield break;
                }
            }
        }

        // Panoramas need no model from BaseLoadManager; the file is stored for StartExperience to
        // use.
        if (_view == ViewType.PanoramicImages)
        {
            _file = file;
            yield return StartCoroutine(StartExperience("ExperiencePanorama", false, true));
            yield break;
        }

        // Starts with an empty error so that, if the task fails before assigning a result, the
        // message below falls back to "Loading failed".
        LoadManagerResult loadResult = new LoadManagerResult(string.Empty);
        // ManageAsync is started on the thread pool, and the lambda writes its result into the
        // captured loadResult. The coroutine checks task.IsCompleted once per frame.
        Task task = Task.Run(async () =>
        {
            return loadResult = await BaseLoadManager.Instance.ManageAsync(file);
        });

        yield return new WaitUntil(() => task.IsCompleted);
        ApplicationManager.Instance.ProgressIndicator.SetProgress(1.0f, true);

        if (task.IsCompletedSuccessfully)
        {
            // While the result's error still reads "loading", waits at most one second of
            // Time.time, then continues either way. For example, a task that ends at t = 10.0
            // stops waiting by t = 11.0.
            float timer = Time.time + 1.0f;
            while (loadResult.Error == "loading")
            {
                if (Time.time >= timer) break;
                yield return null;
            }
        }
        else
        {
            Debug.LogError($"[LOAD] task failed! cancelled={task.IsCanceled}, faulted={task.IsFaulted}, ex={task.Exception}");
        }

        bool shouldContinue = false;
        // The load counts only if the task ran to completion and its result reports no error.
        if (task.IsCompletedSuccessfully && !loadResult.IsError)
        {
            shouldContinue = true;
        }
        else
        {
            _errorDisplay.ShowError("Model Load",
                string.IsNullOrEmpty(loadResult.Error) ? "Loading failed" : loadResult.Error);
            _view = ViewType.ErrorView;
            _selectModelVM.EnableMenu();
        }

        if (shouldContinue)
        {
            // SelectedModelLoaded is called only for files without a BaseModelCADFile.
            if(file.BaseModelCADFile==null)
            {
                _selectModelVM.SelectedModelLoaded(file);
            }

            #region Experiences setup

            // Layout fixes the model origin and turns off the hide and show gestures; every other
            // view has a free origin and the gestures on. StartExperience later reads
            // IsFixedOrigin to choose between the centring offset and zero.
            ApplicationManager.Instance.SetFixedModelOrigin(_view == ViewType.Layout);
            SetHideShow(_view != ViewType.Layout);
            ApplicationManager.Instance.ModelLoaded(file.Diameter);
            BaseLoadManager.Instance.SetModelLayers(AssemblyManager.Instance.Root.transform);

            Debug.Log("Starting experience: " + _view);
            switch (_view)
            {
                case ViewType.Visualization:
                    modelVM.ShowModel();
                    // The container is reset to identity and the root attached keeping its local
                    // transform. The axis rotation is then set on the container, so it turns the
                    // whole model.
                    modelContainer.localRotation = Quaternion.identity;
                    AssemblyManager.Instance.Root.transform.SetParent(modelContainer, false);
                    modelContainer.localRotation = AssemblyManager.Instance.AxisRotation;
                    _swapMaterialManager.ResetMaterialPanel();
                    // Undo-all runs ResetToInitialState, which restores this visualisation mode.
                    UndoManager.Instance.UndoAllAction = ResetToInitialState;
                    // Every component found under the assembly is passed to the hide/show manager
                    // as its starting set.
                    Dictionary<string, MeshNodeViewModel> assemblies = new Dictionary<string, MeshNodeViewModel>();
                    AssemblyManager.Instance.GetAllComponents(assemblies);
                    _hideShowManager.SetInitialInstances(assemblies);
                    // forcing no animations during visualization 
                    ApplicationManager.Instance.SetAnimationAvailable(false);
                    ApplicationManager.Instance.SetShrinkwrapAvailable(false);
                    ApplicationManager.Instance.SetProductStructureViewAvailable(true);
                    MinimapManager.Instance.SetMinimapAvailability(false);
                    _swapMaterialManager.AddModelReferences(AssemblyManager.Instance.RootNode.transform, file.Id);
                    // Runs only when a transition manager is assigned and transition mode is on;
                    // the coroutine then waits for the end of the frame.
                    if (transitionManager != null && ApplicationManager.Instance.IsTransitionMode)
                    {
                        BaseTransitionInterfaceManager.Instance.ResetInnerOuterLimits();
                        transitionManager.Initialise(AssemblyManager.Instance.RootNode.RendererBounds, AssemblyManager.Instance.Root);
                        yield return new WaitForEndOfFrame();
                    }

                    #region Experience management

                    // Reached only when LoadModel found no ShrinkWrap or PanoramicImages entry.
                    // Animation, material configuration and PMI experiences are grouped and each
                    // group goes to its manager. Animation and PMI are marked unavailable when
                    // none exist, but a file with no experiences skips all of these calls.
                    if (ExperienceData.Experience == null)
                    {
                        if (file.Experiences != null && file.Experiences.Length > 0)
                        {
                            bool hasAnimation = false;
                            List<Experience> animationExperiences = new List<Experience>();

                            bool hasMatConfigs = false;
                            List<Experience> materialConfigExperiences = new List<Experience>();

                            bool hasPMI = false;
                            List<Experience> pmiExperiences = new List<Experience>();

                            foreach (Experience e in file.Experiences)
                            {
                                switch (e.ExperienceType)
                                {
                                    // other experience types may appear here in the future.   
                                    case EExperienceType.Animation:
                                        hasAnimation = true;
                                        animationExperiences.Add(e);
                                        break;
                                    case EExperienceType.MaterialConfiguration:
                                        hasMatConfigs = true;
                                        materialConfigExperiences.Add(e);
                                        break;
                                    case EExperienceType.PMI:
                                        hasPMI = true;
                                        pmiExperiences.Add(e);
                                        break;
                                }
                            }

                            if (hasAnimation)
                            {
                                int modelId = -1;
                                BaseAnimationManager.Instance.ManageNewAnimationExperience(modelId,AssemblyManager.Instance.Root.transform,
                                    file, animationExperiences);
                            }
                            else
                            {
                                ApplicationManager.Instance.SetAnimationAvailable(false);
                            }

                            if (hasMatConfigs)
                            {
                                BaseSwapMaterialManager.Instance.ManageMaterialConfigurationExperiences(
                                    file.Id, materialConfigExperiences);
                            }

                            if (hasPMI)
                            {
                                BasePMIManager.Instance.ManageNewPMIExperience(-1,AssemblyManager.Instance.Root.transform, file,
                                    pmiExperiences);
                            }
                            else
                            {
                                ApplicationManager.Instance.SetPMIAvailable(false);
                            }
                        }
                    }

                    // Shrinkwrap is recognised by the names "Shrinkwrap" or "ShrinkWrap", not by
                    // type. Its scene loads in visualisation mode, so StartExperience leaves the
                    // model where it was already placed, and it is marked available only after
                    // that scene has loaded.
                    if (ExperienceData.Experience != null)
                    {
                        if (ExperienceData.Experience.Name == "Shrinkwrap" ||
                            ExperienceData.Experience.Name == "ShrinkWrap")
                        {
                            yield return StartCoroutine(
                                StartExperience("ExperienceShrinkwrap",
                                    true)); // shrinkwrap implicitly implies simple visualisation
                            ApplicationManager.Instance.SetShrinkwrapAvailable(true);
                        }
                        else
                        {
                            ApplicationManager.Instance.SetShrinkwrapAvailable(false);
                        }
                    }
                    else
                    {
                        ApplicationManager.Instance.SetShrinkwrapAvailable(false);
                    }

                    #endregion

                    // The visualisation menu mode is set only after all experience setup has
                    // finished.
                    InteractionMenuManager.Instance
                        .SetInteractionMenuMode(InteractionMenuMode.SingleUserVisualisation);

                    break;

                // In this mode StartExperience attaches the model to the container itself before
                // the scene loads.
                case ViewType.Snapshots:
                    yield return StartCoroutine(StartExperience("ExperienceSnapshots"));
                    break;

                case ViewType.Layout:
                    yield return StartCoroutine(StartExperience("ExperienceLayout"));
                    // For a guide, the coroutine waits for the layout to finish loading, adds the
                    // guides scene, waits for GuidesManager to appear and then loads the saved
                    // guide file. The guides scene is not recorded in _loadedExperienceScene.
                    if (_isLoadingGuide)
                    {
                        yield return new WaitUntil(() => ProductionLayoutManager.Instance.HasLayoutLoaded);
                        SceneManager.LoadSceneAsync("ExperienceGuides", LoadSceneMode.Additive);
                        yield return new WaitUntil(() => GuidesManager.Instance != null);
                        GuidesManager.Instance.LoadGuide(_guideFile);
                        _isLoadingGuide = false;
                    }

                    Dictionary<string, MeshNodeViewModel> components = new Dictionary<string, MeshNodeViewModel>();
                    AssemblyManager.Instance.GetAllComponents(components);
                    _hideShowManager.SetInitialInstances(components);
                    _swapMaterialManager.ResetMaterialPanel();
                    _swapMaterialManager.AddModelReferences(AssemblyManager.Instance.RootNode.transform, file.Id);
                    // Layout passes on only material configuration experiences.
                    if (file.Experiences != null && file.Experiences.Length > 0)
                    {
                        List<Experience> materialConfigExperiences = new List<Experience>();
                        bool hasMatConfigs = false;
                        foreach (Experience e in file.Experiences)
                        {
                            if (e.ExperienceType != EExperienceType.MaterialConfiguration)
                                continue;
                            hasMatConfigs = true;
                            materialConfigExperiences.Add(e);
                        }

                        if (hasMatConfigs)
                        {
                            BaseSwapMaterialManager.Instance.ManageMaterialConfigurationExperiences(
                                file.Id, materialConfigExperiences);
                        }
                    }

                    break;

                case ViewType.PanoramicImages:
                    yield return StartCoroutine(StartExperience("ExperiencePanorama", false, true));
                    break;

                // Any other view value shows an unsupported-experience error and re-enables the
                // menu.
                default:
                    _errorDisplay.ShowError("Model Load", "The selected experience is not supported");
                    _view = ViewType.ErrorView;
                    _selectModelVM.EnableMenu();
                    break;
            }

            // The minimap render is updated after every branch of the switch, the error branch
            // included.
            MinimapManager.Instance.UpdateMapRender();

            #endregion
        }
    }

    /// <summary>
    /// Skips one frame before polling, then waits until the world scene stops loading. On failure,
    /// closing the error leaves the viewer.
    /// </summary>
    private IEnumerator MonitorStart()
    {
        yield return null;
        yield return new WaitWhile(() => worldSceneVM.IsLoadingScene);
        if (worldSceneVM.IsError)
        {
            // This is set after the close action registered in Start, so for this error closing
            // the dialog exits the viewer instead of returning to model selection.
            _errorDisplay.SetCloseAction(ExitViewer);
            _errorDisplay.ShowError("World Scene", "A valid scene could not be loaded.");
        }
    }

    private void ResetScale() { modelVM.ResetScale(); }

    private void SetViewDirection(ViewDirection direction) { modelVM.SetView(direction); }

    /// <summary>
    /// The data request is passed as a lambda for the panel to run; false only closes the panel.
    /// </summary>
    private void ShowMetaData(bool isShowing, Guid id, string instance)
    {
        if (isShowing)
        {
            dataPanelManager.ShowData(instance,() => Managers.Get<FileCacheManager>().RequestItemDataAsync(id, instance));
        }
        else
        {
            dataPanelManager.Close();
        }
    }

    /// <summary>
    /// Runs at Start, from ApplicationManager and from the model view's actions. It tears down the
    /// experience scene and model state, then reopens the selection menu.
    /// </summary>
    private void ShowModelSelection()
    {
        BaseAnimationManager.Instance.ClearAnimationPanels();
        BasePMIManager.Instance.ClearPMIPanels();
        MinimapManager.Instance.SetMinimapAvailability(false);
        if (!string.IsNullOrEmpty(_loadedExperienceScene))
        {
            // Leaving a panorama restores the world scene to the last one loaded.
            if (_loadedExperienceScene.Equals("ExperiencePanorama"))
            {
                Instance.WorldSceneVM.SetCurrentWorldScene(WorldSceneManager.Instance
                    .GetLastLoadedWorldScene());
            }

            // The scene is unloaded only while it is valid and loaded, and its recorded root
            // objects are destroyed whether or not that unload happened.
            Scene experienceScene = SceneManager.GetSceneByName(_loadedExperienceScene);
            if (experienceScene.IsValid() && experienceScene.isLoaded)
            {
                SceneManager.UnloadSceneAsync(_loadedExperienceScene);
            }

            if (_experienceRoot != null)
                for (int i = 0; i < _experienceRoot.Length; i++)
                {
                    if (_experienceRoot[i] != null)
                        Destroy(_experienceRoot[i]);
                }

            _loadedExperienceScene = null;
        }

        modelContainer.RemoveContents();
        modelVM.ResetTransform();
        AssemblyManager.Instance.Clear();
        AssemblyDictionary.Instance.Clear();
        UndoManager.Instance.Clear();
        dataPanelManager.Close();
        modelVM.Clear();
        ApplicationManager.Instance.SetCurrentBaseCADFile(null);
        _selectModelVM.Show();
        _view = ViewType.SelectModel;
    }

    /// <summary>
    /// Three modes. Panoramic sets the panoramic menu, leaves the model alone and starts the
    /// panorama download after the scene loads. Visualisation only loads the scene around the model
    /// already placed. The default mode attaches the assembly's child to the container before
    /// loading.
    /// </summary>
    private IEnumerator StartExperience(string experienceScene, bool isVisualisation = false, bool isPanoramic = false)
    {
        modelContainer.localRotation = Quaternion.identity;
        if (isPanoramic)
        {
            ApplicationManager.Instance.IsInPanoramic = true;
            InteractionMenuManager.Instance.SetInteractionMenuMode(InteractionMenuMode.PanoramicImages);
        }

        if (!isVisualisation && !isPanoramic)
        {
            modelVM.ShowModel();
            Transform child = AssemblyManager.Instance.GetChildren;
            MeshNodeViewModel mnvm = child.GetComponent<MeshNodeViewModel>();
            mnvm.SetParent(modelContainer);
            // Without a fixed origin the child is moved by -CentreR scaled by its x scale, which
            // puts CentreR at the container's origin when the scale is uniform and there is no
            // local rotation. For example, CentreR (2, 0, 4) at scale 0.5 gives a position of (-1,
            // 0, -2).
            if (!ApplicationManager.Instance.IsFixedOrigin)
            {
                //applying offset...
                child.localPosition = -mnvm.CentreR * child.localScale.x;
            }
            else
            {
                child.localPosition = Vector3.zero;
            }

            modelContainer.localRotation = AssemblyManager.Instance.AxisRotation;

            // Layout gets the production layout menu; Snapshots gets single-user inspection.
            InteractionMenuManager.Instance.SetInteractionMenuMode(_view == ViewType.Layout
                ? InteractionMenuMode.ProductionLayout
                : InteractionMenuMode.SingleUserInspection);
        }

        ApplicationManager.Instance.ModelRoot = modelContainer;

        // The scene is polled once per frame until it has loaded; its name is recorded and one
        // more frame passes before its root objects are read.
        AsyncOperation op = SceneManager.LoadSceneAsync(experienceScene, LoadSceneMode.Additive);
        while (!op.isDone)
            yield return null;

        _loadedExperienceScene = experienceScene;
        yield return null;
        _experienceRoot = SceneManager.GetSceneByName(experienceScene).GetRootGameObjects();
        foreach (GameObject root in _experienceRoot)
            root.AddComponent<KeepLoadedBehaviour>().removeOnReload = false;

        if (isPanoramic)
        {
            // The package path is the file cache path joined with the panorama file's name, so
            // _file must have been set before this runs.
            string path = Path.Combine(Managers.Get<FileCacheManager>().CachePath, _file.Name);
            var service = PanoramicDownloadManager.Instance;
            service.PackagePath = path;
            service.PanoramaPackageFileContainer = _file;
            service.ForceStart();
        }
    }

    /// <summary>
    /// Recreates the web client from the custom URL, or from the default when none is set. It runs
    /// when settings change and through the actions registered in Awake.
    /// </summary>
    private void UpdateOperationMode()
    {
        Debug.LogError("In UpdateOperationMode, calling GetModels with forceRefresh = false");
        string url = ApplicationManager.Instance.CustomUrl;
        if (string.IsNullOrEmpty(url))
            url = "https://vendor.example";
        WebClientManager.Create(url);
    }

    private void ResetOrientation()
    {
        modelVM.ResetOrientation();
    }

    /// <summary>
    /// Used as the undo-all action. All the work is synchronous, so it returns an already completed
    /// task, and the model is placed at the given local position.
    /// </summary>
    private Task ResetToInitialState(Vector3 position)
    {
        InteractionMenuManager.Instance.SetInteractionMenuMode(InteractionMenuMode.SingleUserVisualisation);
        modelVM.ResetModel();
        modelVM.transform.localPosition = position;
        BaseMeasurementBehaviour.Instance.RemoveAllMeasurements();
        BaseSwapMaterialManager.Instance.ResetAllMaterials(false);
        ActiveOutlineEffects.RemoveAll();
        BaseProductStructurePanel.Instance.ResetOutlineColours();
        BaseHideShowManager.Instance.ShowAll(false);
        
        return Task.CompletedTask;
    }

    /// <summary>
    /// Only the first instance claims Instance, but every instance registers its callbacks. The
    /// hide, show and isolate callbacks check _view when invoked: hiding and isolating act only in
    /// Visualization, and showing differs between Visualization and Snapshots.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        var applicationManager = ApplicationManager.Instance;
        _swapMaterialManager = BaseSwapMaterialManager.Instance;

        applicationManager.OperationMode = OperationMode.SingleUser;
        applicationManager.SetActions(UpdateOperationMode, ShowModelSelection, ResetScale, ModelSelect, ModelGazeEnter,
            ModelGazeExit, SetViewDirection, ShowMetaData, ResetOrientation);

        applicationManager.OnSettingsChanged = UpdateOperationMode;
        applicationManager.OnHideMenu = () =>
        {
            if (_view == ViewType.Visualization)
                modelVM.HideMenu();
        };
        applicationManager.OnShowMenu = () =>
        {
            if (_view == ViewType.Visualization) modelVM.ShowMenu();
            else if (_view == ViewType.Snapshots) modelVM.ShowMenu(false);
        };
        applicationManager.OnIsolate = () => { if (_view == ViewType.Visualization) Isolate(); };

        // A web client is created here only when none exists yet.
        if (WebClientManager.Instance == null)
        {
            string url = applicationManager.CustomUrl;
            if (string.IsNullOrEmpty(url))
                url = "https://vendor.example";
            WebClientManager.Create(url);
        }

        laserTooltipVM = applicationManager.PointerTooltip;
        BaseAnimationManager.Instance.SetActiveState(true);
    }

    /// <summary>
    /// Undoes the registrations made in Awake, Start and SetHideShow, then returns the application
    /// to configuration mode with no interaction menu. Instance is released only by the instance
    /// that holds it.
    /// </summary>
    private void OnDestroy()
    {
        ApplicationManager applicationManager = ApplicationManager.Instance;
        applicationManager.SetActions(null, null, null, null, null, null, null, null, null);
        applicationManager.OnSettingsChanged = null;
        applicationManager.OnHideMenu = null;
        applicationManager.OnShowMenu = null;
        applicationManager.OnIsolate = null;
        _selectModelVM.ModelSelected -= LoadModel;
        _selectModelVM.ExitScene -= ExitViewer;
        applicationManager.MediaCaptureManager.ClearCurrentMediaCaptureManagers();
        if (_hasHideShowEvents)
        {
            _hasHideShowEvents = false;
            BaseGestureManager.Instance.HideButtonPressed -= HideComponent;
            BaseGestureManager.Instance.ShowButtonPressed -= applicationManager.ComponentShow;
            BaseGestureManager.Instance.ShowAllButtonPressed -= applicationManager.ComponentShowAll;
            applicationManager.OnShowComponent = null;
            applicationManager.OnShowAllComponents = null;
        }

        applicationManager.OperationMode = OperationMode.Configuration;
        InteractionMenuManager.Instance.SetInteractionMenuMode(InteractionMenuMode.NoInteraction);
        BaseLoadManager.Instance.Clear();
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// The menu and error display are fetched before ShowModelSelection uses them. The error close
    /// action registered here returns the view to SelectModel until MonitorStart registers another.
    /// </summary>
    private void Start()
    {
        PlayerManager.Instance.MouseLocked = false;
        _gazeManager = BaseGazeManager.Instance;
        _selectModelVM = ApplicationManager.Instance.ModelSelectionMenu;
        _errorDisplay = ApplicationManager.Instance.ErrorDisplay;
        _selectModelVM.ModelSelected += LoadModel;
        _selectModelVM.ExitScene += ExitViewer;
        modelVM.SetActions(ShowModelSelection);
        _errorDisplay.SetCloseAction(() => { _view = ViewType.SelectModel; });
        ShowModelSelection();
        StartCoroutine(MonitorStart());
    }
}
