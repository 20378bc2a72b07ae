/*
 * Guides version of the transform constraints tab. Every base constraint handler is wrapped so
 * that, after the base applies the change, the current guides object's constraints are saved
 * through the data manager. Toggle and button handlers close an open manipulation box and reopen
 * it afterwards, using _switchManipulationBoxBackOn. Slider handlers close the box without
 * reopening it. Position-lock toggles are refused for a ghost parent that has a ghost. Only
 * GuidesObject constrainables are accepted; anything else is logged as a warning.
 */
using System;
using Tallafen.Guides.ViewModels;
using UnityEngine;

namespace Tallafen.Guides.UI
{
    public class GuidesTransformConstraintsPanel : TransformConstraintsPanel, ITabbedPanel
    {
        private GuidesManager _guidesManager;
        /// <summary>
        /// This holds the guides object whose CompInstance is stored in the base _activeObject; the
        /// two are set and cleared together.
        /// </summary>
        private GuidesObject _guidesObject;
        private AuthorMenuInfoPanel _infoPanel;

        // used to track if manipulation box needs to be temporarily turned off and back on for data saving
        private bool _switchManipulationBoxBackOn;

        #region ITabbedPanel
        public string PanelName => "Transform Constraints";
        public PanelTab RespectiveTab { get; private set; }

        /// <summary>
        /// Activating with an object refreshes toggles, fields and sliders from it. Activating with
        /// no object, or deactivating, resets the panel to defaults.
        /// </summary>
        public void SetPanelActiveState(bool active)
        {
            gameObject.SetActive(active);

            if (active)
            {
                if (_activeObject != null)
                {
                    UpdateTogglesAndFieldsWithCorrectValues();
                    UpdateSliders();
                }
                else
                {
                    SetPanelToDefaults();
                }
            }
            else
            {
                SetPanelToDefaults();
            }

            AuthorMenuInfoPanel.Instance.RebuildLayout();
        }

        public void SetRespectiveTab(PanelTab tab)
        {
            RespectiveTab = tab;
        }
        #endregion

        public override void UpdateActiveConstrainableObject(IConstrainable constrainable)
        {
            // The as cast gives null for anything that is not a GuidesObject, so only guides
            // objects reach the typed overload.
            if (constrainable as GuidesObject != null)
            {
                // The cast makes the call resolve to the GuidesObject overload below, not back
                // into this override.
                UpdateActiveConstrainableObject(constrainable as GuidesObject);
            }
            else
            {
                Debug.LogWarning("In Guides, the active constrainable should be a GuidesObject.");
            }
        }

        /// <summary>
        /// Null clears both references and resets the panel. A non-null object without a
        /// CompInstance leaves the previous selection and values unchanged.
        /// </summary>
        public void UpdateActiveConstrainableObject(GuidesObject guidesObject)
        {
            if(guidesObject == null)
            {
                _guidesObject = null;
                _activeObject = null;
                SetPanelToDefaults();
                return;
            }

            if (guidesObject.CompInstance != null)
            {
                _guidesObject = guidesObject;
                _activeObject = guidesObject.CompInstance;

                UpdateTogglesAndFieldsWithCorrectValues();
                UpdateSliders();
            }
        }

        public override void OnLockManipulationInXToggled(bool isOn)
        {
            // A ghost parent that has a ghost may not have position locks. The toggle is forced
            // off without calling the base handler or saving.
            if(_guidesObject != null && _guidesObject.IsGhostParent && _guidesObject.AsGhostParent.HasGhost)
            {
                // The fail sound plays only when the user tries to switch the lock on; switching
                // it off is reset silently.
                if(isOn)
                    AudioFeedbackManager.Instance.Fail(ApplicationManager.Instance.CurrentViewCamera.transform.position);
                // Setting the toggle without notify keeps this handler from being called again.
                _lockManipulationInXToggle.SetIsOnWithoutNotify(false);
                return;
            }

            HandleTogglePress(base.OnLockManipulationInXToggled, isOn);
        }

        public override void OnLockManipulationInYToggled(bool isOn)
        {
            if (_guidesObject != null && _guidesObject.IsGhostParent && _guidesObject.AsGhostParent.HasGhost)
            {
                if(isOn)
                    AudioFeedbackManager.Instance.Fail(ApplicationManager.Instance.CurrentViewCamera.transform.position);
                _lockManipulationInYToggle.SetIsOnWithoutNotify(false);
                return;
            }

            HandleTogglePress(base.OnLockManipulationInYToggled, isOn);
        }

