/*
 * Defines one follower record shape and eight empty subclasses of it, one per record kind. Because
 * sqlite-net names tables after classes by default, each kind's followers go to a separate table.
 * Id is the table key, UserId comes from res_id, and RefId has no JSON mapping.
 */
using SQLite;
using GarteVel.Helpers;
using Newtonsoft.Json;

namespace GarteVel.Models
{
    public class TasksFollowerModel : BaseFollowerModel
    {
    }

    public class LeadFollowerModel : BaseFollowerModel
    {
    }

    public class EmployeeFollowerModel : BaseFollowerModel
    {
    }

    public class QuotationFollowerModel : BaseFollowerModel
    {
    }

    public class OpportunityFollowerModel : BaseFollowerModel
    {
    }

    public class InvoiceFollowerModel : BaseFollowerModel
    {
    }

    public class MeetingFollowerModel : BaseFollowerModel
    {
    }

    public class LeaveFollowerModel : BaseFollowerModel
    {
    }

    public class BaseFollowerModel
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int RefId { get; set; }
        [JsonProperty("res_id")]
        public int UserId { get; set; }
        public string Name { get; set; }

        private string email { get; set; }
        public string Email
        {
            get
            {
                return email.ToEmptyString();
            }
            set
            {
                email = value;
            }
        }

        [JsonProperty("is_editable")]
        public bool IsEditable { get; set; }

        [JsonProperty("is_uid")]
        public bool IsUid { get; set; }

        /// <summary>
        /// Built from UserId, not Id: with image path P and UserId 5 the text is
        /// "P?model=res.partner&amp;field=image_small&amp;id=5" before ToSessionApplied.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public string ImageUrl
        {
            get
            {
                return string.Format("{0}?model=res.partner&field=image_small&id={1}", Configuration.APIImagePath, UserId).ToSessionApplied();
            }
        }

        /// <summary>
        /// Neither stored nor serialized.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public bool IsSelected { get; set; }
    }
}
