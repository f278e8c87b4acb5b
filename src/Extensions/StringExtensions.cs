/*
 * String helpers for the SDK: blank and digit checks, UTF-8 conversion both ways, Base64 of the
 * UTF-8 bytes, and hashing passed on to Cryptography.
 */
using System;
using System.Linq;
using System.Text;
using SelviTo.Security;

namespace SelviTo.Extensions
{
    internal static class StringExtensions
    {
        /// <summary>
        /// Null, empty and whitespace-only strings are blank.
        /// </summary>
        public static bool IsNullOrBlank(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// True only for a non-empty string of decimal digits.
        /// </summary>
        public static bool IsNumeric(this string value)
        {
            // "123" is true, "" and null are false, and "-1", "1.5" and full-width digits are
            // false, because only the ASCII characters 0 to 9 count.
            return !string.IsNullOrEmpty(value) && value.All(c => c >= '0' && c <= '9');
        }

        public static string ToBase64String(this string value)
        {
            // Encodes UTF-8 bytes, so "é" becomes two bytes and the Base64 text "w6k=".
            return Convert.ToBase64String(value.GetBytes());
        }

        public static byte[] GetBytes(this string value)
        {
            return Encoding.UTF8.GetBytes(value);
        }

        public static string HashString(this string value)
        {
            // The digest comes entirely from Cryptography.HashString.
            return Cryptography.HashString(value);
        }

        public static string AsString(this byte[] value)
        {
            return Encoding.UTF8.GetString(value);
        }
    }
}
