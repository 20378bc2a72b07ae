using System.Globalization;
using UnityEngine;

namespace XR.Utility
{
    /// <summary>
    /// Colour helpers.
    /// </summary>
    public static class ColorExtensions
    {
        /// <summary>
        /// The colour as "RGB(r, g, b)", each from 0 to 1 with three decimals.
        /// </summary>
        public static string ToRGBString(this Color colour) => string.Format(CultureInfo.InvariantCulture, "RGB({0:0.000}, {1:0.000}, {2:0.000})", colour.r, colour.g, colour.b);

        /// <summary>
        /// The colour of a string that ToRGBString made.
        /// </summary>
        public static Color FromRGBString(string rgb)
        {
            string[] parts = rgb.Substring(4, rgb.Length - 5).Split(',');
            float Part(int index) => float.Parse(parts[index], CultureInfo.InvariantCulture);
            return new Color(Part(0), Part(1), Part(2));
        }
    }
}
