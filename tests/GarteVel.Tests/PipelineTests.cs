/*
 * Drives the app's CRM pipeline screens through the Device driver and checks each change against
 * the records the server stores. Each test starts signed in on the dashboard through the
 * constructor, reaches the pipeline with OpenPipeline, and moves around with helpers that read
 * view texts from the screen dump and tap rows by their index in those texts. Kw, Read and
 * NewOpportunity call the server's call_kw endpoint directly, to seed records before the UI acts
 * and to read the stored result afterwards. Device.Alerts gathers every alert raised during a
 * test, so tests compare it in order or skip earlier entries, and tests that go offline switch the
 * network back on in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AndroidStandIn;
using GarteVel.Droid;
using GarteVel.Droid.Activity;
using GarteVel.Droid.Activity.Contacts;
using GarteVel.Droid.Activity.CRM;
using GarteVel.Droid.Activity.Meeting;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GarteVel.Tests
{
    /// <summary>
    /// The CRM pipeline, and the messages and followers of an opportunity, from the dashboard's CRM
    /// tile. Seed opportunities 1000-1003 are only read; tests that change an opportunity create their own.
    /// </summary>
    [Collection("App")]
    public class PipelineTests
    {
        /// <summary>
        /// This is the shared fixture of the "App" collection. xUnit hands the same instance to
        /// every test in the collection and does not run them in parallel, so device state such as
        /// the network switch carries over from one test to the next.
        /// </summary>
        readonly AppFixture app;

        public PipelineTests(AppFixture app)
        {
            this.app = app;
            // xUnit builds a new class instance for each test, so every test begins with a fresh
            // launch of the login screen and a sign-in. The assertion guarantees that the helpers
            // below start from the dashboard.
            app.Launch<LoginActivity>();
            app.SignIn();
            Assert.IsType<DashboardActivity>(Device.TopActivity);
        }

        #region Helpers

        /// <summary>
        /// Posts one model method call to the call_kw endpoint. args is the positional list, and
        /// kwargs defaults to an empty object so the body always carries all four keys.
        /// </summary>
        Task<JToken> Kw(string model, string method, JArray args, JObject kwargs = null) =>
            app.PostAsync("web/dataset/call_kw", new JObject { ["model"] = model, ["method"] = method, ["args"] = args, ["kwargs"] = kwargs ?? new JObject() });

        /// <summary>
        /// The domain also matches active false, so lost, archived opportunities are still found,
        /// as the Mark Lost checks need. Indexing [0] throws when no record matches, so reading a
        /// deleted id fails the test.
        /// </summary>
        async Task<JObject> Read(int id, params string[] fields) =>
            (JObject)(await Kw("crm.lead", "search_read", new JArray { new JArray { new JArray("id", "=", id), new JArray("active", "in", new JArray(true, false)) }, new JArray(fields) }))[0];

        /// <summary>An opportunity of the admin for Deco Addict in stage New, with a note so its detail shows its history.</summary>
        async Task<int> NewOpportunity(string name, JObject vals = null)
        {
            // With priority "1", a new opportunity shows one filled star, the same as seed
            // opportunity 1000.
            var all = new JObject { ["name"] = name, ["type"] = "opportunity", ["partner_id"] = 6, ["user_id"] = Settings.UserId, ["team_id"] = 1, ["stage_id"] = 1, ["priority"] = "1" };
            // Merge overwrites any default whose key appears in vals. For example, passing
            // priority "2" and team_id 2 replaces "1" and 1 while the other defaults stay.
            all.Merge(vals ?? new JObject());
            var id = (int)await Kw("crm.lead", "create", new JArray(all));
            // The posted comment gives the new record a message, so its history has an entry as
            // soon as the detail is opened.
            await Kw("crm.lead", "message_post", new JArray(id), new JObject { ["body"] = "<p>First call made.</p>", ["subtype"] = "mail.mt_comment", ["message_type"] = "comment" });
            return id;
        }

        static void OpenPipeline()
        {
            // Tiles are tapped by position. The index of "CRM" among the dashboard tile texts is
            // the tile tapped, and the index of "Pipeline" is the row tapped in the list that
            // opens.
            Device.Tap("txtDashboard", Array.IndexOf(Screen.Texts("txtDashboard"), "CRM"));
            Device.Tap("recyclerView", Array.IndexOf(Screen.Texts("DashboardText"), "Pipeline"));
            Assert.IsType<LeadOpportunityActivity>(Device.TopActivity);
        }

        static string[] Tabs()
        {
            // Finds the dump line of the tab layout, where the titles are separated by " | ".
            // Multiline lets ^ and $ match that single line inside the whole dump.
            var m = Regex.Match(Device.Screen(), @"^\s*tabsPipeline: TabLayout (.*)$", RegexOptions.Multiline);
            // Leading '*' marks are trimmed so a marked tab still compares equal to its plain
            // title. With no tab layout line, an empty array comes back; AllTabs is then empty and
            // OpenOpportunity fails.
            return m.Success ? m.Groups[1].Value.Split(" | ").Select(t => t.TrimStart('*')).ToArray() : new string[0];
        }

        /// <summary>The opportunities of every tab, by tab title.</summary>
        static Dictionary<string, string[]> AllTabs()
        {
            var tabs = Tabs();
            var all = new Dictionary<string, string[]>();
            // Each tab is tapped in turn because only the selected tab's rows are on screen. The
            // last tab is left selected, and if two tabs share a title, only the later tab's rows
            // are kept.
            for (var i = 0; i < tabs.Length; i++)
            {
                Device.Tap("tabsPipeline", i);
                all[tabs[i]] = Screen.Texts("txtLeadName");
            }
            return all;
        }

        /// <summary>
        /// Flattens the names of every tab into one array, losing which tab each name came from.
        /// </summary>
        static string[] AllNames() => AllTabs().Values.SelectMany(n => n).ToArray();

        /// <summary>The opportunities of the tab with this title.</summary>
        static string[] Tab(string title)
        {
            var i = Array.IndexOf(Tabs(), title);
            // The failure message lists the titles that are present, so a missing stage or group
            // name shows up in the test output.
            Assert.True(i >= 0, $"no tab '{title}' in {string.Join(" | ", Tabs())}");
            Device.Tap("tabsPipeline", i);
            return Screen.Texts("txtLeadName");
        }

        static void OpenOpportunity(string name)
        {
            var tabs = Tabs();
            // Tabs are searched from left to right, and the first tab holding the name wins. The
            // row's index in txtLeadName is also the row tapped in rltMainLayout.
            for (var i = 0; i < tabs.Length; i++)
            {
                Device.Tap("tabsPipeline", i);
                var row = Array.IndexOf(Screen.Texts("txtLeadName"), name);
                if (row < 0) continue;
                Device.Tap("rltMainLayout", row);
                Assert.IsType<LeadsOpportunityDetailActivity>(Device.TopActivity);
                // The detail screen shows only the opened opportunity's name, which confirms that
                // the tapped row was the intended one.
                Assert.Equal(new[] { name }, Screen.Texts("txtLeadName"));
                return;
            }
            Assert.Fail($"'{name}' is not in the pipeline");
        }

        /// <summary>Opens the detail's action sheet and taps the row with this name.</summary>
        static void Sheet(string row)
        {
            Device.Tap("fabLeadMore");
            // The sheet's row texts and its recycler rows share one order, so a text's index is
            // the row to tap.
            var i = Array.IndexOf(Screen.Texts("txtName"), row);
            Assert.True(i >= 0, $"no '{row}' in the sheet: {string.Join(", ", Screen.Texts("txtName"))}");
            Device.Tap("recyclerBottomSheet", i);
        }

        static void ChooseFilters(params string[] names)
        {
            Device.Tap("imgSearch");
            Assert.IsType<ContactFilterActivity>(Device.TopActivity);
            // Brings each filter to the wanted state. The i-th check image line of the dump
            // belongs to the i-th filter name, and a filter is tapped only when its tick state
            // differs from whether it was named. Filters that are not named are switched off, and
            // names with no matching filter are ignored. For example, with Lost and Won ticked,
            // ChooseFilters("Unassigned") taps Lost, Won and Unassigned.
            for (var i = 0; i < Screen.Texts("txt_filter_name").Length; i++)
            {
                var on = Device.Screen().Split('\n').Where(l => l.Contains("img_check:")).ElementAt(i).Contains("sh_tick_two_box");
                if (on != names.Contains(Screen.Texts("txt_filter_name")[i])) Device.Tap("recyclerView", i);
            }
            Device.Tap("btn_apply");
        }

        /// <summary>Picking a grouping applies it at once.</summary>
        static void GroupBy(string name)
        {
            // No apply button is tapped; the assertion checks that the grouping list has closed
            // back to the pipeline. The tabs then carry group values instead of stage names.
            Device.Tap("imgFilter");
            Device.Tap("recyclerGroupBy", Array.IndexOf(Screen.Texts("txtGroupByName"), name));
            Assert.IsType<LeadOpportunityActivity>(Device.TopActivity);
        }

        #endregion

        [Fact]
        public async Task ThePipelineShowsMyOpportunitiesInStageTabsTheSearchNarrowsATabAndOfflineNothingChanges()
        {
            OpenPipeline();

            // Collected once so the assertions below can look up several tabs without tapping
            // through them again.
            var tabs = AllTabs();
            Assert.Contains("Conference Tables for Deco", tabs["New"]);
            Assert.Contains("Office Design Project", tabs["Qualified"]);
            Assert.Contains("Showroom Lighting", tabs["Won"]);
            // This opportunity is in no tab while no filter is chosen. The Unassigned filter in
            // the next test finds it in Proposition.
            Assert.DoesNotContain("Reception Desk Refit", tabs.Values.SelectMany(n => n));
            // Stage tabs keep pipeline order, with New to the left of Won.
            Assert.True(Array.IndexOf(Tabs(), "New") < Array.IndexOf(Tabs(), "Won"));

            Device.Tap("tabsPipeline", Array.IndexOf(Tabs(), "New"));
            var rows = Screen.Texts("txtLeadName");
            // Rows and dates are read side by side, so a row's date sits at the row's index.
            var dates = Screen.Texts("txtDate");
            Assert.Equal("03 Feb", dates[Array.IndexOf(rows, "Conference Tables for Deco")]);
            // The search narrows the current tab. A term that matches nothing empties the list and
            // shows the no-opportunity message instead.
            Device.Type("searchText", "conference");
            Assert.Equal(new[] { "Conference Tables for Deco" }, Screen.Texts("txtLeadName"));
            Device.Type("searchText", "no such opportunity");
            Assert.Empty(Screen.Texts("txtLeadName"));
            Assert.Equal(new[] { Device.Resources.GetString(GarteVel.Droid.Resource.String.lblSorryNoOpportunity) }, Screen.Texts("txtMessage1"));
            // Closing the search must bring back exactly the unfiltered rows, in their first
            // order.
            Device.Tap("imgCloseSearch");
            Assert.Equal(rows, Screen.Texts("txtLeadName"));
            Assert.Empty(Device.Alerts);

            Device.Tap("rltMainLayout", Array.IndexOf(rows, "Conference Tables for Deco"));
            Assert.IsType<LeadsOpportunityDetailActivity>(Device.TopActivity);
            try
            {
                // Offline, this sequence tries a priority star, the Won stage, going back and
                // applying a filter. The positive presses answer the dialogs raised along the way.
                // The list and dates must still equal those read while online, so nothing was
                // changed on the device either.
                Device.SetNetwork(false);
                Device.Tap("imgStar3");
                Device.Tap("txtStage", Array.IndexOf(Screen.Texts("txtStage"), "Won"));
                Device.Button("positive");
                Device.Back();
                Device.Button("positive");
                ChooseFilters("Won");
                Device.Button("positive");
                Assert.Equal(rows, Screen.Texts("txtLeadName"));
                Assert.Equal(dates, Screen.Texts("txtDate"));
            }
            finally
            {
                // Restored in finally so that a failed assertion does not leave the shared device
                // offline for the following tests.
                Device.SetNetwork(true);
            }
            // The opportunity acted on offline is seed record 1000. Its stored priority and stage
            // are still the seed values, so no offline change reached the server.
            var stored = await Read(1000, "priority", "stage_id");
            Assert.Equal(("1", 1), ((string)stored["priority"], (int)stored["stage_id"][0]));
            Assert.NotEmpty(Device.Alerts);
            // Every alert must be the no-internet message; the steps before going offline raised
            // none, as checked earlier.
            Assert.All(Device.Alerts, a => Assert.Equal(LocalizationResources.NointernetConnection, a));
        }

        [Fact]
        public void FiltersShowTheLostWonUnassignedOverdueAndLateOpportunities()
        {
            OpenPipeline();

            // With Lost and Won both ticked, the New tab holds a seed opportunity that is absent
            // without filters and drops one that is present there.
            ChooseFilters("Lost", "Won");
            Assert.Contains("Storage Cabinets for Deco", Tab("New"));
            Assert.DoesNotContain("Conference Tables for Deco", Tab("New"));
            Assert.Contains("Showroom Lighting", Tab("Won"));

            // Choosing only Unassigned unticks Lost and Won. The tabs follow the filtered records,
            // so no Qualified tab appears.
            ChooseFilters("Unassigned");
            Assert.Contains("Reception Desk Refit", Tab("Proposition"));
            Assert.DoesNotContain("Qualified", Tabs());

            // The two filters together still show open seed opportunities, but there is no Won
            // tab.
            ChooseFilters("Overdue Opportunities", "Late Activities");
            Assert.Contains("Conference Tables for Deco", Tab("New"));
            Assert.Contains("Office Design Project", Tab("Qualified"));
            Assert.DoesNotContain("Won", Tabs());
            Assert.Empty(Device.Alerts);
        }

        [Fact]
        public void GroupingGivesOneTabPerSalespersonChannelCampaignSourceAndMonth()
        {
            OpenPipeline();

            // Each grouping replaces the previous one. The tab titles become the salesperson,
            // channel, campaign, source or creation month of the records.
            GroupBy("Salesperson");
            Assert.Contains("Conference Tables for Deco", Tab("Administrator"));
            GroupBy("Sales Channel");
            Assert.Contains("Conference Tables for Deco", Tab("Direct Sales"));
            GroupBy("Campaign");
            Assert.Contains("Conference Tables for Deco", Tab("Christmas Special"));
            // Under Campaign, different seed records fall into different campaign tabs.
            Assert.Contains("Office Design Project", Tab("Sale"));
            GroupBy("Source");
            Assert.Contains("Conference Tables for Deco", Tab("Newsletter"));
            GroupBy("Creation Month");
            Assert.Contains("Conference Tables for Deco", Tab("February 2020"));
            Assert.Contains("Showroom Lighting", Tab("January 2020"));
            Device.Tap("imgFilter");
            // Clearing the grouping and applying it returns the tabs to stage names.
            Device.Tap("txtGroupByClear");
            Device.Tap("btnGroupByApply");
            Assert.Contains("Conference Tables for Deco", Tab("New"));
            Assert.Contains("Showroom Lighting", Tab("Won"));
            Assert.Empty(Device.Alerts);
        }

        [Fact]
        public void AnOpportunityShowsItsStagesDetailsActivitiesFollowersHistoryMeetingsQuotationsAndOrders()
        {
            OpenPipeline();
            // This seed opportunity shows no follower image, unlike the one opened next.
            OpenOpportunity("Showroom Lighting");
            Assert.Equal(new[] { "Azure Interior" }, Screen.Texts("txtContactNameValue"));
            Assert.DoesNotContain("imgFollowProfile", Device.Screen());
            Device.Back();
            OpenOpportunity("Conference Tables for Deco");

            // The stage bar lists the stages in pipeline order.
            Assert.Equal(new[] { "New", "Qualified", "Proposition", "Won" }, Screen.Texts("txtStage"));
            Assert.Equal(new[] { "Deco Addict" }, Screen.Texts("txtContactNameValue"));
            Assert.Equal(new[] { "deco@deco.example" }, Screen.Texts("txtEmailValue"));
            Assert.Equal(new[] { "Administrator" }, Screen.Texts("txtSalespersonValue"));
            Assert.Equal(new[] { "1" }, Screen.Texts("txtMeetingValue"));
            Assert.Equal(new[] { "2" }, Screen.Texts("txtQuotationValue"));
            Assert.Equal(new[] { "800 ₹" }, Screen.Texts("txOrdersValue"));
            // Record 1000 stores priority "1", as the first test reads, so star one is filled and
            // star two is outlined.
            Assert.Contains("star_dark_blue_fill", Regex.Match(Device.Screen(), "imgStar1: .*").Value);
            Assert.Contains("star_dark_blue_outline", Regex.Match(Device.Screen(), "imgStar2: .*").Value);
            // The late activity appears among the activity rows with an overdue label.
            Assert.Contains(Screen.Texts("txtTime"), t => t.Contains("overdue: Confirm the table sizes for Marc Demo"));
            // The follower image loads from a URL that carries the partner id, here partner 3.
            Assert.Contains("id=3&", Regex.Match(Device.Screen(), "imgFollowProfile: .*").Value);
            Assert.Contains("Unfollow", Screen.Texts("txtName"));

            Device.Tap("rltHistoryLine");
            Assert.IsType<LeadHistoryActivity>(Device.TopActivity);
            Assert.Equal(new[] { "Deco wants six tables by spring." }, Screen.Texts("txtAttachmentsDescription"));
            // The history entry's author image comes from the image URL of partner 3.
            Assert.Matches(@"imgAssignIcon: ImageView image=\S+/web/image/res\.partner/3/image_small\?", Device.Screen());
            Device.Back();
            Device.Tap("rippleMeeting");
            Assert.IsType<MeetingActivity>(Device.TopActivity);
            Assert.Equal(new[] { "Table fitting at Deco" }, Screen.Texts("txtName"));
            Device.Back();
            Device.Tap("ripplQuotation");
            Assert.IsType<QuotationActivity>(Device.TopActivity);
            Assert.Equal(new[] { "SO1000" }, Screen.Texts("txtName"));
            Device.Back();
            // Orders open on a list titled Orders, separate from the quotation list opened just
            // before.
            Device.Tap("rippleOrders");
            Assert.Equal(new[] { "Orders" }, Screen.Texts("txtTitle"));
            Assert.Equal(new[] { "SO1001" }, Screen.Texts("txtName"));
            Device.Back();

            Assert.IsType<LeadsOpportunityDetailActivity>(Device.TopActivity);
            Sheet("New Quotation");
            Assert.IsType<CreateQuotationActivity>(Device.TopActivity);
            Assert.Equal(new[] { "Deco Addict" }, Screen.Texts("txtCustomer"));
            // The quotation form gets the opportunity's id as an intent extra. GetIntExtra returns
            // the default 0 only when the extra is missing, so 1000 shows the id was passed.
            Assert.Equal(1000, Device.TopActivity.Intent.GetIntExtra("PipelineId", 0));
        }

        [Fact]
        public void OfflineAnOpportunitysQuotationsOpenOnTheEmptyList()
        {
            OpenPipeline();
            OpenOpportunity("Conference Tables for Deco");
            try
            {
                // Offline, the quotation list still opens and shows its empty title instead of
                // staying on the detail.
                Device.SetNetwork(false);
                Device.Tap("ripplQuotation");
                Assert.IsType<QuotationActivity>(Device.TopActivity);
                Assert.Equal(new[] { Device.Resources.GetString(GarteVel.Droid.Resource.String.msgEmptyQuotationTitle) }, Screen.Texts("txtEmptyTitle"));
            }
            finally
            {
                // Switched back on in finally, as in the first test, because the device is shared.
                Device.SetNetwork(true);
            }
        }

        [Fact]
        public async Task CreatingAnOpportunityChecksNameCustomerAndDateThenStoresItWithItsDefaults()
        {
            OpenPipeline();
            // The create form opens with the signed-in user as salesperson and a default channel.
            Device.Tap("fabOppertunity");
            Assert.IsType<CreateOpportunityActivity>(Device.TopActivity);
            Assert.Equal(new[] { "Administrator" }, Screen.Texts("txtSalesPerson"));
            Assert.Equal(new[] { "Direct Sales" }, Screen.Texts("txtSalesChannel"));

            // Save is pressed three times, with a different field missing each time: first the
            // name, then the customer, then the closing date. Each alert is confirmed before the
            // field is filled, and the messages are compared in that order at the end.
            Device.Menu("action_mail");
            Device.Button("positive");
            Device.Type("edtOpertunity", "P10 Boardroom Chairs");
            Device.Menu("action_mail");
            Device.Button("positive");
            Device.Tap("rltSalesChannelLayout");
            // The second channel in the list is picked; choosing a company customer below changes
            // the channel again.
            Device.Tap("lstTrack", 1);
            Device.Tap("rltCustomerLayout");
            Device.Type("edtSearch", "Brandon Freeman");
            // Choosing a contact person fills the job position field.
            Device.Tap("lstData", 0);
            Assert.Equal(new[] { "Creative Director" }, Screen.Texts("edtJobPosition"));
            Device.Tap("rltCustomerLayout");
            Device.Type("edtSearch", "Deco Addict");
            // Choosing a company replaces the contact chosen above and fills the email, channel
            // and address from the customer.
            Device.Tap("lstData", 0);
            Assert.Equal(new[] { "Deco Addict" }, Screen.Texts("txtCustomer"));
            Assert.Equal(new[] { "deco@deco.example" }, Screen.Texts("edtEmail"));
            Assert.Equal(new[] { "Website" }, Screen.Texts("txtSalesChannel"));
            Assert.Equal(new[] { "77 Santa Barbara Rd, Pleasant Hill, California, United States" }, Screen.Texts("txtAddress"));
            Device.Menu("action_mail");
            Device.Button("positive");
            Device.Tap("rltExepetedClosingLayout");
            // Confirming the picker unchanged sets the closing date to today, which is why the
            // stored deadline is compared with the current date.
            Device.Button("positive");
            // Star two sets priority "2", which is stored in place of the default.
            Device.Tap("imgStar2");
            Device.Menu("action_mail");

            // Null entries are dropped, so only the three validation messages are compared, in the
            // order they were raised. The compulsory-field text names the missing field on its own
            // line.
            Assert.Equal(new[] { string.Format(LocalizationResources.Global_CompulsoryField, "\n- " + LocalizationResources.pipelineTitle), LocalizationResources.SelectCustomer, LocalizationResources.SelectClosingDate }, Device.Alerts.Where(a => a != null));
            Assert.IsType<LeadOpportunityActivity>(Device.TopActivity);
            // A saved new opportunity lands in the New tab.
            Assert.Contains("P10 Boardroom Chairs", AllTabs()["New"]);
            // The test does not know the new record's id, so it looks the record up by name.
            var stored = (JObject)(await Kw("crm.lead", "search_read", new JArray { new JArray { new JArray("name", "=", "P10 Boardroom Chairs") }, new JArray("type", "partner_id", "user_id", "team_id", "stage_id", "priority", "date_deadline", "street", "city") }))[0];
            Assert.Equal("opportunity", (string)stored["type"]);
            // Partner 6 is the same customer NewOpportunity uses, chosen here through the form.
            Assert.Equal(6, (int)stored["partner_id"][0]);
            Assert.Equal(Settings.UserId, (int)stored["user_id"][0]);
            Assert.Equal(2, (int)stored["team_id"][0]);
            Assert.Equal(1, (int)stored["stage_id"][0]);
            Assert.Equal("2", (string)stored["priority"]);
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), (string)stored["date_deadline"]);
            // Only the street part of the customer's address goes into street.
            Assert.Equal("77 Santa Barbara Rd", (string)stored["street"]);
        }

        [Fact]
        public async Task DuplicatingEditingAndDeletingAnOpportunityWithTheServersRefusalShown()
        {
            // Every extra field given here must survive duplication; the tag value gives the
            // record tags, so the copy can be checked for tag id 3.
            var id = await NewOpportunity("P10 Meeting Pods", new JObject { ["email_from"] = "deco@deco.example", ["date_deadline"] = "2030-06-01", ["priority"] = "2", ["team_id"] = 2, ["tag_ids"] = new JArray { new JArray(6, false, new JArray(3)) } });
            OpenPipeline();
            OpenOpportunity("P10 Meeting Pods");

            // Duplicate opens the create form filled from the record, name included. Saving under
            // a new name creates a second record.
            Sheet("Duplicate");
            Assert.IsType<CreateOpportunityActivity>(Device.TopActivity);
            Assert.Equal(new[] { "P10 Meeting Pods" }, Screen.Texts("edtOpertunity"));
            Device.Type("edtOpertunity", "P10 Meeting Pods (copy)");
            Device.Menu("action_mail");
            var copy = (JObject)(await Kw("crm.lead", "search_read", new JArray { new JArray { new JArray("name", "=", "P10 Meeting Pods (copy)") }, new JArray("partner_id", "date_deadline", "tag_ids", "priority", "team_id") }))[0];
            // The copy has its own id and carries over the source's partner, deadline, priority,
            // team and tags.
            Assert.NotEqual(id, (int)copy["id"]);
            Assert.Equal((6, "2030-06-01", "2", 2), ((int)copy["partner_id"][0], (string)copy["date_deadline"], (string)copy["priority"], (int)copy["team_id"][0]));
            Assert.Equal(new[] { 3 }, copy["tag_ids"].Select(t => (int)t));

            // After the duplicate is saved, a detail screen is shown again.
            Assert.IsType<LeadsOpportunityDetailActivity>(Device.TopActivity);
            Device.Menu("menuEdit");
            Assert.IsType<CreateOpportunityActivity>(Device.TopActivity);
            // The stored deadline is shown in day, short month, year form.
            Assert.Equal(new[] { "01 Jun 2030" }, Screen.Texts("txtExpectedClosing"));
            Device.Type("edtOpertunity", "P10 Meeting Pods (grey)");
            // An invalid email blocks the save with an alert. That alert stays first in
            // Device.Alerts for the check after the refused save.
            Device.Type("edtEmail", "not-an-email");
            Device.Menu("action_mail");
            Device.Button("positive");
            Device.Type("edtEmail", "buyer@deco.example");
            Device.Type("edtMobile", "+1 555 0177");
            Device.Menu("action_mail");
            // The edit changed the name, email and mobile, while priority, deadline and team keep
            // their values from creation.
            var stored = await Read(id, "name", "email_from", "priority", "date_deadline", "mobile", "team_id");
            Assert.Equal(("P10 Meeting Pods (grey)", "buyer@deco.example", "2", "2030-06-01"), ((string)stored["name"], (string)stored["email_from"], (string)stored["priority"], (string)stored["date_deadline"]));
            Assert.Equal(("+1 555 0177", 2), ((string)stored["mobile"], (int)stored["team_id"][0]));
            Assert.Equal(new[] { "P10 Meeting Pods (grey)" }, Screen.Texts("txtLeadName"));

            // Another client deletes it while it is being edited: the save is refused with the server's message.
            Device.Menu("menuEdit");
            // The record is deleted on the server after the form has loaded it, so the save below
            // targets a record that no longer exists.
            await Kw("crm.lead", "unlink", new JArray { new JArray(id) });
            Device.Type("edtOpertunity", "P10 Meeting Pods (blue)");
            Device.Menu("action_mail");
            // The refused save leaves the form open. Alerts[0] is still the invalid-email alert
            // from the first edit, and Alerts[1] is the server's refusal.
            Assert.IsType<CreateOpportunityActivity>(Device.TopActivity);
            Assert.Equal(LocalizationResources.InvalidEmail, Device.Alerts[0]);
            Assert.StartsWith("Record does not exist or has been deleted.", Device.Alerts[1]);
            Device.Button("positive");
            // The two Backs leave the form and then the detail of the deleted record, returning to
            // the pipeline.
            Device.Back();
            Device.Back();

            // The posted message means the copy has history when it is deleted.
            await Kw("crm.lead", "message_post", new JArray((int)copy["id"]), new JObject { ["body"] = "<p>Copied for the second floor.</p>" });
            OpenOpportunity("P10 Meeting Pods (copy)");
            Device.Menu("menuEdit");
            Device.Tap("btnDeleteOpportunity");
            // Cancelling the first confirmation must leave the record on the server; confirming
            // the second one deletes it.
            Device.Button("negative");
            Assert.Single(await Kw("crm.lead", "search", new JArray { new JArray { new JArray("id", "=", (int)copy["id"]) } }));
            Device.Tap("btnDeleteOpportunity");
            Device.Button("positive");

            // The first two alerts are skipped. Both delete confirmations show the same warning.
            Assert.Equal(new[] { LocalizationResources.DeleteOpportunityAlert, LocalizationResources.DeleteOpportunityAlert }, Device.Alerts.Skip(2));
            // The search includes archived records, so the copy must be removed, not merely
            // archived.
            Assert.Empty(await Kw("crm.lead", "search", new JArray { new JArray { new JArray("id", "=", (int)copy["id"]), new JArray("active", "in", new JArray(true, false)) } }));
            Assert.IsType<LeadOpportunityActivity>(Device.TopActivity);
            Assert.DoesNotContain("P10 Meeting Pods (copy)", Tab("New"));
        }

        [Fact]
        public async Task TheStageBarStarsMarkWonAndMarkLostChangeTheOpportunity()
        {
            var won = await NewOpportunity("P10 Standing Desks");
            var lost = await NewOpportunity("P10 Bean Bags");
            var lostToo = await NewOpportunity("P10 Hammocks");
            OpenPipeline();
            OpenOpportunity("P10 Standing Desks");

            // Tapping Proposition in the stage bar stores stage 3 straight away.
            Device.Tap("txtStage", Array.IndexOf(Screen.Texts("txtStage"), "Proposition"));
            Assert.Equal(3, (int)(await Read(won, "stage_id"))["stage_id"][0]);
            // Star three stores priority "3" and fills the third star.
            Device.Tap("imgStar3");
            Assert.Equal("3", (string)(await Read(won, "priority"))["priority"]);
            Assert.Contains("star_dark_blue_fill", Regex.Match(Device.Screen(), "imgStar3: .*").Value);
            // Mark Won moves the record to Won with probability 100, and afterwards the sheet no
            // longer offers Mark Won.
            Sheet("Mark Won");
            var stored = await Read(won, "stage_id", "probability", "active");
            Assert.Equal("Won", (string)stored["stage_id"][1]);
            Assert.Equal(100, (double)stored["probability"]);
            Assert.DoesNotContain("Mark Won", Screen.Texts("txtName"));

            Device.Back();
            OpenOpportunity("P10 Bean Bags");
            Sheet("Mark Lost");
            // Submitting with no lost reason keeps the placeholder, and the record stays active.
            Device.Tap("txtSubmit");
            Assert.Equal(new[] { "Select Lost Reason" }, Screen.Texts("txtLostReasonValue"));
            Assert.True((bool)(await Read(lost, "active"))["active"]);
            Device.Tap("rltLostReason");
            // A reason row is tapped by its text's index in the list.
            Device.Tap("lstLostReasonData", Array.IndexOf(Screen.Texts("txtMarkLost"), "Too expensive"));
            Device.Tap("txtSubmit");
            // A valid submit closes the dialog and archives the record with the chosen reason.
            Assert.DoesNotContain("-- dialog", Device.Screen());
            stored = await Read(lost, "active", "lost_reason");
            Assert.False((bool)stored["active"]);
            Assert.Equal("Too expensive", (string)stored["lost_reason"][1]);

            Device.Back();
            OpenOpportunity("P10 Hammocks");
            Sheet("Mark Lost");
            Device.Tap("rltLostReason");
            // A new reason can be added from the picker. Save stays disabled until a name is
            // typed, and the new reason is then selected and stored on the record.
            Device.Tap("rltAdd");
            Assert.Contains("txtSave: TextView \"Save\" (disabled)", Device.Screen());
            Device.Type("edtName", "P10 Chose a rental");
            Device.Tap("txtSave");
            Assert.Equal(new[] { "P10 Chose a rental" }, Screen.Texts("txtLostReasonValue"));
            Device.Tap("txtSubmit");
            stored = await Read(lostToo, "active", "lost_reason");
            Assert.False((bool)stored["active"]);
            Assert.Equal("P10 Chose a rental", (string)stored["lost_reason"][1]);
            // None of the stage, star, won or lost actions raised an alert.
            Assert.Empty(Device.Alerts);
        }

        [Fact]
        public async Task MarkingActivitiesDoneTaggingAndSchedulingFromTheSheet()
        {
            var id = await NewOpportunity("P10 Acoustic Panels");
            // Activities point to their record's model through its ir.model id, so that id is
            // looked up first.
            var crmLead = (int)(await app.CallKwAsync("ir.model", "search_read", new JArray { new JArray("model", "=", "crm.lead") }, new JArray("id")))[0]["id"];
            // Two activities are due in the past and one far in the future, so marking the late
            // ones done must leave only the future one.
            foreach (var (summary, due) in new[] { ("P10 Measure the room", "2020-01-10"), ("P10 Check the samples", "2020-02-10"), ("P10 Send the offer", "2099-03-01") })
                await app.CallKwAsync("mail.activity", "create", new JObject { ["res_model_id"] = crmLead, ["res_id"] = id, ["activity_type_id"] = 4, ["summary"] = summary, ["date_deadline"] = due, ["user_id"] = Settings.UserId });
            // The domain and fields read this record's activities; they are reused after each
            // step.
            var activities = new JArray { new JArray { new JArray("res_id", "=", id), new JArray("res_model", "=", "crm.lead") }, new JArray("summary", "activity_type_id", "date_deadline", "state") };
            OpenPipeline();
            OpenOpportunity("P10 Acoustic Panels");
            Assert.Equal(3, Screen.Texts("txtTime").Length);

            Sheet("Mark Late Activities Done");
            Assert.Equal(new[] { "P10 Send the offer" }, (await Kw("mail.activity", "search_read", activities)).Select(a => (string)a["summary"]));
            Assert.Single(Screen.Texts("txtTime"), t => t.Contains("P10 Send the offer"));
            // Each of the two late activities marked done logs a message whose body contains
            // "done".
            Assert.Equal(2, (await Kw("mail.message", "search_count", new JArray { new JArray { new JArray("res_id", "=", id), new JArray("model", "=", "crm.lead"), new JArray("body", "ilike", "done") } })).Value<int>());
            Sheet("Mark All Activities Done");
            Assert.Empty(await Kw("mail.activity", "search_read", activities));

            Sheet("Add Tag");
            Assert.IsType<LeadTagListActivity>(Device.TopActivity);
            // Tag chips are found in the dump by their text, and a chip's index there is the index
            // tapped.
            var chips = Regex.Matches(Device.Screen(), @"Chip ""(.*)"" \[").Select(m => m.Groups[1].Value).ToList();
            Device.Tap("-", chips.IndexOf("Product"));
            Device.Tap("-", chips.IndexOf("Services"));
            Device.Tap("imgSave");
            Assert.IsType<LeadsOpportunityDetailActivity>(Device.TopActivity);
            // The opportunity started with no tags. The two chips tapped become tags 1 and 3,
            // which are sorted before comparing.
            Assert.Equal(new[] { 1, 3 }, (await Read(id, "tag_ids"))["tag_ids"].Select(t => (int)t).OrderBy(t => t));

            Sheet("Schedule Activity");
            Assert.IsType<ScheduleActivity>(Device.TopActivity);
            // Saving with no activity type raises the compulsory-field alert naming the activity,
            // which is confirmed before the form is filled.
            Device.Menu("menu_item_toolbar_action");
            Device.Button("positive");
            Device.Tap("rltActivityLayout");
            Device.Tap("lstProject", Array.IndexOf(Screen.Texts("txtActivityName"), "Call"));
            Device.Type("edtSummary", "P10 Call about the fabric");
            Device.Tap("rltdueDateLayout");
            // The due date is typed into the picker and then shown in day, short month, year form.
            Device.Type("-", "2030-01-15");
            Device.Button("positive");
            Assert.Equal(new[] { "15 Jan 2030" }, Screen.Texts("txtDueDate"));
            Device.Menu("menu_item_toolbar_action");

            // The compulsory-field message is the only non-null alert this test raised.
            Assert.Equal(new[] { string.Format(LocalizationResources.Global_CompulsoryField, "\n- " + LocalizationResources.Activity) }, Device.Alerts.Where(a => a != null));
            Assert.IsType<LeadsOpportunityDetailActivity>(Device.TopActivity);
            // All earlier activities were done, so the new one is the only activity left on the
            // record.
            var activity = (await Kw("mail.activity", "search_read", activities)).Single();
            Assert.Equal(("P10 Call about the fabric", "Call"), ((string)activity["summary"], (string)activity["activity_type_id"][1]));
            // A due date in the future gives the state planned.
            Assert.Equal(("2030-01-15", "planned"), ((string)activity["date_deadline"], (string)activity["state"]));
            Assert.Contains(Screen.Texts("txtTime"), t => t.Contains("P10 Call about the fabric"));
        }

        [Fact]
        public async Task MessagesWithAttachmentsFollowersAndFollowingOnAnOpportunity()
        {
            var id = await NewOpportunity("P10 Coffee Tables");
            OpenPipeline();
            OpenOpportunity("P10 Coffee Tables");
            // Posted after the detail is already open. History must still show it, so history
            // loads its messages when it opens.
            await Kw("crm.lead", "message_post", new JArray(id), new JObject { ["body"] = "<p>P10 Fabric samples sent.</p>", ["subtype"] = "mail.mt_comment", ["message_type"] = "comment" });

            Device.Tap("rltHistoryLine");
            Assert.Contains("P10 Fabric samples sent.", Screen.Texts("txtAttachmentsDescription"));
            Device.Tap("rltAttachments");
            Assert.IsType<SendMessageActivity>(Device.TopActivity);
            // Send stays disabled until text is written.
            Assert.Contains("img_ok: ImageView image=ic_done (disabled)", Device.Screen());
            // The process id makes the file name distinct for each test process.
            var file = Path.Combine(Path.GetTempPath(), $"p10-sizes-{Environment.ProcessId}.txt");
            File.WriteAllText(file, "Six tables, 180 x 90 cm");
            Device.Type("edt_write", "P10 Sizes agreed, see the note.");
            Device.Tap("rlt_attachment");
            Device.Pick(file);
            // Sending returns to history, which shows the text and the attached file's name.
            Device.Tap("img_ok");
            Assert.IsType<LeadHistoryActivity>(Device.TopActivity);
            Assert.Contains("P10 Sizes agreed, see the note.", Screen.Texts("txtAttachmentsDescription"));
            Assert.Contains(Path.GetFileName(file), Screen.Texts("txtTitle"));
            var message = (await Kw("mail.message", "search_read", new JArray { new JArray { new JArray("res_id", "=", id), new JArray("model", "=", "crm.lead"), new JArray("body", "ilike", "Sizes agreed") }, new JArray("attachment_ids") }))[0];
            // The attachment is stored against this opportunity under the file's name.
            var attachment = (await Kw("ir.attachment", "read", new JArray { message["attachment_ids"], new JArray("name", "res_model", "res_id") }))[0];
            Assert.Equal((Path.GetFileName(file), "crm.lead", id), ((string)attachment["name"], (string)attachment["res_model"], (int)attachment["res_id"]));
            Device.Back();

            // Reads the follower partner ids, sorted, so membership checks do not depend on the
            // server's order.
            async Task<int[]> Followers() => (await Read(id, "message_partner_ids"))["message_partner_ids"].Select(p => (int)p).OrderBy(p => p).ToArray();
            // The sheet action is chosen from the current state and then reversed, so the record
            // ends as it started, whatever that state was.
            var following = (await Followers()).Contains(Settings.User.PartnerId);
            Sheet(following ? "Unfollow" : "Follow");
            Assert.Equal(!following, (await Followers()).Contains(Settings.User.PartnerId));
            Sheet(following ? "Follow" : "Unfollow");
            Assert.Equal(following, (await Followers()).Contains(Settings.User.PartnerId));

            Device.Tap("rltFollow");
            // Typed and cleared before the search answers: the late reply must not replace the followers.
            var shown = Screen.Texts("txtFollowerName");
            // Sets and then clears the follower search box in one device step, before any search
            // reply arrives. The followers shown must stay the same, so the late reply is not
            // applied.
            Device.Do(() => { var box = ((Android.Support.V4.App.FragmentActivity)Device.TopActivity).SupportFragmentManager.FindFragmentByTag("dialog").View.FindViewById<Android.Widget.EditText>(Resource.Id.edtSearch); box.Text = "Brandon"; box.Text = ""; });
            Assert.Equal(shown, Screen.Texts("txtFollowerName"));
            Device.Type("edtSearch", "Brandon Freeman");
            // The first search result is added as a follower, partner 5.
            Device.Tap("lstOpportunityFollowers", 0);
            Assert.Contains(5, await Followers());
            Device.Tap("rltAdd");
            Device.Type("edtName", "P10 Joan Rivers");
            // An invalid email for a new follower raises an alert; after it is corrected, the
            // partner is created and added as a follower.
            Device.Type("edtEmail", "x@");
            Device.Tap("txtDone");
            Device.Button("positive");
            Device.Type("edtEmail", "joan@deco.example");
            Device.Tap("txtDone");
            var joan = (int)(await Kw("res.partner", "search", new JArray { new JArray { new JArray("name", "=", "P10 Joan Rivers") } }))[0];
            Assert.Contains(joan, await Followers());
            Assert.Contains("P10 Joan Rivers", Screen.Texts("txtFollowerName"));
            // The cancel icon on a follower's row removes that follower on the server immediately,
            // before Save is tapped.
            Device.Tap("imgCancel", Array.IndexOf(Screen.Texts("txtFollowerName"), "Brandon Freeman"));
            Assert.DoesNotContain(5, await Followers());
            Assert.DoesNotContain("Brandon Freeman", Screen.Texts("txtFollowerName"));
            Device.Tap("txtSave");

            // Across the whole test, only the invalid-email alert from the new-follower form was
            // raised.
            Assert.Equal(new[] { LocalizationResources.InvalidEmail }, Device.Alerts);
            Assert.IsType<LeadsOpportunityDetailActivity>(Device.TopActivity);
        }
    }
}
