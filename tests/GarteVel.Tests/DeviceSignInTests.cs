using GarteVel.Droid;
using GarteVel.Droid.Activity;
using GarteVel.Helpers;
using AndroidStandIn;
using Xunit;

namespace GarteVel.Tests
{
    /// <summary>
    /// The sign-in job as a user does it: on the login screen of the app running on the device
    /// stand-in, against the server replacement.
    /// </summary>
    public class DeviceSignInTests : IClassFixture<ErpServerFixture>, IClassFixture<AppFixture>
    {
        readonly ErpServerFixture erp;
        readonly AppFixture app;

        public DeviceSignInTests(ErpServerFixture erp, AppFixture app)
        {
            this.erp = erp;
            this.app = app;
        }

        [Fact]
        public void SigningInOnTheLoginScreenOpensTheDashboardWithTheModuleTiles()
        {
            erp.UseServer();
            Settings.RememberMe = true;
            app.Launch<LoginActivity>();

            Device.Type("edtUserName", Configuration.DefaultUsername);
            Device.Type("edtPassword", Configuration.DefaultPassword);
            Device.Tap("btnSignIn");

            Assert.IsType<DashboardActivity>(Device.TopActivity);
            Assert.True(Settings.IsLogin);
            Assert.Empty(Device.Alerts);
            var screen = Device.Screen();
            Assert.Contains("txtDashboard: TextView \"CRM\"", screen);
            Assert.Contains("txtDashboard: TextView \"Employees\"", screen);
        }
    }
}
