using System;
using GarteVel.Helpers;

namespace GarteVel
{
    public static class StringExtension
    {
        /// <summary>
        /// True for null, empty or blank text.
        /// </summary>
        public static bool IsEmpty(this string value) => value.StringEmptyOrNull();

        public static bool EqualsIgnoreCase(this string value, string other) =>
            string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
    }
}
