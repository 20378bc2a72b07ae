/*
 * Holds the increment size used when the layout moves objects in steps, picked from three presets,
 * a slider or a typed value. Each Set method stores which source is active in _incrementSetting
 * and switches the layout behaviour into increment mode. IncrementValue then reads that source and
 * converts it to metres for the current unit system. OnEnable relabels the presets for the current
 * units, converts the typed value if the units changed since the last enable, and refreshes the
 * slider label.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using XR.Measurement;
using Theorem.InteractionMenu;

namespace XR.ProductionLayout
{
    public class IncrementalOptionsViewModel : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text smallLabel;
        [SerializeField]
        private TMP_Text mediumLabel;
        [SerializeField]
        private TMP_Text largeLabel;
        [SerializeField]
        private TMP_InputField _customInputField;
        [SerializeField]
        private TMP_Text _customValueLabel;
        [SerializeField]
        private Toggle mediumToggle;
        [SerializeField]
        private Toggle customToggle;
        [SerializeField]
        private Toggle _customTextToggle;
        [SerializeField]
        private TMP_Text _incrementalMoveValueText;
        [SerializeField]
        private Slider _incrementalMoveSlider;
        [SerializeField]
        private LayoutBehaviour layoutBehaviour;
        [SerializeField]
        private InteractionMenuSelectable _incrementalToggle;

        /// <summary>
        /// Row 0 holds the metric presets in millimetres and row 1 the imperial presets in inches;
        /// the column is the preset setting 0 to 2.
        /// </summary>
        private readonly int[][] _values = new int[2][] { new int[3] { 20, 100, 500 }, new int[3] { 1, 6, 12 } };
        private const float MM_INCH_CONVERSION_VALUE = 25.4f;
        /// <summary>
        /// Selects the increment source: 0 to 2 are the presets, 3 the slider, 4 the text field.
        /// </summary>
        int _incrementSetting = 0;
        /// <summary>
        /// Slider value in display units: millimetres (slider steps times 10) in metric, inches
        /// otherwise.
        /// </summary>
        int _incrementMoveSliderValue = 0;
        /// <summary>
        /// Typed value in the current display unit, clamped to the slider range for that unit.
        /// </summary>
        float _incrementMoveTextFieldValue = 0;
        /// <summary>
        /// Unit index (0 metric, 1 inches) at the last OnEnable; a difference triggers conversion
        /// of the typed value.
        /// </summary>
        int _previousUnits = 0;

        // Positive Increment sizes
        public float IncrementValue
        {
            get
            {
                int unitIndex = MeasurementConfiguration.DimensionUnits != MeasurementUnitType.Inches ? 0 : 1; // 0 metric, 1 imperial
                // For example, the medium preset in metric returns 100 times MM2M, and in inches 6
                // times INCH2M.
                if (_incrementSetting < 3)
                {
                    // One of the presets is made active by toggle.
                    return _values[unitIndex][_incrementSetting] * (unitIndex == 0 ? GeneralConstants.MM2M : GeneralConstants.INCH2M);
                }
                else // custom toggles are active.
                {
                    // Setting 3 reads the slider value; any other setting above 2 reads the typed
                    // value.
                    return (_incrementSetting == 3 ? _incrementMoveSliderValue : _incrementMoveTextFieldValue) * (unitIndex == 0 ? GeneralConstants.MM2M : GeneralConstants.INCH2M);
                }
            }
        }

        public void SetSmallValue()
        {
            _incrementSetting = 0;
            layoutBehaviour.SetIncrementModeOn();
        }

        public void SetMediumValue()
        {
            _incrementSetting = 1;
            layoutBehaviour.SetIncrementModeOn();
        }

        public void SetLargeValue()
        {
            _incrementSetting = 2;
            layoutBehaviour.SetIncrementModeOn();
        }

        public void SetCustomValue()
        {
            _incrementSetting = 3;
            layoutBehaviour.SetIncrementModeOn();
        }

        public void SetCustomValueText()
        {
            _incrementSetting = 4;
            layoutBehaviour.SetIncrementModeOn();
        }

        public void OnIncrementalMoveSliderValueChanged(float value)
        {
            // Fractional slider values are truncated, and in metric each step is 10 mm, so a
            // slider value of 5.7 gives 50mm.
            int intValue = (int)value;
            if (MeasurementConfiguration.DimensionUnits != MeasurementUnitType.Inches)
            {
                intValue *= 10;
                _incrementalMoveValueText.text = string.Format("{0}mm", intValue);
            }
            else
            {
                _incrementalMoveValueText.text = string.Format("{0}\"", intValue);
            }

            _incrementMoveSliderValue = intValue;
        }

        public void OnIncrementalCustomValueChanged(string value)
        {
            float floatValue;

            // Text that does not parse is ignored and the previous typed value stays in use.
            if (float.TryParse(value, out floatValue))
            {
                _customTextToggle.isOn = true;

                // Convert textbox value to meters
                float maxValue = MeasurementConfiguration.DimensionUnits != MeasurementUnitType.Inches ? _incrementalMoveSlider.maxValue * 10f : _incrementalMoveSlider.maxValue;
                // The minimum is the slider minimum in both units, while the metric maximum is ten
                // times the slider maximum to match the 10 mm slider step.
                float minValue = _incrementalMoveSlider.minValue;

                // Clamp value to incremental move max value
                if (floatValue > maxValue)
                {
                    // Writing the clamped value back makes the field show what is used; with a
                    // slider maximum of 50, typing 600 in metric becomes 500.
                    floatValue = maxValue;
                    _customInputField.text = floatValue.ToString();
                }
                else if (floatValue < minValue)
                {
                    floatValue = minValue;
                    _customInputField.text = floatValue.ToString();
                }

                _incrementMoveTextFieldValue = floatValue;
            }
        }

        private void Awake()
        {
            // Medium is the starting preset, and its toggle is set on to match.
            _incrementSetting = 1;
            mediumToggle.isOn = true;
        }

        private void OnEnable()
        {
            int unitIndex = MeasurementConfiguration.DimensionUnits != MeasurementUnitType.Inches ? 0 : 1; // 0 metric, 1 imperial
            string unit = unitIndex == 0 ? "mm" : "\"";
            smallLabel.text = _values[unitIndex][0].ToString() + unit;
            mediumLabel.text = _values[unitIndex][1].ToString() + unit;
            largeLabel.text = _values[unitIndex][2].ToString() + unit;
            _customValueLabel.text = unit;

            // When units changed between enables, the typed value is converted, so 2 inches
            // becomes 50.8 mm and 254 mm becomes 10 inches, then clamped to the new unit's range.
            if (_previousUnits != unitIndex)
            {
                // Modify textbox value
                _incrementMoveTextFieldValue = unitIndex == 0 ? _incrementMoveTextFieldValue * MM_INCH_CONVERSION_VALUE : _incrementMoveTextFieldValue / MM_INCH_CONVERSION_VALUE;

                // The slider maximum is truncated to an integer before the metric times-10
                // scaling.
                float maxValue = unitIndex == 0 ? (int)_incrementalMoveSlider.maxValue * 10 : (int)_incrementalMoveSlider.maxValue;
                _incrementMoveTextFieldValue = Mathf.Clamp(_incrementMoveTextFieldValue, _incrementalMoveSlider.minValue, maxValue);

                _customInputField.text = _incrementMoveTextFieldValue.ToString();
                _previousUnits = unitIndex;
            }

            // Re-applies the current slider value so its label shows the current unit.
            Refresh();
            // The menu toggle's tooltip stays off while this panel is enabled and is turned back
            // on in OnDisable.
            _incrementalToggle.HasTooltip = false;
            TooltipManager.Instance.HideTooltip();
        }

        private void OnDisable()
        {
            _incrementalToggle.HasTooltip = true;
        }

        public void Refresh()
        {
            OnIncrementalMoveSliderValueChanged(_incrementalMoveSlider.value);
        }

        public void OnIncrementalMoveSliderReleased()
        {
            // Releasing the slider makes it the custom source unless its toggle is already on, in
            // which case the setting is left unchanged.
            if (!customToggle.isOn)
            {
                customToggle.isOn = true;
                SetCustomValue();
            }
        }
    }
}