        public override void OnLockManipulationInZToggled(bool isOn)
        {
            if (_guidesObject != null && _guidesObject.IsGhostParent && _guidesObject.AsGhostParent.HasGhost)
            {
                if(isOn)
                    AudioFeedbackManager.Instance.Fail(ApplicationManager.Instance.CurrentViewCamera.transform.position);
                _lockManipulationInZToggle.SetIsOnWithoutNotify(false);
                return;
            }

            HandleTogglePress(base.OnLockManipulationInZToggled, isOn);
        }

        public override void OnLockRotationInXToggled(bool isOn)
        {
            // Rotation locks have no ghost check and always go through the save path.
            HandleTogglePress(base.OnLockRotationInXToggled, isOn);
        }

        public override void OnLockRotationInYToggled(bool isOn)
        {
            HandleTogglePress(base.OnLockRotationInYToggled, isOn);
        }

        public override void OnLockRotationInZToggled(bool isOn)
        {
            HandleTogglePress(base.OnLockRotationInZToggled, isOn);
        }

        public override void OnRefreshXLimitsPressed()
        {
            HandleButtonPress(base.OnRefreshXLimitsPressed);
        }

        public override void OnRefreshYLimitsPressed()
        {
            HandleButtonPress(base.OnRefreshYLimitsPressed);
        }

        public override void OnRefreshZLimitsPressed()
        {
            HandleButtonPress(base.OnRefreshZLimitsPressed);
        }

        public override void OnRotationLimitXMinSet(float value)
        {
            HandleSliderInput(base.OnRotationLimitXMinSet, value);
        }

        public override void OnRotationLimitXMaxSet(float value)
        {
            HandleSliderInput(base.OnRotationLimitXMaxSet, value);
        }

        public override void OnRotationLimitYMinSet(float value)
        {
            HandleSliderInput(base.OnRotationLimitYMinSet, value);
        }

        public override void OnRotationLimitYMaxSet(float value)
        {
            HandleSliderInput(base.OnRotationLimitYMaxSet, value);
        }

        public override void OnRotationLimitZMinSet(float value)
        {
            HandleSliderInput(base.OnRotationLimitZMinSet, value);
        }

        public override void OnRotationLimitZMaxSet(float value)
        {
            HandleSliderInput(base.OnRotationLimitZMaxSet, value);
        }
        

        /// <summary>
        /// The order matters: close the box, apply the base change, save, then reopen. The save
        /// comes after the base call so it includes the new value.
        /// </summary>
        private void HandleTogglePress(Action<bool> methodToCall, bool value)
        {
            CheckManipulationBoxIsOff();

            methodToCall(value);
            _guidesManager.DataManager.SaveConstraints(_guidesObject);

            SwitchOnManipulationBoxIfRequired();
        }

        private void HandleButtonPress(Action methodToCall)
        {
            CheckManipulationBoxIsOff();

            methodToCall();
            _guidesManager.DataManager.SaveConstraints(_guidesObject);

            SwitchOnManipulationBoxIfRequired();
        }

        /// <summary>
        /// Unlike toggles and buttons, this leaves _switchManipulationBoxBackOn untouched, so the
        /// box stays closed after a slider change.
        /// </summary>
        private void HandleSliderInput(Action<float> methodToCall, float value)
        {
            GuidesManipulationHandler.EndManipulation(); // turns off the manlipulation box because sliders are too slow to reliably update the box when it's open
            methodToCall(value);
            _guidesManager.DataManager.SaveConstraints(_guidesObject);
        }

        private void CheckManipulationBoxIsOff()
        {
            // The flag is set only when a box was open, so SwitchOnManipulationBoxIfRequired
            // reopens nothing otherwise.
            if (GuidesManipulationHandler.IsManipulating)
            {
                _switchManipulationBoxBackOn = true;
                GuidesManipulationHandler.EndManipulation();
            }
        }

        private void SwitchOnManipulationBoxIfRequired()
        {
            if (_switchManipulationBoxBackOn)
            {
                // The flag is cleared before reopening so one close is paired with exactly one
                // reopen.
                _switchManipulationBoxBackOn = false;
                GuidesManipulationHandler.ManipulateObject(_guidesObject);
            }
        }

        private void Start()
        {
            // _guidesManager is assigned here, so the save calls need Start to have run first.
            _guidesManager = GuidesManager.Instance;
            _infoPanel = GetComponentInParent<AuthorMenuInfoPanel>();
        }
    }
}
