using System.Text.RegularExpressions;
using GarteVel.Helpers;

namespace GarteVel
{
    public static class ValidationExtension
    {
        public static bool EmailIsValid(this string email) => Utility.IsValidEmail(email);

        /// <summary>
        /// A phone number: digits with an optional leading +, spaces, dashes, dots and brackets; 6 to 15 digits.
        /// </summary>
        public static bool PhoneNumberIsValid(this string phone)
        {
            if (phone == null || !Regex.IsMatch(phone, @"^\+?[0-9 ()\-.]+$"))
            {
                return false;
            }
            int digits = Regex.Matches(phone, "[0-9]").Count;
            return digits >= 6 && digits <= 15;
        }
    }
}
