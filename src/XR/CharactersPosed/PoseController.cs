/*
 * Lets a poseable character change pose. Initialise runs once: it finds the layout record for the
 * enclosing component instance and the layout action listener, then applies the starting pose
 * through ChangePose. ChangePose ignores an index equal to the stored one; otherwise it stores the
 * index and calls SetPose. SetPose writes the index to the animator, to the layout record and to
 * the UI dropdown. When this client is the presenter, ChangePose also reports the new pose to the
 * listener. PoseController then initialises its UI manager with itself once the base setup is
 * done.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using XR.ProductionLayout;

namespace XR.CharactersPosed
{
    public class PoseControllerBase : MonoBehaviour
    {
        [SerializeField] protected PoseableUIManager _uiManager;
        [SerializeField] private Animator animator;

        private bool _hasInitialised;
        private int _currentPoseIndex;
        private ILayoutActionListener _layoutActionListener;
        private LayoutComponentPoseable _linkedLayoutComponent;
        
        private ComponentInstance _componentInstance;
        /// <summary>
        /// The search starts at the parent and goes upward, so a ComponentInstance on this object
        /// itself is never found. The first non-null result is cached for later calls.
        /// </summary>
        public ComponentInstance ComponentInstance
        {
            get
            {
                if (_componentInstance == null)
                {
                    _componentInstance = transform.parent.GetComponentInParent<ComponentInstance>();
                }
                return _componentInstance;
            }
        }

        public virtual void Initialise(int initialPose)
        {
            if (!_hasInitialised)
            {
                // The record is looked up by InstanceId and cast with as, so it is null when the
                // record is not a LayoutComponentPoseable. ChangePose needs it, which is why the
                // lookups come before the first pose change.
                _linkedLayoutComponent = BaseComponentManagerBase.Instance.GetLayoutDataById(ComponentInstance.InstanceId) as LayoutComponentPoseable;

                _layoutActionListener = ApplicationManager.Instance.LayoutActionListener;
                
                // _currentPoseIndex starts at 0, so an initial pose of 0 counts as unchanged and
                // SetPose is never called for it.
                ChangePose(initialPose);
                _hasInitialised = true;
            }
            else
            {
                Debug.LogWarning("PoseController has already initialised");
            }
        }
        
        /// <summary>
        /// Applies a pose with no equality check and no network message. The layout record keeps
        /// the index as text, so 3 becomes "3".
        /// </summary>
        public virtual void SetPose(int index)
        {
            animator.SetInteger("PoseIndex", index);
            _linkedLayoutComponent.Pose = index.ToString();

            _uiManager.EnsureCorrectDropdownItem(index);
        }

        public void ChangePose(int index)
        {
             //Only change the pose if the pose values are different
            if (_currentPoseIndex != index)
            {
                // The index is stored before SetPose runs. If setting the dropdown feeds back into
                // ChangePose, that nested call finds equal values and stops at once.
                _currentPoseIndex = index;
                
                SetPose(_currentPoseIndex);
                
                //Send a message to sync the presenter and layout info.
                if (_layoutActionListener != null && MultiUserClient.BaseNetworkClientMain.Instance != null && MultiUserClient.BaseNetworkClientMain.Instance.IsPresenter)
                {
                    // Only a presenting client sends the change. With no listener or no network
                    // client the pose stays local.
                    _layoutActionListener.PoseablePoseChange(ComponentInstance.InstanceId, _currentPoseIndex);
                }
            }
        }
    }
    
    public class PoseController : PoseControllerBase
    {
        public override void Initialise(int initialPose)
        {
            base.Initialise(initialPose);
            
            // Runs after the base, so the starting pose is already applied when the UI manager
            // receives this controller.
            _uiManager.Initialise(this);
        }
    }
}
