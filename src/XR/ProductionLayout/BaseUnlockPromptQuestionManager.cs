using UnityEngine;
using XR.General;
using Theorem.PathAnalysis;
using TMPro;
using UnityEngine.UI;

namespace XR.ProductionLayout
{
    /// <summary>
    /// Shows a timed prompt asking whether to unlock a component or its whole group, closing on
    /// timeout, on confirm or cancel, or once the target gets unlocked elsewhere.
    /// </summary>
    public class BaseUnlockPromptQuestionManager : MonoBehaviour
    {
        [Header("Timeout Duration")]
        //How long the prompt should ask for before it times out and gets closed.
        [SerializeField]
        float _promptTimeoutLength = 15;

        [Header("Layout Behaviour")]
        [SerializeField]
        LayoutBehaviour _layoutBehaviour;

        [Header("Path Analysis Manager")]
        [SerializeField]
        PathAnalysisManager _pathAnalysisManager;

        [Header("Progress Bar")]
        [SerializeField]
        ProgressBarDisplay _progressBar;

        [Header("Header")]
        [SerializeField]
        TextMeshProUGUI _headerText;

        [Header("Content")]
        [SerializeField]
        Image _componentImage; // The image to display for the component.
        [SerializeField]
        Sprite _defaultImage; // The image to display for the component if the component has no image.
        [SerializeField]
        Sprite _groupedComponentImage; 
        [SerializeField]
        GameObject _singleComponentMessage; // The text message to display for a single component.
        [SerializeField]
        GameObject _groupedComponentMessage; // The text message to display for a grouped component.

        ComponentInstance _componentInstance;

        //Flag to track if the prompt should be confirmed or cancelled as soon as a valid object is hit.
        bool _promptPending = false;
        float _currentRequestTime = 0f;

        /// <summary>
        /// Set in Awake by casting this; stays null if the attached script is this base class
        /// rather than UnlockPromptQuestionManager.
        /// </summary>
        public static UnlockPromptQuestionManager Instance { get; private set; }

        /// <summary>
        /// A prompt may not open or stay open while a path analysis recording is running; with no
        /// manager assigned it is always allowed.
        /// </summary>
        private bool IsPromptDisplayPossible
        {
            get
            {
                if (_pathAnalysisManager != null && _pathAnalysisManager.IsRecordingInProgress)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Resets the timer and fills the progress bar before showing, so each new request gets the
        /// full timeout.
        /// </summary>
        public void ShowPrompt(ComponentInstance componentInstance)
        {
            if (!IsPromptDisplayPossible)
            {
                return;
            }

            _currentRequestTime = 0f;
            SetPromptDisplay(componentInstance);
            _progressBar.SetProgress(1f);
            ShowPrompt();
        }

        /// <summary>
        /// Groups are unlocked by their group index, single components by their instance id.
        /// </summary>
        public void ConfirmUnlock()
        {
            GroupedComponent groupedComponent = _componentInstance.GetComponent<GroupedComponent>();
            bool isGroupedComponent = groupedComponent != null;

            // This will have to be evaluated before closing the prompt as ClosePrompt sets
            // the _componentInstance field to null.
            int instanceIDToUnlock = isGroupedComponent ? groupedComponent.GroupedIndex : _componentInstance.InstanceId;

            ClosePrompt();

            if (isGroupedComponent)
            {
                LayoutBehaviour.Instance.ComponentGroupUnlock(instanceIDToUnlock);
            }
            else
            {
                LayoutBehaviour.Instance.ComponentUnlocked(instanceIDToUnlock);
            }
        }


        public void CancelUnlock()
        {
            ClosePrompt();
        }

        /// <summary>
        /// The group wording and image are used only for groups of more than one member; a group of
        /// one is shown like a single component.
        /// </summary>
        private void SetPromptDisplay(ComponentInstance componentInstance)
        {
            _componentInstance = componentInstance;

            GroupedComponent groupedComponent = _componentInstance.GetComponent<GroupedComponent>();
            bool useMultipleMessage = groupedComponent != null;
            if (useMultipleMessage)
            {
                useMultipleMessage = GroupingManager.Instance.GetGroupedCollectionCount(groupedComponent.GroupedIndex) > 1;
            }
  

            if (useMultipleMessage)
            {
                // The header gives the live member count, e.g. "Unlock 4 Components?" for a group
                // of four.
                _headerText.text = string.Format("Unlock {0} Components?", GroupingManager.Instance.GetGroupedCollectionCount(groupedComponent.GroupedIndex));
                _componentImage.sprite = _groupedComponentImage;
            }
            else
            {
                _headerText.text = "Unlock " + _componentInstance.CadFile.Name + "?";
                if (_componentInstance.CadFile.HasImage)
                {
                    _componentImage.sprite = _componentInstance.CadFile.ImageSprite;
                }
                else
                {
                    _componentImage.sprite = _defaultImage;
                }
            }

            _singleComponentMessage.SetActive(!useMultipleMessage);
            _groupedComponentMessage.SetActive(useMultipleMessage);
        }

        /// <summary>
        /// Virtual so a derived manager can add behaviour when the prompt appears.
        /// </summary>
        protected virtual void ShowPrompt()
        {
            _promptPending = true;
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Also runs from Awake, so the prompt starts hidden with no pending request.
        /// </summary>
        private void ClosePrompt()
        {
            _componentInstance = null;
            _promptPending = false;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Only an unlock of the prompted instance matters; for a group, the prompt closes only
        /// once no member is still of type Locked.
        /// </summary>
        private void OnComponentLockedStateChanged(int instanceID, bool locked)
        {
            if (_componentInstance != null)
            {
                if (_componentInstance.InstanceId == instanceID && !locked)
                {
                    GroupedComponent group = _componentInstance.GetComponent<GroupedComponent>();
                    if (group != null)
                    {
                        foreach (GroupedComponent member in GroupingManager.Instance.GetGroupedCollection(group.GroupedIndex))
                        {
                            // If not all components of a group are unlocked, don't stop selecting the object.
                            // If they are, also close the unlock prompt window.
                            if (BaseComponentManagerBase.Instance.GetLayoutData(member.gameObject).Type == ComponentType.Locked)
                            {
                                return;
                            }
                        }
                    }
                    CancelUnlock();
                }
            }
        }

        private void Awake()
        {
            Instance = this as UnlockPromptQuestionManager;
            ClosePrompt();
            // Unsubscribed in OnDestroy; the serialized layout behaviour must be assigned or Awake
            // throws.
            _layoutBehaviour.OnComponentLockedStateChanged += OnComponentLockedStateChanged;
        }

        private void Update()
        {
            if (_promptPending)
            {
                // If the object is no longer valid, close this prompt.
                if (_componentInstance == null || !IsPromptDisplayPossible)
                {
                    CancelUnlock();
                }

                // Counting continues in the same frame after a cancel; the progress bar is still
                // updated once before Update stops running on the deactivated object.
                _currentRequestTime += Time.deltaTime;

                // If the request has timed out, close this prompt.
                if (_currentRequestTime > _promptTimeoutLength)
                {
                    CancelUnlock();
                    return;
                }

                // Update the progress bar to represent the portion of time left.
                _progressBar.SetProgress((_promptTimeoutLength - _currentRequestTime) / _promptTimeoutLength);
            }
        }

        private void OnDestroy()
        {
            _layoutBehaviour.OnComponentLockedStateChanged -= OnComponentLockedStateChanged;
        }
    }
}
