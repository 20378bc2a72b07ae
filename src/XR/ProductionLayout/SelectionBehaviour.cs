using System.Collections;
using UnityEngine;
using XR.Assembly;
using XR.External;
using XR.General;
using XR.Utility;

namespace XR.ProductionLayout
{
    /// <summary>
    /// Hover highlighting and trigger-press selection over placed components, with optional scenery
    /// selection; one coroutine and one trigger handler live while events are attached.
    /// </summary>
    public class SelectionBehaviour : MonoBehaviour
    {
        [SerializeField]
        private Material highlightMaterial;

        private bool _canSelectScenery;
        private bool _hasEvents;
        private bool _isSelecting;

        private System.Action _selectAction;

        private ComponentManager    _compManager;
        private GazeManagerDesktop  _gazeManager;
        private GestureManagerDesktop _gestureManager;

        private Material _highlightMaterialInstance;
        private Coroutine _monitorHover;

        public Material CurrentHighlightMaterial => _highlightMaterialInstance;

        public void DisableSelection()
        {
            StopSelecting();

            if (_hasEvents)
            {
                _gestureManager.PointerTriggerPressed -= _selectAction;
                _hasEvents = false;
            }
        }

        /// <summary>
        /// Calling again while events are attached only swaps the handler, colour and scenery flag;
        /// a second hover coroutine is never started.
        /// </summary>
        public void EnableSelection(System.Action selectAction, Color colour, bool canSelectScenery)
        {
            EnsureHighlightMaterialInstance();

            // Swap the subscribed handler so the trigger never fires both the old and the new
            // action.
            if (_hasEvents && selectAction != _selectAction)
            {
                _gestureManager.PointerTriggerPressed -= _selectAction;
                _gestureManager.PointerTriggerPressed += selectAction;
                _selectAction = selectAction;
            }

            _canSelectScenery = canSelectScenery;
            // The colour goes on the per-behaviour material copy, so other users of the shared
            // highlight material keep theirs.
            _highlightMaterialInstance.SetColor("_Color", colour);
            _isSelecting = true;

            // add the events (we don't do this each time to avoid double-up events missing detaches (can happen if user has the panel loaded twice)
            if (!_hasEvents)
            {
                _gestureManager.PointerTriggerPressed += selectAction;
                _selectAction = selectAction;
                _hasEvents = true;
                // The coroutine runs until DisableSelection clears _hasEvents; _isSelecting only
                // pauses it. One left from a disable in the same frame is stopped first.
                if (_monitorHover != null)
                {
                    StopCoroutine(_monitorHover);
                }
                _monitorHover = StartCoroutine(MonitorHover());
            }
        }

        /// <summary>
        /// Only deactivation has an effect; selection resumes on the next EnableSelection call.
        /// </summary>
        public void SetActiveState(bool isActive)
        {
            if (!isActive && _isSelecting)
            {
                // stop since we are no longer active
                StopSelecting();
            }
        }

        // simply looks at what we are currently hovering over
        private IEnumerator MonitorHover()
        {
            GameObject          focusedObject = null;
            GameObject          previousFocusedObject = null;
            ComponentInstance   instance = null;
            LayoutComponent     layoutData = null;

            // The coroutine may be started before Start has run, so the material copy is made here
            // too.
            EnsureHighlightMaterialInstance();

            do
            {
                // we are idle waiting for selection
                if (!_isSelecting)
                {
                    // Wakes on either flag so a disable while idle ends the loop instead of
                    // waiting forever.
                    yield return new WaitUntil(() => _isSelecting || !_hasEvents);
                }

                if (_isSelecting && _hasEvents)
                {
                    // Only a change of focused object triggers work below, so the tooltip and
                    // bounding box are not refreshed every frame.
                    focusedObject = _gazeManager.FocusedObject;
                    if (_gazeManager.IsOnUI)
                    {
                        // don't act as though we're hovering over any of the menu items
                        focusedObject = null;
                    }

                    // if we have a different focused area
                    if (focusedObject != previousFocusedObject)
                    {
                        // stop showing the bounding box on vis component
                        if (instance != null && layoutData != null && layoutData.Type == ComponentType.Movable)
                        {
                            // Uses the instance and layout data from the previous focus, which is
                            // why they are kept across iterations.
                            instance.HideBoundingBox();
                        }

                        // new focus we are checking
                        if (focusedObject != null)
                        {
                            // determine what the current focus object is
                            var scenery = focusedObject.GetComponentInParent<SceneryAssembly>();
                            if (scenery != null)
                            {
                                if (_canSelectScenery)
                                {
                                    // only allow scenery to be selected if it is not the top level cad file.
                                    if (scenery.CadFile != AssemblyManager.Instance.CadFile)
                                    {
                                        // ensure component instance script on each individual movable piece
                                        instance = BaseComponentInstance.EnsureComponentInstance(focusedObject, scenery.transform);
                                    }
                                    else
                                    {
                                        // The top-level cad file's scenery is never selectable, so
                                        // nothing is highlighted for it.
                                        instance = null;
                                    }
                                }
                                else
                                {
                                    instance = null;
                                    ApplicationManager.Instance.PointerTooltip.ShowTooltip("Scenery cannot be selected.");
                                }
                            }
                            else
                            {
                                instance = focusedObject.GetComponentInParent<ComponentInstance>();
                            }

                            if (instance != null)
                            {
                                // layoutData is only replaced when an instance is found; with no
                                // instance it keeps its last value.
                                layoutData = _compManager.GetLayoutData(instance.gameObject);
                                if (layoutData != null)
                                {
                                    // if component is a moveable component show it's bounding box
                                    if (layoutData.Type == ComponentType.Movable)
                                    {
                                        instance.ShowBoundingBox(_highlightMaterialInstance);
                                    }
									else
                                    {
                                        ApplicationManager.Instance.PointerTooltip.ShowTooltip(instance.CadFile.Name + " - " + layoutData.Type);
                                    }
                                }
                                else
                                {
                                    ApplicationManager.Instance.PointerTooltip.HideTooltip();
                                }
                            }
                        }
                        else
                        {
                            // remove scenery selection
                            instance = null;
                            ApplicationManager.Instance.PointerTooltip.HideTooltip();
                        }

                        // track that we have changed the focus to here
                        previousFocusedObject = focusedObject;
                    } // new focus
                }

                // Checks the focus once per frame.
                yield return null;
            } while (_hasEvents);
        }

        private void StopSelecting()
        {
            if (_isSelecting)
            {
                _isSelecting = false;
            }
        }

        /// <summary>
        /// Created lazily so the material is copied once regardless of whether Start,
        /// EnableSelection or the coroutine runs first.
        /// </summary>
        private void EnsureHighlightMaterialInstance()
        {
            if (_highlightMaterialInstance == null)
            {
                _highlightMaterialInstance = Instantiate(highlightMaterial);
            }
        }

        /// <summary>
        /// Without this the gesture manager keeps a handler pointing at a destroyed behaviour.
        /// </summary>
        private void OnDestroy()
        {
            if (_hasEvents)
            {
                // we need to detach ourselves from the events
                _gestureManager.PointerTriggerPressed -= _selectAction;
            }
            Destroy(_highlightMaterialInstance);
        }

        private void Start()
        {
            // EnableSelection relies on these being set, so it must not be called before Start.
            _gazeManager    = BaseGazeManager.Instance;
            _gestureManager = BaseGestureManager.Instance;
            _compManager    = BaseComponentManagerBase.Instance;

            EnsureHighlightMaterialInstance();
        }
    }
}
