using System.Collections;
using System.Collections.Generic;
using Theorem.InteractionMenu;
using Theorem.Minimap;
using UnityEngine;
using XR.ProductionLayout;
using XR.ProductionLayout.ComponentManipulationAnalysis;
using XR.Utility;
using XR.UndoRedo;
using XR.QuadTree;
using XR.MultiUserClient;
using XR.External;

namespace XR.ProductionLayout
{
	/// <summary>
	/// Behaviour that handles grabbing components
	/// </summary>
	public class GrabBehaviour : MonoBehaviour
	{
		public bool IsGrabSnapToggleOn { get; set; }

		#region Serialized Members

		[SerializeField]
		private Material boxHierarchyMaterial;
		[SerializeField]
		private Material boxLockedMaterial;
		[SerializeField]
		private Material boxMoveMaterial;
		[SerializeField]
		private GameObject floorIndicator;
		[SerializeField]
		private float pushSensitivity = 1f;
		[SerializeField]
		private LayerMask layerMask;

		[Header("Layer Masks")]
		[SerializeField]
		private LayerMask _cadModelLayer;
		[SerializeField]
		private LayerMask _ignoreRaycastLayer;

		#endregion

		#region Constants

		private const float MaxSnapDistance = 2f;
		private const float MinSnapDistance = 0.2f;
		private const float rotateSpeed = 4f;
		private const float smallPositionOffset = 0.001f;
		private const float SnapPercent = 0.25f;
		private const float surfaceCheckTolerance = 0.005f;
		private const float surfaceUnsnapDistance = 0.5f;

		#endregion

		#region Private Members

		private readonly Dictionary<ComponentInstance, ComponentInstance[]> _assemblyNodes = new Dictionary<ComponentInstance, ComponentInstance[]>();
		private readonly Stack<ComponentInstance> _sceneryStack = new Stack<ComponentInstance>();
		private readonly HashSet<ComponentInstance> _selectedInstances = new HashSet<ComponentInstance>();

		private bool _canSplitComponents;
		private ComponentManager _compManager;
		private GameObject _focusedObject;
		private GazeManagerDesktop _gazeManager;
		private GestureManagerDesktop _gestureManager;

		private ComponentInstance _grabbedInstance;
		private GameObject _grabbedRoot;

		private bool _hasEvents;
		private bool _isActive = true;
		private bool _isGrabbing;
		private bool _isGripping;
		private bool _isMultiSelect;
		private bool _isSceneryAssy;
		private LayoutComponent _layoutData;

		private float _pushAmount;
		private int _rotateAmount;
		private SceneryAssembly _topObject;
		private Transform _trackingPoint;
		private Vector3 _dropToFloorPoint = Vector3.zero;
		private bool _incrementMove = false;

		private int _cadModelLayerValue;
		private int _ignoreRaycastLayerValue;

		#endregion

		#region Public Functions

		/// <summary>
		/// Turns off the grab functionality
		/// </summary>
		public void DisableGrab()
		{
			if(_hasEvents)
			{
				_hasEvents = false;

				_gestureManager.PointerTriggerPressed -= StartGripping;
				_gestureManager.PointerTriggerReleased -= StopGripping;
				_gestureManager.GripFollowButtonDown -= StartGrabbing;
				_gestureManager.GripFollowButtonUp -= StopGrabbing;

				UndoManager undoManager = UndoManager.Instance;

				if(undoManager != null)
				{
					undoManager.AdditionalUndoHandlingActions -= UndoManagerReset;
					undoManager.AdditionalRedoHandlingActions -= UndoManagerReset;
				}
			}

			// just in case
			_gestureManager.ArrowPadPressedDown -= SelectHierarchy;
			_gestureManager.ArrowPadPressedDown -= SelectMulti;
			_gestureManager.MuteScrollWheelMovement = false;

			// clear out any selection boundings
			HideCurrentHoveredSelectionBoundingBoxes();

			if(_focusedObject != null)
			{
				GroupedComponent groupedComponent = _focusedObject.GetComponentInParent<GroupedComponent>();
				if(groupedComponent != null)
				{
					GroupingManager.Instance.SetGroupingVisibility(groupedComponent.GroupedIndex, false);
				}
			}

			// Both stop calls only clear flags, which lets a running grab coroutine finish,
			// restore state and record its undo.
			StopGripping();
			StopGrabbing();
		}

		/// <summary>
		/// Turns on the grab functionality
		/// </summary>
		public void EnableGrab()
		{
			if(!_hasEvents)
			{
				_hasEvents = true;

				_gestureManager.PointerTriggerPressed += StartGripping;
				_gestureManager.PointerTriggerReleased += StopGripping;
				_gestureManager.GripFollowButtonDown += StartGrabbing;
				_gestureManager.GripFollowButtonUp += StopGrabbing;

				UndoManager undoManager = UndoManager.Instance;

				if(undoManager != null)
				{
					undoManager.AdditionalUndoHandlingActions += UndoManagerReset;
					undoManager.AdditionalRedoHandlingActions += UndoManagerReset;
				}

				// start hover monitoring
				StartCoroutine(MonitorGrabHover());
			}
		}

		/// <summary>
		/// Going inactive ends any grab in progress through the normal release path.
		/// </summary>
		public void SetActiveState(bool isActive)
		{
			_isActive = isActive;
			if(!isActive)
			{
				if(_isGripping)
				{
					StopGripping();
				}
				if(_isGrabbing)
				{
					StopGrabbing();
				}
			}
		}

		/// <summary>
		/// Turning multi-select off hides and forgets every selected part.
		/// </summary>
		public void SetMultiSelect(bool isActive)
		{
			// Over scenery the arrow pad's handler follows the mode, so leaving removes the one added.
			if(_isSceneryAssy && _isMultiSelect != isActive)
			{
				_gestureManager.ArrowPadPressedDown -= _isMultiSelect ? SelectMulti : SelectHierarchy;
				_gestureManager.ArrowPadPressedDown += isActive ? SelectMulti : SelectHierarchy;
			}
			_isMultiSelect = isActive;
			if(!isActive)
			{
				foreach(ComponentInstance item in _selectedInstances)
				{
					item.HideBoundingBox();
				}
				_selectedInstances.Clear();
			}
		}

		#endregion

		#region Private Functions

		/// <summary>
		/// Grabs the selected instance if allowed to do so
		/// </summary>
		private void ActivateGrab(bool isTraditionalGrab)
		{
			// check if grabbed instance is locked
			if(_grabbedInstance != null && !_isGrabbing && !_isGripping)
			{
				// With no layout data the lock check is skipped and the grab is allowed.
				if(_layoutData == null)
				{
					StartCoroutine(isTraditionalGrab ? MonitorSecondaryGrab() : MonitorPrimaryGrab());
				}
				else
				{
					bool allowGrab = false;
					GroupedComponent groupedComponent = _grabbedInstance.GetComponent<GroupedComponent>();
					if(groupedComponent)
					{
						// A single locked member blocks the whole group and, if enabled, shows the
						// unlock prompt.
						foreach(GroupedComponent child in GroupingManager.Instance.GetGroupedCollection(groupedComponent.GroupedIndex))
						{
							if(_compManager.GetLayoutData(child.gameObject).Type == ComponentType.Locked)
							{
								if(XR.External.PreferenceManager.Instance.UnlockComponentQuestionPrompt)
								{
									BaseUnlockPromptQuestionManager.Instance.ShowPrompt(_grabbedInstance);
								}
								return;
							}
						}

						allowGrab = true;
					}
					else
					{
						if(_layoutData.Type == ComponentType.Movable)
						{
							allowGrab = true;
						}
						else if(_layoutData.Type == ComponentType.Locked)
						{
							if(XR.External.PreferenceManager.Instance.UnlockComponentQuestionPrompt)
							{
								BaseUnlockPromptQuestionManager.Instance.ShowPrompt(_grabbedInstance);
							}
							return;
						}
					}

					if(allowGrab)
					{
						StartCoroutine(isTraditionalGrab ? MonitorSecondaryGrab() : MonitorPrimaryGrab());
					}
				}
			}

			// hack to block UI interactions
			if(isTraditionalGrab)
			{
				_gestureManager.SetBlockUIInteractionState(true);
			}
		}

