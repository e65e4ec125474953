using System;
using System.Linq;
using System.Threading.Tasks;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models.Request;
using GarteVel.ViewModels;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GarteVel.Tests
{
    /// <summary>
    /// The sign-in and dashboard jobs through the ViewModels the login and dashboard screens call
    /// (LoginActivity, LandingActivity, DashboardActivity), against the server replacement.
    /// </summary>
    public class SignInAndDashboardTests : IClassFixture<ErpServerFixture>
    {
        readonly ErpServerFixture erp;

        public SignInAndDashboardTests(ErpServerFixture erp) => this.erp = erp;

        [Fact]
        public async Task SignInWithTheSeededAdminStoresSessionAndUser()
        {
            await erp.SignInAsync();

            Assert.True(Settings.IsLogin);
            Assert.False(string.IsNullOrEmpty(Settings.SeesionId));
            Assert.Equal(Settings.SeesionId, Settings.User.SessionId);
            Assert.Equal("Administrator", Settings.User.Name);
            var admin = (await erp.CallKwAsync("res.users", "search_read", new JArray { new JArray("login", "=", Configuration.DefaultUsername) }, new JArray("id")))[0];
            Assert.Equal((int)admin["id"], Settings.UserId);
            Assert.Empty(TestPlatform.Alerts);
        }

        [Fact]
        public async Task AWrongPasswordShowsLoginErrorAndStaysSignedOut()
        {
            erp.UseServer();
            var signedIn = false;

            await new LoginViewModel().GetLoginAsync(new LoginRequest { Login = Configuration.DefaultUsername, Password = "not-the-password", Company = "abd" }, ok => signedIn = ok);

            Assert.False(string.IsNullOrEmpty(LocalizationResources.LoginError));
            Assert.Equal(new[] { LocalizationResources.LoginError }, TestPlatform.Alerts.Select(a => a.Message));
            Assert.False(signedIn);
            Assert.False(Settings.IsLogin);
            Assert.True(string.IsNullOrEmpty(Settings.SeesionId));
        }

        [Fact]
        public async Task DashboardTilesAndActivityCountsFollowTheStoredRecords()
        {
            await erp.SignInAsync();
            await Utility.InitializationAPI();
            var employee = (await erp.CallKwAsync("hr.employee", "search_read", new JArray { new JArray("user_id", "=", Settings.UserId) }, new JArray("id")))[0];
            Assert.Equal((int)employee["id"], Settings.EmployeeId);
            var dashboard = new DashboardViewModel();
            var activities = new UserActivityViewModel();

            await dashboard.LoadAPIAsync();
            await activities.LoadAPIAsync();

            Assert.True(await dashboard.LoadInvoiceAPIAsync());
            Assert.Equal(new[] { "Contacts", "CRM", "Sales", "Invoicing", "Project", "Timesheets", "Leaves", "Employees" }, dashboard.Items.Select(t => t.Name));
            foreach (var tile in dashboard.Items)
                Assert.Equal((int)await erp.CallKwAsync(tile.ModuleName, "search_count", new JArray()), tile.Count);
            Assert.True(Settings.IsLeaveModule);
            var crmActivities = activities.Items.Single(a => a.Model == "crm.lead");
            Assert.Equal(Settings.UserActivityCount, activities.Items.Sum(a => a.TotalCount));

            var crmTile = dashboard.Items.Single(t => t.Name == "CRM").Count;
            var badge = Settings.UserActivityCount;
            var leadModel = (int)(await erp.CallKwAsync("ir.model", "search_read", new JArray { new JArray("model", "=", "crm.lead") }, new JArray("id")))[0]["id"];
            var lead = (int)await erp.CallKwAsync("crm.lead", "create", new JObject { ["name"] = "Chairs for the lobby" });
            await erp.CallKwAsync("mail.activity", "create", new JObject { ["res_model_id"] = leadModel, ["res_id"] = lead, ["summary"] = "Call back", ["date_deadline"] = DateTime.Now.ToString("yyyy-MM-dd"), ["user_id"] = Settings.UserId });
            await dashboard.LoadAPIAsync();
            await activities.LoadAPIAsync();

            Assert.Equal(crmTile + 1, dashboard.Items.Single(t => t.Name == "CRM").Count);
            Assert.Equal(badge + 1, Settings.UserActivityCount);
            Assert.Equal(crmActivities.TodayCount + 1, activities.Items.Single(a => a.Model == "crm.lead").TodayCount);
            Assert.Empty(TestPlatform.Alerts);
        }

        [Fact]
        public async Task ACallAfterTheServerDroppedTheSessionRunsSessionExpire()
        {
            await erp.SignInAsync();
            await erp.PostAsync("web/session/destroy", new JObject());

            await new DashboardViewModel().LoadAPIAsync();

            Assert.Equal(1, TestPlatform.SessionExpired);
        }
    }
}
