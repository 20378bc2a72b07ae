/*
 * Connects the constraint panel's toggles and sliders to the active object's TransformConstraints.
 * UI events write straight into the constraints, and each limit change redraws that axis's arc
 * through the visualiser. Subclasses pick the object in UpdateActiveConstrainableObject, then call
 * UpdateTogglesAndFieldsWithCorrectValues and UpdateSliders, or SetPanelToDefaults, to bring the
 * controls into line. Every handler reads the constraints through _activeObject, so one must be
 * set before any control is used.
 */
using UnityEngine;
using UnityEngine.UI;
using XR.General;
using XR.ProductionLayout;

namespace Tallafen.Guides.ViewModels
{
    /// <summary>
    /// Panel of an object's transform constraints: translation and rotation locks by axis, and
    /// rotation limits, shown as arcs on the object while they are set.
    /// </summary>
    public abstract class TransformConstraintsPanel : MonoBehaviour
    {
        [SerializeField] protected Toggle _lockManipulationInXToggle;
        [SerializeField] protected Toggle _lockManipulationInYToggle;
        [SerializeField] protected Toggle _lockManipulationInZToggle;
        [SerializeField] private Toggle _lockRotationInXToggle;
        [SerializeField] private Toggle _lockRotationInYToggle;
        [SerializeField] private Toggle _lockRotationInZToggle;
        [SerializeField] private Slider _rotationLimitXMinSlider;
        [SerializeField] private Slider _rotationLimitXMaxSlider;
        [SerializeField] private Slider _rotationLimitYMinSlider;
        [SerializeField] private Slider _rotationLimitYMaxSlider;
        [SerializeField] private Slider _rotationLimitZMinSlider;
        [SerializeField] private Slider _rotationLimitZMaxSlider;
        [SerializeField] private RotationalLimitVisualiser _limitVisualiser;

        /// <summary>
        /// Object whose constraints the panel edits; subclasses set it.
        /// </summary>
        protected ComponentInstance _activeObject;

        private TransformConstraints Constraints => _activeObject.Constraints;

        /// <summary>
        /// Order matters: index i here pairs with index i of the locks array in
        /// UpdateTogglesAndFieldsWithCorrectValues, so translation X, Y and Z come before rotation
        /// X, Y and Z. A new array is built each time the property is read.
        /// </summary>
        private Toggle[] Toggles => new[] { _lockManipulationInXToggle, _lockManipulationInYToggle, _lockManipulationInZToggle, _lockRotationInXToggle, _lockRotationInYToggle, _lockRotationInZToggle };

        /// <summary>
        /// Ordered as minimum then maximum for X, Y and Z, matching the limits array in
        /// UpdateSliders; for example, index 3 is the Y maximum slider.
        /// </summary>
        private Slider[] Sliders => new[] { _rotationLimitXMinSlider, _rotationLimitXMaxSlider, _rotationLimitYMinSlider, _rotationLimitYMaxSlider, _rotationLimitZMinSlider, _rotationLimitZMaxSlider };

        public abstract void UpdateActiveConstrainableObject(IConstrainable constrainable);

        public virtual void OnLockManipulationInXToggled(bool isOn) => Constraints.LockTranslationX = isOn;

        public virtual void OnLockManipulationInYToggled(bool isOn) => Constraints.LockTranslationY = isOn;

        public virtual void OnLockManipulationInZToggled(bool isOn) => Constraints.LockTranslationZ = isOn;

        public virtual void OnLockRotationInXToggled(bool isOn) => Constraints.LockRotationX = isOn;

        public virtual void OnLockRotationInYToggled(bool isOn) => Constraints.LockRotationY = isOn;

        public virtual void OnLockRotationInZToggled(bool isOn) => Constraints.LockRotationZ = isOn;

        /// <summary>
        /// The refresh buttons re-record the reference rotation, which all axes share, but redraw
        /// only the pressed axis's arc.
        /// </summary>
        public virtual void OnRefreshXLimitsPressed() => RefreshLimits(TransformConstraintHandler.Axis.X);