		private void DummyHandler() { }

		/// <summary>
		/// Monitors the grab hover state
		/// </summary>
		private IEnumerator MonitorGrabHover()
		{
			bool isScenery = false;

			do
			{
				if(!_isGripping && !_isGrabbing)
				{
					// check if hovered object has changed
					GameObject newFocusedObject = _gazeManager.FocusedObject;

					// determine if we should hide current hovered stuff
					if(newFocusedObject != _focusedObject && _grabbedInstance != null)
					{
						HideCurrentHoveredSelectionBoundingBoxes();
					}

					if(newFocusedObject != null)
					{
						// determine if what we hover is different
						if(newFocusedObject != _focusedObject)
						{
							_grabbedRoot = null;

							// In analysis mode, only targets marked grabbable can be picked up,
							// and the scenery and splitting rules are skipped.
							if(ComponentManipulationAnalysisManager.Instance != null && ComponentManipulationAnalysisManager.Instance.InCMAMode)
							{
								AnalysisTargetComponent analysisTarget = newFocusedObject.GetComponentInParent<AnalysisTargetComponent>();
								if(analysisTarget != null && analysisTarget.CanBeGrabbed)
								{
									isScenery = false;
									_grabbedInstance = newFocusedObject.GetComponentInParent<ComponentInstance>();
								}
								else
								{
									_grabbedInstance = null;
								}
							}
							else
							{
								_topObject = newFocusedObject.GetComponentInParent<SceneryAssembly>();
								if(_topObject != null)
								{
									isScenery = true;
									_sceneryStack.Clear();

									_grabbedRoot = _topObject.gameObject;
									_grabbedInstance = BaseComponentInstance.EnsureComponentInstance(newFocusedObject, _topObject.transform);
								}
								else if(_canSplitComponents)
								{
									Transform current = newFocusedObject.transform;
									Transform firstComponent = null;
									// Follows the chain all the way up, keeping the nearest
									// component as the first one and the outermost as the root.
									while(current != null)
									{
										if(current.GetComponent<ComponentInstance>() != null)
										{
											if(firstComponent == null)
											{
												firstComponent = current;
											}
											_grabbedRoot = current.gameObject;
										}

										current = current.parent;
									}

									if(_grabbedRoot != null)
									{
										int mLayer = LayerMask.NameToLayer("CADModel");
										int cadMeshCount = 0;
										MeshRenderer[] renderers = firstComponent.GetComponentsInChildren<MeshRenderer>();
										for(int i = 0; i < renderers.Length; i++)
										{
											if(renderers[i].gameObject.layer == mLayer)
											{
												cadMeshCount++;
											}

											// Stops counting at two, since the code only needs to
											// know whether there is exactly one CAD mesh.
											if(cadMeshCount > 1)
											{
												break;
											}
										}

										// check if only one mesh
										if(cadMeshCount == 1)
										{
											_grabbedInstance = firstComponent.GetComponent<ComponentInstance>();
										}
										else
										{
											_grabbedInstance = BaseComponentInstance.EnsureComponentInstance(newFocusedObject, _grabbedRoot.transform);
										}

										isScenery = true;
										_sceneryStack.Clear();
									}
									else
									{
										isScenery = false;
										_grabbedInstance = null;
									}
								}
								else
								{
									isScenery = false;
									_grabbedInstance = newFocusedObject.GetComponentInParent<ComponentInstance>();
									if(_grabbedInstance != null)
									{
										GroupedComponent groupedComponent = _grabbedInstance.GetComponentInParent<GroupedComponent>();
										if(groupedComponent != null)
										{
											GroupingManager.Instance.SetGroupingVisibility(groupedComponent.GroupedIndex, true);
										}
									}
								}
							}

							if(_grabbedInstance != null)
							{
								// Fills _layoutData, which ActivateGrab then uses for the lock
								// check.
								if(LayoutHelpers.DetermineComponentLockedStatus(_grabbedInstance, _compManager, out _layoutData))
								{
									ApplicationManager.Instance.PointerTooltip.ShowTooltip(_grabbedInstance.CadFile.Name + " - " + _layoutData.Type.ToString());

									// not highlight scenery based on cintoo data
									if(!isScenery)
									{
										_grabbedInstance.ShowBoundingBox(boxLockedMaterial);
									}
								}
								else if(!isScenery)
								{
									_grabbedInstance.ShowBoundingBox(boxMoveMaterial);
								}
								else if(!ApplicationManager.Instance.IsHideSceneryBounds)
								{
									_grabbedInstance.ShowBoundingBox(boxHierarchyMaterial);
								}
							}
						}
					}
					else
					{
						isScenery = false;
						_grabbedInstance = null;
					}

					// determine if we need hide old hover selection (tooltip should be updated outside too)
					if(newFocusedObject != _focusedObject)
					{
						// for grouped items
						if(_focusedObject != null)
						{
							GroupedComponent oldGroup = _focusedObject.GetComponentInParent<GroupedComponent>();
							GroupedComponent newGroup = null;

							if(newFocusedObject != null)
							{
								newGroup = newFocusedObject.GetComponentInParent<GroupedComponent>();
							}

							if(oldGroup != null && oldGroup != newGroup) // in case we go from child to child
							{
								// Hides the old group's outline only when the pointer leaves that
								// group, so moving between members of the same group keeps it
								// shown.
								if((newGroup != null && oldGroup.GroupedIndex != newGroup.GroupedIndex) || newGroup == null)
								{
									GroupingManager.Instance.SetGroupingVisibility(oldGroup.GroupedIndex, false);
								}
							}
						}
						_focusedObject = newFocusedObject;
					}

					// The arrow pad's hierarchy or multi-select handler is added only while
					// hovering scenery, and removed when leaving. Toggling multi-select in between
					// swaps them (SetMultiSelect).
					if(isScenery && !_isSceneryAssy)
					{
						_isSceneryAssy = true;

						if(_isMultiSelect)
						{
							_gestureManager.ArrowPadPressedDown += SelectMulti;
						}
						else
						{
							_gestureManager.ArrowPadPressedDown += SelectHierarchy;
						}
					}
					else if(!isScenery && _isSceneryAssy)
					{
						_isSceneryAssy = false;

						if(_isMultiSelect)
						{
							_gestureManager.ArrowPadPressedDown -= SelectMulti;
						}
						else
						{
							_gestureManager.ArrowPadPressedDown -= SelectHierarchy;
						}
					}
				}

				yield return null;
			}
			while(_hasEvents);
		}

