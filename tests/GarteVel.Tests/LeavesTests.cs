/*
 * Xunit tests that drive the Android leave screens through a simulated device and check each
 * result on the server with CallKwAsync calls. The AppFixture is shared by the "App" collection,
 * so every test starts by launching the login screen and signing in again. Tests that need data
 * create leave requests on the server first, and only then open the Leaves tile, so the app loads
 * those records. After tapping through the screens, the tests read the stored records, followers
 * and attachments to confirm what the app sent.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AndroidStandIn;
using GarteVel.Droid;
using GarteVel.Droid.Activity;
using GarteVel.Droid.Activity.Leave;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GarteVel.Tests
{
    /// <summary>Leave requests from the Leaves tile, against the server replacement (seed leaves 1600-1699 are Marc Demo's).</summary>
    [Collection("App")]
    public class LeavesTests
    {
        /// <summary>
        /// Shared fixture that holds the app process and the server connection; xunit injects it
        /// for every test in the collection.
        /// </summary>
        readonly AppFixture app;

        public LeavesTests(AppFixture app) => this.app = app;

        /// <summary>Signs in and opens the Leaves tile.</summary>
        void OpenLeaves(string login = Helpers.Configuration.DefaultUsername, string password = Helpers.Configuration.DefaultPassword)
        {
            // The tile can only be opened after sign-in, because the dashboard appears only then.
            SignIn(login, password);
            OpenTile();
        }

        void SignIn(string login = Helpers.Configuration.DefaultUsername, string password = Helpers.Configuration.DefaultPassword)
        {
            app.Launch<LoginActivity>();
            app.SignIn(login, password);
        }

        static void OpenTile()
        {
            // The tile's position is the index of the "Leaves" text among the dashboard labels; if
            // that label is missing, IndexOf returns -1 and that is the position tapped.
            Device.Tap("txtDashboard", Array.IndexOf(Screen.Texts("txtDashboard"), "Leaves"));
            Assert.IsType<LeaveActivity>(Device.TopActivity);
        }

        /// <summary>A leave request of the employee, made by another client of the server; its start is unique to the test.</summary>
        async Task<int> Request(int employee, string name, string from, string state = "confirm") =>
            (int)await app.CallKwAsync("hr.holidays", "create", new JObject
            {
                ["name"] = name, ["employee_id"] = employee, ["holiday_status_id"] = 1, ["type"] = "remove", ["state"] = state,
                ["date_from"] = from, ["date_to"] = from.Replace("03:30", "12:30"), ["number_of_days_temp"] = 1,
            });

        /// <summary>
        /// Reads the named fields of one record; read returns an array, so element 0 is that
        /// record.
        /// </summary>
        async Task<JObject> Stored(int id) =>
            (JObject)(await app.CallKwAsync("hr.holidays", "read", new JArray(id), new JArray("name", "state", "number_of_days_temp", "holiday_status_id", "date_from", "date_to")))[0];

        /// <summary>Taps the row of a list whose start date reads so.</summary>
        static void TapRow(string list, string start) => Device.Tap(list, Array.IndexOf(Screen.Texts("txtStartDateValue"), start));

        /// <summary>
        /// The tap opens a date dialog and then a time dialog, each confirmed with the positive
        /// button, so the date must be typed before the time.
        /// </summary>
        static void PickDateTime(string layout, string date, string time)
        {
            Device.Tap(layout);
            Device.Type("-", date);
            Device.Button("positive");
            Device.Type("-", time);
            Device.Button("positive");
        }

        /// <summary>
        /// The entry is found by its position among the txtName texts, so the sheet's labels and
        /// its rows must be in the same order.
        /// </summary>
        static void Sheet(string entry) => Device.Tap("recyclerBottomSheet", Array.IndexOf(Screen.Texts("txtName"), entry));

        /// <summary>
        /// The manager's first tab must not list Marc Demo, while the second tab lists only his
        /// requests, including the seed request starting 2020-04-06 03:30:00.
        /// </summary>
        [Fact]
        public void AManagerSeesHisOwnAndHisTeamsRequestsAndAnEmployeeOnlyHisOwn()
        {
            OpenLeaves();
            Assert.Contains("tabs: TabLayout *My Requests | Team Requests", Device.Screen());
            Assert.DoesNotContain("Marc Demo", Screen.Texts("txtName"));
            Device.Tap("tabs", 1);
            Assert.Contains("2020-04-06 03:30:00", Screen.Texts("txtStartDateValue"));
            Assert.All(Screen.Texts("txtName"), name => Assert.Equal("Marc Demo", name));

            // Signed in as an employee who is not a manager, the screen shows no tabs and only his
            // own requests.
            OpenLeaves("demo@sampleco.example", "demo");
            Assert.DoesNotContain("tabs:", Device.Screen());
            Assert.Contains("2020-04-06 03:30:00", Screen.Texts("txtStartDateValue"));
            Assert.All(Screen.Texts("txtName"), name => Assert.Equal("Marc Demo", name));
            Assert.Empty(Device.Alerts);
        }

        [Fact]
        public async Task AnEmployeeWithoutAnalyticAccountRightsSeesHisRequests()
        {
            // Analytic accounts are kept to analytic accounting users, which Marc Demo is not.
            SignIn();
            // Sets the group on access rule 16; the finally block sets it back to false, so later
            // tests in the shared collection do not keep the restriction.
            await app.CallKwAsync("ir.model.access", "write", new JArray(16), new JObject { ["group"] = "analytic.group_analytic_accounting" });
            try
            {
                OpenLeaves("demo@sampleco.example", "demo");
                Assert.Contains("2020-04-06 03:30:00", Screen.Texts("txtStartDateValue"));
            }
            finally
            {
                await app.CallKwAsync("ir.model.access", "write", new JArray(16), new JObject { ["group"] = false });
            }
        }

        /// <summary>
        /// The Allocations filter on the team tab must return the single approved allocation of 20
        /// days.
        /// </summary>
        [Fact]
        public async Task AFilterReloadsTheListWithTheServersMatches()
        {
            OpenLeaves();
            Device.Tap("tabs", 1);
            Device.Tap("imgFilter");
            Device.Tap("recyclerView", Array.IndexOf(Screen.Texts("txt_filter_name"), "Allocations"));
            Device.Tap("btn_apply");

            Assert.IsType<LeaveActivity>(Device.TopActivity);
            Assert.Equal(new[] { "20" }, Screen.Texts("txtNumberOfDayValue"));
            Assert.Equal(new[] { "Approved" }, Screen.Texts("txtStatusValue"));

            // A request made meanwhile by another client is listed by the filter before it is kept on the device:
            // its screen opens while it loads and then offers the edit.
            await Request(1, "Moving day", "2099-11-01 03:30:00");
            // The filter toggles used here, Allocations off and To Approve on, must find a request
            // that another client created after the list was loaded.
            Device.Tap("tabs", 0);
            Device.Tap("imgFilter");
            Device.Tap("recyclerView", Array.IndexOf(Screen.Texts("txt_filter_name"), "Allocations"));
            Device.Tap("recyclerView", Array.IndexOf(Screen.Texts("txt_filter_name"), "To Approve"));
            Device.Tap("btn_apply");
            TapRow("rcvLeave", "2099-11-01 03:30:00");
            Assert.Equal(new[] { "Moving day" }, Screen.Texts("txtLeaveName"));
            // The edit menu is expected to work once the record has finished loading.
            Device.Menu("menu_edit");
            Assert.IsType<CreateLeaveActivity>(Device.TopActivity);

            // An employee who is no manager gets his own allocations too.
            OpenLeaves("demo@sampleco.example", "demo");
            Device.Tap("imgFilter");
            Device.Tap("recyclerView", Array.IndexOf(Screen.Texts("txt_filter_name"), "Allocations"));
            Device.Tap("btn_apply");
            Assert.Equal(new[] { "20" }, Screen.Texts("txtNumberOfDayValue"));
        }

        /// <summary>
        /// A request tied to an employee category, rather than just an employee, must still show in
        /// the list and open its details.
        /// </summary>
        [Fact]
        public async Task ARequestOfAnEmployeeCategoryIsListedAndOpens()
        {
            SignIn();
            int id = await Request(1, "Team offsite", "2099-10-01 03:30:00");
            // The category is written after create, so the request is first stored with only its
            // employee_id.
            await app.CallKwAsync("hr.holidays", "write", new JArray(id), new JObject { ["category_id"] = 1 });
            OpenTile();
            TapRow("rcvLeave", "2099-10-01 03:30:00");
            Assert.Equal(new[] { "Team offsite" }, Screen.Texts("txtLeaveName"));
        }

        [Fact]
        public async Task AManagerApprovesOneTeamRequestAndRefusesAnother()
        {
            SignIn();
            // Both requests are for employee 2, so they appear only on the manager's team tab.
            int later = await Request(2, "Conference", "2099-05-02 03:30:00"), earlier = await Request(2, "Moving day", "2099-05-01 03:30:00");
            OpenTile();
            Device.Tap("tabs", 1);

            // The asserts hold only if the first approve button belongs to the later request and
            // the first refuse button, tapped afterwards, belongs to the earlier one.
            Device.Tap("btnApprove", 0);
            Device.Tap("btnRefuse", 0);

            Assert.Equal("validate", (string)(await Stored(later))["state"]);
            Assert.Equal("refuse", (string)(await Stored(earlier))["state"]);
            var statuses = Screen.Texts("txtStatusValue");
            Assert.Contains("Approved", statuses);
            Assert.Contains("Refused", statuses);
            Assert.Empty(Device.Alerts);
        }

        /// <summary>
        /// An end of 08:00 before a start of 09:00 on the same day shows 0 days. Saving with no
        /// leave type and saving again with that end both produce server alerts.
        /// </summary>
        [Fact]
        public async Task ARequestGetsItsDaysFromTheServerAndTheServerRefusesNoTypeAndAnEndBeforeItsStart()
        {
            OpenLeaves();
            Device.Tap("fabLeave");
            PickDateTime("rltstartdateLayout", "2026-12-21", "09:00");
            PickDateTime("rltenddateLayout", "2026-12-21", "08:00");
            Assert.Equal(new[] { "0" }, Screen.Texts("txtDurations"));
            Device.Type("edtDescription", "Trip to the coast");
            Device.Menu("menu_done");
            Device.Button("positive");
            Device.Tap("rltLeaveTypeLayout");
            Device.Tap("lstTrack", 1);
            Device.Menu("menu_done");
            Device.Button("positive");
            // Null alerts are filtered out; the two messages must arrive in this order, first the
            // missing type and then the bad end date.
            Assert.Equal(new[] { "The operation cannot be completed: the Leave Type is required.", "The start date must be anterior to the end date." }, Device.Alerts.Where(alert => alert != null));

            // Moving the end to 2026-12-23 18:00 gives 3 days, the value the test expects the
            // server to return for 21 to 23 December.
            PickDateTime("rltenddateLayout", "2026-12-23", "18:00");
            Assert.Equal(new[] { "3" }, Screen.Texts("txtDurations"));
            Device.Menu("menu_done");

            Assert.IsType<LeaveActivity>(Device.TopActivity);
            var stored = (JObject)(await app.CallKwAsync("hr.holidays", "search_read", new JArray { new JArray("name", "=", "Trip to the coast") }, new JArray("state", "number_of_days_temp", "holiday_status_id", "employee_id")))[0];
            // A tuple is compared so that state, days, type name and employee name are checked in
            // one assert; the many2one fields are arrays whose element 1 is the display name.
            Assert.Equal(("confirm", 3.0, "Sick Leaves", "Administrator"), ((string)stored["state"], (double)stored["number_of_days_temp"], (string)stored["holiday_status_id"][1], (string)stored["employee_id"][1]));
            Assert.Contains("2026-12-21 09:00:00", Screen.Texts("txtStartDateValue"));
        }

        /// <summary>
        /// Editing a request renames it on the server. Duplicating it creates a second record with
        /// the same name and start.
        /// </summary>
        [Fact]
        public async Task ARequestIsEditedFromItsScreenAndDuplicated()
        {
            SignIn();
            int id = await Request(1, "Wedding", "2099-06-01 03:30:00");
            OpenTile();
            TapRow("rcvLeave", "2099-06-01 03:30:00");

            Device.Menu("menu_edit");
            Device.Type("edtDescription", "Wedding of a friend");
            Device.Menu("menu_done");
            Assert.IsType<LeaveActivity>(Device.TopActivity);
            Assert.Equal("Wedding of a friend", (string)(await Stored(id))["name"]);

            TapRow("rcvLeave", "2099-06-01 03:30:00");
            Sheet("Duplicate");
            Assert.IsType<CreateLeaveActivity>(Device.TopActivity);
            Device.Menu("menu_done");
            var copies = await app.CallKwAsync("hr.holidays", "search_read", new JArray { new JArray("name", "=", "Wedding of a friend") }, new JArray("date_from"));
            // The search matches both the edited original and its copy, so the count must be
            // exactly 2.
            Assert.Equal(2, copies.Count());
            Assert.All(copies, copy => Assert.Equal("2099-06-01 03:30:00", (string)copy["date_from"]));
        }

        /// <summary>
        /// Cancelling the delete dialog must leave the record in place; confirming it must remove
        /// the record and its list row.
        /// </summary>
        [Fact]
        public async Task ARequestIsDeletedFromItsEditScreenAfterTheConfirmation()
        {
            SignIn();
            int id = await Request(1, "Sports day", "2099-07-01 03:30:00");
            OpenTile();
            TapRow("rcvLeave", "2099-07-01 03:30:00");
            Device.Menu("menu_edit");

            Device.Tap("btnDeleteLeave");
            Device.Button("negative");
            // search returns matching ids, so a non-empty result proves the record still exists
            // after the negative button.
            Assert.NotEmpty(await app.CallKwAsync("hr.holidays", "search", new JArray { new JArray("id", "=", id) }));
            Device.Tap("btnDeleteLeave");
            Device.Button("positive");

            Assert.Empty(await app.CallKwAsync("hr.holidays", "search", new JArray { new JArray("id", "=", id) }));
            Assert.DoesNotContain("2099-07-01 03:30:00", Screen.Texts("txtStartDateValue"));
        }

        /// <summary>
        /// The state goes confirm to draft through "Reset to Draft", then back to confirm through
        /// "Convert to Opportunity". Each step is checked both on screen and on the server.
        /// </summary>
        [Fact]
        public async Task ARequestsScreenShowsItsStatusResetsConfirmsAndFollows()
        {
            SignIn();
            int id = await Request(1, "Exam", "2099-08-01 03:30:00");
            OpenTile();
            TapRow("rcvLeave", "2099-08-01 03:30:00");
            Assert.IsType<LeaveDetailsActivity>(Device.TopActivity);
            Assert.Equal(new[] { "Exam" }, Screen.Texts("txtLeaveName"));
            // The label for the confirm state reads "To Approved"; after reset, draft reads "To
            // Submit".
            Assert.Equal(new[] { "To Approved" }, Screen.Texts("txtStatusValue"));

            Sheet("Reset to Draft");
            Assert.Equal(new[] { "To Submit" }, Screen.Texts("txtStatusValue"));
            Assert.Equal("draft", (string)(await Stored(id))["state"]);
            Sheet("Convert to Opportunity");
            Assert.Equal(new[] { "To Approved" }, Screen.Texts("txtStatusValue"));
            Assert.Equal("confirm", (string)(await Stored(id))["state"]);

            // Following adds the signed-in Administrator as the only follower, and the sheet entry
            // turns into "Unfollow".
            Sheet("Follow");
            Assert.Contains("Unfollow", Screen.Texts("txtName"));
            var followers = await app.CallKwAsync("mail.followers", "search_read", new JArray { new JArray("res_model", "=", "hr.holidays"), new JArray("res_id", "=", id) }, new JArray("partner_id"));
            Assert.Equal(new[] { "Administrator" }, followers.Select(f => (string)f["partner_id"][1]));
            Sheet("Unfollow");
            Assert.Contains("Follow", Screen.Texts("txtName"));
            Assert.Empty(await app.CallKwAsync("mail.followers", "search", new JArray { new JArray("res_model", "=", "hr.holidays"), new JArray("res_id", "=", id) }));
        }

        /// <summary>
        /// Covers posting a message with two files, then adding and removing a follower through the
        /// follower dialog.
        /// </summary>
        [Fact]
        public async Task AMessageWithAPhotoAndAFileIsPostedAndFollowersAreAddedAndRemoved()
        {
            SignIn();
            int id = await Request(1, "Surgery", "2099-09-01 03:30:00");
            // The two files are written to a new temporary folder so the device picker has real
            // paths to return.
            var folder = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllBytes(Path.Combine(folder, "scan.png"), Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGM4AAAAwgDBUl5XUQAAAABJRU5ErkJggg=="));
            File.WriteAllText(Path.Combine(folder, "certificate.pdf"), "%PDF-1.4\n%%EOF\n");
            OpenTile();
            TapRow("rcvLeave", "2099-09-01 03:30:00");

            Device.Tap("imgGallery");
            Device.Pick(Path.Combine(folder, "scan.png"));
            Device.Tap("imgAttachment");
            Device.Pick(Path.Combine(folder, "certificate.pdf"));
            // Text typed and cleared leaves the files to send.
            Device.Type("edtWrite", "x");
            Device.Type("edtWrite", "");
            Assert.DoesNotContain("imgSend: ImageView (disabled)", Device.Screen());
            Device.Type("edtWrite", "The doctor's certificate");
            Device.Tap("imgSend");

            Assert.Contains("The doctor's certificate", Screen.Texts("txtAttachmentsDescription"));
            var attachments = await app.CallKwAsync("ir.attachment", "search_read", new JArray { new JArray("res_model", "=", "hr.holidays"), new JArray("res_id", "=", id) }, new JArray("name"));
            // The names are sorted before comparing, so the order in which the server returns
            // attachments does not matter.
            Assert.Equal(new[] { "certificate.pdf", "scan.png" }, attachments.Select(a => (string)a["name"]).OrderBy(n => n));

            Device.Tap("rltFollower");
            // Typed and cleared before the search answers: the late reply must not replace the followers.
            var shown = Screen.Texts("txtFollowerName");
            // Both text changes run in one Device.Do step, so the search for "Bran" has not
            // replied when the box is cleared; the list must still equal the one captured before.
            Device.Do(() => { var box = ((Android.Support.V4.App.FragmentActivity)Device.TopActivity).SupportFragmentManager.FindFragmentByTag("dialog").View.FindViewById<Android.Widget.EditText>(Resource.Id.edtSearch); box.Text = "Bran"; box.Text = ""; });
            Assert.Equal(shown, Screen.Texts("txtFollowerName"));
            // This time the search is left to complete, and row 0 is expected to be the only
            // match, Brandon Freeman.
            Device.Type("edtSearch", "Bran");
            Device.Tap("lstLeaveFollowers", 0);
            Device.Tap("txtSave");
            // Local function that re-reads the record's followers from the server and returns
            // their partner display names.
            async Task<string[]> Followers() => (await app.CallKwAsync("mail.followers", "search_read", new JArray { new JArray("res_model", "=", "hr.holidays"), new JArray("res_id", "=", id) }, new JArray("partner_id")))
                .Select(f => (string)f["partner_id"][1]).ToArray();
            Assert.Equal(new[] { "Brandon Freeman" }, await Followers());

            Device.Tap("rltFollower");
            // Cancelling row 0 removes the only follower, so after saving the server list must be
            // empty.
            Device.Tap("imgCancel", 0);
            Device.Tap("txtSave");
            Assert.Empty(await Followers());
        }
    }
}