        public virtual void OnRefreshYLimitsPressed() => RefreshLimits(TransformConstraintHandler.Axis.Y);

        public virtual void OnRefreshZLimitsPressed() => RefreshLimits(TransformConstraintHandler.Axis.Z);

        /// <summary>
        /// Each limit setter stores the value, then redraws the arc of its own axis so the view
        /// follows the slider at once.
        /// </summary>
        public virtual void OnRotationLimitXMinSet(float value)
        {
            Constraints.LocalMinXRotation = value;
            ShowLimits(TransformConstraintHandler.Axis.X);
        }

        public virtual void OnRotationLimitXMaxSet(float value)
        {
            Constraints.LocalMaxXRotation = value;
            ShowLimits(TransformConstraintHandler.Axis.X);
        }

        public virtual void OnRotationLimitYMinSet(float value)
        {
            Constraints.LocalMinYRotation = value;
            ShowLimits(TransformConstraintHandler.Axis.Y);
        }

        public virtual void OnRotationLimitYMaxSet(float value)
        {
            Constraints.LocalMaxYRotation = value;
            ShowLimits(TransformConstraintHandler.Axis.Y);
        }

        public virtual void OnRotationLimitZMinSet(float value)
        {
            Constraints.LocalMinZRotation = value;
            ShowLimits(TransformConstraintHandler.Axis.Z);
        }

        public virtual void OnRotationLimitZMaxSet(float value)
        {
            Constraints.LocalMaxZRotation = value;
            ShowLimits(TransformConstraintHandler.Axis.Z);
        }

        protected void UpdateTogglesAndFieldsWithCorrectValues()
        {
            bool[] locks = { Constraints.LockTranslationX, Constraints.LockTranslationY, Constraints.LockTranslationZ, Constraints.LockRotationX, Constraints.LockRotationY, Constraints.LockRotationZ };
            // SetIsOnWithoutNotify keeps loading the values from firing the toggle handlers, which
            // would write them back into the constraints.
            for (int i = 0; i < locks.Length; i++)
            {
                Toggles[i].SetIsOnWithoutNotify(locks[i]);
            }
        }

        protected void UpdateSliders()
        {
            float[] limits = { Constraints.LocalMinXRotation, Constraints.LocalMaxXRotation, Constraints.LocalMinYRotation, Constraints.LocalMaxYRotation, Constraints.LocalMinZRotation, Constraints.LocalMaxZRotation };
            // Values are set without notify for the same reason; otherwise each slider's handler
            // would store its value again and redraw an arc.
            for (int i = 0; i < limits.Length; i++)
            {
                Sliders[i].SetValueWithoutNotify(limits[i]);
            }
        }

        /// <summary>
        /// Every lock off, every limit at 0, and no limits shown.
        /// </summary>
        protected void SetPanelToDefaults()
        {
            // Controls are reset without notify, so the active object's constraints are left as
            // they are.
            foreach (Toggle toggle in Toggles)
            {
                toggle.SetIsOnWithoutNotify(false);
            }
            foreach (Slider slider in Sliders)
            {
                slider.SetValueWithoutNotify(0f);
            }
            _limitVisualiser.ClearVisuals();
        }

        /// <summary>
        /// The limits are taken from the object's rotation as it stands now.
        /// </summary>
        private void RefreshLimits(TransformConstraintHandler.Axis axis)
        {
            // The world rotation, not the local one, is stored; the arc drawn next uses the
            // updated constraints.
            Constraints.OriginalRotation = _activeObject.transform.rotation;
            ShowLimits(axis);
        }

        /// <summary>
        /// Passes the object's game object, the whole constraints object and the axis to the
        /// visualiser.
        /// </summary>
        private void ShowLimits(TransformConstraintHandler.Axis axis) => _limitVisualiser.VisualiseLimits(_activeObject.gameObject, Constraints, axis);
    }
}