		private void HideBoundingBoxes(List<ComponentInstance> componentInstances)
		{
			foreach(ComponentInstance instance in componentInstances)
			{
				instance.HideBoundingBox();
			}

			// clear out any selection boundings
			foreach(ComponentInstance key in _assemblyNodes.Keys)
			{
				key.HideBoundingBox();
			}

			foreach(ComponentInstance[] nodes in _assemblyNodes.Values)
			{
				foreach(ComponentInstance instance in nodes)
				{
					instance.HideBoundingBox();
				}
			}

			foreach(ComponentInstance instance in _sceneryStack)
			{
				instance.HideBoundingBox();
			}
		}

		private void SetCollidersEnabledState(List<Collider> colliders, bool enabled)
		{
			// do it manually as SetColliderState checks bounds of collider, which kinda breaks stuff
			foreach(Collider collider in colliders)
			{
				if(collider != null)
				{
					collider.enabled = enabled;
				}
			}
		}

		private void SetComponentTrackingState(List<ComponentInstance> componentInstances, bool tracking)
		{
			foreach(ComponentInstance instance in componentInstances)
			{
				instance.SetTracking(tracking);

				// only apply ghosts on grab if we dont have parent
				if(tracking && IsGrabSnapToggleOn && !instance.GetComponent<GroupedComponent>())
				{
					instance.StartGhostsOnGrab();
				}
			}
		}

		private void SetQuadTreeEnabledState(List<QuadTree.QuadTree> quadTrees, bool enabled)
		{
			foreach(QuadTree.QuadTree quadTree in quadTrees)
			{
				quadTree.SetColliderState(enabled, false);
			}
		}

		private void HideCurrentHoveredSelectionBoundingBoxes()
		{
			if(_grabbedInstance != null)
			{
				// Parts in the multi selection keep their highlight while hover moves away.
				if(!_selectedInstances.Contains(_grabbedInstance))
				{
					_grabbedInstance.HideBoundingBox();
				}

				// Unwinds every hierarchy level, hiding each level's child boxes before popping.
				// Afterwards _grabbedInstance is back at the first hovered part.
				while(_sceneryStack.Count > 0)
				{
					if(_assemblyNodes.ContainsKey(_grabbedInstance))
					{
						ComponentInstance[] nodes = _assemblyNodes[_grabbedInstance];

						foreach(ComponentInstance node in nodes)
						{
							node.HideBoundingBox();
						}
					}

					_grabbedInstance = _sceneryStack.Pop();
					_grabbedInstance.HideBoundingBox();
				}

				_assemblyNodes.Clear();
			}
		}

