/*
 * Provides the HTTP layer shared by the services: each derived service instance owns one lazily
 * created HttpClient and sends GET, POST, PUT and DELETE requests to Configuration.APIBaseUrl
 * followed by a relative path. Every method except the form-encoded POST first writes the current
 * Settings.SeesionId, when one exists, as the only default header. A reply counts only with status
 * 200 and is turned into T by the Deserialize helper. A 401, or a 200 body holding the
 * session-expired message, calls the session-expire handler. Each method logs exceptions and
 * returns default(T) or an empty string instead of throwing, so callers must treat null as
 * failure.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.Interfaces;
using Newtonsoft.Json;
namespace GarteVel.Services
{
    public abstract class BaseService : IDisposable
    {
        /// <summary>
        /// Stays null until Client is first read; assigning null through the Client setter makes
        /// the next read build a fresh client.
        /// </summary>
        HttpClient client;
        /// <summary>
        /// Method for Dispose the api
        /// </summary>
        public void Dispose()
        {

        }

        /// <summary>
        /// Interface for session expire
        /// </summary>
        public IServiceSessionExpire ServiceSessionExpire
        {
            get
            {
                // Resolved from the service locator on every read rather than cached, so the
                // handler registered at call time is the one used.
                return ServiceLocator.Instance.Get<IServiceSessionExpire>();
            }
        }

        /// <summary>
        /// Property for Create HttpClient once per service
        /// </summary>
        public HttpClient Client
        {
            get
            {
                // Built once per service instance and then reused for every request that instance
                // sends.
                if (client == null)
                {
                    client = new HttpClient();
                    client.DefaultRequestHeaders.Clear();
                    // A request running longer than two minutes is cancelled by HttpClient, which
                    // throws and lands in the calling method's catch, so the caller gets default.
                    client.Timeout = TimeSpan.FromMinutes(2);
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                }
                return client;
            }
            set
            {
                client = value;
            }
        }

        /// <summary>
        /// Method for Get API call and return Object
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="uri"></param>
        /// <returns></returns>
        public async Task<T> GetAsync<T>(string uri)
        {
            try
            {
                // Clearing first removes a session header left by an earlier call on this shared
                // client, so exactly one session id is sent; with no session id the headers are
                // left as they are.
                if (!String.IsNullOrWhiteSpace(Settings.SeesionId))
                {
                    Client.DefaultRequestHeaders.Clear();
                    Client.DefaultRequestHeaders.Add("X-Openerp-Session-Id", Settings.SeesionId);
                }

                //Get Response From API
                var response = await Client.GetAsync(Configuration.APIBaseUrl + uri);

                if (response != null)
                {
                    // Only status 200 counts; other 2xx codes such as 201 or 204 fall through and
                    // the method returns default(T).
                    if (response.StatusCode == HttpStatusCode.OK && response.IsSuccessStatusCode)
                    {
                        // Unlike the other methods, this one does not look for the session-expired
                        // text; the body goes straight to Deserialize.
                        return (await response.Content.ReadAsStringAsync()).Deserialize<T>();
                    }
                    else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // After the handler runs, control falls through to return default(T); any
                        // other error status returns default without calling the handler.
                        ServiceSessionExpire.SessionExpire();
                    }
                }

            }
            catch (Exception ex)
            {
                // Network failures, timeouts and deserialization errors all end here; the
                // exception is logged and not rethrown.
                ex.LogException();
            }
            return default(T);
        }
        /// <summary>
        /// Follows the same flow as GetAsync&lt;T&gt;, but returns the raw body text, and every
        /// failure, including session expiry, gives an empty string rather than null.
        /// </summary>
        public async Task<string> GetAsync(string uri)
        {
            try
            {
                if (!String.IsNullOrWhiteSpace(Settings.SeesionId))
                {
                    Client.DefaultRequestHeaders.Clear();
                    Client.DefaultRequestHeaders.Add("X-Openerp-Session-Id", Settings.SeesionId);
                }

                //Get Response From API
                var response = await Client.GetAsync(Configuration.APIBaseUrl + uri);

                if (response != null)
                {
                    if (response.StatusCode == HttpStatusCode.OK && response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        // The match is on this exact text with one space after the colon; a body
                        // that carries the message serialized differently is not recognised and is
                        // returned as ordinary content.
                        if (content.Contains("\"message\": \"Odoo Session Expired\""))
                        {
                            ServiceSessionExpire.SessionExpire();
                            return "";
                        }
                        return content;
                    }
                    else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        ServiceSessionExpire.SessionExpire();
                    }
                }

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return string.Empty;
        }

        /// <summary>
        /// Method for Post API call and return Object
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="uri"></param>
        /// <param name="Payload"></param>
        /// <returns></returns>
        public async Task<T> PostAsync<T>(string uri, string Payload)
        {
            try
            {
                if (!String.IsNullOrWhiteSpace(Settings.SeesionId))
                {
                    Client.DefaultRequestHeaders.Clear();
                    Client.DefaultRequestHeaders.Add("X-Openerp-Session-Id", Settings.SeesionId);
                }
                //Create httpContent with data
                var httpContent = new StringContent(Payload, System.Text.Encoding.UTF8, "application/json");

                //Post Response to API
                var response = await Client.PostAsync(Configuration.APIBaseUrl + uri, httpContent);

                if (response != null)
                {
                    if (response.StatusCode == HttpStatusCode.OK && response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        // A 200 reply can still carry the session-expired message in its body; it
                        // is treated like a 401 and yields default(T) without being deserialized.
                        if (content.Contains("\"message\": \"Odoo Session Expired\""))
                        {
                            ServiceSessionExpire.SessionExpire();
                            return default(T);
                        }
                        else
                        {
                            return content.Deserialize<T>();
                        }
                    }
                    else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        ServiceSessionExpire.SessionExpire();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return default(T);
        }

        /// <summary>
        /// Method for Put API call and return Object
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="uri"></param>
        /// <param name="Payload"></param>
        /// <returns></returns>
        public async Task<T> PutAsync<T>(string uri, string Payload)
        {
            try
            {
                // Header handling and reply handling match PostAsync<T>; only the HTTP verb
                // differs.
                if (!String.IsNullOrWhiteSpace(Settings.SeesionId))
                {
                    Client.DefaultRequestHeaders.Clear();
                    Client.DefaultRequestHeaders.Add("X-Openerp-Session-Id", Settings.SeesionId);
                }

                //Create httpContent with data
                var httpContent = new StringContent(Payload, System.Text.Encoding.UTF8, "application/json");

                //Put Request to API
                var response = await Client.PutAsync(Configuration.APIBaseUrl + uri, httpContent);

                if (response != null)
                {
                    if (response.StatusCode == HttpStatusCode.OK && response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        if (content.Contains("\"message\": \"Odoo Session Expired\""))
                        {
                            ServiceSessionExpire.SessionExpire();
                            return default(T);
                        }
                        else
                        {
                            return content.Deserialize<T>();
                        }
                    }
                    else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        ServiceSessionExpire.SessionExpire();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return default(T);
        }

        /// <summary>
        /// Method for Delete API call and return Object
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="uri"></param>
        /// <returns></returns>
        public async Task<T> DeleteAsync<T>(string uri)
        {
            try
            {
                // A DELETE sends no body; its reply is checked the same way as PostAsync<T>.
                if (!String.IsNullOrWhiteSpace(Settings.SeesionId))
                {
                    Client.DefaultRequestHeaders.Clear();
                    Client.DefaultRequestHeaders.Add("X-Openerp-Session-Id", Settings.SeesionId);
                }

                //Get Response From API
                var response = await Client.DeleteAsync(Configuration.APIBaseUrl + uri);

                if (response != null)
                {
                    if (response.StatusCode == HttpStatusCode.OK && response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        if (content.Contains("\"message\": \"Odoo Session Expired\""))
                        {
                            ServiceSessionExpire.SessionExpire();
                            return default(T);
                        }
                        else
                        {
                            return content.Deserialize<T>();
                        }
                    }
                    else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        ServiceSessionExpire.SessionExpire();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return default(T);
        }

        /// <summary>
        /// Method for Post API call and return Object
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="uri"></param>
        /// <param name="Payload"></param>
        /// <returns></returns>
        public async Task<T> PostAsync<T>(string uri, FormUrlEncodedContent Payload)
        {
            // This overload sets no session header and does not react to a 401 or to the
            // session-expired text, so any non-200 reply or exception gives default(T). Because it
            // does not clear the headers either, a session header left by an earlier call on the
            // same client is still sent.
            try
            {
                //Post Response to API
                var response = await Client.PostAsync(Configuration.APIBaseUrl + uri, Payload);

                if (response != null)
                {
                    if (response.StatusCode == HttpStatusCode.OK && response.IsSuccessStatusCode)
                    {
                        return (await response.Content.ReadAsStringAsync()).Deserialize<T>();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return default(T);
        }
    }
}
