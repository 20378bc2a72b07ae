/*
 * Toggles a delete mode on the production layout: EnableDelete hooks a caller-supplied action to
 * pointer trigger presses and starts MonitorDeleteHover. Each frame, the coroutine follows the
 * gazed object and highlights deletable component instances with a bounding box, or shows a
 * tooltip naming the reason. DisableDelete removes the hook and clears _hasEvents, which ends the
 * coroutine. While _isDeleting is set, hover checks are skipped.
 */
using System;
using System.Collections;
using UnityEngine;
using XR.Assembly;
using XR.General;

namespace XR.ProductionLayout
{
    /// <summary>
    /// Adds Delete-Capabilities to Production Layout
    /// </summary>
    public class DeleteBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Material passed to ShowBoundingBox to mark the hovered instance as deletable.
        /// </summary>
        [SerializeField]
        private Material boxDeleteMaterial;

        private ComponentManager _compManager;

        /// <summary>
        /// Kept so that DisableDelete and OnDestroy remove the same delegate that was added.
        /// </summary>
        private Action _deleteAction;
        private GazeManagerDesktop _gazeManager;
        private GestureManagerDesktop _gestureManager;

        /// <summary>
        /// True while subscribed; it is also the loop condition of MonitorDeleteHover, so clearing
        /// it ends that coroutine on its next resume.
        /// </summary>
        private bool _hasEvents;
        private bool _isDeleting;

        /// <summary>
        /// Layout data of the most recently hovered instance, overwritten on each focus change.
        /// </summary>
        private LayoutComponent _layoutData;
        /// <summary>
        /// Handle to the running monitor, kept so a leftover one can be stopped before a new one
        /// starts.
        /// </summary>
        private Coroutine _monitorDeleteHover;


        /// <summary>
        /// Disables Delete-Behaviour and stops deleting on this instance + unsubscribes from events.
        /// </summary>
        public void DisableDelete()
        {
            if (_hasEvents)
            {
                // Clearing the flag is how the monitor stops: it exits after its current frame and
                // hides its last highlight, since no StopCoroutine is called here.
                _hasEvents = false;
                _gestureManager.PointerTriggerPressed -= _deleteAction;
            }

            if (_isDeleting)
            {
                StopDeleting();
            }
        }


        /// <summary>
        /// Subscribes deleteAction to trigger presses and starts hover monitoring. Calls made while
        /// already enabled are ignored, so there is only ever one subscription and one coroutine;
        /// a monitor still running from before a disable in the same frame is stopped.
        /// The managers are set in Start, so this must run after Start.
        /// </summary>
        public void EnableDelete(Action deleteAction)
        {
            if (!_hasEvents)
            {
                _hasEvents = true;
                _gestureManager.PointerTriggerPressed += deleteAction;
                _deleteAction = deleteAction;

                if (_monitorDeleteHover != null)
                {
                    StopCoroutine(_monitorDeleteHover);
                }
                _monitorDeleteHover = StartCoroutine(MonitorDeleteHover());
            }
        }

     

        /// <summary>
        ///     Stops deleting on this instance when not Active
        /// </summary>
        public void SetActiveState(bool isActive)
        {
            if (!isActive && _isDeleting)
            {
                StopDeleting();
            }
        }
        

        /// <summary>
        /// Runs once per frame until _hasEvents is false. Because it is a do-while, the body runs
        /// at least once. Example: focus moves from part A to empty space, so A's box is hidden and
        /// instance becomes null.
        /// </summary>
        private IEnumerator MonitorDeleteHover()
        {
            GameObject previousFocusedObject = null;
            ComponentInstance instance = null;

            do
            {
                if (!_isDeleting)
                {
                    var focusedObject = _gazeManager.FocusedObject;

                    // Only a change of focus does any work, so boxes and tooltips are not reissued
                    // every frame.
                    if (focusedObject != previousFocusedObject)
                    {
                        if (instance != null)
                        {
                            instance.HideBoundingBox();
                        }

                        if (focusedObject != null)
                        {
                            var assembly = focusedObject.GetComponentInParent<SceneryAssembly>();

                            if (assembly != null)
                            {
                                // An assembly whose CadFile is the very same reference as the one
                                // in AssemblyManager is the main layout and gets only a tooltip.
                                // Any other assembly gets a ComponentInstance ensured on the
                                // focused object.
                                if (!ReferenceEquals(assembly.CadFile, AssemblyManager.Instance.CadFile))
                                {
                                    instance =
                                        ComponentInstance.EnsureComponentInstance(focusedObject, assembly.transform);
                                }
                                else
                                {
                                    instance = null;
                                    ApplicationManager.Instance.PointerTooltip.ShowTooltip(
                                        "The main layout model cannot be deleted!");
                                }
                            }
                            else
                            {
                                // Outside an assembly, the nearest ComponentInstance up the
                                // hierarchy is used; this may be null.
                                instance = focusedObject.GetComponentInParent<ComponentInstance>();
                            }

                            if (instance != null)
                            {
                                _layoutData = _compManager.GetLayoutData(instance.gameObject);

                                // Instances with no layout data, or of type Movable, are
                                // highlighted. Any other type shows its name as a tooltip instead.
                                if (_layoutData == null || _layoutData.Type == ComponentType.Movable)
                                {
                                    instance.ShowBoundingBox(boxDeleteMaterial);
                                }
                                else
                                {
                                    ApplicationManager.Instance.PointerTooltip.ShowTooltip(_layoutData.Type.ToString());
                                }
                            }
                        }
                        else
                        {
                            instance = null;
                        }

                        previousFocusedObject = focusedObject;
                    }
                }


                yield return null;
            } while (_hasEvents);

            // The last highlight goes with the mode.
            if (instance != null)
            {
                instance.HideBoundingBox();
            }
        }

        private void StopDeleting()
        {
            if (_isDeleting)
            {
                _isDeleting = false;
            }
        }


        #region Unity Methods

        /// <summary>
        /// Removes the subscription if the object is destroyed while enabled, so the gesture
        /// manager no longer calls the stored action.
        /// </summary>
        private void OnDestroy()
        {
            if (_hasEvents)
            {
                _gestureManager.PointerTriggerPressed -= _deleteAction;
            }
        }


        private void Start()
        {
            // The as casts give null when the singletons are of other types; EnableDelete and the
            // monitor would then fail on these fields.
            _gazeManager = BaseGazeManager.Instance as GazeManagerDesktop;
            _gestureManager = BaseGestureManager.Instance as GestureManagerDesktop;
            _compManager = BaseComponentManagerBase.Instance as ComponentManager;
        }

        #endregion
    }
}