		/// <summary>
		/// Monitors the grab state
		/// </summary>
		private IEnumerator MonitorPrimaryGrab()
		{
			List<ComponentInstance> componentInstances = new List<ComponentInstance>();
			Dictionary<ComponentInstance, Transform> previousComponentInstanceParenting = new Dictionary<ComponentInstance, Transform>();

			GroupedComponent groupedComponent = _grabbedInstance.GetComponent<GroupedComponent>();
			if(groupedComponent)
			{
				List<GroupedComponent> groupedComponents = GroupingManager.Instance.GetGroupedCollection(groupedComponent.GroupedIndex);
				// A group of one is handled like an ungrouped component, which keeps single-item
				// undo and rotation about the model up.
				if(groupedComponents != null && groupedComponents.Count > 1)
				{
					foreach(GroupedComponent child in groupedComponents)
					{
						componentInstances.Add(child.GetComponent<ComponentInstance>());
					}
				}
				else
				{
					groupedComponent = null;
				}
			}

			// if we somehow still unable to initialise props from group, use acquired component as target
			if(groupedComponent == null)
			{
				componentInstances.Add(_grabbedInstance);
			}

			Vector3 boundsOfGrabbedComponents = Vector3.one;

			// make our target
			Bounds componentBounds = GroupingManager.Instance.CalculateCollectiveBounds(componentInstances);

			// A single part uses its own world bounds and holder rotation, so the lower centre
			// follows the part's orientation. A group uses the axis-aligned combined box.
			if(componentInstances.Count == 1)
			{
				boundsOfGrabbedComponents = componentInstances[0].GetWorldBounds();
			}
			else
			{
				boundsOfGrabbedComponents = componentBounds.size;
			}

			GameObject grabbedComponentHolder = new GameObject("GrabbedComponentHolder");
			Transform componentHolderTransform = grabbedComponentHolder.transform;
			grabbedComponentHolder.transform.position = componentBounds.center;
			if(componentInstances.Count == 1)
			{
				componentHolderTransform.rotation = componentInstances[0].transform.rotation;
			}

			// push undo
			BaseMoveAction undoAction;
			UndoActionType undoActionType;
			if(componentInstances.Count > 1)
			{
				// create a list of repeat counts for each component
				UndoRedoModelStruct[] multiModelStruct = new UndoRedoModelStruct[componentInstances.Count];
				for(int i = 0; i < componentInstances.Count; i++)
				{
					// Components shown through an alternative model are stored under the original
					// model's instance id, so undo and network sync act on the same component.
					var componentStruct = new UndoRedoModelStruct
					{
						_instanceID = componentInstances[i].AlternativeComponentModel == null ? componentInstances[i].InstanceId : componentInstances[i].AlternativeComponentModel.OriginalComponentModel.ComponentInstance.InstanceId,
						_undoPositions = new Vector3[] { componentInstances[i].transform.localPosition },
						_undoRotations = new Quaternion[] { componentInstances[i].transform.localRotation },
						_redoPositions = new Vector3[1], // we dont know these values yet
						_redoRotations = new Quaternion[1] // we dont know these values yet
					};
					multiModelStruct[i] = componentStruct;
				}

				undoAction = new MultiModelMoveAction(multiModelStruct, false);
				undoActionType = UndoActionType.MultiModelMove;
			}
			else
			{
				if(_isSceneryAssy)
				{
					// A single scenery part is stored by full path rather than instance id.
					undoAction = new MoveSceneryAction(componentInstances[0].FullPath, componentInstances[0].transform.localPosition, componentInstances[0].transform.localRotation);
					undoActionType = UndoActionType.MoveScenery;
				}
				else
				{
					var instanceId = componentInstances[0].AlternativeComponentModel == null ? componentInstances[0].InstanceId : componentInstances[0].AlternativeComponentModel.OriginalComponentModel.ComponentInstance.InstanceId;
					undoAction = new MoveAction(instanceId, componentInstances[0].transform.localPosition, componentInstances[0].transform.localRotation);
					undoActionType = UndoActionType.Move;
				}
			}

			// start up updated holder
			grabbedComponentHolder.transform.SetParent(BaseComponentManagerBase.Instance.transform, true);

			foreach(ComponentInstance child in componentInstances)
			{
				previousComponentInstanceParenting.Add(child, child.transform.parent);
				child.transform.SetParent(grabbedComponentHolder.transform, true);
			}

			_gestureManager.MuteScrollWheelMovement = true;

			Vector3 startPosition = grabbedComponentHolder.transform.position;
			float viewScale = _compManager.transform.localScale.x;

			// support for rotating
			Quaternion startRotation = Quaternion.identity, endRotation = Quaternion.identity;
			float timeValue = 0f;

			// support for floor snap
			Vector3 snapPosition = startPosition;
			bool isRotating = false;

			bool isOnFloor = false;
			bool isSnapFloor = false;

			List<QuadTree.QuadTree> quadTrees = null;

			// init the grab
			_isGripping = true;

			if(_isSceneryAssy)
			{
				_gestureManager.ArrowPadPressedDown -= SelectHierarchy;
			}

			_gestureManager.ArrowPadPressedDown += TouchDownHandler;
			_gestureManager.ArrowPadPressed += TouchHandler;

			_trackingPoint.position = _gazeManager.Position;
			Vector3 trackStart = _trackingPoint.position;

			SetComponentTrackingState(componentInstances, true);

			// clear out any selection boundings
			HideBoundingBoxes(componentInstances);

			List<GameObject> foundColliders = new List<GameObject>();
			foreach(ComponentInstance instance in componentInstances)
			{
				Collider[] colliders = instance.GetComponentsInChildren<Collider>();
				foreach(Collider collider in new List<Collider>(colliders))
				{
					var target = collider.gameObject;
					if(target.layer == _cadModelLayerValue)
					{
						foundColliders.Add(target);
					}
				}
			}

			// Grabbed CAD colliders move to the ignore layer so the downward raycasts skip the
			// held parts. Only colliders that started on the CAD layer are recorded and put back.
			XR.Utility.UnityHelpers.SetObjectsToLayer(foundColliders, _ignoreRaycastLayerValue);

			// In transition mode every quadtree item, container and tree under the grabbed parts
			// is reset and their colliders turned off for the whole move.
			if(ApplicationManager.Instance.IsTransitionMode)
			{
				// collect all quadtrees
				foreach(ComponentInstance compInstance in componentInstances)
				{
					// update boxes
					List<QuadTreeItem> items = new List<QuadTreeItem>(compInstance.gameObject.GetComponentsInChildren<QuadTreeItem>());
					foreach(QuadTreeItem item in items)
					{
						item.ForceReset();
					}

					List<QuadTreeBoxContainer> containers = new List<QuadTreeBoxContainer>(compInstance.gameObject.GetComponentsInChildren<QuadTreeBoxContainer>());
					foreach(QuadTreeBoxContainer container in containers)
					{
						container.ForceReset();
					}

					List<QuadTree.QuadTree> quadTreesToAdd = new List<QuadTree.QuadTree>(compInstance.gameObject.GetComponentsInChildren<QuadTree.QuadTree>());
					foreach(QuadTree.QuadTree quadTree in quadTreesToAdd)
					{
						quadTree.ForceReset();
					}

					if(quadTrees == null)
					{
						quadTrees = quadTreesToAdd;
					}
					else
					{
						quadTrees.AddRange(quadTreesToAdd);
					}
				}

				SetQuadTreeEnabledState(quadTrees, false);
			}

			// do this in case we manipulate scaled version of production model
			float surfaceCheckDistance = surfaceCheckTolerance * viewScale;
			float offset = smallPositionOffset * viewScale;
			// The snap reach grows with the size of the grabbed set but stays between 0.2 and 2
			// units. For example, bounds of size magnitude 4 give 1, magnitude 0.4 gives 0.2 and
			// magnitude 20 gives 2.
			float snapDistance = Mathf.Clamp(componentBounds.size.magnitude * SnapPercent, MinSnapDistance, MaxSnapDistance);
			RaycastHit info;
			Vector3 origin = Vector3.zero;

			// start process of grabbing
			if(componentInstances.Count > 1)
			{
				// we doing the same thing as getting lower centre of holder for a normal component, so let use that
				origin = GetLowerCentre(componentHolderTransform, boundsOfGrabbedComponents);
			}
			else
			{
				origin = componentInstances[0].GetLowerCentre();
			}
			origin.y += surfaceCheckDistance;

			float incrementValue = 0;

			_incrementMove = LayoutBehaviour.Instance != null && LayoutBehaviour.Instance.IncrementMove;

			if(_incrementMove)
			{
				incrementValue = MenuRowLayoutManipulate.Instance.IncrementalMoveValue;
			}

			// Starts resting on the floor only if a surface lies within twice the tolerance below
			// the lifted origin and faces straight up. The exact Vector3 comparison fails for any
			// floor that is even slightly tilted.
			if(Physics.Raycast(origin, Vector3.down, out info, surfaceCheckDistance * 2f, layerMask.value) && info.normal == Vector3.up)
			{
				// reset on floor normalization
				isOnFloor = true;
				// Drops the snap height by the gap between the raised origin and the hit, so the
				// holder keeps the exact floor height while it slides.
				snapPosition.y -= info.distance - surfaceCheckDistance;
			}

			float floorScale = componentBounds.size.magnitude;
			Vector3 floorScaler = new Vector3(floorScale, 1f, floorScale);

			floorIndicator.transform.localScale = floorScaler;

			// block trigger, just in case we bleed into the next interaction
			_gestureManager.ReplacePointerTriggerPressed(DummyHandler);

			// we doing all grabs here, if we dont do this, the very first grab will not register undo even though it did do it
			UndoManager.Instance.SetState(false);

			do
			{
				if(_pushAmount != 0)
				{
					// Push input is used up each frame and moves the tracking point along the
					// gaze. Its scale is pad deflection times sensitivity times frame time.
					_trackingPoint.position += _gazeManager.GazeDirection * (_pushAmount * pushSensitivity * Time.deltaTime);
					_pushAmount = 0;
				}

				// just in case, recalc grabbed components offset
				// maybe some costly, but made it easier to push things around floor
				componentHolderTransform.position = startPosition + (_trackingPoint.position - trackStart);
				componentBounds.center = componentHolderTransform.position;

				if(_rotateAmount != 0)
				{
					// Rotation is ignored for a scenery assembly that has a scenery root, yet the
					// pending amount is still cleared.
					if(!_isSceneryAssy || _topObject == null)
					{
						// A new quarter turn is accepted only once the current one has finished,
						// so quick presses during a turn are dropped.
						if(!isRotating)
						{
							if(componentHolderTransform.childCount > 1) // group
							{
								startRotation = componentHolderTransform.rotation;
								timeValue = 0;
								isRotating = true;
								// A group turns about the holder's own up axis. A single component
								// turns about its model up, starting from the component's
								// rotation, not the holder's.
								endRotation = Quaternion.AngleAxis(_rotateAmount, componentHolderTransform.up) * startRotation;
							}
							else
							{
								startRotation = _grabbedInstance.transform.rotation;
								timeValue = 0;
								isRotating = true;
								endRotation = Quaternion.AngleAxis(_rotateAmount, _grabbedInstance.ModelUp) * startRotation;
							}
						}
					}

					_rotateAmount = 0;
				}

				if(isRotating)
				{
					// With rotateSpeed at 4, a turn completes in about a quarter of a second.
					timeValue += Time.deltaTime * rotateSpeed;
					componentHolderTransform.rotation = Quaternion.Lerp(startRotation, endRotation, timeValue);

					if(timeValue >= 1f)
					{
						isRotating = false;
					}
				}

				if(isOnFloor)
				{
					// Leaves floor mode once the pointer has risen more than 0.5 units, scaled by
					// the view, above where the grab started. A sideways push never unsnaps it.
					if((_trackingPoint.position.y - trackStart.y) > (surfaceUnsnapDistance * viewScale))
					{
						isOnFloor = false;
					}
				}

				// raycast to find out our orientation
				var holderPosition = componentHolderTransform.position;

				if(isOnFloor)
				{
					holderPosition.y = snapPosition.y;

					if(_incrementMove)
					{
						// Rounds x and z to the nearest multiple of the increment, e.g. with an
						// increment of 0.5 a value of 1.3 becomes 1.5. An increment of zero would
						// divide by zero here.
						holderPosition.x = Mathf.RoundToInt(holderPosition.x / incrementValue) * incrementValue;
						holderPosition.z = Mathf.RoundToInt(holderPosition.z / incrementValue) * incrementValue;
					}

					componentHolderTransform.position = holderPosition;
				}
				else
				{
					// grab origin point
					if(componentInstances.Count > 1)
					{
						origin = GetLowerCentre(componentHolderTransform, boundsOfGrabbedComponents);
					}
					else
					{
						origin = componentInstances[0].GetLowerCentre();
					}


					if(_incrementMove)
					{
						float floorPos = 0;
						if(Physics.Raycast(origin, Vector3.down, out info, 100, layerMask.value))
						{
							floorPos = info.point.y;
						}

						// Moves the holder so the lower centre sits a whole number of increments
						// above the floor hit. For example, with the floor at 0, the origin at 1.3
						// and an increment of 0.5, the holder drops by 0.3. When nothing lies
						// within 100 units below, the floor is taken as 0.
						holderPosition.y -= origin.y - (floorPos + Mathf.RoundToInt((origin.y - floorPos) / incrementValue) * incrementValue);
						holderPosition.x = Mathf.RoundToInt(holderPosition.x / incrementValue) * incrementValue;
						holderPosition.z = Mathf.RoundToInt(holderPosition.z / incrementValue) * incrementValue;
						componentHolderTransform.position = holderPosition;
					}
					else if(Physics.Raycast(origin, Vector3.down, out info, snapDistance * viewScale, layerMask.value))
					{
						holderPosition = info.point + (Vector3.up * offset);

						// make the floor indicator react and snap to angle
						floorIndicator.transform.position = holderPosition;
						floorIndicator.transform.rotation = Quaternion.LookRotation(componentHolderTransform.forward, info.normal);

						// check for camera
						if(info.transform.CompareTag("Cintoo"))
						{
							floorIndicator.transform.up = Vector3.up;
						}
						else
						{
							floorIndicator.transform.up = info.normal;
						}

						isSnapFloor = true;

						floorIndicator.SetActive(true);

						// store as drop point
						_dropToFloorPoint = info.point;
					}
					else
					{
						isSnapFloor = false;
						floorIndicator.SetActive(false);
					}
				}

				yield return null;
			}
			while(_isGripping);

			// stop placing indicator
			_gestureManager.ArrowPadPressedDown -= TouchDownHandler;
			_gestureManager.ArrowPadPressed -= TouchHandler;

			// Still over scenery, the hierarchy selection taken away at the grip comes back.
			if(_isSceneryAssy && !_isMultiSelect)
			{
				_gestureManager.ArrowPadPressedDown += SelectHierarchy;
			}

			// Releasing during a turn jumps to its final angle, so the stored redo rotation is
			// always a whole step.
			if(isRotating)
			{
				componentHolderTransform.rotation = endRotation;
				isRotating = false;
			}

			if(isSnapFloor)
			{
				// remove indicator, just in case we delay late inside this block
				floorIndicator.SetActive(false);

				// well do a simple check over here, first we normalizing rotation of holder into a single axis direction and we apply that direction only
				// so if we rotate item 35 degree in whatever direction it will be normalized into single direction and we just rotate the available axis to
				// align the component to the floor.
				Vector3 resetPosition = componentHolderTransform.position;
				Vector3 worldFacing = floorIndicator.transform.up;

				int axisIndex = -1;
				float maxValue = 0f;
				// Picks whichever holder axis (up, right or forward) lies closest to the surface
				// normal, ignoring its sign. Only that axis is then tipped onto the normal, so a
				// 35 degree tilt turns back into a flat placement.
				float dot = Mathf.Abs(Vector3.Dot(componentHolderTransform.up, worldFacing));

				if(dot > maxValue)
				{
					maxValue = dot;
					axisIndex = 0;
				}

				if((dot = Mathf.Abs(Vector3.Dot(componentHolderTransform.right, worldFacing))) > maxValue)
				{
					maxValue = dot;
					axisIndex = 1;
				}

				if((dot = Mathf.Abs(Vector3.Dot(componentHolderTransform.forward, worldFacing))) > maxValue)
				{
					maxValue = dot;
					axisIndex = 2;
				}

				// get rotate angle need to be aligned with axis and the quanternion of the aligned axis
				float angleValue = 0;
				Vector3 rotateAxis = Vector3.up;
				switch(axisIndex)
				{
					case 0:
						dot = Vector3.Dot(componentHolderTransform.up, worldFacing);
						// The sign of the dot decides whether the axis or its opposite is aligned,
						// so the component never flips upside down to meet the normal.
						if(dot > 0)
						{
							angleValue = Vector3.Angle(componentHolderTransform.up, worldFacing);
							rotateAxis = Vector3.Cross(componentHolderTransform.up, worldFacing);
						}
						else
						{
							angleValue = Vector3.Angle(-componentHolderTransform.up, worldFacing);
							rotateAxis = Vector3.Cross(-componentHolderTransform.up, worldFacing);
						}

						break;
					case 1:
						dot = Vector3.Dot(componentHolderTransform.right, worldFacing);
						if(dot > 0)
						{
							angleValue = Vector3.Angle(componentHolderTransform.right, worldFacing);
							rotateAxis = Vector3.Cross(componentHolderTransform.right, worldFacing);
						}
						else
						{
							angleValue = Vector3.Angle(-componentHolderTransform.right, worldFacing);
							rotateAxis = Vector3.Cross(-componentHolderTransform.right, worldFacing);
						}

						break;
					case 2:
						dot = Vector3.Dot(componentHolderTransform.forward, worldFacing);
						if(dot > 0)
						{
							angleValue = Vector3.Angle(componentHolderTransform.forward, worldFacing);
							rotateAxis = Vector3.Cross(componentHolderTransform.forward, worldFacing);
						}
						else
						{
							angleValue = Vector3.Angle(-componentHolderTransform.forward, worldFacing);
							rotateAxis = Vector3.Cross(-componentHolderTransform.forward, worldFacing);
						}

						break;
				}

				// now apply the rotational normalized value
				componentHolderTransform.Rotate(rotateAxis.normalized, angleValue, Space.World);

				// group the bounds for snap position if we have more than 1 child.
				if(componentInstances.Count > 1)
				{
					// we doing the same thing as getting lower centre of holder for a normal component, so let use that
					origin = GetLowerCentre(componentHolderTransform, boundsOfGrabbedComponents);
				}
				else
				{
					origin = componentInstances[0].GetLowerCentre();
				}

				// reset position to ensure offsets are correct (due to rotation on object)
				resetPosition = resetPosition + (_dropToFloorPoint - origin);

				componentHolderTransform.position = resetPosition;
			}

			// determine if we have ghost available and apply change to the grabbedInstance
			if(IsGrabSnapToggleOn)
			{
				// The ghost snap uses only the grabbed instance, even when a whole group was
				// moved.
				if(_grabbedInstance.GhostCreated && _grabbedInstance.IsComponentInSnappingRange())
				{
					_grabbedInstance.ResetToGhost();
				}
				_grabbedInstance.StopGhosts();
			}

			SetComponentTrackingState(componentInstances, false);

			// Layers are put back only after the move ends. While held, the colliders sit on the
			// ignore layer, so the floor raycasts never hit the grabbed parts themselves.
			XR.Utility.UnityHelpers.SetObjectsToLayer(foundColliders, _cadModelLayerValue);

			// Components go back to their earlier parents keeping their world pose, so the local
			// positions recorded for redo are in the same space as the undo values.
			foreach(var kvp in previousComponentInstanceParenting)
			{
				kvp.Key.transform.SetParent(kvp.Value, true);
			}

			// finish up undo traker
			switch(undoActionType)
			{
				case UndoActionType.MultiModelMove:
					// Create a list of repeat counts for each component
					UndoRedoModelStruct[] redoMultiModelStruct = new UndoRedoModelStruct[componentInstances.Count];
					for(int i = 0; i < componentInstances.Count; i++)
					{
						var componentStruct = new UndoRedoModelStruct
						{
							_instanceID = componentInstances[i].AlternativeComponentModel == null ? componentInstances[i].InstanceId : componentInstances[i].AlternativeComponentModel.OriginalComponentModel.ComponentInstance.InstanceId,
							_redoPositions = new Vector3[] { componentInstances[i].transform.localPosition },
							_redoRotations = new Quaternion[] { componentInstances[i].transform.localRotation }
						};
						redoMultiModelStruct[i] = componentStruct;
					}

					(undoAction as MultiModelMoveAction).SetRedoPosition(redoMultiModelStruct);
					break;

				case UndoActionType.Move:
					(undoAction as MoveAction).SetRedoPosition(componentInstances[0].transform.localPosition, componentInstances[0].transform.localRotation);
					break;
				case UndoActionType.MoveScenery:
					(undoAction as MoveSceneryAction).SetRedoPosition(componentInstances[0].transform.localPosition, componentInstances[0].transform.localRotation);
					break;
			}

			// send undo across the network
			if(ApplicationManager.Instance.UndoActionListener != null)
			{
				undoAction.NetworkUndoAction(ApplicationManager.Instance.UndoActionListener);
			}

			// push undo and enabled
			UndoManager.Instance.Add(undoAction);

			// restore blocked pointer
			_gestureManager.RestorePointerTriggerPressed(DummyHandler);

			// Undo recording is switched back on only after this action is added, so undo never
			// captures the steps in between one by one.
			UndoManager.Instance.SetState(true);

			if(ApplicationManager.Instance.IsTransitionMode)
			{
				// revert quad trees
				SetQuadTreeEnabledState(quadTrees, true);
			}

			// clean up
			Destroy(grabbedComponentHolder);

			_gestureManager.MuteScrollWheelMovement = false;

			MinimapManager.Instance.UpdateMapRender();

		}

