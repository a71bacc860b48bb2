namespace Melvimex.ExtensionMethods
{
    using System;

    using Math = System.Math;

    /// <summary>
    /// General helper methods and utility functions for web request operations.
    /// </summary>
    public static class WebRequestHelpers
    {
        /// <summary>
        /// Formats a number of bytes into an abbreviated format, such as KB, MB, GB, TB etc depending on the scale.
        /// </summary>
        /// <param name="bytes">The number of bytes to be formatted</param>
        /// <returns>The formatted string value.</returns>
        public static string FormatBytes(double bytes)
        {
            // Check whether value is negative
            bool isNegative = false;
            if (bytes < 0)
            {
                isNegative = true;
                bytes = -bytes;
            }

            // Calculate formatted value and best fit
            for (int i = 1; i < ExtensionMethodsSettings.ByteFormats.Length + 1; i++)
            {
                if (bytes < Math.Pow(1024d, i))
                {
                    return string.Format("{1}{0:0.##} {2}", decimal.Divide((decimal)bytes, (decimal)Math.Pow(1024d, i - 1)), (isNegative ? "-" : string.Empty), ExtensionMethodsSettings.ByteFormats[i - 1]);
                }
            }
            return string.Format("{1}{0:0.##} {2}", decimal.Divide((decimal)bytes, (decimal)Math.Pow(1024d, ExtensionMethodsSettings.ByteFormats.Length - 1)), (isNegative ? "-" : string.Empty), ExtensionMethodsSettings.ByteFormats[ExtensionMethodsSettings.ByteFormats.Length - 1]);
        }
    }
}
