/*
 * Drives the app end to end through the shared App fixture. Each test launches a screen, taps and
 * types on Device, then checks the top activity, the recorded alerts or the screen dump, the
 * stored Settings and local DataManager tables, and, through CallKwAsync, what the server holds.
 * Every class in the collection shares one device, settings file and server. Tests that change
 * Settings or the store version therefore put them back in finally blocks. SignIn waits until the
 * landing preload has given way to the dashboard before a test goes on.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AndroidStandIn;
using GarteVel.Droid;
using GarteVel.Droid.Activity;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using Newtonsoft.Json.Linq;
using Plugin.LatestVersion;
using Xunit;

namespace GarteVel.Tests
{
    /// <summary>Sign-up, the preload, the update prompt, the settings screen, the activity overview and clearing the data.</summary>
    [Collection("App")]
    public class AccountTests
    {
        /// <summary>
        /// One fixture for the whole App collection, so settings, local data and server records
        /// made by one test are visible to the next.
        /// </summary>
        readonly AppFixture app;

        public AccountTests(AppFixture app) => this.app = app;

        [Fact]
        public async Task SignUpChecksTheFormMakesTheAccountThatThenSignsInAndRefusesATakenEmail()
        {
            // Launch clears earlier alerts, so the Device.Alerts comparison below sees only the
            // dialogs raised by this sign-up.
            app.Launch<LoginActivity>();
            Device.Tap("txtSignUp");
            // Each tap of register is expected to report the first empty or wrong field. The steps
            // therefore fill the form in that order: nothing, a malformed email, a valid one,
            // name, password, a mismatched confirmation, and finally the matching confirmation
            // that registers.
            var steps = new (string Field, string Text, string Alert)[]
            {
                (null, null, LocalizationResources.emptyEmailMsg),
                ("registerEmailID", "new.user", LocalizationResources.ValidEmailMsg),
                ("registerEmailID", "new.user@sampleco.example", LocalizationResources.emptyName),
                ("registerUserID", "New User", LocalizationResources.emptyPassword),
                ("registerPassword", "a", LocalizationResources.emptyconfirmPassword),
                ("registerConfirmPassword", "b", LocalizationResources.PasswordNotMatch),
                ("registerConfirmPassword", "a", LocalizationResources.RegistrationSuccess),
            };
            foreach (var step in steps)
            {
                // Fields keep their text between taps, so a step only types its own field. Step
                // three overwrites the malformed email, and the last step overwrites the
                // mismatched confirmation.
                if (step.Field != null) Device.Type(step.Field, step.Text);
                Device.Tap("registerButton");
                // Every alert, the success one included, appears while the register screen is
                // still on top. Dismissing it with the positive button is what lets the flow go
                // on.
                Assert.IsType<RegisterActivity>(Device.TopActivity);
                Device.Button("positive");
            }

            // Seven taps give seven alerts, in step order, matched one to one with the Alert
            // column.
            Assert.Equal(steps.Select(step => step.Alert), Device.Alerts);
            Assert.IsType<LoginActivity>(Device.TopActivity);
            // The new account signs in with the password typed in the form, and its name is what
            // Settings.User then holds.
            app.SignIn("new.user@sampleco.example", "a");
            Assert.IsType<DashboardActivity>(Device.TopActivity);
            Assert.Equal("New User", Settings.User.Name);

            app.Launch<LoginActivity>();
            Device.Tap("txtSignUp");
            // Same address in different case. The refusal below shows the app treats the email as
            // taken regardless of case.
            Device.Type("registerEmailID", "NEW.user@sampleco.example");
            Device.Type("registerUserID", "Someone Else");
            Device.Type("registerPassword", "b");
            Device.Type("registerConfirmPassword", "b");
            Device.Tap("registerButton");
            // Only the refusal is shown, and after dismissing it the register screen stays open
            // with no account made.
            Assert.Equal(new[] { "Another user is already registered using this email address." }, Device.Alerts);
            Device.Button("positive");
            Assert.IsType<RegisterActivity>(Device.TopActivity);
            app.Launch<LoginActivity>();
            // Signs in as the default user again, so PostAsync sends a live session id with the
            // server query.
            app.SignIn();
            // =ilike matches the login ignoring case, so a second account under the uppercased
            // address would add a second name here.
            var users = await app.CallKwAsync("res.users", "search_read", new JArray { new JArray("login", "=ilike", "new.user@sampleco.example") }, new JArray("name"));
            Assert.Equal(new[] { "New User" }, users.Select(u => (string)u["name"]));
        }

        [Fact]
        public async Task ThePreloadAfterSignInFillsEachLocalTableWithTheServersRecords()
        {
            app.Launch<LoginActivity>();
            app.SignIn();

            // search_count with an empty domain counts every record of the model. Each local table
            // must hold that many rows once the preload is over.
            async Task<int> Count(string model) => (int)await app.CallKwAsync(model, "search_count", new JArray());
            Assert.Equal(await Count("crm.lead.tag"), DataManager<LeadTagModel>.Instance.GetAll().Count);
            Assert.Equal(await Count("res.partner.category"), DataManager<ContactTagModel>.Instance.GetAll().Count);
            Assert.Equal(await Count("res.country"), DataManager<CountryModel>.Instance.GetAll().Count);
            Assert.Equal(await Count("product.pricelist"), DataManager<SalePricelistModel>.Instance.GetAll().Count);
            Assert.Equal(await Count("crm.stage"), DataManager<OpportunityStageModel>.Instance.GetAll().Count);
            Assert.Equal(await Count("hr.employee.category"), DataManager<EmployeeTagModel>.Instance.GetAll().Count);
            // Activity types are only checked for being present, not against a server count.
            Assert.NotEmpty(DataManager<ActivityTypesModel>.Instance.GetAll());
            Assert.Equal("Administrator", Settings.ProfileInformation.Name);
        }

        [Fact]
        public void ANewerVersionInTheStoreIsOfferedAsTheCheckWordsIt()
        {
            // The message line exactly as Device.Screen() prints a dialog. Each version case below
            // must produce it.
            const string prompt = "message: \"There is a new version of this app available. Would you like to update now?\"";
            // Each store version is built from the installed one. For installed 1.2.3 the tests
            // offer 2.0.0, then 1.3.0, then 1.2.4, and ToString(3) writes major.minor.build.
            var installed = new Version(CrossLatestVersion.Current.InstalledVersionNumber);
            try
            {
                app.Launch<LoginActivity>();
                app.SignIn();
                CrossLatestVersion.StoreVersionNumber = new Version(installed.Major + 1, 0, 0).ToString(3);
                // A newer major version is expected to end the session. After Yes the login screen
                // is on top and Settings.IsLogin is false.
                app.Launch<DashboardActivity>();
                Assert.Contains(prompt, Device.Screen());
                Device.Button("positive");
                Assert.IsType<LoginActivity>(Device.TopActivity);
                Assert.False(Settings.IsLogin);

                CrossLatestVersion.StoreVersionNumber = new Version(installed.Major, installed.Minor + 1, 0).ToString(3);
                app.Launch<LoginActivity>();
                Assert.Contains(prompt, Device.Screen());
                Device.Button("positive");
                Assert.IsType<LoginActivity>(Device.TopActivity);

                CrossLatestVersion.StoreVersionNumber = new Version(installed.Major, installed.Minor, installed.Build + 1).ToString(3);
                app.Launch<LoginActivity>();
                // For a newer build the full dialog is checked, with its Yes and No buttons. No
                // just dismisses it.
                Assert.Contains(prompt + "\n  [positive] \"Yes\"\n  [negative] \"No\"", Device.Screen());
                Device.Button("negative");

                // With no store version known, no dialog of any kind may appear.
                CrossLatestVersion.StoreVersionNumber = null;
                app.Launch<LoginActivity>();
                Assert.DoesNotContain("-- dialog", Device.Screen());
            }
            finally
            {
                // Reset even on failure, or every later launch in the collection would raise the
                // update prompt.
                CrossLatestVersion.StoreVersionNumber = null;
            }
        }

        [Fact]
        public void TheHiddenSettingsScreenChangesDatabaseServerAndThemeForTheLoginScreen()
        {
            // The four values the settings screen writes. They are restored in finally so later
            // tests reach the fixture's server and database.
            string db = Settings.DB, server = Settings.APIBaseUrl, theme = Settings.ThemeBackgroundColor, statusBar = Settings.StatusBarColor;
            try
            {
                app.Launch<LoginActivity>();
                // Five taps on the top area leave the login screen in place; only the sixth opens
                // the settings screen.
                for (int i = 0; i < 5; i++) Device.Tap("viewTop");
                Assert.IsType<LoginActivity>(Device.TopActivity);
                Device.Tap("viewTop");
                Assert.IsType<SettingsActivity>(Device.TopActivity);

                Device.Type("edt_db", "rjkt");
                // The server URL is retyped unchanged so the sign-in below still reaches the
                // fixture's server.
                Device.Type("edt_api", server);
                Device.Tap("rlt_theme_color");
                // Picks entry index 4 of the colour list. That one choice is expected to set both
                // the theme colour and the status bar colour.
                Device.Tap("txtColor", 4);
                Device.Tap("btn_save");

                Assert.IsType<LoginActivity>(Device.TopActivity);
                Assert.Equal(("rjkt", "#9C27B0", "#7B1FA2"), (Settings.DB, Settings.ThemeBackgroundColor, Settings.StatusBarColor));
                app.SignIn();
                Assert.IsType<DashboardActivity>(Device.TopActivity);
                // After sign-in, Configuration reports the database typed on the settings screen
                // rather than the fixture's default.
                Assert.Equal("rjkt", Configuration.DB);
            }
            finally
            {
                (Settings.DB, Settings.APIBaseUrl, Settings.ThemeBackgroundColor, Settings.StatusBarColor) = (db, server, theme, statusBar);
            }
        }

        [Fact]
        public async Task TheActivityOverviewListsMyActivitiesPerModelWhenStartedAsTheBellStartsIt()
        {
            app.Launch<LoginActivity>();
            app.SignIn();
            // The server's per-model counts of the signed-in user's activities, reduced to their
            // names in server order.
            var mine = (await app.CallKwAsync("res.users", "activity_user_count")).Select(m => (string)m["name"]).ToArray();

            // Starts the overview from the current activity with SingleTop, inside Device.Do as
            // Launch does, instead of through any screen control.
            Device.Do(() => Device.TopActivity.StartActivity(new Android.Content.Intent(Device.TopActivity, typeof(UserActivity)).AddFlags(Android.Content.ActivityFlags.SingleTop)));

            Assert.IsType<UserActivity>(Device.TopActivity);
            Assert.NotEmpty(mine);
            // The screen must list the same model names in the same order as the server returned
            // them.
            Assert.Equal(mine, Screen.Texts("txt_activity_name"));
        }

        [Fact]
        public void ClearingAllDataFromTheDashboardMenuAsksThenSignsOut()
        {
            app.Launch<LoginActivity>();
            app.SignIn();
            // Kept so the menu handler can be called directly; no menu is ever popped up.
            var dashboard = (DashboardActivity)Device.TopActivity;

            // Only the item id reaches the handler, through the small MenuItem below.
            Device.Do(() => dashboard.OnMenuItemClick(new MenuItem(Resource.Id.action_delete)));
            Assert.Equal(new[] { "Are you sure you want to delete all data?" }, Device.Alerts);
            // No leaves the dashboard open with its data.
            Device.Button("negative");
            Assert.IsType<DashboardActivity>(Device.TopActivity);

            Device.Do(() => dashboard.OnMenuItemClick(new MenuItem(Resource.Id.action_delete)));
            // Yes signs out to the login screen, clears Settings.User and empties the local
            // dashboard table.
            Device.Button("positive");
            Assert.IsType<LoginActivity>(Device.TopActivity);
            Assert.Null(Settings.User);
            Assert.Empty(DataManager<DashboardModel>.Instance.GetAll());
        }

        /// <summary>The item of the menu that the dashboard would pop up.</summary>
        sealed class MenuItem : Java.Lang.Object, Android.Views.IMenuItem
        {
            /// <summary>
            /// Only ItemId carries data. The setters return the item unchanged, which is all the
            /// handler path here needs.
            /// </summary>
            public MenuItem(int id) => ItemId = id;
            public int ItemId { get; }
            public Android.Views.IMenuItem SetTitle(int title) => this;
            public Android.Views.IMenuItem SetTitle(Java.Lang.ICharSequence title) => this;
            public Android.Views.IMenuItem SetVisible(bool visible) => this;
        }
    }
}
