/*
 * Small extension helpers that turn raw field values into display or request strings: a color
 * index becomes a hex color, "false" placeholders become empty or default values, the stored
 * session id is appended to URLs, and date strings become relative schedule labels.
 */
using GarteVel.Models;
using System;

namespace GarteVel.Helpers
{
    public static class Extensions
    {
        /// <summary>
        /// Indexes 1 to 11 each map to their own color; 0 and any other value return the same color
        /// as 0.
        /// </summary>
        public static string GetHexColor(this int colorCode)
        {
            switch (colorCode)
            {
                case 0:
                    return "#808080";
                case 1:
                    return "#f06050";
                case 2:
                    return "#f4a460";
                case 3:
                    return "#f7cd1f";
                case 4:
                    return "#6cc1ed";
                case 5:
                    return "#814968";
                case 6:
                    return "#eb7e7f";
                case 7:
                    return "#2c8397";
                case 8:
                    return "#475577";
                case 9:
                    return "#d6145f";
                case 10:
                    return "#30c381";
                case 11:
                    return "#9365b8";
                default:
                    return "#808080";
            }
        }

        public static string ToEmptyString(this string str)
        {
            // Only the exact lowercase text "false" is replaced; null is returned as null.
            if(!string.IsNullOrEmpty(str) && str.Equals("false"))
            {
                str = string.Empty;
            }
            return str;
        }

        /// <summary>
        /// Returns the value only when it is a boxed int; a long, a numeric string or null all give
        /// 0.
        /// </summary>
        public static int ToEmptyInt(this object str)
        {
            int idvalue = 0;
            if(str is int)
            {
                idvalue = (int)str;
            }
            return idvalue;
        }

        /// <summary>
        /// Returns the string unless it equals "false"; non-string input and null give "0".
        /// </summary>
        public static string ToBooleanString(this object str)
        {
            string idvalue = "0";
            if (str is string && !str.Equals("false"))
            {
                idvalue = (string)str;
            }
            return idvalue;
        }

        /// <summary>
        /// Picks the separator from the URL: "api/tasks" becomes "api/tasks?session_id=&lt;id&gt;",
        /// while "api/tasks?x=1" becomes "api/tasks?x=1&amp;session_id=&lt;id&gt;". A null str
        /// gives "?session_id=&lt;id&gt;".
        /// </summary>
        public static string ToSessionApplied(this string str)
        {
            string settingCharacter = "?";
            if (!string.IsNullOrEmpty(str) && str.Contains("?"))
            {
                settingCharacter = "&";
            }

            str = string.Format("{0}{1}session_id={2}", str, settingCharacter, Settings.SeesionId);
            return str;
        }


        public static bool StringEmptyOrNull(this string val)
        {
            // IsNullOrWhiteSpace already covers null and empty, so the result is the same as that
            // call alone.
            return string.IsNullOrEmpty(val) || string.IsNullOrWhiteSpace(val);
        }

        public static string ToScheduleDateWiseName(this string dateStr)
        {
            try
            {
                DateTime date = Convert.ToDateTime(dateStr);
                DateTime now =DateTime.Now.Date;
                // Counts whole days from the date to today, ignoring the time of day. A date two
                // days ago gives 2 and "2 days overdue:"; a date three days ahead gives -3 and
                // "Due in 3 days:".
                int diff = now.Date.Subtract(date.Date).Days;
                if(diff == 0)
                {
                    return "Today:";
                }
                else if(diff > 0)
                {
                    if(diff == 1)
                    {
                        return "Yesterday:";
                    }
                    else
                    {
                        return $"{diff} days overdue:";
                    }
                }
                else if (diff < 0)
                {
                    return $"Due in {Math.Abs(diff)} days:";
                }

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            // Reached only when parsing throws; the input string is returned unchanged.
            return dateStr;
        }
    }
}
