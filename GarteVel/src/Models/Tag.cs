/*
 * The four tag subclasses add nothing to BaseTagModel's id, name and integer color.
 * MeetingTagModel instead derives from BaseTitleModel and keeps its color as a string.
 */
using SQLite;
using GarteVel.Helpers;

namespace GarteVel.Models
{
    public class TaskTagModel : BaseTagModel
    {

    }
    public class LeadTagModel : BaseTagModel
    {

    }

    public class ContactTagModel : BaseTagModel
    {

    }

    public class EmployeeTagModel : BaseTagModel
    {

    }

    public class MeetingTagModel: BaseTitleModel
    {
        public string Color { get; set; }
    }

    public class BaseTagModel
    {
        [PrimaryKey]
        public int Id { get; set; }

        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }

        [Ignore]
        [Newtonsoft.Json.JsonIgnore]
        public string Color
        {
            // Computed on each read from ColorCode by GetHexColor and ignored by SQLite and JSON,
            // so only ColorCode is stored or sent.
            get
            {
                return ColorCode.GetHexColor();
            }
        }

        [Newtonsoft.Json.JsonProperty("color")]
        public int ColorCode { get; set; }
    }
}
