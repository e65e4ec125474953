/*
 * Drives the app's sign-in screen end to end through the shared AppFixture: each test launches an
 * activity, signs in with good or bad credentials, and then checks the top activity, the alert
 * texts and the stored Settings. The fixture is shared by the "App" collection, so tests in that
 * collection do not run in parallel. Each test begins by relaunching the login screen.
 */
using System.Diagnostics.Metrics;
using System.Threading;
using System.Threading.Tasks;
using AndroidStandIn;
using GarteVel.Droid;
using GarteVel.Droid.Activity;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GarteVel.Tests
{
    /// <summary>Signing in on the login screen of the app, against the server replacement.</summary>
    [Collection("App")]
    public class SignInTests
    {
        readonly AppFixture app;

        public SignInTests(AppFixture app) => this.app = app;

        [Fact]
        public async Task SigningInStoresTheSessionAndOpensTheDashboardWithTheModuleTiles()
        {
            app.Launch<LoginActivity>();

            app.SignIn();

            Assert.IsType<DashboardActivity>(Device.TopActivity);
            Assert.Empty(Device.Alerts);
            Assert.True(Settings.IsLogin);
            Assert.False(string.IsNullOrEmpty(Settings.SeesionId));
            Assert.Equal(Settings.SeesionId, Settings.User.SessionId);
            Assert.Equal("Administrator", Settings.User.Name);
            // Asks the server directly for the default user's id, so the stored UserId is checked
            // against the server's value rather than against a constant.
            var admin = (await app.CallKwAsync("res.users", "search_read", new JArray { new JArray("login", "=", Configuration.DefaultUsername) }, new JArray("id")))[0];
            Assert.Equal((int)admin["id"], Settings.UserId);
            Assert.Equal(new[] { "Contacts", "CRM", "Sales", "Invoicing", "Project", "Timesheets", "Leaves", "Employees" }, Screen.Texts("txtDashboard"));
        }

        [Fact]
        public void SignInMistakesShowTheirAlertAndStaySignedOut()
        {
            app.Launch<LoginActivity>();
            int requests = 0;
            using var http = new MeterListener
            {
                InstrumentPublished = (instrument, listener) =>
                {
                    // Only the System.Net.Http active-requests up-down counter is enabled; it
                    // rises by one each time an HTTP request starts.
                    if (instrument.Meter.Name == "System.Net.Http" && instrument.Name == "http.client.active_requests") listener.EnableMeasurementEvents(instrument);
                }
            };
            // Counting only positive changes gives the number of requests started, since the
            // counter's decrements are ignored.
            http.SetMeasurementEventCallback<long>((_, change, _, _) => { if (change > 0) Interlocked.Increment(ref requests); });
            http.Start();

            app.SignIn("admin", "secret");
            Device.Button("positive");
            app.SignIn(Configuration.DefaultUsername, "");
            Device.Button("positive");
            // A malformed login and an empty password must be rejected before any network call;
            // only the wrong password below reaches the server.
            Assert.Equal(0, requests);
            app.SignIn(Configuration.DefaultUsername, "not-the-password");

            var expected = new[] { LocalizationResources.ValidEmailMsg, LocalizationResources.LoginValidationMsg, LocalizationResources.LoginError };
            // Without this check, empty localized strings could make the alert comparison pass
            // trivially.
            Assert.All(expected, text => Assert.False(string.IsNullOrEmpty(text)));
            Assert.Equal(expected, Device.Alerts);
            Device.Button("positive");
            Assert.DoesNotContain("-- dialog", Device.Screen());
            Assert.IsType<LoginActivity>(Device.TopActivity);
            Assert.False(Settings.IsLogin);
            Assert.True(string.IsNullOrEmpty(Settings.SeesionId));
        }

        [Fact]
        public void TheSplashOpensTheLoginScreenWhenSignedOutAndTheDashboardWhenSignedIn()
        {
            app.Launch<LoginActivity>();
            Assert.False(Settings.IsLogin);

            // Signed out, the splash screen routes to the login screen.
            app.Launch<SplashActivity>();
            Assert.IsType<LoginActivity>(Device.TopActivity);

            app.SignIn();
            app.Launch<SplashActivity>();
            Assert.IsType<DashboardActivity>(Device.TopActivity);
            Assert.Contains("CRM", Screen.Texts("txtDashboard"));
        }
    }
}
