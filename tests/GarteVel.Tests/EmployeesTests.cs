/*
 * Drives the employee screens through the device the fixture started. Each outcome is checked
 * twice: on the screen, through Screen.Texts, Chips and Device.Alerts, and on the server, through
 * the fixture's call_kw requests made with the app's own session. The constructor relaunches the
 * login screen and signs in before every test, so each test starts on the dashboard wherever the
 * previous one stopped. All tests share one server and database for the whole run, so records a
 * test creates get names made unique by Unique, and start states such as the follow flag are read
 * from the server instead of assumed. Rows are tapped by the index of their shown text, so the
 * order of rows on screen does not matter.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AndroidStandIn;
using GarteVel.Droid;
using GarteVel.Droid.Activity;
using GarteVel.Droid.Activity.Employee;
using GarteVel.LocalizeStrings;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GarteVel.Tests
{
    /// <summary>What a user does with employees from the dashboard's Employees tile, against the server replacement.</summary>
    [Collection("App")]
    public class EmployeesTests
    {
        /// <summary>The seed's employee Nora Field (stubs/ErpServer/seed.json).</summary>
        const int Nora = 1500;

        /// <summary>
        /// Shared by every test in the App collection. Its server and device live for the whole
        /// run, so whatever one test leaves on the server is seen by the next.
        /// </summary>
        readonly AppFixture app;

        public EmployeesTests(AppFixture app)
        {
            this.app = app;
            // Launch starts the login screen with NewTask|ClearTask, which drops whatever screens
            // the previous test left open. It also empties Device.Alerts, so the alert checks
            // below only see this test's dialogs.
            app.Launch<LoginActivity>();
            app.SignIn();
            // SignIn waits at most 100 × 100 ms for the landing screen to give way. Finding the
            // dashboard here shows that the wait ended because the app moved on, not because it
            // ran out.
            Assert.IsType<DashboardActivity>(Device.TopActivity);
        }

        #region Helpers

        /// <summary>
        /// Appends the first six hex digits of a fresh GUID (format N has no dashes), e.g. "Lena
        /// Brook 3f9a1c". Repeated runs against the same server then never collide on an exact-name
        /// lookup such as EmployeeAsync.
        /// </summary>
        static string Unique(string text) => text + " " + Guid.NewGuid().ToString("N").Substring(0, 6);

        static void OpenEmployees()
        {
            // The tile's row is the position of the "Employees" caption among the dashboard's
            // txtDashboard texts, which the dump lists top to bottom in row order.
            Device.Tap("recyclerViewDashboard", Array.IndexOf(Screen.Texts("txtDashboard"), "Employees"));
            Assert.IsType<EmployeeActivity>(Device.TopActivity);
        }

        static void OpenEmployee(string name)
        {
            // Rows are lnrMain items, and the index is where the name sits among the visible
            // txtEmployeeName texts. The list must therefore currently show that name; a search
            // typed earlier may have narrowed it.
            Device.Tap("lnrMain", Array.IndexOf(Screen.Texts("txtEmployeeName"), name));
            Assert.IsType<EmployeeDetailsActivity>(Device.TopActivity);
            // The profile shows exactly one txtEmployeeName, so the one-element match proves that
            // the tapped row opened the right employee.
            Assert.Equal(new[] { name }, Screen.Texts("txtEmployeeName"));
        }

        /// <summary>The alert on top says what is expected; the user closes it.</summary>
        static void Alerted(string message)
        {
            // Only the newest alert is compared, so earlier alerts in the same test do not
            // interfere. "positive" dismisses it so that the next tap reaches the screen beneath.
            Assert.Equal(message, Device.Alerts.LastOrDefault());
            Device.Button("positive");
        }

        /// <summary>Taps the row with this text in the open picker (rows of the id given).</summary>
        static void Pick(string rowId, string name) => Device.Tap(rowId, Array.IndexOf(Screen.Texts(rowId), name));

        /// <summary>The tag chips the screen shows, with [x] after a selected one.</summary>
        static string[] Chips() =>
            Regex.Matches(Device.Screen(), @"^\s*-: Chip ""(.*)""(?: \[( |x)\])?$", RegexOptions.Multiline).Select(m => m.Groups[1].Value + (m.Groups[2].Value == "x" ? " [x]" : "")).ToArray();

        /// <summary>
        /// Matches by prefix because Chips appends " [x]" to selected chips. The index among all
        /// chips is then used as the row of views with the id "-", the name the dump gives chips.
        /// </summary>
        static void TapChip(string name) => Device.Tap("-", Array.FindIndex(Chips(), c => c.StartsWith(name)));

        /// <summary>
        /// Runs search_read with an exact-name domain and an empty field list. FirstOrDefault
        /// yields null while no employee has that name, which the create test uses to prove that a
        /// refused save stored nothing.
        /// </summary>
        async Task<JObject> EmployeeAsync(string name) =>
            (await app.CallKwAsync("hr.employee", "search_read", new JArray { new JArray("name", "=", name) }, new JArray())).FirstOrDefault() as JObject;

        /// <summary>
        /// Reads message_is_follower for the session's user, the same flag the FOLLOW/FOLLOWING
        /// label reflects.
        /// </summary>
        async Task<bool> FollowingAsync(int employee) =>
            (bool)(await app.CallKwAsync("hr.employee", "read", new JArray(employee), new JArray("message_is_follower")))[0]["message_is_follower"];

        /// <summary>
        /// Lists who follows an employee, from mail.followers. Each partner_id comes back as an
        /// [id, name] pair, so index 0 is the partner id.
        /// </summary>
        async Task<int[]> FollowerPartnersAsync(int employee) =>
            (await app.CallKwAsync("mail.followers", "search_read", new JArray { new JArray("res_model", "=", "hr.employee"), new JArray("res_id", "=", employee) }, new JArray("partner_id")))
                .Select(f => (int)f["partner_id"][0]).ToArray();

        #endregion

        [Fact]
        public async Task TheListIsSearchedAndAnEmployeeIsFollowedFromTheListAndFromTheProfile()
        {
            OpenEmployees();
            Assert.Contains("Administrator", Screen.Texts("txtEmployeeName"));
            Device.Type("searchText", "nora");
            Assert.Equal(new[] { "Nora Field" }, Screen.Texts("txtEmployeeName"));
            // The start state is read from the server because earlier runs may have left the flag
            // either way. Every later expectation is written relative to following.
            var following = await FollowingAsync(Nora);
            Assert.Equal(new[] { following ? "FOLLOWING" : "FOLLOW" }, Screen.Texts("txtFollowStatus"));

            // A tap on the list row's label flips both the label and the server flag.
            Device.Tap("txtFollowStatus");
            Assert.Equal(new[] { following ? "FOLLOW" : "FOLLOWING" }, Screen.Texts("txtFollowStatus"));
            Assert.Equal(!following, await FollowingAsync(Nora));
            try
            {
                // With the network off, the tap must leave both the label and the server as they
                // were; the assertions below expect the state from before the tap.
                Device.SetNetwork(false);
                Device.Tap("txtFollowStatus");
                Assert.Equal(new[] { following ? "FOLLOW" : "FOLLOWING" }, Screen.Texts("txtFollowStatus"));
            }
            finally
            {
                // Restored in finally so that a failed assertion does not leave the following
                // steps and tests offline.
                Device.SetNetwork(true);
            }
            Assert.Equal(!following, await FollowingAsync(Nora));
            // A tap the server does not answer changes nothing, so the next tap asks for the same change.
            var address = GarteVel.Helpers.Settings.APIBaseUrl;
            try
            {
                // Loopback port 1 gets no answer. Unlike the offline case above, the connectivity
                // check passes, so this exercises the failed-request path.
                GarteVel.Helpers.Settings.APIBaseUrl = "http://127.0.0.1:1/";
                Device.Tap("txtFollowStatus");
            }
            finally
            {
                // The real server address is put back before any check, so the following requests
                // reach the server.
                GarteVel.Helpers.Settings.APIBaseUrl = address;
            }
            Assert.Equal(new[] { following ? "FOLLOW" : "FOLLOWING" }, Screen.Texts("txtFollowStatus"));
            // One tap brings the flag back to its start value. This shows that the unanswered tap
            // did not flip the state locally.
            Device.Tap("txtFollowStatus");
            Assert.Equal(following, await FollowingAsync(Nora));

            // The profile shows the seed's job position, department, manager, coach, working hours
            // and phone, its tag chip, and the creation message in the chatter.
            OpenEmployee("Nora Field");
            Assert.Equal(new[] { "Salesman" }, Screen.Texts("txtJobPosition"));
            Assert.Equal(new[] { "Sales" }, Screen.Texts("txtDepartment"));
            Assert.Equal(new[] { "Administrator" }, Screen.Texts("txtManager"));
            Assert.Equal(new[] { "Marc Demo" }, Screen.Texts("txtCoach"));
            Assert.Equal(new[] { "Standard 40 hours/week" }, Screen.Texts("txtWorkingHours"));
            Assert.Equal(new[] { "+91 79 1111 3333" }, Screen.Texts("txtPhone"));
            Assert.Contains("Consultant", Chips());
            Assert.Contains("Employee created", Screen.Texts("txtBody"));
            // imgFollowProfile appears in the dump only while the profile shows follower avatars.
            Assert.Contains("imgFollowProfile", Device.Screen());

            // The profile's toggle must behave like the list's: each tap flips the label and the
            // server flag, and two taps return both to the start state.
            Device.Tap("txtFollowStatus");
            Assert.Equal(new[] { following ? "FOLLOW" : "FOLLOWING" }, Screen.Texts("txtFollowStatus"));
            Assert.Equal(!following, await FollowingAsync(Nora));
            Device.Tap("txtFollowStatus");
            Assert.Equal(new[] { following ? "FOLLOWING" : "FOLLOW" }, Screen.Texts("txtFollowStatus"));
            Assert.Equal(following, await FollowingAsync(Nora));

            // Marc Demo's only follower is the user: unfollowing him leaves no avatar.
            Device.Back();
            // The list is still filtered by the earlier search, so the other seed employee is
            // searched for before being opened.
            Device.Type("searchText", "marc");
            OpenEmployee("Marc Demo");
            Device.Tap("txtFollowStatus");
            Assert.Equal(new[] { "FOLLOW" }, Screen.Texts("txtFollowStatus"));
            // Employee 2 is read by id; an empty list shows that unfollowing removed the only
            // follower record.
            Assert.Empty(await FollowerPartnersAsync(2));
            Assert.DoesNotContain("imgFollowProfile", Device.Screen());
            Device.Tap("txtFollowStatus");
            // Following again brings the avatar back, so its absence just above came from the
            // empty follower list.
            Assert.Contains("imgFollowProfile", Device.Screen());
            // None of the taps in this test, including the offline and unanswered ones, raised a
            // dialog.
            Assert.Empty(Device.Alerts);
        }

        [Fact]
        public async Task CreatingAnEmployeeAsksForEachFieldInTurnAndTagsItWithATagMadeOnTheWay()
        {
            // Both the employee and the tag get unique names, so the test can run again against
            // the same server and still find them by exact name.
            var name = Unique("Lena Brook");
            var tag = Unique("Remote");
            OpenEmployees();
            Device.Tap("fabEmployee");
            Assert.IsType<CreateEmployeeActivity>(Device.TopActivity);

            // Each action_done press checks the next missing or wrong field in a fixed order:
            // name, tags, department, job position, manager, coach, working hours, phone, email,
            // address, description. The test supplies one field per round to walk through that
            // order.
            Device.Menu("action_done");
            // The compulsory-field message is its format string filled with a newline, a dash and
            // the field label, i.e. one list item per missing field.
            Alerted(string.Format(LocalizationResources.Global_CompulsoryField, "\n- " + LocalizationResources.Global_Name));
            Device.Type("edtName", name);
            Device.Menu("action_done");
            Alerted(LocalizationResources.SelectTags);

            Device.Tap("layoutTag");
            Assert.IsType<EmployeeTagActivity>(Device.TopActivity);
            Device.Type("searchText", tag);
            // imgSearchAdd makes a new tag from the typed search text. The new chip is not
            // selected at first, so it is tapped before returning.
            Device.Tap("imgSearchAdd");
            Assert.Contains(tag, Chips());
            TapChip(tag);
            // The [x] suffix comes from the checked marker that Chips reads from the dump.
            Assert.Contains(tag + " [x]", Chips());
            Device.Tap("imgDone");
            Assert.IsType<CreateEmployeeActivity>(Device.TopActivity);
            // Back on the form, only the chosen tag is shown, and without a marker.
            Assert.Equal(new[] { tag }, Chips());

            Device.Menu("action_done");
            Alerted(LocalizationResources.SelectDepartment);
            Device.Tap("rlt_DepartmentLayout");
            // Department rows are named txtDistributionName; the other pickers below list their
            // rows as txtTitle.
            Pick("txtDistributionName", "Sales");
            Device.Menu("action_done");
            Alerted(LocalizationResources.SelectJobPosition);
            Device.Tap("rlt_JobPositionLayout");
            Pick("txtTitle", "Salesman");
            Device.Menu("action_done");
            Alerted(LocalizationResources.SelectManager);
            Device.Tap("rlt_ManagerLayout");
            Pick("txtTitle", "Administrator");
            Device.Menu("action_done");
            Alerted(LocalizationResources.SelectCoach);
            Device.Tap("rlt_CoachLayout");
            Pick("txtTitle", "Nora Field");
            Device.Menu("action_done");
            Alerted(LocalizationResources.SelectWorkingHour);
            Device.Tap("rlt_WorkingHoursLayout");
            Pick("txtTitle", "Standard 40 hours/week");
            // SelectMany joins each field's texts in the listed order, so an empty or doubled
            // field shifts the array and fails the comparison.
            Assert.Equal(new[] { "Sales", "Salesman", "Administrator", "Nora Field", "Standard 40 hours/week" },
                new[] { "txtDepartment", "txtJobPosition", "txtManager", "txtCoach", "txtWorkingHours" }.SelectMany(Screen.Texts));
            // A two-digit phone is refused; the full number typed next passes.
            Device.Type("edtPhone", "12");
            Device.Menu("action_done");
            Alerted(LocalizationResources.InvalidPhone);
            Device.Type("edtPhone", "+91 79 5555 1515");
            // An email with nothing after the @ is refused.
            Device.Type("edtEmail", "lena@");
            Device.Menu("action_done");
            Alerted(LocalizationResources.InvalidEmail);
            Device.Type("edtEmail", "lena.brook@sampleco.example");
            Device.Menu("action_done");
            Alerted(LocalizationResources.AddressEmpty);
            Device.Type("edtAddress", "Pune");
            Device.Menu("action_done");
            Alerted(LocalizationResources.DescriptionEmpty);
            // None of the refused saves so far sent anything: no employee with that name exists on
            // the server yet.
            Assert.Null(await EmployeeAsync(name));

            Device.Type("edtDescription", "Joins the sales team.");
            Device.Menu("action_done");

            // A complete save returns to the list, which already shows the new name.
            Assert.IsType<EmployeeActivity>(Device.TopActivity);
            Assert.Contains(name, Screen.Texts("txtEmployeeName"));
            var employee = await EmployeeAsync(name);
            Assert.Equal("Sales", (string)employee["department_id"][1]);
            Assert.Equal("Salesman", (string)employee["job_id"][1]);
            Assert.Equal("Administrator", (string)employee["parent_id"][1]);
            Assert.Equal("Nora Field", (string)employee["coach_id"][1]);
            // The working hours are checked by id 1; the other many2one fields come back as [id,
            // name] pairs and are checked by name.
            Assert.Equal(1, (int)employee["resource_calendar_id"][0]);
            Assert.Equal("+91 79 5555 1515", (string)employee["work_phone"]);
            Assert.Equal("lena.brook@sampleco.example", (string)employee["work_email"]);
            Assert.Equal("Pune", (string)employee["work_location"]);
            Assert.Equal("Joins the sales team.", (string)employee["notes"]);
            var tags = await app.CallKwAsync("hr.employee.category", "search_read", new JArray { new JArray("name", "=", tag) }, new JArray("id"));
            // Exactly one tag has the unique name, and its id must be the single entry of
            // category_ids, so the tag made on the way is the employee's only tag.
            Assert.Equal(new[] { (int)tags.Single()["id"] }, employee["category_ids"].Select(t => (int)t));
        }

        [Fact]
        public async Task AnEmployeeIsEditedFromTheProfileThenDeletedAfterTheConfirmation()
        {
            var name = Unique("Omar Reyes");
            // Created on the server, not in the app. category_ids uses the (6, false, ids)
            // command, which sets the set to exactly the listed ids, here just tag 2.
            await app.CallKwAsync("hr.employee", "create", new JObject
            {
                ["name"] = name, ["department_id"] = 2, ["job_id"] = 2, ["parent_id"] = 1, ["coach_id"] = 2, ["resource_calendar_id"] = 1,
                ["category_ids"] = new JArray { new JArray(6, false, new JArray(2)) }, ["work_phone"] = "+91 79 1111 4444",
                ["work_email"] = "omar.reyes@sampleco.example", ["work_location"] = "Surat", ["notes"] = "Runs the fair stand.",
            });
            OpenEmployees();
            OpenEmployee(name);

            // action_edit opens the same form used for creating, filled with the employee's
            // values.
            Device.Menu("action_edit");
            Assert.IsType<CreateEmployeeActivity>(Device.TopActivity);
            Assert.Equal(new[] { name }, Screen.Texts("edtName"));
            Device.Type("edtPhone", "+91 79 1111 5555");
            Device.Tap("layoutTag");
            Assert.Contains("Consultant [x]", Chips());
            // Tapping a second tag adds it to the one already selected instead of replacing it.
            TapChip("Employee");
            // A search typed and then cleared must keep the selection made before it.
            Device.Type("searchText", "Con");
            Device.Type("searchText", "");
            Device.Tap("imgDone");
            // Because the form was opened for editing, the save returns to the profile, not to the
            // list.
            Device.Menu("action_done");

            Assert.IsType<EmployeeDetailsActivity>(Device.TopActivity);
            Assert.Equal(new[] { "+91 79 1111 5555" }, Screen.Texts("txtPhone"));
            // The chip order on screen is not fixed, so the chips are sorted before comparing.
            Assert.Equal(new[] { "Employee", "Consultant" }, Chips().OrderByDescending(c => c).ToArray());
            var employee = await EmployeeAsync(name);
            Assert.Equal("+91 79 1111 5555", (string)employee["work_phone"]);
            // Both tags, ids 1 and 2, are now on the server record.
            Assert.Equal(new[] { 1, 2 }, employee["category_ids"].Select(t => (int)t).OrderBy(t => t));

            Device.Menu("action_edit");
            // In edit mode btnCreateEmployee deletes. The first confirmation is declined, so the
            // record must still exist.
            Device.Tap("btnCreateEmployee");
            Device.Button("negative");
            Assert.IsType<CreateEmployeeActivity>(Device.TopActivity);
            Assert.NotNull(await EmployeeAsync(name));
            Device.Tap("btnCreateEmployee");
            // Confirming deletes the record and returns to the list.
            Device.Button("positive");

            Assert.IsType<EmployeeActivity>(Device.TopActivity);
            Assert.DoesNotContain(name, Screen.Texts("txtEmployeeName"));
            Assert.Null(await EmployeeAsync(name));
            // The confirmation text appeared twice, once per attempt, and no other alert came.
            Assert.Equal(new[] { LocalizationResources.DeleteEmployeeAlert, LocalizationResources.DeleteEmployeeAlert }, Device.Alerts);
        }

        [Fact]
        public async Task AMessageWithAPhotoAndAFileIsPostedAndFollowersAreAddedAndRemoved()
        {
            var text = Unique("Welcome aboard");
            // Both files get unique names so they can be found among the chatter's attachment
            // titles and on the server. The image bytes come from a fixed base64 literal.
            var photo = Path.Combine(Path.GetTempPath(), Unique("badge").Replace(' ', '-') + ".png");
            var notes = Path.Combine(Path.GetTempPath(), Unique("onboarding").Replace(' ', '-') + ".txt");
            File.WriteAllBytes(photo, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGM4AAAAwgDBUl5XUQAAAABJRU5ErkJggg=="));
            File.WriteAllText(notes, "Desk 4, badge at the front desk.");
            OpenEmployees();
            OpenEmployee("Nora Field");
            // With nothing typed or attached, the send icon is disabled.
            Assert.Contains("imgSend: ImageView (disabled)", Device.Screen());

            Device.Tap("imgGallery");
            Device.Pick(photo);
            // Each picker adds one file and raises its own badge count to 1.
            Assert.Equal(new[] { "1" }, Screen.Texts("txtBadgeGallery"));
            Device.Tap("imgAttachment");
            Device.Pick(notes);
            Assert.Equal(new[] { "1" }, Screen.Texts("txtBadgeAttachment"));
            // Text typed and cleared leaves the files to send.
            Device.Type("edtWrite", "x");
            Device.Type("edtWrite", "");
            // After the text is cleared the send icon stays enabled, because the attached files
            // alone are enough to send.
            Assert.DoesNotContain("imgSend: ImageView (disabled)", Device.Screen());
            Device.Type("edtWrite", text);
            // Sending posts the typed text together with both files.
            Device.Tap("imgSend");

            Assert.Contains(text, Screen.Texts("txtAttachmentsDescription"));
            Assert.Contains(Path.GetFileName(photo), Screen.Texts("txtTitle"));
            Assert.Contains(Path.GetFileName(notes), Screen.Texts("txtTitle"));
            // The gallery badge is gone after sending, so the picked files were taken out of the
            // draft.
            Assert.Empty(Screen.Texts("txtBadgeGallery"));
            // The text is unique, so Single() also proves the message was posted exactly once on
            // the employee.
            var message = (await app.CallKwAsync("mail.message", "search_read",
                new JArray { new JArray("model", "=", "hr.employee"), new JArray("res_id", "=", Nora), new JArray("body", "ilike", text) }, new JArray("attachment_ids"))).Single();
            var files = await app.CallKwAsync("ir.attachment", "read", message["attachment_ids"], new JArray("name", "datas", "res_model", "res_id"));
            // OrderByDescending on EndsWith(".txt") puts the text file first, because true sorts
            // above false. This gives the names a fixed order to compare against.
            Assert.Equal(new[] { Path.GetFileName(notes), Path.GetFileName(photo) }, files.Select(f => (string)f["name"]).OrderByDescending(n => n.EndsWith(".txt")));
            Assert.All(files, f => Assert.Equal(Nora, (int)f["res_id"]));
            // The datas field holds base64; decoding it must give back exactly the text written to
            // the file.
            Assert.Equal("Desk 4, badge at the front desk.", Encoding.UTF8.GetString(Convert.FromBase64String((string)files.Single(f => ((string)f["name"]).EndsWith(".txt"))["datas"])));

            // rltFollow opens the followers dialog, a fragment tagged "dialog" whose search box
            // the next step reaches directly.
            Device.Tap("rltFollow");
            // Typed and cleared before the search answers: the late reply must not replace the followers.
            var shown = Screen.Texts("txtFollowerName");
            // Both values are set in one UI-thread action, so no settling happens between them.
            // The search for the first value is still pending when the second clears it.
            Device.Do(() => { var box = ((Android.Support.V4.App.FragmentActivity)Device.TopActivity).SupportFragmentManager.FindFragmentByTag("dialog").View.FindViewById<Android.Widget.EditText>(Resource.Id.edtSearch); box.Text = "Wood"; box.Text = ""; });
            Assert.Equal(shown, Screen.Texts("txtFollowerName"));
            Device.Type("edtSearch", "Wood");
            // A settled search narrows the dialog to the matching follower.
            Assert.Equal(new[] { "Wood Corner" }, Screen.Texts("txtFollowerName"));
            Device.Tap("lnrMain", 1);
            Assert.Contains("Wood Corner", Screen.Texts("txtFollowerName"));
            // The added follower appears in the dialog, and partner 7 appears among the employee's
            // followers on the server.
            Assert.Contains(7, await FollowerPartnersAsync(Nora));
            // imgCancel on a follower's row removes that follower; the row is found by name among
            // the shown followers.
            Device.Tap("imgCancel", Array.IndexOf(Screen.Texts("txtFollowerName"), "Wood Corner"));
            Assert.DoesNotContain("Wood Corner", Screen.Texts("txtFollowerName"));
            Assert.DoesNotContain(7, await FollowerPartnersAsync(Nora));

            var newcomer = Unique("Pia Stone");
            // rltAdd opens a small form; the contact saved from it is added as a follower.
            Device.Tap("rltAdd");
            Device.Type("edtName", newcomer);
            Device.Type("edtEmail", "x@");
            // An email with nothing after the @ is refused before anything is created.
            Device.Tap("txtDone");
            Alerted(LocalizationResources.InvalidEmail);
            Device.Type("edtEmail", "pia.stone@example.com");
            Device.Tap("txtDone");
            Assert.Contains(newcomer, Screen.Texts("txtFollowerName"));
            // The new contact is looked up by its unique name; Single() also proves that only one
            // partner was created.
            var partner = (int)(await app.CallKwAsync("res.partner", "search_read", new JArray { new JArray("name", "=", newcomer) }, new JArray("id"))).Single()["id"];
            Assert.Contains(partner, await FollowerPartnersAsync(Nora));
            Device.Tap("imgCancel", Array.IndexOf(Screen.Texts("txtFollowerName"), newcomer));
            Assert.DoesNotContain(partner, await FollowerPartnersAsync(Nora));
            // txtSave closes the dialog, after which no follower names remain on screen.
            Device.Tap("txtSave");
            Assert.DoesNotContain("txtFollowerName", Device.Screen());
        }

        [Fact]
        public async Task TheTagScreenStartedForAProfileSavesTheTagsStraightToTheEmployee()
        {
            // No screen starts EmployeeTagActivity with "isDetail" (the profile's tag result, code 5,
            // is never asked for); started as that code expects, it saves through UpdateEmployee.
            var name = Unique("Ida Marsh");
            // create returns the new id, which is then passed to the tag screen as EmployeeId.
            var id = (int)await app.CallKwAsync("hr.employee", "create", new JObject { ["name"] = name, ["department_id"] = 1, ["job_id"] = 1, ["category_ids"] = new JArray { new JArray(6, false, new JArray(2)) } });
            OpenEmployees();
            OpenEmployee(name);
            var profile = Device.TopActivity;
            // Started on the UI thread from the profile with isDetail and request code 5; Settle
            // lets the new screen open before the type check.
            Device.Do(() => profile.StartActivityForResult(new Android.Content.Intent(profile, typeof(EmployeeTagActivity)).PutExtra("isDetail", true).PutExtra("EmployeeId", id), 5));
            Device.Settle();
            Assert.IsType<EmployeeTagActivity>(Device.TopActivity);

            TapChip("Employee");
            // With isDetail set, Done saves the chosen tags to the employee and returns to the
            // same profile instance.
            Device.Tap("imgDone");

            Assert.Same(profile, Device.TopActivity);
            Assert.Equal(new[] { "Employee" }, Chips());
            var employee = await EmployeeAsync(name);
            // The server record now holds only tag 1, matching the single chip on the profile.
            Assert.Equal(new[] { 1 }, employee["category_ids"].Select(t => (int)t));
            // The department set at creation is unchanged, so saving the tags wrote nothing else.
            Assert.Equal("Administration", (string)employee["department_id"][1]);
        }
    }
}
