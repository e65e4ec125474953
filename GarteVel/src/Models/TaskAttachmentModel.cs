/*
 * Holds one task attachment as deserialized from JSON by Newtonsoft. The SQLite Ignore attribute
 * keeps the raw create_uid and write_uid objects out of storage. Their setters split each value
 * into a numeric id and a display name, which are kept in plain properties that JSON ignores. The
 * IsVideo and FileUrl properties are derived on read from Name and Id.
 */
using System;
using Newtonsoft.Json;
using System.IO;
using GarteVel.Helpers;

namespace GarteVel.Models
{
    public class TaskAttachmentModel
    {
        #region variables
        object createduid;
        string _url { get; set; }
        object writeuid;
        #endregion

        #region json properties

        [JsonProperty("url")]
        public string Url
        {
            get { return _url.ToEmptyString(); }
            set { _url = value; }
        }

        [SQLite.Ignore]
        [JsonProperty("create_uid")]
        public object CreatedUidObject
        {
            get
            {
                return createduid;
            }
            set
            {
                createduid = value;
                // The name is cleared first, so a value with no second element leaves it empty.
                CreatrdUName = "";

                // A boolean value such as false parses here and skips the array step, so
                // CreatedUId keeps its prior value and the name stays empty. Any other value must
                // be JSON array text, e.g. [7, "Admin"] gives id 7 and name "Admin".
                bool createduidBool;
                if (bool.TryParse(createduid.ToString(), out createduidBool) != true)
                {
                    Newtonsoft.Json.Linq.JArray param1 = Newtonsoft.Json.Linq.JArray.Parse(createduid.ToString());
                    if (param1?.Count > 0)
                    {
                        CreatedUId = Convert.ToInt32(param1[0].ToString());
                        if (param1?.Count > 1)
                        {
                            CreatrdUName = param1[1].ToString();
                        }
                    }
                }
            }
        }

        [JsonIgnore]
        public int CreatedUId { get; set; }

        [JsonIgnore]
        public string CreatrdUName { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("write_date")]
        public DateTime WriteDate { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("id")]
        public int Id { get; set; }
        [SQLite.Ignore]
        [JsonProperty("write_uid")]
        public object WriteObject
        {
            get
            {
                return writeuid;
            }
            set
            {
                // Same split as the create_uid setter: a boolean leaves WriteUId unchanged and
                // WriteUName empty, while [3, "Bob"] sets 3 and "Bob".
                writeuid = value;
                WriteUName = "";

                bool writeUIdBool;
                if (bool.TryParse(writeuid.ToString(), out writeUIdBool) != true)
                {
                    Newtonsoft.Json.Linq.JArray param1 = Newtonsoft.Json.Linq.JArray.Parse(writeuid.ToString());
                    if (param1?.Count > 0)
                    {
                        WriteUId = Convert.ToInt32(param1[0].ToString());
                        if (param1?.Count>1)
                        {
                            WriteUName = param1[1].ToString();
                        }
                    }
                }
            }
        }
        [JsonIgnore]
        public int WriteUId { get; set; }

        [JsonIgnore]
        public string WriteUName { get; set; }

        [JsonProperty("create_date")]
        public DateTime CreatedDate { get; set; }

        [JsonIgnore]
        public bool IsVideo
        {
            get
            {
                // Matches by substring of the lowercased extension, so ".docx" contains "doc" and
                // gives false. ".mp4", or a name with no extension, gives true.
                if (Path.GetExtension(Name).ToLower().Contains("png") || Path.GetExtension(Name).ToLower().Contains("jpeg") || Path.GetExtension(Name).ToLower().Contains("heic") || Path.GetExtension(Name).ToLower().Contains("jpg") || Path.GetExtension(Name).ToLower().Contains("txt") || Path.GetExtension(Name).ToLower().Contains("doc") || Path.GetExtension(Name).ToLower().Contains("pdf"))
                    return false;
                else
                    return true;
            }
        }

        [JsonProperty("datas")]
        public string Data { get; set; }

        [JsonIgnore]
        public string FileUrl
        {
            get
            {
                // With Id 42 the formatted text is "<APIImagePath>/42?unique=1", which
                // ToSessionApplied then processes.
                return String.Format("{0}/{1}?unique=1", Configuration.APIImagePath, Id).ToSessionApplied();
            }
        }

        [JsonProperty("datas_fname")]
        public string FileName { get; set; }
        #endregion
    }
}