		/// <summary>
		/// Monitors the grab state
		/// </summary>
		private IEnumerator MonitorSecondaryGrab()
		{
			List<ComponentInstance> componentInstances = new List<ComponentInstance>();
			Dictionary<ComponentInstance, Transform> previousComponentInstanceParenting = new Dictionary<ComponentInstance, Transform>();

			GroupedComponent groupedComponent = _grabbedInstance.GetComponent<GroupedComponent>();
			if(groupedComponent)
			{
				foreach(GroupedComponent child in GroupingManager.Instance.GetGroupedCollection(groupedComponent.GroupedIndex))
				{
					componentInstances.Add(child.GetComponent<ComponentInstance>());
				}
			}
			else
			{
				componentInstances.Add(_grabbedInstance);

				if(_isSceneryAssy)
				{
					// remove all parent ids
					_grabbedInstance.AssignInstanceId(null);
				}
			}

			// make our target
			Bounds componentBounds = GroupingManager.Instance.CalculateCollectiveBounds(componentInstances);

			GameObject grabbedComponentHolder = new GameObject("GrabbedComponentHolder");
			grabbedComponentHolder.transform.position = componentBounds.center;

			// push undo
			BaseMoveAction undoAction;
			UndoActionType undoActionType;
			if(componentInstances.Count > 1)
			{
				// create a list of repeat counts for each component
				UndoRedoModelStruct[] multiModelStruct = new UndoRedoModelStruct[componentInstances.Count];
				for(int i = 0; i < componentInstances.Count; i++)
				{
					var componentStruct = new UndoRedoModelStruct
					{
						_instanceID = componentInstances[i].AlternativeComponentModel == null ? componentInstances[i].InstanceId : componentInstances[i].AlternativeComponentModel.OriginalComponentModel.ComponentInstance.InstanceId,
						_undoPositions = new Vector3[] { componentInstances[i].transform.localPosition },
						_undoRotations = new Quaternion[] { componentInstances[i].transform.localRotation },
						_redoPositions = new Vector3[1], // we dont know these values yet
						_redoRotations = new Quaternion[1] // we dont know these values yet
					};
					multiModelStruct[i] = componentStruct;
				}

				undoAction = new MultiModelMoveAction(multiModelStruct, false);
				undoActionType = UndoActionType.MultiModelMove;
			}
			else
			{
				if(_isSceneryAssy)
				{
					undoAction = new MoveSceneryAction(_grabbedInstance.FullPath, _grabbedInstance.transform.localPosition, _grabbedInstance.transform.localRotation);
					undoActionType = UndoActionType.MoveScenery;
				}
				else
				{
					var instanceId = componentInstances[0].AlternativeComponentModel == null ? componentInstances[0].InstanceId : componentInstances[0].AlternativeComponentModel.OriginalComponentModel.ComponentInstance.InstanceId;
					undoAction = new MoveAction(instanceId, componentInstances[0].transform.localPosition, componentInstances[0].transform.localRotation);
					undoActionType = UndoActionType.Move;
				}
			}

			// start up updated holder
			foreach(ComponentInstance child in componentInstances)
			{
				previousComponentInstanceParenting.Add(child, child.transform.parent);
				child.transform.SetParent(grabbedComponentHolder.transform, true);
			}

			// set up the tracking point and parent our grabbed components
			_trackingPoint.localPosition = Vector3.zero;
			_trackingPoint.localRotation = Quaternion.identity;
			grabbedComponentHolder.transform.SetParent(_trackingPoint, true);

			// init the grab
			_isGrabbing = true;
			SetComponentTrackingState(componentInstances, true);

			// clear out any selection boundings
			HideBoundingBoxes(componentInstances);
			List<QuadTree.QuadTree> quadTrees = null;

			// check for transition mode
			if(ApplicationManager.Instance.IsTransitionMode)
			{
				// collect all quadtrees
				foreach(ComponentInstance compInstance in componentInstances)
				{
					// update boxes
					List<QuadTreeItem> items = new List<QuadTreeItem>(compInstance.gameObject.GetComponentsInChildren<QuadTreeItem>());
					foreach(QuadTreeItem item in items)
					{
						item.ForceReset();
					}

					List<QuadTreeBoxContainer> containers = new List<QuadTreeBoxContainer>(compInstance.gameObject.GetComponentsInChildren<QuadTreeBoxContainer>());
					foreach(QuadTreeBoxContainer container in containers)
					{
						container.ForceReset();
					}

					List<QuadTree.QuadTree> quadTreesToAdd = new List<QuadTree.QuadTree>(compInstance.gameObject.GetComponentsInChildren<QuadTree.QuadTree>());
					foreach(QuadTree.QuadTree quadTree in quadTreesToAdd)
					{
						quadTree.ForceReset();
					}

					if(quadTrees == null)
					{
						quadTrees = quadTreesToAdd;
					}
					else
					{
						quadTrees.AddRange(quadTreesToAdd);
					}
				}

				SetQuadTreeEnabledState(quadTrees, false);
			}

			// block trigger, just in case we bleed into the next interaction
			_gestureManager.ReplacePointerTriggerPressed(DummyHandler);

			// we doing all grabs here, if we dont do this, the very first grab will not register undo even though it did do it
			UndoManager.Instance.SetState(false);

			// loop until grab release
			while(_isGrabbing)
			{
				yield return null;
			}

			// restore blocked pointer
			_gestureManager.RestorePointerTriggerPressed(DummyHandler);

			UndoManager.Instance.SetState(true);
			SetComponentTrackingState(componentInstances, false);

			foreach(KeyValuePair<ComponentInstance, Transform> kvp in previousComponentInstanceParenting)
			{
				kvp.Key.transform.SetParent(kvp.Value, true);
			}

			// finish up undo traker
			if(undoActionType == UndoActionType.MultiModelMove)
			{
				// Create a list of repeat counts for each component
				UndoRedoModelStruct[] redoMultiModelStruct = new UndoRedoModelStruct[componentInstances.Count];
				for(int i = 0; i < componentInstances.Count; i++)
				{
					var componentStruct = new UndoRedoModelStruct
					{
						_instanceID = componentInstances[i].AlternativeComponentModel == null ? componentInstances[i].InstanceId : componentInstances[i].AlternativeComponentModel.OriginalComponentModel.ComponentInstance.InstanceId,
						_redoPositions = new Vector3[] { componentInstances[i].transform.localPosition },
						_redoRotations = new Quaternion[] { componentInstances[i].transform.localRotation }
					};
					redoMultiModelStruct[i] = componentStruct;
				}

				(undoAction as MultiModelMoveAction).SetRedoPosition(redoMultiModelStruct);
			}
			else if(undoActionType == UndoActionType.Move)
			{
				(undoAction as MoveAction).SetRedoPosition(componentInstances[0].transform.localPosition, componentInstances[0].transform.localRotation);
			}
			else if(undoActionType == UndoActionType.MoveScenery)
			{
				(undoAction as MoveSceneryAction).SetRedoPosition(componentInstances[0].transform.localPosition, componentInstances[0].transform.localRotation);
			}

			// send undo to server
			if(ApplicationManager.Instance.UndoActionListener != null)
			{
				undoAction.NetworkUndoAction(ApplicationManager.Instance.UndoActionListener);
			}

			// push undo and enabled
			UndoManager.Instance.Add(undoAction);

			if(ApplicationManager.Instance.IsTransitionMode)
			{
				// revert quad trees
				SetQuadTreeEnabledState(quadTrees, true);
			}

			// clean up
			Destroy(grabbedComponentHolder);

			// rebuild nav mesh for the root when we grab it
			if(_isSceneryAssy && NavigationManager.Instance != null)
			{
				// After a scenery grab, the navigation mesh is rebuilt for the grabbed part within
				// its root.
				NavigationManager.Instance.ModifyMeshes(_grabbedRoot.transform, _grabbedInstance.transform);
			}

			// determine if we have ghost available and apply change to the grabbedInstance
			if(IsGrabSnapToggleOn)
			{
				if(_grabbedInstance.GhostCreated && _grabbedInstance.IsComponentInSnappingRange())
				{
					// force return of all cintoo scenery components, they have a parent controlling them, reset the entire thing with a toggle
					if(_grabbedInstance.GetComponentInParent<SceneryAssembly>() || _grabbedInstance.CadFile == null)
					{
						_grabbedInstance.ResetSceneryToGhost();
					}
					else
					{
						_grabbedInstance.ResetToGhost();
					}
				}
				_grabbedInstance.StopGhosts();
			}

			// refresh the minimap
			MinimapManager.Instance.UpdateMapRender();
		}

