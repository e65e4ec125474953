// Test fixture: a device of its own (settings file and database in a temp folder), the ERP server
// replacement (stubs/ErpServer) in process on a free loopback port, and the program started on the
// Android stand-in (stubs/Android) the way Android does: AppStart.OnCreate, then SplashActivity.
// So the app runs with its own LoadingIndicator, NotifierHelper, ServiceSessionExpire and
// ConnectivityHelper; a test touches the screen and reads the dialogs (Device.Alerts, Device.Screen()).
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AndroidStandIn;
using ErpServer;
using GarteVel.Droid;
using GarteVel.Helpers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GarteVel.Tests
{
    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture> { }

    public sealed class AppFixture : IAsyncLifetime
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), $"gartevel-tests-{Environment.ProcessId}");
        RunningServer server;

        public async Task InitializeAsync()
        {
            // The app's private storage: its preferences file and (through HOME, in MyDocuments) its database.
            Directory.CreateDirectory(Path.Combine(folder, "home", "Documents"));
            Environment.SetEnvironmentVariable("HOME", Path.Combine(folder, "home"));
            Environment.SetEnvironmentVariable("GARTEVEL_SETTINGS_FILE", Path.Combine(folder, "settings.json"));
            server = await ServerHost.StartAsync("http://127.0.0.1:0");
            // What the Settings screen stores, with Remember me on so the login screen keeps the company.
            Settings.APIBaseUrl = server.BaseUrl;
            Settings.DB = "abd";
            Settings.RememberMe = true;
            Device.Start(typeof(AppStart).Assembly, dataDirectory: folder);
            Device.Settle();
        }

        public async Task DisposeAsync()
        {
            await server.DisposeAsync();
            Directory.Delete(folder, true);
        }

        /// <summary>Starts activity T as a new task (the launcher does so for the splash), waits for the app to settle, forgets earlier alerts.</summary>
        public void Launch<T>() where T : Android.App.Activity
        {
            Device.Do(() => Device.Application.StartActivity(new Android.Content.Intent(Device.Application, typeof(T))
                .AddFlags(Android.Content.ActivityFlags.NewTask | Android.Content.ActivityFlags.ClearTask)));
            lock (Device.Alerts) Device.Alerts.Clear();
        }

        /// <summary>Types the login and password on the login screen and taps sign-in.</summary>
        public void SignIn(string login = Configuration.DefaultUsername, string password = Configuration.DefaultPassword)
        {
            Device.Type("edtUserName", login);
            Device.Type("edtPassword", password);
            Device.Tap("btnSignIn");
            // The landing screen's preload may pause between its requests longer than the device's
            // quiet time; the user waits until it has opened the dashboard.
            for (int i = 0; i < 100 && Device.TopActivity is GarteVel.Droid.Activity.LandingActivity; i++)
            {
                System.Threading.Thread.Sleep(100);
                Device.Settle();
            }
        }

        /// <summary>A JSON-RPC call with the app's session, as another client of the same server would make it.</summary>
        public async Task<JToken> PostAsync(string path, JObject parameters)
        {
            using var client = new HttpClient();
            client.DefaultRequestHeaders.Add("X-Openerp-Session-Id", Settings.SeesionId);
            var body = new JObject { ["jsonrpc"] = "2.0", ["method"] = "call", ["params"] = parameters };
            var reply = JObject.Parse(await (await client.PostAsync(server.BaseUrl + path, new StringContent(body.ToString(), Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync());
            Assert.Null(reply["error"]);
            return reply["result"];
        }

        public Task<JToken> CallKwAsync(string model, string method, params object[] args) =>
            PostAsync("web/dataset/call_kw", new JObject { ["model"] = model, ["method"] = method, ["args"] = new JArray(args), ["kwargs"] = new JObject() });
    }

    public static class Screen
    {
        /// <summary>The texts the screen shows in the visible views with this id, top to bottom.</summary>
        public static string[] Texts(string id) =>
            Regex.Matches(Device.Screen(), $@"^\s*{id}: \w+ ""(.*?)""( hint="".*"")?$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();
    }
}
