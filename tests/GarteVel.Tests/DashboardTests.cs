using System;
using System.Threading.Tasks;
using AndroidStandIn;
using GarteVel.Droid;
using GarteVel.Droid.Activity;
using GarteVel.Helpers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GarteVel.Tests
{
    /// <summary>The dashboard of the signed-in app, against the server replacement.</summary>
    [Collection("App")]
    public class DashboardTests
    {
        readonly AppFixture app;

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
            int leads = (int)await app.CallKwAsync("crm.lead", "search_count", new JArray());
            Assert.Contains($"{leads} CRM", Screen.Texts("txtDashboardCount"));
            Assert.Equal(new[] { "Today (0)" }, Screen.Texts("txtToday"));

            var leadModel = (int)(await app.CallKwAsync("ir.model", "search_read", new JArray { new JArray("model", "=", "crm.lead") }, new JArray("id")))[0]["id"];
            var lead = (int)await app.CallKwAsync("crm.lead", "create", new JObject { ["name"] = "Chairs for the lobby" });
            await app.CallKwAsync("mail.activity", "create", new JObject { ["res_model_id"] = leadModel, ["res_id"] = lead, ["summary"] = "Call back", ["date_deadline"] = DateTime.Now.ToString("yyyy-MM-dd"), ["user_id"] = Settings.UserId });
            Device.Tap("swiperefresh");

            Assert.Contains($"{leads + 1} CRM", Screen.Texts("txtDashboardCount"));
            Assert.Equal(new[] { "Today (1)" }, Screen.Texts("txtToday"));
            Assert.Empty(Device.Alerts);
        }

        [Fact]
        public async Task ACallAfterTheServerDroppedTheSessionGoesBackToTheLoginScreen()
        {
            await app.PostAsync("web/session/destroy", new JObject());

            Device.Tap("swiperefresh");

            Assert.IsType<LoginActivity>(Device.TopActivity);
            Assert.False(Settings.IsLogin);
            Assert.True(string.IsNullOrEmpty(Settings.SeesionId));
        }
    }
}
