/*
 * Drives the signed-in dashboard with taps through Device and reads it back through Screen, while
 * changing server records directly with app.CallKwAsync and app.PostAsync. Each test checks the
 * screen, the alert log and Settings after a pull to refresh. Tests that change shared state, such
 * as a menu's parent or the network switch, undo it in a finally block so later tests in the "App"
 * collection see it unchanged.
 */
using System;
using System.Threading.Tasks;
using AndroidStandIn;
using GarteVel.Droid;
using GarteVel.Droid.Activity;
using GarteVel.Droid.Activity.CRM;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GarteVel.Tests
{
    /// <summary>The dashboard of the signed-in app, against the server replacement.</summary>
    [Collection("App")]
    public class DashboardTests
    {
        readonly AppFixture app;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts here freshly signed in;
        /// the type check stops the test early if sign-in did not reach DashboardActivity.
        /// </summary>
        public DashboardTests(AppFixture app)
        {
            this.app = app;
            app.Launch<LoginActivity>();
            app.SignIn();
            Assert.IsType<DashboardActivity>(Device.TopActivity);
        }

        [Fact]
        public async Task TileAndActivityCountsFollowTheStoredRecords()
        {
            // search_count with an empty domain counts every lead, so the expected tile text
            // follows whatever other tests created rather than a fixed seed number.
            int leads = (int)await app.CallKwAsync("crm.lead", "search_count", new JArray());
            Assert.Contains($"{leads} CRM", Screen.Texts("txtDashboardCount"));
            Assert.Equal(new[] { "Today (0)" }, Screen.Texts("txtToday"));

            // mail.activity refers to its target model by numeric id, which is read from ir.model
            // instead of being written into the test.
            var leadModel = (int)(await app.CallKwAsync("ir.model", "search_read", new JArray { new JArray("model", "=", "crm.lead") }, new JArray("id")))[0]["id"];
            var lead = (int)await app.CallKwAsync("crm.lead", "create", new JObject { ["name"] = "Chairs for the lobby" });
            // A deadline of today and the signed-in user's id are what make this activity count
            // toward this user's Today card.
            await app.CallKwAsync("mail.activity", "create", new JObject { ["res_model_id"] = leadModel, ["res_id"] = lead, ["summary"] = "Call back", ["date_deadline"] = DateTime.Now.ToString("yyyy-MM-dd"), ["user_id"] = Settings.UserId });
            // The screen keeps the counts read at sign-in until a pull to refresh loads them
            // again.
            Device.Tap("swiperefresh");

            Assert.Contains($"{leads + 1} CRM", Screen.Texts("txtDashboardCount"));
            Assert.Equal(new[] { "Today (1)" }, Screen.Texts("txtToday"));
            Assert.Empty(Device.Alerts);
        }

        [Fact]
        public async Task ATileTappedAfterARefreshThatDroppedAModuleOpensTheModuleItShows()
        {
            // Contacts stops being a top-level menu, so CRM moves into its tile.
            await app.CallKwAsync("ir.ui.menu", "write", new JArray(2), new JObject { ["parent_id"] = 10 });
            // The menu is put back in finally even when an assertion fails, since the server is
            // shared with later tests.
            try
            {
                Device.Tap("swiperefresh");
                Assert.Equal("CRM", Screen.Texts("txtDashboard")[0]);

                // rltMain rows count the activity cards first, so the number of txtInvoice texts
                // is the index of the first module tile, the one now labelled CRM.
                Device.Tap("rltMain", Screen.Texts("txtInvoice").Length);

                Assert.IsType<CRMActivity>(Device.TopActivity);
            }
            finally
            {
                await app.CallKwAsync("ir.ui.menu", "write", new JArray(2), new JObject { ["parent_id"] = false });
            }
        }

        [Fact]
        public async Task ACallAfterTheServerDroppedTheSessionGoesBackToTheLoginScreen()
        {
            // The app still holds its old session id; only the next server call made by the
            // refresh finds it refused.
            await app.PostAsync("web/session/destroy", new JObject());

            Device.Tap("swiperefresh");

            Assert.IsType<LoginActivity>(Device.TopActivity);
            Assert.False(Settings.IsLogin);
            Assert.True(string.IsNullOrEmpty(Settings.SeesionId));
        }

        [Fact]
        public void TappingACardsLateCountOpensTheListOfItsRecordsWithALateActivity()
        {
            // The seed's one late activity of the admin is on the opportunity "Office Design Project".
            Assert.Equal(new[] { "Late (1)" }, Screen.Texts("txtLate"));

            // The Late count opens the lead list limited to records with a late activity, so one
            // lead name is expected.
            Device.Tap("txtLate");

            Assert.IsType<LeadOpportunityActivity>(Device.TopActivity);
            Assert.Equal(new[] { "Office Design Project" }, Screen.Texts("txtLeadName"));
            Assert.Empty(Device.Alerts);
        }

        [Fact]
        public async Task PullingToRefreshOfflineKeepsTheCachedTilesUnderTheNoInternetBanner()
        {
            // Tile texts are taken while online, to compare with what an offline refresh leaves.
            var tiles = Screen.Texts("txtDashboardCount");
            Assert.Empty(Screen.Texts("txtImageTitleNoInternet"));
            try
            {
                Device.SetNetwork(false);
                Assert.NotEmpty(Screen.Texts("txtImageTitleNoInternet"));
                // A lead created on the server while offline must not reach the tiles, because the
                // refresh cannot load it.
                await app.CallKwAsync("crm.lead", "create", new JObject { ["name"] = "Desks for the annex" });

                Device.Tap("swiperefresh");

                Assert.Equal(tiles, Screen.Texts("txtDashboardCount"));
                // No "(refreshing)" in the screen dump means the refresh indicator was stopped,
                // not left spinning.
                Assert.DoesNotContain("(refreshing)", Device.Screen());
                Assert.Empty(Device.Alerts);
            }
            finally
            {
                Device.SetNetwork(true);
            }
            Assert.Empty(Screen.Texts("txtImageTitleNoInternet"));
        }

        [Fact]
        public void LogoutOnTheProfileCardAsksFirstThenSignsOutToTheLoginScreen()
        {
            Device.Tap("imgUserIcon");
            Assert.Equal(new[] { Settings.User.Name }, Screen.Texts("txtProfileUserName"));
            Assert.Equal(new[] { Settings.UserEmail }, Screen.Texts("txtProfileUserEmail"));

            // The first confirmation is answered positive and leaves the user signed in on the
            // dashboard; the second is answered negative and signs out.
            Device.Tap("btnLogout");
            Device.Button("positive");
            Assert.IsType<DashboardActivity>(Device.TopActivity);
            Assert.True(Settings.IsLogin);
            Device.Tap("btnLogout");
            Device.Button("negative");

            // Each tap on btnLogout logs the same question once, so two entries are expected.
            Assert.Equal(new[] { LocalizationResources.Logout_AreYouSure, LocalizationResources.Logout_AreYouSure }, Device.Alerts);
            Assert.IsType<LoginActivity>(Device.TopActivity);
            Assert.False(Settings.IsLogin);
            Assert.True(string.IsNullOrEmpty(Settings.SeesionId));
            // Going back from the login screen leaves no activity, so the dashboard is not kept
            // underneath it.
            Device.Back();
            Assert.Null(Device.TopActivity);
        }
    }
}
