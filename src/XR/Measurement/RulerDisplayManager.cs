/*
 * Single instance holding ruler label settings and formatting distances. A raw length is divided
 * by the global scale, converted to the configured unit, then printed with trailing zeros trimmed.
 * Instance is set in Awake and cleared only by this same object's OnDestroy.
 */
using System.Globalization;
using UnityEngine;
namespace XR.Measurement
{
    public class RulerDisplayManager : MonoBehaviour
    {
        public static RulerDisplayManager Instance { get; private set; }
        public float LabelAboveNodeHeight => m_labelAboveNodeHeight;
        public float LabelHeight => _lineHeight;
        [SerializeField]
        [Range(0, 6)]
        private int m_decimalPlaces = 3;
        [SerializeField]
        private float m_labelAboveNodeHeight = 0.075f;
        [SerializeField]
        private float _lineHeight = 0.010f;
        private float _scale = 1f;
        public bool IsDeleteMode { get; set; } = false;
        public void SetGlobalScale(float scale)
        {
            // Zero or negative scales fall back to 1, which avoids dividing by zero in
            // GetDistanceString.
            _scale = scale > 0 ? scale : 1;
        }
        public string GetDistanceString(float value)
        {
            float unitMultiplier = 1f;
            string unitText = "m";

            switch (MeasurementConfiguration.DimensionUnits)
            {
                case MeasurementUnitType.Millimeters:
                    unitMultiplier = 1000f;
                    unitText = "mm";
                    break;
                case MeasurementUnitType.Inches:
                    unitMultiplier = 39.37008f;
                    unitText = "in";
                    break;
            }
            // For example, value 2.5 with scale 2 in millimetres gives 1.25 × 1000 = 1250, printed
            // as "1250.000" and trimmed to "1250mm"; any unit other than millimetres or inches
            // uses metres.
            float actualValue = value / _scale * unitMultiplier;
            // "F" without a precision uses NumberDecimalDigits, so m_decimalPlaces sets the
            // digits, and a fresh NumberFormatInfo uses "." as the separator.
            var distString = string.Format(new NumberFormatInfo { NumberDecimalDigits = m_decimalPlaces }, "{0:F}", actualValue);
            // Trimming only when a point exists stops whole numbers such as "1200" (possible with
            // zero decimal places) from losing their zeros.
            if (distString.Contains("."))
            {
                distString = distString.TrimEnd('0');
                distString = distString.TrimEnd('.');
            }
           
            return $"{distString}{unitText}";
        }
        private void Awake()
        {
            Instance = this;
        }
        private void OnDestroy()
        {
            // Prevents an older instance being destroyed from clearing a newer one's registration.
            if (Instance == this)
                Instance = null;
        }
    }
}