		public Vector3 GetLowerCentre(Transform transform, Vector3 boundsOfGrabbedComponents)
		{
			// A temporary object scaled to the bounds turns the six face centres of a unit cube
			// into world space. The lowest face centre is then the bottom of the rotated box.
			GameObject tmpGameObject = new GameObject("CalculateLowerBoundsGO");
			tmpGameObject.transform.rotation = transform.rotation;
			tmpGameObject.transform.position = transform.position;
			tmpGameObject.transform.localScale = boundsOfGrabbedComponents;

			// get the center of each extents
			Vector3[] faceCentres = new Vector3[6]
			{
				tmpGameObject.transform.TransformPoint(new Vector3(0.5f, 0, 0)),
				tmpGameObject.transform.TransformPoint(new Vector3(0, 0.5f, 0)),
				tmpGameObject.transform.TransformPoint(new Vector3(0, 0, 0.5f)),
				tmpGameObject.transform.TransformPoint(new Vector3(-0.5f, 0, 0)),
				tmpGameObject.transform.TransformPoint(new Vector3(0, -0.5f, 0)),
				tmpGameObject.transform.TransformPoint(new Vector3(0, 0, -0.5f))
			};

			GameObject.Destroy(tmpGameObject);

			// Find lowest point
			int index = 0;
			for(int i = 1; i < faceCentres.Length; ++i)
			{
				if(faceCentres[i].y < faceCentres[index].y)
				{
					index = i;
				}
			}

			// If we don't add a small offset, we get component intersections and checking the isBelow bool fails.
			faceCentres[index].y += smallPositionOffset;

			// Return the lowest centre of the surface
			return faceCentres[index];
		}

