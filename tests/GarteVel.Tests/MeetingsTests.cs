/*
 * Exercises the meeting screens end to end: each test signs in, reaches MeetingActivity through
 * the dashboard's Contacts tile, a contact and its Meetings row, or through an opportunity intent
 * or the meeting card, then taps and types through the list, detail, create, edit and follower
 * screens. Results are checked twice, on screen through Screen.Texts, Chips and the alert log, and
 * on the server through reads of calendar.event, mail.followers, mail.message and ir.attachment.
 * Test meetings are made by NewMeeting as a direct server create, and names carry Stamp so records
 * left by earlier runs against the same server do not collide with new ones.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AndroidStandIn;
using GarteVel.Droid;
using GarteVel.Droid.Activity;
using GarteVel.Droid.Activity.CRM;
using GarteVel.Droid.Activity.Meeting;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GarteVel.Tests
{
    /// <summary>
    /// Meetings, from where the app opens them (a contact's Meetings row, an opportunity's
    /// Meetings row, the dashboard's meeting activity card), against the server replacement.
    /// </summary>
    [Collection("App")]
    public class MeetingsTests
    {
        readonly AppFixture app;
        /// <summary>
        /// Ticks modulo 1000000 gives a number of up to six digits, computed once for the class, so
        /// every test in a run shares one suffix and tells its records apart by the text before it.
        /// </summary>
        static readonly string Stamp = (DateTime.Now.Ticks % 1000000).ToString();

        /// <summary>
        /// Every helper below navigates from the dashboard this constructor leaves on top.
        /// </summary>
        public MeetingsTests(AppFixture app)
        {
            this.app = app;
            app.Launch<LoginActivity>();
            app.SignIn();
            Assert.IsType<DashboardActivity>(Device.TopActivity);
        }

        #region Helpers

        /// <summary>
        /// A missing text fails the test with the whole list in the message, instead of letting a
        /// tap go to index -1.
        /// </summary>
        static int Index(string[] texts, string text)
        {
            var i = Array.IndexOf(texts, text);
            Assert.True(i >= 0, $"'{text}' is not among [{string.Join(", ", texts)}]");
            return i;
        }

        /// <summary>Dashboard → Contacts tile → the contact → its Meetings row.</summary>
        static void OpenContactMeetings(string contact = "Deco Addict")
        {
            // rltMain rows start with the activity cards counted by txtInvoice, then follow the
            // module tiles in txtDashboard order; with 3 cards and Contacts as the second tile,
            // row 3 + 1 = 4 is tapped.
            Device.Tap("rltMain", Screen.Texts("txtInvoice").Length + Index(Screen.Texts("txtDashboard"), "Contacts"));
            Device.Tap("rltLstRecyContact", Index(Screen.Texts("txtContactName"), contact));
            // recycleInfoItem lists the contact's related sections, and the one titled Meetings
            // opens that contact's meeting list.
            Device.Tap("recycleInfoItem", Index(Screen.Texts("txtInfo"), "Meetings"));
            Assert.IsType<MeetingActivity>(Device.TopActivity);
        }

        static void OpenMeeting(string name)
        {
            // Rows are matched by their txtName text, so the name must be unique among the
            // meetings listed.
            Device.Tap("stickyMeeting", Index(Screen.Texts("txtName"), name));
            Assert.IsType<MeetingDetailsActivity>(Device.TopActivity);
        }

        /// <summary>Taps the entry of the meeting's action sheet with this name (Cancel, Follow, Unfollow, Duplicate).</summary>
        static void Sheet(string entry)
        {
            // The action sheet's entries also use txtName, so Index finds an entry by its label.
            Device.Tap("fabMeeting");
            Device.Tap("recyclerBottomSheet", Index(Screen.Texts("txtName"), entry));
        }

        /// <summary>A meeting with the admin and Deco Addict, as another client of the server would create it.</summary>
        async Task<int> NewMeeting(string name) =>
            (int)await app.CallKwAsync("calendar.event", "create", new JObject
            {
                ["name"] = name,
                ["start"] = "2099-05-04 10:00:00",
                ["stop"] = "2099-05-04 11:00:00",
                ["allday"] = false,
                ["partner_ids"] = new JArray { new JArray(6, 0, new JArray(3, 6)) },
                ["categ_ids"] = new JArray { new JArray(6, 0, new JArray(1)) },
            });

        /// <summary>
        /// read returns an array; [0] takes the single record, and an id that no longer exists
        /// makes the index throw instead of returning null.
        /// </summary>
        async Task<JObject> Meeting(int id) => (JObject)(await app.CallKwAsync("calendar.event", "read", new JArray(id)))[0];

        /// <summary>
        /// Exact-name search; an empty result means no such meeting, which the refused-create and
        /// delete tests rely on.
        /// </summary>
        async Task<JArray> Meetings(string name) =>
            (JArray)await app.CallKwAsync("calendar.event", "search_read", new JArray { new JArray("name", "=", name) });

        /// <summary>
        /// partner_id comes back as an [id, name] pair, hence the [0]; sorting lets results be
        /// compared with fixed arrays.
        /// </summary>
        async Task<int[]> Followers(int meeting) =>
            (await app.CallKwAsync("mail.followers", "search_read", new JArray { new JArray("res_model", "=", "calendar.event"), new JArray("res_id", "=", meeting) }, new JArray("partner_id")))
                .Select(f => (int)f["partner_id"][0]).OrderBy(p => p).ToArray();

        /// <summary>
        /// Many2many fields arrive as id arrays in server order, so they are sorted before
        /// comparing.
        /// </summary>
        static int[] Ids(JToken v) => v.Select(x => (int)x).OrderBy(x => x).ToArray();

        /// <summary>The texts of the chips on the screen (tags, attendees, reminders), selectable or not.</summary>
        static string[] Chips() =>
            System.Text.RegularExpressions.Regex.Matches(Device.Screen(), @"^\s*-: Chip ""(.*)""( \[.\])?$", System.Text.RegularExpressions.RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();

        /// <summary>The messages of the alerts shown (the date and time pickers are dialogs without one).</summary>
        static string[] Alerts() => Device.Alerts.Where(a => a != null).ToArray();

        /// <summary>
        /// Each field name goes on its own line after "\n- " and the joined text fills the
        /// localized template; fields A and B give the argument "\n- A\n- B".
        /// </summary>
        static string Compulsory(params string[] fields) =>
            string.Format(LocalizationResources.Global_CompulsoryField, string.Concat(fields.Select(f => "\n- " + f)));

        #endregion

        [Fact]
        public void AContactsMeetingsRowListsTheMeetingsItAttendsAndTheSearchFiltersThem()
        {
            OpenContactMeetings();

            var names = Screen.Texts("txtName");
            Assert.Contains("Showroom visit with Deco Addict", names);
            Assert.Contains("Yearly review with Deco Addict", names);
            Assert.DoesNotContain("Layout review with Azure", names);

            // The search keeps only meetings whose name contains the typed text regardless of
            // case, and the cross icon restores the full list.
            Device.Type("edttxtSearch", "yearly");
            Assert.Equal(new[] { "Yearly review with Deco Addict" }, Screen.Texts("txtName"));
            Device.Tap("crossIcon");
            Assert.Contains("Showroom visit with Deco Addict", Screen.Texts("txtName"));
            Assert.Empty(Alerts());
        }

        [Fact]
        public async Task AnOpportunitysMeetingsRowListsItsMeetingsAndCreatesOneForIt()
        {
            // What the opportunity screen's Meetings row starts (OpprtunityDetailsHeaderHolder.RippleMeeting_Click)
            // for "Office Design Project", whose followers are the admin and Brandon Freeman.
            Device.Do(() =>
            {
                // The intent is built and started by hand from whatever activity is on top,
                // instead of navigating to the opportunity screen.
                var from = Device.TopActivity;
                var intent = new Android.Content.Intent(from, typeof(MeetingActivity));
                intent.PutExtra("OpportunityId", 2);
                // Followers are partners 3 and 5 while the partner in IsPipelineMeetingName is 4;
                // the stored attendees below are 3 and 4, so follower 5 is not copied onto the
                // meeting.
                intent.PutExtra("FollowerList", JsonConvert.SerializeObject(new[] { 3, 5 }));
                intent.PutExtra("IsAddPipeline", true);
                intent.PutExtra("IsPipelineMeetingName", JsonConvert.SerializeObject(new Models.BaseTitleModel { Id = 4, Title = "Azure Interior" }));
                intent.PutExtra("OpportunityName", "Office Design Project");
                from.StartActivity(intent);
            });

            var names = Screen.Texts("txtName");
            Assert.Contains("Layout review with Azure", names);
            Assert.Contains("Proposal walkthrough for the office design", names);
            Assert.DoesNotContain("Showroom visit with Deco Addict", names);

            Device.Tap("fabMeeting");
            // A form opened from an opportunity starts with the opportunity's name as subject,
            // replaced on the next line.
            Assert.Equal(new[] { "Office Design Project" }, Screen.Texts("edtMeetingSubject"));
            var name = $"Office Design Project {Stamp}";
            Device.Type("edtMeetingSubject", name);
            // Starting At opens a date picker then a time picker; accepting both with positive
            // keeps their preset values as the start.
            Device.Tap("rltStartingAt");
            Device.Button("positive");
            Device.Button("positive");
            Device.Menu("actionCreate");

            Assert.IsType<MeetingActivity>(Device.TopActivity);
            Assert.Contains(name, Screen.Texts("txtName"));
            var stored = (JObject)Assert.Single(await Meetings(name));
            // opportunity_id is an [id, name] pair, and 2 is the OpportunityId put into the
            // intent.
            Assert.Equal(2, (int)stored["opportunity_id"][0]);
            Assert.Equal(new[] { 3, 4 }, Ids(stored["partner_ids"]));
            Assert.Empty(Alerts());
        }

        [Fact]
        public async Task TheDashboardsMeetingCardOpensMyMeetings()
        {
            // mail.activity stores its target model by id, so the id of calendar.event is looked
            // up first.
            var model = (int)(await app.CallKwAsync("ir.model", "search_read", new JArray { new JArray("model", "=", "calendar.event") }, new JArray("id")))[0]["id"];
            var activity = (int)await app.CallKwAsync("mail.activity", "create", new JObject
            {
                ["res_model_id"] = model,
                ["res_model"] = "calendar.event",
                ["res_id"] = 1302,
                ["summary"] = "Print the proposal",
                ["date_deadline"] = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"),
                ["user_id"] = Settings.UserId,
            });
            // The activity is unlinked in finally so the meeting card's late count goes back for
            // later tests even if an assertion fails.
            try
            {
                Device.Tap("swiperefresh");
                // Cards are located by their txtInvoice title, and that same index then picks the
                // card's txtLate text and tap target.
                var card = Index(Screen.Texts("txtInvoice"), "Meeting");
                Assert.Equal("Late (1)", Screen.Texts("txtLate")[card]);

                Device.Tap("txtLate", card);

                // The card opens a list of the user's meetings, so seeded meetings beyond the one
                // with the activity appear too.
                Assert.IsType<MeetingActivity>(Device.TopActivity);
                var names = Screen.Texts("txtName");
                Assert.Contains("Proposal walkthrough for the office design", names);
                Assert.Contains("Showroom visit with Deco Addict", names);
                Assert.Empty(Alerts());
            }
            finally
            {
                await app.CallKwAsync("mail.activity", "unlink", new JArray(activity));
            }
        }

        [Fact]
        public async Task AMeetingShowsItsAttendeesHistoryAndFollowersWhoCanBeAddedAndRemoved()
        {
            var name = $"Catalogue review {Stamp}";
            var id = await NewMeeting(name);
            // message_post is sent through the raw call_kw endpoint with kwargs, putting a comment
            // into the meeting's history before the screen loads it.
            await app.PostAsync("web/dataset/call_kw", new JObject
            {
                ["model"] = "calendar.event", ["method"] = "message_post", ["args"] = new JArray(id),
                ["kwargs"] = new JObject { ["body"] = "<p>Bring the 2099 catalogue.</p>", ["message_type"] = "comment", ["subtype"] = "mail.mt_comment" },
            });
            OpenContactMeetings();
            OpenMeeting(name);

            Assert.Equal(new[] { name }, Screen.Texts("txtMeetingName"));
            Assert.Equal(new[] { "Starting At" }, Screen.Texts("txtStartingAt"));
            Assert.Equal(new[] { "04 May 2099 10:00 AM" }, Screen.Texts("txtStartingAtValue"));
            // A duration of 1 follows from the 10:00 start and 11:00 stop set by NewMeeting.
            Assert.Equal(new[] { "1" }, Screen.Texts("txtDurationValue"));
            var chips = Chips();
            Assert.Contains("Customer Meeting", chips);
            Assert.Contains("Administrator", chips);
            Assert.Contains("Deco Addict", chips);
            Assert.Contains("Bring the 2099 catalogue.", Screen.Texts("txtAttachmentsDescription"));
            Assert.Equal(new[] { "1" }, Screen.Texts("txtFollowCount"));

            Device.Tap("rltFollow");
            Assert.Equal(new[] { "Administrator", "Deco Addict" }, Screen.Texts("txtFollowerName").OrderBy(n => n));
            // Typed and cleared before the search answers: the late reply must not replace the followers.
            var shown = Screen.Texts("txtFollowerName");
            // The dialog fragment is found by its "dialog" tag and its search box is set and
            // cleared within one Do block, before any search reply can come back.
            Device.Do(() => { var box = ((Android.Support.V4.App.FragmentActivity)Device.TopActivity).SupportFragmentManager.FindFragmentByTag("dialog").View.FindViewById<Android.Widget.EditText>(Resource.Id.edtSearch); box.Text = "Brandon"; box.Text = ""; });
            Assert.Equal(shown, Screen.Texts("txtFollowerName"));
            Device.Type("edtSearch", "Brandon");
            // Picking a search result adds the partner to the followers on the server at once,
            // before Save, giving partners 3, 5 and 6.
            Device.Tap("lstMeetingFollowers", Index(Screen.Texts("txtFollowerName"), "Brandon Freeman"));
            Assert.Contains("Brandon Freeman", Screen.Texts("txtFollowerName"));
            Assert.Equal(new[] { 3, 5, 6 }, await Followers(id));

            // A new follower: a bad e-mail is refused, a good one creates the partner and follows.
            Device.Tap("rltAdd");
            // Stamp makes the new partner's name unique, so the search_read below finds exactly
            // one record.
            Device.Type("edtName", $"Rita Stone {Stamp}");
            Device.Type("edtEmail", "x@");
            // "x@" is refused with the invalid-email alert; dismissing it with positive leaves the
            // form open for a corrected address.
            Device.Tap("txtDone");
            Assert.Equal(new[] { LocalizationResources.InvalidEmail }, Alerts());
            Device.Button("positive");
            Device.Type("edtEmail", $"rita{Stamp}@stone.example");
            Device.Tap("txtDone");
            var rita = (int)(await app.CallKwAsync("res.partner", "search_read", new JArray { new JArray("name", "=", $"Rita Stone {Stamp}") }, new JArray("id")))[0]["id"];
            Assert.Contains(rita, await Followers(id));

            // Tapping a listed follower removes it from the dialog list; Save then sends the
            // change.
            Device.Tap("lstMeetingFollowers", Index(Screen.Texts("txtFollowerName"), "Deco Addict"));
            Assert.DoesNotContain("Deco Addict", Screen.Texts("txtFollowerName"));
            Device.Tap("txtSave");

            // Partner 6 is gone, replacing it with the partner created in the dialog.
            Assert.Equal(new[] { 3, 5, rita }.OrderBy(p => p), await Followers(id));
            Assert.Equal(new[] { "2" }, Screen.Texts("txtFollowCount"));
            // The invalid-email alert is the only one this test shows.
            Assert.Single(Alerts());
        }

        [Fact]
        public async Task CreatingAMeetingWithAttendeesRemindersAndANewTagStoresItAndListsIt()
        {
            var name = $"Fabric selection {Stamp}";
            var tag = $"Site visit {Stamp}";
            OpenContactMeetings();
            Device.Tap("fabMeeting");
            // A form opened from a contact preselects the signed-in user and that contact as
            // attendees.
            Assert.Equal(new[] { "Administrator", "Deco Addict" }, Chips());
            Assert.Equal(new[] { "Subject" }, Screen.Texts("txtMeetingSubject"));

            Device.Type("edtMeetingSubject", name);
            Device.Tap("rltStartingAt");
            Device.Button("positive");
            Device.Button("positive");
            // The displayed start is kept to compare with the stored UTC value below.
            var start = Screen.Texts("txtStartingAt").Single();
            Device.Type("edtHours", "1.5");
            Device.Type("edtLocation", "Pleasant Hill");
            Device.Tap("rltAttendesLayout");
            Device.Type("edtSearch", "Brandon");
            // The first search result is added as an attendee; imgDone closes the picker.
            Device.Tap("lstAttendees", 0);
            Device.Tap("imgDone");
            Device.Tap("rltRemindersLayout");
            // 15 Minutes is taken from the reminder list and is stored as alarm id 1.
            Device.Tap("LstPopuList", Index(Screen.Texts("txtTitle"), "15 Minutes"));
            Device.Tap("txt_done");
            Device.Tap("rltTagLayout");
            Device.Type("searchText", tag);
            // imgSearchAdd creates a tag from the typed text; tapping its chip and the existing
            // tag's chip selects both.
            Device.Tap("imgSearchAdd");
            Device.Tap("-", Index(Chips(), tag));
            Device.Tap("-", Index(Chips(), "Customer Meeting"));
            Device.Tap("imgDone");
            // Attendees come first, then reminders, then tags, in the order they were picked.
            Assert.Equal(new[] { "Administrator", "Deco Addict", "Brandon Freeman", "15 Minutes", tag, "Customer Meeting" }, Chips());
            Device.Menu("actionCreate");

            Assert.IsType<MeetingActivity>(Device.TopActivity);
            Assert.Contains(name, Screen.Texts("txtName"));
            var stored = (JObject)Assert.Single(await Meetings(name));
            var tagId = (int)(await app.CallKwAsync("calendar.event.type", "search_read", new JArray { new JArray("name", "=", tag) }, new JArray("id")))[0]["id"];
            Assert.Equal(new[] { 3, 5, 6 }, Ids(stored["partner_ids"]));
            Assert.Equal(new[] { 1 }, Ids(stored["alarm_ids"]));
            // Tag 1 is the existing one and tagId the one created from the form.
            Assert.Equal(new[] { 1, tagId }, Ids(stored["categ_ids"]));
            Assert.False((bool)stored["allday"]);
            Assert.Equal(1.5, (double)stored["duration"]);
            // The displayed start is parsed with Utils.DateTimeFormat as local time and converted
            // to UTC; a 10:00 local start at UTC+2 must be stored as 08:00:00.
            Assert.Equal(DateTime.ParseExact(start, Utils.DateTimeFormat, null).ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss"), (string)stored["start"]);
            Assert.Equal("Pleasant Hill", (string)stored["location"]);
            Assert.Empty(Alerts());
        }

        [Fact]
        public async Task TheMeetingFormsMistakesAlertOrComeBackFromTheServerAndAnAllDayMeetingNeedsAnEnd()
        {
            var name = $"Budget day {Stamp}";
            OpenContactMeetings();
            Device.Tap("fabMeeting");

            // All Day on with nothing filled alerts name, start and end; positive dismisses each
            // alert.
            Device.Tap("switchAllDay");
            Device.Menu("actionCreate");
            Device.Button("positive");
            // With All Day off only name and start are required.
            Device.Tap("switchAllDay");
            Device.Menu("actionCreate");
            Device.Button("positive");

            // A start but no name: the form lets it through and the server refuses it.
            Device.Tap("rltStartingAt");
            Device.Button("positive");
            Device.Button("positive");
            Device.Menu("actionCreate");
            // The server's refusal comes back as an alert with the server's own text.
            Device.Button("positive");

            Device.Type("edtMeetingSubject", name);
            Device.Tap("rltAttendesLayout");
            Device.Tap("lstAttendees", Index(Screen.Texts("txtItem"), "Administrator"));
            // Deselecting both preselected attendees leaves none, which alerts AttendeesEmpty.
            Device.Tap("lstAttendees", Index(Screen.Texts("txtItem"), "Deco Addict"));
            Device.Tap("imgDone");
            Device.Menu("actionCreate");
            Device.Button("positive");

            Device.Tap("rltAttendesLayout");
            // Reselecting only the contact and turning All Day on again gives an all-day meeting
            // with no end, which alerts SelectEndDate.
            Device.Tap("lstAttendees", Index(Screen.Texts("txtItem"), "Deco Addict"));
            Device.Tap("imgDone");
            Device.Tap("switchAllDay");
            Device.Menu("actionCreate");
            Device.Button("positive");

            Assert.Equal(new[]
            {
                Compulsory(LocalizationResources.Global_Name, LocalizationResources.Global_StartDate, LocalizationResources.Global_EndDate),
                Compulsory(LocalizationResources.Global_Name, LocalizationResources.Global_StartDate),
                "The operation cannot be completed: a mandatory field is not set (Meeting Subject).",
                LocalizationResources.AttendeesEmpty,
                LocalizationResources.SelectEndDate,
            }, Alerts());
            // None of the five refused attempts stored a meeting.
            Assert.Empty(await Meetings(name));

            Device.Tap("rltEndingAt");
            Device.Button("positive");
            // Offline, Create stays on the form and shows the no-internet alert; the finally block
            // turns the network back on for later tests.
            Device.SetNetwork(false);
            try
            {
                Device.Menu("actionCreate");
                Assert.IsType<CreateMeetingActivity>(Device.TopActivity);
                Assert.Equal(LocalizationResources.NointernetConnection, Alerts().Last());
                Device.Button("positive");
                Assert.Empty(await Meetings(name));
            }
            finally
            {
                Device.SetNetwork(true);
            }
            // The same form is submitted again once online, without re-entering anything.
            Device.Menu("actionCreate");

            Assert.IsType<MeetingActivity>(Device.TopActivity);
            Assert.Contains(name, Screen.Texts("txtName"));
            var stored = (JObject)Assert.Single(await Meetings(name));
            Assert.True((bool)stored["allday"]);
            // An all-day meeting is stored with date-only start_date and stop_date, both today.
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), (string)stored["start_date"]);
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), (string)stored["stop_date"]);
            // Only partner 6, the contact reselected above, remains an attendee.
            Assert.Equal(new[] { 6 }, Ids(stored["partner_ids"]));
            // Six alerts: the five listed above plus the no-internet one.
            Assert.Equal(6, Alerts().Length);
        }

        [Fact]
        public async Task EditingAMeetingSavesTheChangesAndTheDetailShowsThem()
        {
            var name = $"Pricing call {Stamp}";
            var id = await NewMeeting(name);
            OpenContactMeetings();
            OpenMeeting(name);

            Device.Menu("action_edit");
            // The edit form is filled from the stored meeting: the name and the start set by
            // NewMeeting.
            Assert.Equal(new[] { name }, Screen.Texts("edtMeetingSubject"));
            Assert.Equal(new[] { "04 May 2099 10:00 AM" }, Screen.Texts("txtStartingAt"));
            Device.Type("edtMeetingSubject", name + " (moved)");
            // Changing the duration from 1 to 2 hours moves the stop from 11:00 to 12:00, as
            // checked below.
            Device.Type("edtHours", "2");
            Device.Type("edtDescription", "Prices for 2100");
            // A tag picked beside the meeting's own stays picked through a search.
            Device.Tap("rltTagLayout");
            // Selecting a second tag here is what makes categ_ids become 1 and 2 below.
            Device.Tap("-", Index(Chips(), "Internal Meeting"));
            Device.Type("searchText", "Meeting");
            Device.Tap("imgDone");
            // actionCreate also saves an edit and returns to the detail screen, which shows the
            // new values.
            Device.Menu("actionCreate");

            Assert.IsType<MeetingDetailsActivity>(Device.TopActivity);
            Assert.Equal(new[] { name + " (moved)" }, Screen.Texts("txtMeetingName"));
            Assert.Equal(new[] { "2" }, Screen.Texts("txtDurationValue"));
            Assert.Equal(new[] { "Prices for 2100" }, Screen.Texts("txtDescriptionValue"));
            var stored = await Meeting(id);
            Assert.Equal(name + " (moved)", (string)stored["name"]);
            Assert.Equal("2099-05-04 12:00:00", (string)stored["stop"]);
            Assert.Equal(2.0, (double)stored["duration"]);
            // Attendees stay 3 and 6; the edit did not touch them.
            Assert.Equal(new[] { 3, 6 }, Ids(stored["partner_ids"]));
            Assert.Equal(new[] { 1, 2 }, Ids(stored["categ_ids"]));
            Assert.Empty(Alerts());
        }

        [Fact]
        public async Task DuplicatingAMeetingCreatesACopyAndLeavesTheOriginal()
        {
            var name = $"Warehouse tour {Stamp}";
            var id = await NewMeeting(name);
            OpenContactMeetings();
            OpenMeeting(name);

            // Duplicate opens CreateMeetingActivity filled from the meeting, and Create stores the
            // copy.
            Sheet("Duplicate");
            Assert.IsType<CreateMeetingActivity>(Device.TopActivity);
            Assert.Equal(new[] { name }, Screen.Texts("edtMeetingSubject"));
            // The copy's screen has no delete button, which would delete the original.
            Assert.DoesNotContain("btnDeleteMeeting", Device.Screen());
            Device.Type("edtMeetingSubject", name + " (copy)");
            Device.Menu("actionCreate");

            Assert.IsType<MeetingDetailsActivity>(Device.TopActivity);
            var copy = (JObject)Assert.Single(await Meetings(name + " (copy)"));
            // The copy gets its own id and keeps the start, attendees and tag, while the original
            // keeps its name.
            Assert.NotEqual(id, (int)copy["id"]);
            Assert.Equal("2099-05-04 10:00:00", (string)copy["start"]);
            Assert.Equal(new[] { 3, 6 }, Ids(copy["partner_ids"]));
            Assert.Equal(new[] { 1 }, Ids(copy["categ_ids"]));
            Assert.Equal(name, (string)(await Meeting(id))["name"]);
            Assert.Empty(Alerts());
        }

        [Fact]
        public async Task AMeetingIsDeletedFromItsSheetAfterAskingAndFromTheEditScreen()
        {
            var first = $"Stock check {Stamp}";
            var second = $"Supplier lunch {Stamp}";
            await NewMeeting(first);
            var secondId = await NewMeeting(second);
            OpenContactMeetings();
            OpenMeeting(first);

            // Cancel first asks with DeleteMeetingAlert, and the meeting still exists until
            // positive is pressed.
            Sheet("Cancel");
            Assert.Single(await Meetings(first));
            Device.Button("positive");

            Assert.IsType<MeetingActivity>(Device.TopActivity);
            Assert.Empty(await Meetings(first));
            Assert.DoesNotContain(first, Screen.Texts("txtName"));
            Assert.Equal(new[] { LocalizationResources.DeleteMeetingAlert }, Alerts());

            // The edit screen shows its delete button.
            OpenMeeting(second);
            Device.Menu("action_edit");
            // The edit screen's delete button asks the same question before deleting.
            Device.Tap("btnDeleteMeeting");
            Device.Button("positive");

            Assert.IsType<MeetingActivity>(Device.TopActivity);
            Assert.Empty(await Meetings(second));
            Assert.DoesNotContain(second, Screen.Texts("txtName"));
            // read of a deleted id returns an empty array rather than a record.
            Assert.Empty(await app.CallKwAsync("calendar.event", "read", new JArray(secondId)));
            // One confirmation is logged for each deletion.
            Assert.Equal(new[] { LocalizationResources.DeleteMeetingAlert, LocalizationResources.DeleteMeetingAlert }, Device.Alerts);
        }

        [Fact]
        public async Task UnfollowingAndFollowingAMeetingFromItsSheet()
        {
            var name = $"Design sprint {Stamp}";
            var id = await NewMeeting(name);
            // Unsubscribing partner 6 leaves partner 3 as the only follower.
            await app.CallKwAsync("calendar.event", "message_unsubscribe", new JArray(id), new JArray(6));
            OpenContactMeetings();
            OpenMeeting(name);
            Assert.Equal(new[] { 3 }, await Followers(id));

            // After Unfollow no follower is left; the sheet offers Follow and the follower avatar
            // is gone.
            Sheet("Unfollow");
            Assert.Empty(await Followers(id));
            Assert.Contains("Follow", Screen.Texts("txtName"));
            Assert.DoesNotContain("imgFollowProfile", Device.Screen());

            // Follow adds partner 3 back and brings back the Unfollow entry and the avatar.
            Sheet("Follow");
            Assert.Contains(3, await Followers(id));
            Assert.Contains("Unfollow", Screen.Texts("txtName"));
            Assert.Contains("imgFollowProfile", Device.Screen());
            Assert.Empty(Alerts());
        }

        [Fact]
        public async Task PostingAMessageWithAPhotoAddsItToTheMeetingsHistory()
        {
            var name = $"Showroom layout {Stamp}";
            var id = await NewMeeting(name);
            // The photo is a copy of an app drawable in the temp folder, named with Stamp so its
            // attachment name is unique.
            var photo = Path.Combine(Path.GetTempPath(), $"shelf-{Stamp}.png");
            // Five levels up from the test output folder is where the GarteVel.Droid project
            // folder is looked for.
            var drawable = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "GarteVel.Droid", "Resources", "drawable");
            File.Copy(Path.Combine(drawable, "meetings_menu_icon.png"), photo, true);
            var agenda = Path.Combine(Path.GetTempPath(), $"agenda-{Stamp}.docx");
            // Only the .docx name matters here; the content is plain text.
            File.WriteAllText(agenda, "Shelf layout, lighting and prices");
            OpenContactMeetings();
            OpenMeeting(name);

            Device.Tap("txtWriteComment");
            Assert.IsType<SendMessageActivity>(Device.TopActivity);
            // The send button is disabled until something is added.
            Assert.Contains("img_ok: ImageView image=ic_done (disabled)", Device.Screen());
            Device.Tap("rlt_addphoto");
            Device.Tap("txt_gallery");
            Device.Pick(photo);
            Assert.DoesNotContain("(disabled)", Device.Screen());
            // Two camera shots are two photos, and a Word file is sent as it is.
            foreach (var shot in new[] { "check.png", "cancel.png" })
            {
                Device.Tap("rlt_addphoto");
                Device.Tap("txt_camera_photo");
                Device.Pick(Path.Combine(drawable, shot));
            }
            Device.Tap("rlt_attachment");
            Device.Pick(agenda);
            Device.Type("edt_write", "The shelf we talked about");
            // Sending posts one message with the text and four attachments, then returns to the
            // detail screen.
            Device.Tap("img_ok");

            Assert.IsType<MeetingDetailsActivity>(Device.TopActivity);
            Assert.Contains("The shelf we talked about", Screen.Texts("txtAttachmentsDescription"));
            Assert.Contains(Path.GetFileName(photo), Screen.Texts("txtTitle"));
            var message = (await app.CallKwAsync("mail.message", "search_read", new JArray { new JArray("model", "=", "calendar.event"), new JArray("res_id", "=", id) }, new JArray("body", "attachment_ids")))[0];
            Assert.Equal("The shelf we talked about", (string)message["body"]);
            // The first attachment id is the gallery photo, stored under its file name.
            var attachment = (await app.CallKwAsync("ir.attachment", "read", new JArray(message["attachment_ids"][0]), new JArray("name")))[0];
            Assert.Equal(Path.GetFileName(photo), (string)attachment["name"]);
            var files = await app.CallKwAsync("ir.attachment", "read", message["attachment_ids"], new JArray("name", "res_model", "res_id"));
            // Four distinct names show the two camera shots were kept as separate files alongside
            // the photo and the document.
            Assert.Equal(4, files.Select(f => (string)f["name"]).Distinct().Count());
            // The document comes fourth, after the three photos, in the order they were added.
            Assert.Equal(Path.GetFileName(agenda), (string)files[3]["name"]);
            // Every attachment is linked to the meeting through res_model and res_id.
            Assert.All(files, f => Assert.Equal(("calendar.event", id), ((string)f["res_model"], (int)f["res_id"])));
            Assert.Empty(Alerts());
        }
    }
}
