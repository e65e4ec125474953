/*
 * Maps named keys to display strings: Download returns a fixed escape-coded character, and every
 * other key, WIFI included, is returned unchanged.
 */
namespace GarteVel.Helpers
{
    public static class Strings
    {
        public const string Download = "Download";
        public const string WIFI = "wifi";

        public static string GetString(this string key)
        {
            switch (key)
            {
                case Download:
                    return "\uF019";
                default: return key;
            }
        }
    }
}