		/// <summary>
		/// Selects the parent of the grabbed instance
		/// </summary>
		private void SelectHierarchy()
		{
			if(_isGrabbing || _isGripping) return;

			// grab touchpad values etc for selecting next object
			Vector2 padValue = _gestureManager.ArrowPadValue;

			// select upwards
			if(padValue.y > 0.1f)
			{
				// check that the object is not the assembly root itself
				if(_grabbedInstance.gameObject != _grabbedRoot)
				{
					// walk up the scenery structure, stopping before the whole model is selected
					List<ComponentInstance> parentSelections = new List<ComponentInstance>();

					Transform tryParent = _grabbedInstance.transform;
					Renderer[] renderers;
					ComponentInstance componentInstance;

					do
					{
						// Walks up one parent at a time until some ancestor shows a bounding box
						// over at least one CAD mesh that is not already highlighted.
						tryParent = tryParent.parent;

						// stop when the next parent is the scenery root
						if(tryParent.parent.gameObject.GetComponent<SceneryAssembly>() && tryParent.parent.gameObject == _grabbedRoot)
						{
							break;
						}

						// stop if we reached the root itself
						if(tryParent.gameObject == _grabbedRoot)
						{
							return;
						}

						// retreive the renderers from the parent.
						// this is currently required to get the names of the children inside the parent (if any)
						renderers = tryParent.GetComponentsInChildren<Renderer>();
						int mLayer = LayerMask.NameToLayer("CADModel");
						for(int i = 0; i < renderers.Length; i++)
						{
							// loop inside all renderers belonging to the cad model named boundary box
							if(renderers[i].gameObject.layer == mLayer && renderers[i].name != "<BoundingBox>")
							{
								// get instance of component
								componentInstance = BaseComponentInstance.EnsureComponentInstance(renderers[i].gameObject, _grabbedRoot.transform);
								if(componentInstance != null && !componentInstance.IsBoundingBoxShowing)
								{
									// find and enforce instance of component and display a hover bounding box around it
									componentInstance.ShowBoundingBox(boxHierarchyMaterial);
									parentSelections.Add(componentInstance);
								}
							}
						}
					}
					while(parentSelections.Count == 0);

					// push to stack
					_sceneryStack.Push(_grabbedInstance);

					// reset the instance away from grabbed object
					_grabbedInstance = BaseComponentInstance.EnsureComponentInstance(tryParent.gameObject, _grabbedRoot.transform);
					_grabbedInstance.ShowBoundingBox(boxHierarchyMaterial);
					// Each level's highlighted children are stored under that level, so stepping
					// back down or a hover change can hide exactly those boxes.
					_assemblyNodes.Add(_grabbedInstance, parentSelections.ToArray());
				}
			}
			else if(padValue.y < 0.1f && _sceneryStack.Count > 0)
			{
				ComponentInstance[] assemblyNodes = _assemblyNodes[_grabbedInstance];
				foreach(ComponentInstance instance in assemblyNodes)
				{
					instance.HideBoundingBox();
				}

				// remove the highlights from the old instance
				_grabbedInstance.HideBoundingBox();

				// clear this off the list of nodes
				_assemblyNodes.Remove(_grabbedInstance);

				// restore the previous instance from stack
				_grabbedInstance = _sceneryStack.Pop();
			}
		}

