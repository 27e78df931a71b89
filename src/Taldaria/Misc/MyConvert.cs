/*
 * Parses text to int or float with the invariant culture, so results never depend on machine
 * locale; null or overflowing input also yields 0.
 */
using System.Globalization;

namespace Taldaria.Misc
{
    /// <summary>
    /// Text to numbers; empty or bad text gives 0.
    /// </summary>
    public class MyConvert
    {
        public static int toInt32(string s)
        {
            int v;
            // "1,000" gives 0, since Integer style has no thousands separators.
            return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
        }

        public static float toSingle(string s)
        {
            float v;
            // "1.5" gives 1.5 everywhere; "1,5" gives 0.
            return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0;
        }
    }
}
