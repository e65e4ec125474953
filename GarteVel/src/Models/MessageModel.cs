using System;
using System.Collections.Generic;
using System.Drawing;
using GarteVel.Helpers;
using Newtonsoft.Json;
using SQLite;
namespace GarteVel.Models
{
    /// <summary>
    /// Message attachment model.
    /// </summary>
    public class MessageAttachmentModel
	{
        /// <summary>
        /// Gets or sets the image data.
        /// </summary>
        /// <value>The image data.</value>
        public string ImageData { get; set; }

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>The name of the file.</value>
        public string FileName { get; set; }
	}

    /// <summary>
    /// TaskMessageModel is the model class for TaskMessages.
    /// </summary>
    public class TaskMessageModel : BaseMessageModel
	{
	}

    /// <summary>
    /// LeadMessageModel is the model class for LeadMessages.
    /// </summary>
    public class LeadMessageModel : BaseMessageModel
	{
	}

    /// <summary>
    /// EmployeeMessageModel is the model class for EmployeeMessage.
    /// </summary>
    public class EmployeeMessageModel : BaseMessageModel
	{
	}

    /// <summary>
    /// Quotation message model.
    /// </summary>
    public class QuotationMessageModel : BaseMessageModel
	{
	}

    /// <summary>
    /// OpportunityMessageModel is the model class for OpportunityMessages.
    /// </summary>
    public class OpportunityMessageModel : BaseMessageModel
	{
	}

    /// <summary>
    /// Invoice message model.
    /// </summary>
    public class InvoiceMessageModel : BaseMessageModel
	{
	}

    /// <summary>
    /// Meeting message model.
    /// </summary>
    public class MeetingMessageModel : BaseMessageModel
    {
    }

    /// <summary>
    /// Leave message model.
    /// </summary>
    public class LeaveMessageModel : BaseMessageModel
    {
    }

    /// <summary>
    /// Message model.
    /// </summary>
    public class BaseMessageModel
    {
        /// <summary>
        /// The random.
        /// </summary>
        Random _random = new Random();

        /// <summary>
        /// Unique Identifier
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the reference id i.e Lead Id
        /// </summary>
        [JsonProperty("res_id")]
        public int RefId { get; set; }

        /// <summary>
        /// The subtype desc.
        /// </summary>
        string subtypeDesc { get; set; }

        /// <summary>
        /// Gets or sets the subtype.
        /// </summary>
        [JsonProperty("subtype_description")]
        public string SubTypeDescription {
            // Returns an empty string instead of null so bindings and string operations need no
            // null check.
            get { return subtypeDesc.ToEmptyString(); }
            set { this.subtypeDesc = value; }
        }

        /// <summary>
        /// Gets or sets the type of the message.
        /// </summary>
        /// <value>The type of the message.</value>
        [JsonProperty("message_type")]
        public MessageType MessageType { get; set; }

        /// <summary>
        /// The raw message date.
        /// </summary>
        [JsonProperty("date")]
        public DateTime getCreateDate { get; set; }

