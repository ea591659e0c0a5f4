namespace Velledex.InPlant.Application.Fred.Common.Helpers
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Defines the <see cref="NumberToolkit" />
    /// </summary>
    public static class NumberToolkit
    {
        #region Methods

        /// <summary>
        /// Converts a hexadecimal number to a decimal number.
        /// </summary>
        /// <param name="value">Number to convert.</param>
        /// <returns>
        /// If the input value is a valid hexadecimal number, this method returns the respective decimal number.
        /// Otherwise, it returns the original value.
        /// </returns>
        public static string ToDecimalFromHex(this string value)
        {
            string newValue;
            try
            {
                // HexNumber accepts digits only, with no "0x" prefix, so "0x1F" falls back
                // unchanged while "1F" gives "31". Values above 7FFFFFFF wrap negative: "FFFFFFFF"
                // gives "-1".
                newValue = int.Parse(value, NumberStyles.HexNumber).ToString();
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                // A null input is not caught and throws ArgumentNullException; a string longer
                // than eight hex digits comes back unchanged.
                newValue = value;
            }

            return newValue;
        }

        /// <summary>
        /// Converts a string to decimal number.
        /// </summary>
        /// <param name="value">Number to convert.</param>
        /// <returns>
        /// If the input value is a valid number, this method returns the respective decimal number.
        /// Otherwise, it returns the original value.
        /// </returns>
        public static string ToDecimal(this string value)
        {
            string newValue;
            try
            {
                // Parses with the current culture, so group separators and decimals are rejected
                // and the text is returned as-is. " 42" is trimmed to "42".
                newValue = int.Parse(value).ToString();
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                // Null is not caught here either; "3000000000" comes back unchanged.
                newValue = value;
            }

            return newValue;
        }

        #endregion
    }
}
