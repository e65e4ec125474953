/*
 * Carries login credentials and registration form values; Newtonsoft.Json attributes control which
 * login members are serialized.
 */
using Newtonsoft.Json;

namespace GarteVel.Models.Request 
{
    public class LoginRequest
    {
        public LoginRequest()
        {
            
        }
        /// <summary>
        /// Read-only. Newtonsoft.Json writes it under the key "db" from the current
        /// Configuration.DB value.
        /// </summary>
        public string db => GarteVel.Helpers.Configuration.DB;
        [JsonProperty("login")]
        public string Login { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }
        /// <summary>
        /// Kept out of the serialized login body along with Company.
        /// </summary>
        [JsonIgnore]
        public bool RememberMe { get; set; }
        [JsonIgnore]
        public string Company { get; set; }
    }

    public class RegisterRequestModel
    {
        public string Email { get; set; }

        public string Password { get; set; }

        public string Name { get; set; }

        public string ConfirmPassword { get; set; }

        public string CSRFToken { get; set; }
    }

   
}
