// Test fixture: starts the ERP server replacement (stubs/ErpServer) in process on a free loopback port
// with its seed, and points the app's Settings at it (APIBaseUrl with the trailing slash, DB).
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using ErpServer;
using GarteVel.Helpers;
using GarteVel.Models.Request;
using GarteVel.ViewModels;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GarteVel.Tests
{
    public sealed class ErpServerFixture : IAsyncLifetime
    {
        public RunningServer Server { get; private set; }

        public async Task InitializeAsync()
        {
            // What SplashActivity does first: the app's local tables.
            DataBase.Instance.CreateDB();
            Server = await ServerHost.StartAsync("http://127.0.0.1:0");
        }

        public async Task DisposeAsync() => await Server.DisposeAsync();

        /// <summary>Points Settings at the server, signed out, with nothing recorded yet.</summary>
        public void UseServer()
        {
            Settings.APIBaseUrl = Server.BaseUrl;
            Settings.DB = "abd";
            Settings.IsLogin = false;
            Settings.SeesionId = "";
            Settings.User = null;
            TestPlatform.Reset();
        }

        /// <summary>Signs in as the seeded admin the way the login screen does.</summary>
        public async Task SignInAsync()
        {
            UseServer();
            var signedIn = false;
            await new LoginViewModel().GetLoginAsync(new LoginRequest { Login = Configuration.DefaultUsername, Password = Configuration.DefaultPassword, Company = "abd" }, ok => signedIn = ok);
            Assert.True(signedIn);
        }

        /// <summary>A JSON-RPC post with the signed-in session, as another client of the same server would make it.</summary>
        public async Task<JToken> PostAsync(string path, JObject parameters)
        {
            using var client = new HttpClient();
            client.DefaultRequestHeaders.Add("X-Openerp-Session-Id", Settings.SeesionId);
            var body = new JObject { ["jsonrpc"] = "2.0", ["method"] = "call", ["params"] = parameters };
            var reply = JObject.Parse(await (await client.PostAsync(Server.BaseUrl + path, new StringContent(body.ToString(), Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync());
            Assert.Null(reply["error"]);
            return reply["result"];
        }

        public Task<JToken> CallKwAsync(string model, string method, params object[] args) =>
            PostAsync("web/dataset/call_kw", new JObject { ["model"] = model, ["method"] = method, ["args"] = new JArray(args), ["kwargs"] = new JObject() });
    }
}