        /// <summary>
        /// Gets the create date.
        /// </summary>
        public DateTime CreateDate {
            get {
                // The server date is taken as UTC and shown in device local time.
                return TimeZoneInfo.ConvertTimeFromUtc(getCreateDate, TimeZoneInfo.Local);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="T:GarteVel.Models.BaseMessageModel"/> is note.
        /// </summary>
        /// <value><c>true</c> if is note; otherwise, <c>false</c>.</value>
        [JsonProperty("is_note")]
        public bool IsNote {
            get; set;
        }

        /// <summary>
        /// The string author identifier.
        /// </summary>
        [JsonIgnore]
        public string strAuthorId { get; set; }

        /// <summary>
        /// Gets or sets the author identifier.
        /// </summary>
        [Ignore]
        [JsonProperty("author_id")]
        public List<string> AuthorId {
            // author_id arrives as an id and a name pair, stored as JSON text in strAuthorId.
            get {
                if (strAuthorId.StringEmptyOrNull())
                    return null;
                return strAuthorId.Deserialize<List<string>>();
            }
            set {
                strAuthorId = value.Serialize();
            }
        }

        /// <summary>
        /// Gets the author user identifier.
        /// </summary>
        /// <value>The author user identifier.</value>
        [Ignore]
        [JsonIgnore]
        public int AuthorUserId {
            get {
                // For ["12", "Jane"] this gives 12; with no author it gives 0, which AuthorUserUrl
                // then puts in the image path.
                if (AuthorId?.Count > 0)
                    return Convert.ToInt32(AuthorId[0]);
                return 0;
            }
        }

        /// <summary>
        /// Gets the name of the author user.
        /// </summary>
        /// <value>The name of the author user.</value>
        [Ignore]
        [JsonIgnore]
        public string AuthorUserName {
            get {
                if (AuthorId?.Count > 1)
                    return AuthorId[1];
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the author user UR.
        /// </summary>
        /// <value>The author user UR.</value>
        [Ignore]
        [JsonIgnore]
        public string AuthorUserUrl {
            // Builds the partner image path from the configured base path, then passes it through
            // ToSessionApplied.
            get { return string.Format("{0}/res.partner/{1}/image_small", Configuration.APIImagePath, AuthorUserId).ToSessionApplied(); }
        }

        /// <summary>
        /// The message body.
        /// </summary>
        public string Body { get; set; }

        /// <summary>
        /// The string attachment ids.
        /// </summary>
        [JsonIgnore]
        public string strAttachmentIds { get; set; }

        /// <summary>
        /// Gets or sets the attachment ids.
        /// </summary>
        [Ignore]
        [JsonProperty("attachment_ids")]
        public List<AttachmentModel> AttachmentIds {
            get {
                if (strAttachmentIds.StringEmptyOrNull())
                    return null;
                // Attachments are stored whole as JSON, not as ids, so attachment details survive
                // in the cache.
                return strAttachmentIds.Deserialize<List<AttachmentModel>>();
            }
            set {
                strAttachmentIds = value.Serialize();
            }
        }

        /// <summary>
        /// The string trackingvalue.
        /// </summary>
        [JsonIgnore]
        public string strTrackingvalue { get; set; }

        /// <summary>
        /// Gets or sets the trackingvalue.
        /// </summary>
        [Ignore]
        [JsonProperty("tracking_value_ids")]
        public List<TrackingValue> Trackingvalue {
            get {
                if (strTrackingvalue.StringEmptyOrNull())
                    return null;
                return strTrackingvalue.Deserialize<List<TrackingValue>>();
            }
            set {
                strTrackingvalue = value.Serialize();
            }
        }

        /// <summary>
        /// Gets a hex color for labels.
        /// </summary>
        /// <value>The hex color for label.</value>
        [Ignore]
        [JsonIgnore]
        public string Color {
            // A new Random draw on every read, so the colour can change each time it is bound; the
            // value passed is in the range 0 to 9.
            get { return Extensions.GetHexColor(_random.Next(0, 10)); }
        }
    }

    /// <summary>
    /// Tracking value.
    /// </summary>
    public class TrackingValue
    {
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the type of the field.
        /// </summary>
        /// <value>The type of the field.</value>
        [JsonProperty("field_type")]
        public string FieldType { get; set; }

        /// <summary>
        /// Gets or sets the changed field.
        /// </summary>
        /// <value>The changed field.</value>
        [JsonProperty("changed_field")]
        public string ChangedField { get; set; }

        /// <summary>
        /// Gets or sets the new value.
        /// </summary>
        /// <value>The new value.</value>
        [JsonProperty("new_value")]
        public string NewValue { get; set; }

        /// <summary>
        /// Gets or sets the old value.
        /// </summary>
        /// <value>The old value.</value>
        [JsonProperty("old_value")]
        public string OldValue { get; set; }

        /// <summary>
        /// Gets the tracking detail.
        /// </summary>
        /// <value>The tracking detail.</value>
        [JsonIgnore]
        public string TrackingDetail {
            get {
                // For ChangedField "Stage" and NewValue "Won" this gives "·Stage:Won"; the old
                // value is not shown.
                return $"·{ChangedField}:{NewValue}";
            }
        }
    }
}
