using System;

namespace Melvimex.ExtensionMethods
{
    /// <summary>
    /// Extension methods for the decimal type
    /// </summary>
    public static class DecimalExtenders
    {
        /// <summary>
        /// creates simple one line rounding for decimals
        /// </summary>
        /// <param name="val">decimal value to be extended</param>
        /// <param name="decimalPoints">number of decimal points to round to</param>
        /// <returns>rounded decimal value</returns>
        public static decimal RoundDecimalPoints(this decimal val, int decimalPoints)
        {
            // Math.Round on decimal rounds midpoints to even. For example, 2.345 becomes 2.34 and
            // 2.355 becomes 2.36. decimalPoints outside 0 to 28 throws
            // ArgumentOutOfRangeException.
            return Math.Round(val, decimalPoints);
        }

        /// <summary>
        /// Rounds the decimal value passed in to 2 decimal points
        /// </summary>
        /// <param name="val">decimal value to round</param>
        /// <returns>rouned decimal value</returns>
        public static decimal RoundToTwoDecimalPoints(this decimal val)
        {
            // Midpoints go to even here too: 1.005 becomes 1.00 and 1.015 becomes 1.02.
            return Math.Round(val, 2);
        }
    }
}
