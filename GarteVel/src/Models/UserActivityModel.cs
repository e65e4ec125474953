/*
 * Holds one activity group of a user: overdue, today, planned and total counts for a model, with
 * an icon path that ImageUrl joins onto the activity image base path.
 */
using Newtonsoft.Json;
using SQLite;
namespace GarteVel.Models
{
    public class UserActivityModel
    {
        /// <summary>
        /// The JSON key overdue_count is read into LateCount.
        /// </summary>
        [JsonProperty("overdue_count")]
        public int LateCount { get; set; }


        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("icon")]
        public string Icon { get; set; }
        [JsonProperty("model")]
        public string Model { get; set; }

        [JsonProperty("today_count")]
        public int TodayCount { get; set; }

        /// <summary>
        /// The JSON key planned_count is read into FutureCount.
        /// </summary>
        [JsonProperty("planned_count")]
        public int FutureCount { get; set; }

        [JsonProperty("total_count")]
        public int TotalCount { get; set; }



        [JsonIgnore]
        public string ImageUrl
        {
            get
            {
                string url = string.Empty;
                // When Icon is empty the URL stays an empty string. Otherwise it is
                // ActivityImagePath with Icon appended directly, with no separator added.
                if (!Icon.IsEmpty())
                {
                    url = GarteVel.Helpers.Configuration.ActivityImagePath + Icon;
                }
                return url;
            }
        }


    }
}