		/// <summary>
		/// Toggles the hovered instance in the multi selection
		/// </summary>
		private void SelectMulti()
		{
			if(_isGrabbing || _isGripping) return;

			// grab touchpad values etc for selecting next object
			Vector2 padValue = _gestureManager.ArrowPadValue;

			// select upwards
			if(padValue.y > 0.1f)
			{
				if(_grabbedInstance != null)
				{
					// check if exists on the list, if it is on the list, remove it and reset the bounding box state
					if(_selectedInstances.Contains(_grabbedInstance))
					{
						_selectedInstances.Remove(_grabbedInstance);

						// only disable if its not manipulate material anymore
						if(_grabbedInstance.IsBoundingBoxShowing)
						{
							_grabbedInstance.HideBoundingBox();
						}
					}
					else
					{
						if(!_grabbedInstance.IsBoundingBoxShowing)
						{
							_grabbedInstance.ShowBoundingBox(boxHierarchyMaterial);
						}

						// add it back on to the list
						_selectedInstances.Add(_grabbedInstance);
					}
				}
			}
			else if(padValue.y < 0.1f)
			{
				// just clear out all selection highlights and clear out memory
				foreach(ComponentInstance instance in _selectedInstances)
				{
					instance.HideBoundingBox();
				}

				_selectedInstances.Clear();
			}
		}

		private void StartGrabbing()
		{
			if(_isActive && !_gazeManager.IsOnUI)
			{
				ActivateGrab(true);
			}
		}

		private void StartGripping()
		{
			if(_isActive && !_gazeManager.IsOnUI)
			{
				// Grip is refused for scenery under a scenery root. A split component grips its
				// outermost component rather than the hovered mesh.
				if(!_isSceneryAssy || (_topObject == null && _grabbedRoot != null))
				{
					// change to take grab behavior by default
					if(_topObject == null && _grabbedRoot != null)
					{
						_grabbedInstance = _grabbedRoot.GetComponent<ComponentInstance>();
					}

					ActivateGrab(false);
				}
			}
		}

		private void StopGrabbing()
		{
			if(_isGrabbing)
			{
				_isGrabbing = false;

				MinimapManager.Instance.UpdateMapRender();
			}

			// hack to restore UI interactions
			_gestureManager.SetBlockUIInteractionState(false);
		}

		private void StopGripping()
		{
			// check if we actually activated grabbing first
			if(_grabbedInstance != null)
			{
				MinimapManager.Instance.UpdateMapRender();
			}

			if(_isGripping)
			{
				_isGripping = false;
			}
		}

		private void TouchDownHandler()
		{
			Vector2 padValue = _gestureManager.ArrowPadValue;

			// check for touches
			if(padValue.x > 0.1f && padValue.x > 0.1f + Mathf.Abs(padValue.y))
			{
				_rotateAmount = -90;
			}
			else if(padValue.x < 0.1f && padValue.x < -0.1f - Mathf.Abs(padValue.y))
			{
				_rotateAmount = 90;
			}
		}

		private void TouchHandler(Vector2 padValue)
		{
			// check for touches
			if(padValue.y > 0.1f && padValue.y > 0.1f + Mathf.Abs(padValue.x))
			{
				// Removes the 0.1 dead zone from the push, and a press on the pad makes it four
				// times faster.
				_pushAmount = padValue.y - 0.1f;

				if(_gestureManager.IsTouchpadDown)
				{
					_pushAmount *= 4f;
				}
			}
			else if(padValue.y < 0.1f && padValue.y < -0.1f - Mathf.Abs(padValue.x))
			{
				_pushAmount = padValue.y + 0.1f;

				if(_gestureManager.IsTouchpadDown)
				{
					_pushAmount *= 4f;
				}
			}
		}

		private void UndoManagerReset()
		{
			// After undo or redo, clearing the focused object makes the hover loop treat the same
			// object as new and highlight it again.
			if(!_isGripping && !_isGrabbing)
			{
				_focusedObject = null;
			}
		}

		private void OnDestroy()
		{
			if(_hasEvents)
			{
				_gestureManager.PointerTriggerPressed -= StartGripping;
				_gestureManager.PointerTriggerReleased -= StopGripping;
				_gestureManager.GripFollowButtonDown -= StartGrabbing;
				_gestureManager.GripFollowButtonUp -= StopGrabbing;

				UndoManager undoManager = UndoManager.Instance;

				if(undoManager != null)
				{
					undoManager.AdditionalUndoHandlingActions -= UndoManagerReset;
					undoManager.AdditionalRedoHandlingActions -= UndoManagerReset;
				}
			}

			if(_trackingPoint != null)
			{
				Destroy(_trackingPoint.gameObject);
			}

			_gestureManager.ArrowPadPressedDown -= SelectHierarchy;
			_gestureManager.ArrowPadPressedDown -= SelectMulti;
			_gestureManager.MuteScrollWheelMovement = false;
		}

		private void Start()
		{
			_gazeManager = XR.General.BaseGazeManager.Instance;
			_gestureManager = XR.General.BaseGestureManager.Instance;

			_compManager = BaseComponentManagerBase.Instance;
			_trackingPoint = new GameObject("GrabTrackingPoint").transform;
			_trackingPoint.SetParent(_gazeManager.FPSPointerManagerTransform, false);
			floorIndicator.SetActive(false);


			// Splitting happens only in authoring mode and when the preference does not forbid it.
			_canSplitComponents = ProductionLayoutManager.Instance.IsAuthoring && 
				!XR.External.PreferenceManager.Instance.IsTrue("PreventComponentSplit");

			// A LayerMask holds one bit per layer, so log2 of the mask gives the layer index, e.g.
			// a mask of 256 gives layer 8. This only holds when exactly one layer is ticked in the
			// inspector; with several bits set, the truncated log picks the highest one.
			_cadModelLayerValue = (int)Mathf.Log(_cadModelLayer.value, 2);
			_ignoreRaycastLayerValue = (int)Mathf.Log(_ignoreRaycastLayer.value, 2);
			IsGrabSnapToggleOn = false;
		}

		#endregion
	}
}
