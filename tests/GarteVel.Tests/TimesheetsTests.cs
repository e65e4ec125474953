/*
 * Exercises the Timesheets tile on the simulated device and checks the app against timesheet lines
 * read from the server with search_read. Each test starts signed in at the dashboard. Some tests
 * first create their own line, and sometimes a task, on the server through NewLineAsync, using a
 * random description so that LineAsync finds only that line. The tests cover searching and opening
 * a line, the order in which the create form reports missing fields, editing and deleting with a
 * confirmation, and saves that fail offline or against a task deleted in the meantime.
 */
using System;
using System.Globalization;
using System.Linq;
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
    /// <summary>Timesheet lines from the dashboard's Timesheets tile, against the server replacement.</summary>
    [Collection("App")]
    public class TimesheetsTests
    {
        /// <summary>
        /// Shared "App" fixture; it holds the server connection used by LineAsync and NewLineAsync.
        /// </summary>
        readonly AppFixture app;

        public TimesheetsTests(AppFixture app)
        {
            this.app = app;
            app.Launch<LoginActivity>();
            app.SignIn();
            // Every test begins on the dashboard; if it doesn't, the constructor fails the test.
            Assert.IsType<DashboardActivity>(Device.TopActivity);
        }

        #region Helpers

        static void OpenTimesheets()
        {
            // Unlike the Sales tile, the row index here is simply the position of "Timesheets"
            // among the dashboard tile names.
            Device.Tap("recyclerViewDashboard", Array.IndexOf(Screen.Texts("txtDashboard"), "Timesheets"));
            Assert.IsType<TimesheetActivity>(Device.TopActivity);
        }

        /// <summary>The alert on top says what is expected; the user closes it.</summary>
        static void Alerted(string message)
        {
            // Only the newest alert is compared, and it is then closed, so the next check sees
            // only alerts raised after it.
            Assert.Equal(message, Device.Alerts.LastOrDefault());
            Device.Button("positive");
        }

        /// <summary>Picks the item with this text in the picker's list (a project or a task).</summary>
        static void Pick(string name)
        {
            // Projects and tasks are both chosen in the same picker activity.
            Assert.IsType<ProductTaxActivity>(Device.TopActivity);
            Device.Tap("txtDistributionName", Array.IndexOf(Screen.Texts("txtDistributionName"), name));
        }

        /// <summary>Opens the line with this description from the list.</summary>
        static void OpenLine(string description)
        {
            // The line must be visible in the current, possibly filtered, list, or IndexOf gives
            // -1.
            Device.Tap("timeSheetList", Array.IndexOf(Screen.Texts("txtDescription"), description));
            Assert.IsType<TimeSheetDetailActivity>(Device.TopActivity);
        }

        /// <summary>
        /// Returns null when no line has this exact description, which the tests use to check that
        /// nothing was saved.
        /// </summary>
        async Task<JObject> LineAsync(string description) =>
            (await app.CallKwAsync("account.analytic.line", "search_read", new JArray { new JArray("name", "=", description) },
                new JArray("date", "unit_amount", "project_id", "task_id", "user_id"))).FirstOrDefault() as JObject;

        /// <summary>
        /// The created line is 2.0 hours on 2020-04-01 for project 1 and the signed-in user; the
        /// task defaults to 1, and the new id is returned.
        /// </summary>
        async Task<int> NewLineAsync(string description, int task = 1) => (int)await app.CallKwAsync("account.analytic.line", "create", new JObject
        {
            ["name"] = description, ["date"] = "2020-04-01", ["project_id"] = 1, ["task_id"] = task, ["unit_amount"] = 2.0, ["user_id"] = Settings.UserId,
        });

        #endregion

        [Fact]
        public void TheListIsSearchedByProjectAndALineOpensWithItsTaskAndProject()
        {
            OpenTimesheets();
            Assert.Contains("Site map draft", Screen.Texts("txtDescription"));
            Assert.Contains("Floor plan sketches", Screen.Texts("txtDescription"));

            Device.Type("searchText", "website");
            // The search matches the project, so every row left shows the project title.
            Assert.All(Screen.Texts("txtTitle"), t => Assert.Equal("Website Redesign", t));
            Assert.DoesNotContain("Floor plan sketches", Screen.Texts("txtDescription"));
            Device.Type("searchText", "no such project");
            Assert.Empty(Screen.Texts("txtDescription"));
            // An empty result shows the no-result animation text instead of rows.
            Assert.NotEmpty(Screen.Texts("txtNoResultLottieAnimFor"));
            // The search is typed again so that "Site map draft" is back in the list before
            // OpenLine looks for it.
            Device.Type("searchText", "website");

            OpenLine("Site map draft");
            Assert.Equal(new[] { "Website Redesign" }, Screen.Texts("txtProjectName"));
            Assert.Equal(new[] { "Write the site map" }, Screen.Texts("txtTask"));
            Assert.Equal(new[] { "06 Mar 2020" }, Screen.Texts("txtDate"));
            // Quantities show as hours and minutes, in the form hh.mm.
            Assert.Equal(new[] { "01.45" }, Screen.Texts("txtQuantity"));

            // The task and project names are links, opening the task details and the project's
            // task list.
            Device.Tap("txtTask");
            Assert.IsType<TaskDetailsActivity>(Device.TopActivity);
            Assert.Equal(new[] { "Write the site map" }, Screen.Texts("txtTaskName"));
            Device.Back();
            Device.Tap("txtProjectName");
            Assert.IsType<TaskActivity>(Device.TopActivity);
            Assert.Equal(new[] { "Website Redesign" }, Screen.Texts("txt_title"));
            Assert.Contains("Write the site map", Screen.Texts("txtTaskName"));
        }

        [Fact]
        public async Task LoggingTimePicksAProjectThenItsTaskAndAsksForWhatIsMissing()
        {
            var description = "Chairs compared " + Guid.NewGuid().ToString("N").Substring(0, 6);
            OpenTimesheets();
            Device.Tap("fabMenu");
            Assert.IsType<CreateTimesheetActivity>(Device.TopActivity);

            Device.Menu("actionSave");
            // Saving an empty form lists both compulsory fields, project and description, in one
            // alert.
            Alerted(string.Format(LocalizationResources.Global_CompulsoryField, "\n- " + LocalizationResources.Global_Projectname + "\n- " + LocalizationResources.Global_Decription));
            Device.Tap("rltTaskLayout");
            Alerted(LocalizationResources.SelectProjectName);
            Device.Tap("rltProjectNameLayout");
            Pick("Office Design");
            Assert.Equal(new[] { "Office Design" }, Screen.Texts("txtProjectName"));
            Device.Menu("actionSave");
            Alerted(LocalizationResources.SelectTaskName);
            Device.Tap("rltTaskLayout");
            // The task picker shows only tasks of the chosen project.
            Assert.DoesNotContain("Write the site map", Screen.Texts("txtDistributionName"));
            Pick("Choose the furniture");
            Assert.Equal(new[] { "Choose the furniture" }, Screen.Texts("txtTask"));
            // Another project asks for a task of its own.
            Device.Tap("rltProjectNameLayout");
            Pick("Website Redesign");
            Device.Menu("actionSave");
            // Changing the project clears the task chosen before.
            Alerted(LocalizationResources.SelectTaskName);
            Device.Tap("rltTaskLayout");
            Pick("Write the site map");
            Device.Type("edtQuantity", "0");
            Device.Menu("actionSave");
            // A quantity of 0 counts as empty.
            Alerted(LocalizationResources.QuantityEmpty);
            Device.Type("edtQuantity", "1:30");
            // "1:30" is accepted; the check moves on to the description and stores 1.5 hours.
            Device.Menu("actionSave");
            Alerted(LocalizationResources.DescriptionEmpty);
            // Each refused save leaves nothing on the server.
            Assert.Null(await LineAsync(description));

            Device.Type("edtDescription", description);
            Device.Menu("actionSave");

            Assert.IsType<TimesheetActivity>(Device.TopActivity);
            Assert.Contains(description, Screen.Texts("txtDescription"));
            var line = await LineAsync(description);
            Assert.Equal(2, (int)line["project_id"][0]);
            Assert.Equal(1500, (int)line["task_id"][0]);
            Assert.Equal(1.5, (double)line["unit_amount"]);
            // A new line gets today's date in the server's yyyy-MM-dd form.
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), (string)line["date"]);
            Assert.Equal(Settings.UserId, (int)line["user_id"][0]);
        }

        [Fact]
        public async Task ALineIsEditedFromItsScreenThenDeletedAfterTheConfirmation()
        {
            var description = "Lobby sketch " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var id = await NewLineAsync(description);
            OpenTimesheets();
            OpenLine(description);

            Device.Menu("actionSave");
            // On the detail screen, actionSave opens the editor for this line.
            Assert.IsType<CreateTimesheetActivity>(Device.TopActivity);
            // The 2.0 hours from NewLineAsync show as "02.00".
            Assert.Equal(new[] { "02.00" }, Screen.Texts("edtQuantity"));
            Device.Type("edtQuantity", "3.15");
            Device.Type("edtDescription", description + " and hall");
            // The device's locale writes decimals with a comma.
            var culture = CultureInfo.DefaultThreadCurrentCulture;
            // The save runs under a culture that writes decimals with a comma, and the culture is
            // restored in finally so later tests are not affected.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-DE");
            try { Device.Menu("actionSave"); }
            finally { CultureInfo.DefaultThreadCurrentCulture = culture; }

            Assert.IsType<TimeSheetDetailActivity>(Device.TopActivity);
            Assert.Equal(new[] { description + " and hall" }, Screen.Texts("txtDescription"));
            Assert.Equal(new[] { "03.15" }, Screen.Texts("txtQuantity"));
            var line = await LineAsync(description + " and hall");
            Assert.Equal(id, (int)line["id"]);
            // "3.15" means 3 hours 15 minutes, and 15 / 60 = 0.25, so the server stores 3.25; the
            // date stays the one set at creation.
            Assert.Equal(3.25, (double)line["unit_amount"]);
            Assert.Equal("2020-04-01", (string)line["date"]);

            Device.Menu("actionSave");
            Device.Tap("btnDeleteTimeSheet");
            // Answering negative keeps the line and stays on the editor.
            Device.Button("negative");
            Assert.IsType<CreateTimesheetActivity>(Device.TopActivity);
            Assert.NotNull(await LineAsync(description + " and hall"));
            Device.Tap("btnDeleteTimeSheet");
            Device.Button("positive");

            Assert.IsType<TimesheetActivity>(Device.TopActivity);
            Assert.DoesNotContain(description + " and hall", Screen.Texts("txtDescription"));
            Assert.Null(await LineAsync(description + " and hall"));
            // The confirmation was raised once for each of the two delete taps.
            Assert.Equal(new[] { LocalizationResources.DeleteTimesheetAlert, LocalizationResources.DeleteTimesheetAlert }, Device.Alerts);
        }

        [Fact]
        public async Task SavingOfflineOrForATaskDeletedMeanwhileKeepsTheLineAsItWas()
        {
            var description = "Desk layout " + Guid.NewGuid().ToString("N").Substring(0, 6);
            // A task made just for this test can be deleted on the server without touching the
            // seed data.
            var task = (int)await app.CallKwAsync("project.task", "create", new JObject { ["name"] = description + " task", ["project_id"] = 1 });
            await NewLineAsync(description, task);
            OpenTimesheets();
            OpenLine(description);
            Device.Menu("actionSave");
            Device.Type("edtQuantity", "4");
            try
            {
                Device.SetNetwork(false);
                Device.Menu("actionSave");
                // Saving offline shows the no-connection alert.
                Alerted(LocalizationResources.NointernetConnection);
            }
            finally
            {
                Device.SetNetwork(true);
            }
            // The task is deleted behind the app's back; the editor still holds it.
            await app.CallKwAsync("project.task", "unlink", new JArray(task));

            Device.Menu("actionSave");

            // The server's own error, naming the model and the deleted id, is shown as the alert.
            Alerted($"Record does not exist or has been deleted. (project.task, {task})");
            Assert.IsType<CreateTimesheetActivity>(Device.TopActivity);
            // Both failed saves leave the line at its original 2.0 hours.
            Assert.Equal(2.0, (double)(await LineAsync(description))["unit_amount"]);
        }
    }
}
