/*
 * Shows and hides the pose-editing UI of a poseable model and passes dropdown choices to its
 * controller. Initialise turns the UI on, then stores the controller. When a network client
 * exists, the UI follows the client's presenter flag and tracks its changes; with no client it
 * stays visible. While a guide is loading, a coroutine waits for the guides manager, subscribes to
 * its mode changes and hides the whole object until author mode is reported. OnDestroy removes
 * only the subscriptions that were made, which _inSession and _isGuides record.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using Tallafen.Guides;
using XR.MultiUserClient;
using XR.ProductionLayout;

namespace XR.CharactersPosed
{
    public class PoseableUIManagerBase : MonoBehaviour
    {
        [SerializeField] [FormerlySerializedAs("poseableUI")] protected GameObject _poseableUI = null;
        [SerializeField] [FormerlySerializedAs("maximizedPoseableUI")] private GameObject _maximizedPoseableUI = null;
        [SerializeField] [FormerlySerializedAs("minimizedPoseableUI")] private GameObject _minimizedPoseableUI = null;

        protected PoseController _poseController;
        
        bool _isHost = false;
        bool _inSession;

        /// <summary>
        /// Exactly one of the two layouts is active: true shows the maximised one, false the
        /// minimised one.
        /// </summary>
        public void SetUIVisibilityState(bool maximize)
        {
            _minimizedPoseableUI.SetActive(!maximize);
            _maximizedPoseableUI.SetActive(maximize);
        }

        /// <summary>
        /// Needs a stored controller, so it only works once InitialiseController has run.
        /// </summary>
        public void DeletePoseableModel()
        {
            LayoutBehaviour.Instance.DeleteComponentByInstance(_poseController.ComponentInstance);
        }

        void HostChanged(bool isHost)
        {
            _isHost = isHost;
            
            // Non-presenters lose the pose UI entirely. The maximised or minimised choice inside
            // it is left as it was.
            _poseableUI.SetActive(_isHost);
        }

        protected void InitialiseController(PoseController poseController)
        {
            _poseController = poseController;
            
            if (BaseNetworkClientMain.Instance != null)
            {
                _inSession = true;
                HostChanged(BaseNetworkClientMain.Instance.IsPresenter);

                // Removed first, so initialising again leaves one subscription for OnDestroy.
                BaseNetworkClientMain.Instance.OnPresenterStateChange -= HostChanged;
                BaseNetworkClientMain.Instance.OnPresenterStateChange += HostChanged;
            }
            else
            {
                // With no network client the local user is treated as the host, so the UI stays
                // visible.
                HostChanged(true);
            }
        }

        protected virtual void OnDestroy()
        {
            // _inSession is set only when a client existed at initialisation, so the unsubscribe
            // runs only where a subscription was made.
            if (_inSession)
            {
                BaseNetworkClientMain.Instance.OnPresenterStateChange -= HostChanged;
            }
        }
    }
    
    public class PoseableUIManager : PoseableUIManagerBase
    {
        [SerializeField] TMP_Dropdown _posesDropdown;
        
        bool _isGuides;

        public void OnPoseDropdownValueChanged(int poseIndex)
        {
            // Dropdown changes that arrive before Initialise are ignored.
            if (_poseController != null)
            {
                _poseController.ChangePose(poseIndex);
            }
        }

        public void EnsureCorrectDropdownItem(int index)
        {
            // Assigns only when the value differs, so matching the controller's pose is a no-op
            // when the dropdown already shows it.
            if (_posesDropdown.value != index)
            {
                _posesDropdown.value = index;
            }
        }
        
        public void Initialise(PoseController poseController)
        {
            // Turned on before InitialiseController, which may hide it again for a non-presenter.
            _poseableUI.SetActive(true);
            
            InitialiseController(poseController);

            //If creating this poseable in a guide, delay its visibility until we know what is the proper situation. 
            if (VRStart.Instance != null && VRStart.Instance.IsLoadingGuide)
            {
                StartCoroutine(AwaitGuideLoad());
            }
        }

        IEnumerator AwaitGuideLoad()
        {
            // Polls once per frame until the guides manager exists.
            yield return new WaitUntil(() => GuidesManager.Instance != null);
            
            GuidesManager.Instance.OnModeChange += OnGuidesModeChange;

            // The object stays hidden until OnGuidesModeChange reports author mode. _isGuides
            // tells OnDestroy to remove the handler.
            gameObject.SetActive(false);
            _isGuides = true;
        }

        void OnGuidesModeChange()
        {
            gameObject.SetActive(GuidesManager.Instance.IsAuthorMode);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (_isGuides)
            {
                GuidesManager.Instance.OnModeChange -= OnGuidesModeChange;
            }
        }
    }
}
