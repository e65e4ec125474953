/*
 * Holds one user search result stored in SQLite by Id, with an email that is never null, a
 * computed avatar URL and a selection flag used only locally.
 */
using GarteVel.Helpers;
using Newtonsoft.Json;
using SQLite;

namespace GarteVel.Models
{
    public class UserSearchModel
    {

        [PrimaryKey]
        public int Id { get; set; }

        public string Name { get; set; }

        string email { get; set; }
        public string Email
        {
            get
            {
                // A null email is replaced by an empty string and stored.
                if (email == null)
                    email = string.Empty;
                return email;
            }
            set => email = value;
        }

        [Ignore]
        [JsonIgnore]
        public string ImageUrl
        {
            get
            {
                // The avatar URL is built from Id with model res.users and field image_small, then
                // passed through ToSessionApplied.
                return string.Format("{0}?model=res.users&id={1}&field=image_small", Configuration.APIImagePath, this.Id).ToSessionApplied();
            }
        }

        /// <summary>
        /// The selection flag is neither stored nor serialized, so it resets whenever a record is
        /// loaded again.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public bool IsSelected { get; set; }
    }

    /// <summary>
    /// Inherits every member unchanged, including the Id key, Email and ImageUrl.
    /// </summary>
    public class ActivityTypesModel : UserSearchModel
    {
    }
}
