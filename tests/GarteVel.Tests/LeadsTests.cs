/*
 * Drives the app's CRM lead screens end to end on a simulated device and checks both what the
 * screens show and what the server stored. Each test starts signed in on the dashboard. It moves
 * by tapping views it finds in the text dump of the screen, then reads records back through the
 * fixture's keyword calls on crm.lead, mail.activity, mail.message, res.partner and related
 * models. The helpers turn a list text into an item index, and a chip text into an index among
 * views without an id, because taps address a view by id and position. Tests that switch the
 * network off switch it back on in finally, because the fixture and its device are shared across
 * the collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AndroidStandIn;
using GarteVel.Droid;
using GarteVel.Droid.Activity;
using GarteVel.Droid.Activity.CRM;
using GarteVel.LocalizeStrings;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GarteVel.Tests
{
    /// <summary>
    /// What a user does with CRM leads from the dashboard's CRM tile, against the server replacement.
    /// The leads the tests open are the seed's leads 901-914, one test each, so the tests run in any order.
    /// </summary>
    [Collection("App")]
    public class LeadsTests
    {
        /// <summary>
        /// One fixture instance is shared by every class in the "App" collection, and xUnit runs
        /// those tests one after another, so server records changed by one test are still changed
        /// for the next.
        /// </summary>
        readonly AppFixture app;

        public LeadsTests(AppFixture app)
        {
            this.app = app;
            // xUnit builds a new LeadsTests for every test, so this launch and sign-in run before
            // each one. The type check below makes a failed login fail here rather than at a later
            // tap.
            app.Launch<LoginActivity>();
            app.SignIn();
            Assert.IsType<DashboardActivity>(Device.TopActivity);
        }

        #region Helpers

        /// <summary>Index of the item of the list that shows this text.</summary>
        static int ItemIndex(string listId, string text)
        {
            // Carriage returns are trimmed so that the EndsWith check on quoted text works
            // whichever line ending the dump uses.
            var lines = Device.Screen().Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
            // The list's own line looks like "<id>: <type> ...", with any indentation before it.
            // Its children are the deeper-indented lines that follow it.
            int start = Array.FindIndex(lines, l => Regex.IsMatch(l, $@"^\s*{listId}: "));
            Assert.True(start >= 0, $"No list {listId} on the screen.");
            // item starts at -1, so a matching text that appears before any "[n]" marker gives -1.
            int indent = lines[start].Length - lines[start].TrimStart().Length, item = -1;
            for (int i = start + 1; i < lines.Length; i++)
            {
                int at = lines[i].Length - lines[i].TrimStart().Length;
                // A line indented no deeper than the list line ends the list's subtree, so texts
                // from views after the list are never matched.
                if (at <= indent) break;
                var marker = Regex.Match(lines[i], @"^\s*\[(\d+)\]$");
                // Only markers exactly two spaces deeper than the list line count, so "[n]"
                // markers of lists nested inside an item don't change the index. For example, with
                // "  rv: ..." then "    [0]", "      t: \"Leads\"", "    [1]" and "      t:
                // \"Pipeline\"", ItemIndex("rv", "Pipeline") returns 1.
                if (marker.Success && at == indent + 2) item = int.Parse(marker.Groups[1].Value);
                else if (lines[i].EndsWith($"\"{text}\"")) return item;
            }
            // Reached when the subtree ends without the text, so a mistyped label fails with the
            // list named instead of tapping position -1.
            throw new Xunit.Sdk.XunitException($"\"{text}\" is not in {listId}.");
        }

        /// <summary>Index of the chip with this text among the views without an id on the screen (tap "-" n taps it).</summary>
        static int ChipIndex(string text) =>
            Array.IndexOf(Regex.Matches(Device.Screen(), @"^\s*-: (\w+) (.*)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value == "Chip" ? m.Groups[2].Value.Split('"')[1] : null).ToArray(), text);

        /// <summary>Dashboard CRM tile, then Leads in the CRM hub.</summary>
        static void OpenLeads()
        {
            // The tile's position is looked up by its label, not hard-coded, so a change to the
            // dashboard's tile order doesn't break every test.
            Device.Tap("recyclerViewDashboard", ItemIndex("recyclerViewDashboard", "CRM"));
            Assert.IsType<CRMActivity>(Device.TopActivity);
            Device.Tap("recyclerView", ItemIndex("recyclerView", "Leads"));
            Assert.IsType<LeadsActivity>(Device.TopActivity);
        }

        /// <summary>The lead found by searching its name in the leads list.</summary>
        static void OpenLead(string name)
        {
            OpenLeads();
            // Typing the full name narrows the list, so ItemIndex finds the lead even when the
            // unfiltered list would not show it. The search text stays in place after Back, which
            // later tests rely on.
            Device.Type("searchText", name);
            Device.Tap("RecyclerLead", ItemIndex("RecyclerLead", name));
            Assert.IsType<LeadDetailsActivity>(Device.TopActivity);
            // Checks that the details screen shows this lead and not another lead whose name
            // contains the search text.
            Assert.Equal(new[] { name }, Screen.Texts("txtLeadName"));
        }

        /// <summary>
        /// read returns an array with one object per id, so [0] is the single lead. Only the named
        /// fields come back. A many2one field reads as [id, name], which is why the tests index [0]
        /// or [1] on such fields.
        /// </summary>
        async Task<JObject> Lead(int id, params string[] fields) => (JObject)(await app.CallKwAsync("crm.lead", "read", new JArray(id), new JArray(fields)))[0];

        /// <summary>
        /// The domain is a JArray of [field, operator, value] triples. When nothing matches, the
        /// result is an empty array, which the Assert.Empty and Assert.Single checks depend on.
        /// </summary>
        async Task<JArray> Find(string model, JArray domain, params string[] fields) => (JArray)await app.CallKwAsync(model, "search_read", domain, new JArray(fields));

        #endregion

        [Fact]
        public void CrmTileOpensTheHubAndTheLeadsListSearchesByName()
        {
            Device.Tap("recyclerViewDashboard", ItemIndex("recyclerViewDashboard", "CRM"));
            // The hub lists exactly these two entries in this order, which is what makes the tap
            // of position 0 below open Leads.
            Assert.Equal(new[] { "Leads", "Pipeline" }, Screen.Texts("DashboardText"));
            Device.Tap("recyclerView", 0);

            Assert.IsType<LeadsActivity>(Device.TopActivity);
            Assert.Contains("Chairs for the new campus", Screen.Texts("txtLeadName"));
            Assert.Contains("Standing desks enquiry", Screen.Texts("txtLeadName"));
            // A seeded record that the leads list must leave out. It checks that the list is
            // narrowed, not just that it is filled.
            Assert.DoesNotContain("Office Design Project", Screen.Texts("txtLeadName"));
            Device.Type("searchText", "new campus");
            Assert.Equal(new[] { "Chairs for the new campus" }, Screen.Texts("txtLeadName"));
            // The partner line of the one remaining row, which checks that rows keep name and
            // customer together after filtering.
            Assert.Equal(new[] { "Campus Works" }, Screen.Texts("txtUserName"));
            Device.Type("searchText", "no such lead");
            // A search with no match empties the list and shows the empty-state header, without
            // raising an alert.
            Assert.Empty(Screen.Texts("txtLeadName"));
            Assert.NotEmpty(Screen.Texts("txtEmptyHeader"));
            Assert.Empty(Device.Alerts);
        }

        [Fact]
        public void FiltersShowMyLeadsOrTheUnassignedOnesAndGroupingShowsATabPerSalespersonOrMonth()
        {
            OpenLeads();
            Device.Tap("imgFilter");
            // The leads filter reuses the contacts filter screen.
            Assert.IsType<Droid.Activity.Contacts.ContactFilterActivity>(Device.TopActivity);
            Device.Tap("recyclerView", ItemIndex("recyclerView", "My Leads"));
            Device.Tap("btn_apply");

            // With My Leads on, only leads of the signed-in salesperson stay: the seeded leads of
            // another salesperson and the unassigned one drop out.
            var mine = Screen.Texts("txtLeadName");
            Assert.Contains("Chairs for the new campus", mine);
            Assert.DoesNotContain("Standing desks enquiry", mine);
            Assert.DoesNotContain("Visitor from the trade fair", mine);

            Device.Tap("imgFilter");
            // My Leads is tapped again before Unassigned because the filter screen keeps earlier
            // picks. This turns it off, so the next list shows only unassigned leads.
            Device.Tap("recyclerView", ItemIndex("recyclerView", "My Leads"));
            Device.Tap("recyclerView", ItemIndex("recyclerView", "Unassigned"));
            Device.Tap("btn_apply");

            var unassigned = Screen.Texts("txtLeadName");
            Assert.Contains("Visitor from the trade fair", unassigned);
            Assert.DoesNotContain("Chairs for the new campus", unassigned);
            Assert.DoesNotContain("Standing desks enquiry", unassigned);

            Device.Tap("imgFilter");
            // Unassigned is turned off so that the grouping below works on the full list, not a
            // filtered one.
            Device.Tap("recyclerView", ItemIndex("recyclerView", "Unassigned"));
            Device.Tap("btn_apply");
            Device.Tap("imgGridView");
            Assert.IsType<LeadGroupByActivity>(Device.TopActivity);
            Device.Tap("recyclerLeadGroupBy", ItemIndex("recyclerLeadGroupBy", "Salesperson"));

            // The tab line reads "tabsLead: TabLayout A | B | ...". The asterisks are removed so
            // that the names compare exactly. A name's position in the array is its tab index for
            // the tap.
            var tabs = Regex.Match(Device.Screen(), @"tabsLead: TabLayout (.*)").Groups[1].Value.Replace("*", "").Split(" | ");
            Assert.Contains("Administrator", tabs);
            Assert.Contains("Marc Demo", tabs);
            // Assert.Contains above makes sure the IndexOf result is a real index and not -1.
            Device.Tap("tabsLead", Array.IndexOf(tabs, "Marc Demo"));
            Assert.Contains("Standing desks enquiry", Screen.Texts("txtLeadName"));
            Assert.DoesNotContain("Chairs for the new campus", Screen.Texts("txtLeadName"));

            Device.Tap("imgGridView");
            Device.Tap("recyclerLeadGroupBy", ItemIndex("recyclerLeadGroupBy", "Creation Month"));
            tabs = Regex.Match(Device.Screen(), @"tabsLead: TabLayout (.*)").Groups[1].Value.Replace("*", "").Split(" | ");
            // Grouping by creation month gives one tab per month name. The lead created in that
            // month is shown, and a lead from another month is left out.
            Device.Tap("tabsLead", Array.IndexOf(tabs, "February 2020"));
            Assert.Contains("Standing desks enquiry", Screen.Texts("txtLeadName"));
            Assert.DoesNotContain("Chairs for the new campus", Screen.Texts("txtLeadName"));
            Assert.Empty(Device.Alerts);
        }

        [Fact]
        public void LeadDetailsShowTheLeadItsActivitiesFollowersAndFullHistory()
        {
            OpenLead("Interest in your chairs");
            // This lead has a single scheduled activity and no followers with a profile image, so
            // neither the schedule nor the follower row shows anything from the lead opened next.
            Assert.EndsWith("Send the catalogue for Administrator", Screen.Texts("txtTime").Single());
            Assert.DoesNotContain("imgFollowProfile", Device.Screen());
            // Back returns to the leads list, which still holds the first search. The list is
            // searched again before the second lead is opened.
            Device.Back();
            Device.Type("searchText", "new campus");
            Device.Tap("RecyclerLead", ItemIndex("RecyclerLead", "Chairs for the new campus"));

            Assert.Equal(new[] { "Campus Works" }, Screen.Texts("txtLeadPatnerName"));
            Assert.Equal(new[] { "Ravi Shah Mister" }, Screen.Texts("txtContactNameValue"));
            Assert.Equal(new[] { "+91 79 4000 9001" }, Screen.Texts("txtPhoneValue"));
            Assert.Equal(new[] { "ravi@campusworks.example" }, Screen.Texts("txtEmailValue"));
            Assert.Equal(new[] { "12 College Road, Ahmedabad, Gujarat, India" }, Screen.Texts("txtLocationValue"));
            Assert.Equal(new[] { "Needs 300 chairs before June." }, Screen.Texts("txtDescriptionHtml"));
            // Star 2 filled and star 3 outlined together mean a seeded priority of 2.
            Assert.Contains("imgStar2: ImageView image=ic_star_filled", Device.Screen());
            Assert.Contains("imgStar3: ImageView image=ic_star_outlined", Device.Screen());
            // Position 0 among the views without an id means the lead's tag chip is the first
            // unnamed view on the screen.
            Assert.Equal(0, ChipIndex("Software"));
            var schedule = Screen.Texts("txtTime");
            // The two activities appear in this order, the price list first.
            Assert.Equal(2, schedule.Length);
            Assert.EndsWith("Send the price list for Administrator", schedule[0]);
            Assert.EndsWith("Call Ravi about colours for Administrator", schedule[1]);
            Assert.Equal(new[] { "1" }, Screen.Texts("txtFollowCount"));

            Device.Tap("rltHistoryLine");

            Assert.IsType<LeadHistoryActivity>(Device.TopActivity);
            // Posted messages with text are listed as attachment descriptions, newest first. The
            // creation note is a plain body line.
            Assert.Equal(new[] { "Sent the catalogue by mail.", "Ravi asked for a catalogue." }, Screen.Texts("txtAttachmentsDescription"));
            Assert.Equal(new[] { "Lead created" }, Screen.Texts("txtBody"));

            // Offline the history shows the stored messages.
            Device.Back();
            try
            {
                // With the network off, the same history must come from what was stored when it
                // was first opened. finally turns the network back on even if an assertion fails,
                // so the shared device is online for the next test.
                Device.SetNetwork(false);
                Device.Tap("rltHistoryLine");
                Assert.Equal(new[] { "Sent the catalogue by mail.", "Ravi asked for a catalogue." }, Screen.Texts("txtAttachmentsDescription"));
                Assert.Equal(new[] { "Lead created" }, Screen.Texts("txtBody"));
            }
            finally
            {
                Device.SetNetwork(true);
            }
            Assert.Empty(Device.Alerts);
        }

        [Fact]
        public async Task CreatingALeadShowsWhatIsMissingThenStoresItWithItsPickersAndListsIt()
        {
            OpenLeads();
            Device.Tap("fabLead");
            Assert.IsType<CreateLeadActivity>(Device.TopActivity);
            // Each save is followed by tapping positive to close the validation dialog. The three
            // dialogs are checked together below. First: nothing filled in, so the
            // compulsory-field message lists both the opportunity and the customer name.
            Device.Menu("MenuSave");
            Device.Button("positive");
            Device.Type("edtLead", "Lobby sofas for Hotel Nova");
            // Second: only the lead name filled in, so the customer name alone is reported.
            Device.Menu("MenuSave");
            Device.Button("positive");
            Device.Type("edtCompanyName", "Hotel Nova");
            Device.Type("edtEmail", "iris@");
            // Third: company filled in but the email "iris@" has no domain, so the email is
            // rejected.
            Device.Menu("MenuSave");
            Device.Button("positive");
            Assert.Equal(new[]
            {
                string.Format(LocalizationResources.Global_CompulsoryField, "\n- " + LocalizationResources.Global_Opportunity + "\n- " + LocalizationResources.Global_CustomerName),
                LocalizationResources.CustomerNameEmpty,
                LocalizationResources.InvalidEmail,
            }, Device.Alerts);
            // None of the three refused saves reached the server.
            Assert.Empty(await Find("crm.lead", new JArray { new JArray("name", "=", "Lobby sofas for Hotel Nova") }, "id"));
            // The alerts are cleared here so that the final Assert.Empty covers only what happens
            // after the three dialogs.
            Device.Alerts.Clear();
            Device.Type("edtContactName", "Iris Vale");
            Device.Type("edtEmail", "iris@nova.example");
            Device.Tap("rltSalesChannelLayout");
            Device.Tap("lstProject", ItemIndex("lstProject", "Website"));
            Device.Tap("rltTitleLayout");
            Device.Tap("LstPopuList", ItemIndex("LstPopuList", "Madam"));
            Assert.Equal(new[] { "Madam" }, Screen.Texts("txtTitleValue"));
            // Picking a title writes into txtTitleValue. The screen header, which also uses a
            // txtTitle id, must still read Create Lead.
            Assert.Equal(new[] { "Create Lead" }, Screen.Texts("txtTitle"));
            Device.Tap("rltSalesPersonLayout");
            Device.Tap("lstData", ItemIndex("lstData", "Marc Demo"));
            Assert.Equal(new[] { "Marc Demo" }, Screen.Texts("txtSalesPerson"));
            Device.Tap("rtlAddressLayout");
            Device.Type("edtStreet1", "5 Lake View");
            Device.Type("edtCity", "Pune");
            Device.Tap("rltCountryLayout");
            // Country and state share one picker list id. The state is picked after the country,
            // so the state list is offered after India.
            Device.Tap("lstShippingPolicy", ItemIndex("lstShippingPolicy", "India"));
            Device.Tap("rltStateLayout");
            Device.Tap("lstShippingPolicy", ItemIndex("lstShippingPolicy", "Maharashtra"));
            // Closing the address sheet with toolDone joins street, city, state and country into
            // the single address line checked next.
            Device.Menu("toolDone");
            Assert.Equal(new[] { "5 Lake View, Pune, Maharashtra, India" }, Screen.Texts("txtAddress"));
            Device.Tap("layoutTag");
            Assert.IsType<LeadTagListActivity>(Device.TopActivity);
            // In the tag list, chips have no id, so ChipIndex gives the "-" position for the
            // Software chip.
            Device.Tap("-", ChipIndex("Software"));
            Device.Tap("imgSave");
            Assert.Equal(0, ChipIndex("Software"));
            // Tapping the third star on the create form sets the priority stored as "3" below.
            Device.Tap("imgStar3");
            Assert.Equal(new[] { "Website" }, Screen.Texts("txtSalesChannel"));
            Device.Menu("MenuSave");

            Assert.IsType<LeadsActivity>(Device.TopActivity);
            Assert.Contains("Lobby sofas for Hotel Nova", Screen.Texts("txtLeadName"));
            // Read back by name because the new lead's id is not known. [0] assumes the earlier
            // check found no lead of this name before the save.
            var stored = (JObject)(await Find("crm.lead", new JArray { new JArray("name", "=", "Lobby sofas for Hotel Nova") },
                "type", "partner_name", "contact_name", "email_from", "title", "user_id", "team_id", "street", "city", "country_id", "state_id", "tag_ids", "priority"))[0];
            Assert.Equal("lead", (string)stored["type"]);
            Assert.Equal("Hotel Nova", (string)stored["partner_name"]);
            Assert.Equal("Iris Vale", (string)stored["contact_name"]);
            Assert.Equal("iris@nova.example", (string)stored["email_from"]);
            Assert.Equal("Madam", (string)stored["title"][1]);
            Assert.Equal("Marc Demo", (string)stored["user_id"][1]);
            Assert.Equal("Website", (string)stored["team_id"][1]);
            Assert.Equal("5 Lake View", (string)stored["street"]);
            Assert.Equal("India", (string)stored["country_id"][1]);
            Assert.Equal("Maharashtra", (string)stored["state_id"][1]);
            // tag_ids holds plain ids. The Software tag picked above is the seed's tag 2.
            Assert.Equal(new[] { 2 }, stored["tag_ids"].Select(t => (int)t));
            Assert.Equal("3", (string)stored["priority"]);
            Assert.Empty(Device.Alerts);
        }

        [Fact]
        public async Task EditingALeadWritesTheChangesAndDeletingOneAsksFirstThenRemovesIt()
        {
            OpenLead("Shelving for the archive");
            Device.Menu("action_edit");
            Assert.IsType<CreateLeadActivity>(Device.TopActivity);
            // The form opens filled with the lead's stored values, and its header switches to Edit
            // Lead.
            Assert.Equal(new[] { "Olga Berg" }, Screen.Texts("edtContactName"));
            Assert.Equal(new[] { "Edit Lead" }, Screen.Texts("txtTitle"));

            Device.Type("edtLead", "Shelving for the city archive");
            Device.Type("edtPhone", "+91 20 5555 0908");
            Device.Menu("MenuSave");

            Assert.IsType<LeadDetailsActivity>(Device.TopActivity);
            Assert.Equal(new[] { "Shelving for the city archive" }, Screen.Texts("txtLeadName"));
            Assert.Equal(new[] { "+91 20 5555 0908" }, Screen.Texts("txtPhoneValue"));
            // Lead 908 is the lead opened above. Fields the form did not change, the company and
            // the tag, must keep their seeded values after the write.
            var stored = await Lead(908, "name", "phone", "partner_name", "tag_ids");
            Assert.Equal("Shelving for the city archive", (string)stored["name"]);
            Assert.Equal("+91 20 5555 0908", (string)stored["phone"]);
            Assert.Equal("City Archive", (string)stored["partner_name"]);
            Assert.Equal(new[] { 1 }, stored["tag_ids"].Select(t => (int)t));
            Assert.Empty(Device.Alerts);

            Device.Back();
            // Back is the details screen's way to the list. The search text is replaced, and the
            // first match, lead 909, is opened for editing.
            Device.Type("searchText", "Duplicate: shelving");
            Device.Tap("RecyclerLead", 0);
            Device.Menu("action_edit");

            Device.Tap("btnDeleteLead");
            Assert.IsType<CreateLeadActivity>(Device.TopActivity);
            // After the delete button the form is still open and the lead still exists, so the
            // delete waits for the confirmation.
            Assert.Single(await Find("crm.lead", new JArray { new JArray("id", "=", 909) }, "id"));
            Device.Button("positive");

            Assert.IsType<LeadsActivity>(Device.TopActivity);
            Assert.DoesNotContain("Duplicate: shelving", Screen.Texts("txtLeadName"));
            Assert.Empty(await Find("crm.lead", new JArray { new JArray("id", "=", 909) }, "id"));
            // The confirmation dialog's text is the only alert recorded.
            Assert.Equal(new[] { LocalizationResources.DeleteLeadAlert }, Device.Alerts);
        }

        [Fact]
        public async Task TappingAStarSetsTheLeadsPriorityButOfflineChangesNothingAndTheListKeepsItsLeads()
        {
            OpenLead("Canteen tables");

            Device.Tap("imgStar3");
            Assert.Contains("imgStar3: ImageView image=ic_star_filled", Device.Screen());
            // Each star tap writes the priority at once. It is checked on the server right after
            // the tap, with no save step.
            Assert.Equal("3", (string)(await Lead(913, "priority"))["priority"]);
            Device.Tap("imgStar1");

            Assert.Contains("imgStar1: ImageView image=ic_star_filled", Device.Screen());
            // Tapping star 1 after star 3 lowers the priority and empties the higher stars.
            Assert.Contains("imgStar2: ImageView image=ic_star_outlined", Device.Screen());
            Assert.Equal("1", (string)(await Lead(913, "priority"))["priority"]);
            try
            {
                Device.SetNetwork(false);
                // Offline, the tap is not written: the server keeps "1" and no alert appears.
                Device.Tap("imgStar2");
                Assert.Equal("1", (string)(await Lead(913, "priority"))["priority"]);
                Device.Back();
                // Tapping the swipe layout triggers a pull-to-refresh while offline. The list
                // still shows the one lead that the earlier search left.
                Device.Tap("swipeRefreshLayout");

                Assert.Equal(new[] { "Canteen tables" }, Screen.Texts("txtLeadName"));
                // The list row shows the second star with its own blank image, and the refreshing
                // marker must be gone, so the failed refresh is not left spinning.
                Assert.Contains("imgStar2: ImageView image=star_blank", Device.Screen());
                Assert.DoesNotContain("(refreshing)", Device.Screen());
            }
            finally
            {
                Device.SetNetwork(true);
            }
            Assert.Empty(Device.Alerts);
        }

        [Fact]
        public async Task TheTagPickerCreatesTagsAndShowsTheServersRefusalOfADuplicate()
        {
            // A random suffix makes the tag name new on every run, so tags left on the shared
            // server by earlier runs don't trigger the duplicate refusal.
            var name = "Lounge " + Guid.NewGuid().ToString("N").Substring(0, 6);
            OpenLeads();
            Device.Tap("fabLead");
            Device.Tap("layoutTag");

            Device.Type("searchText", name);
            Device.Tap("imgSearchAdd");
            Assert.True(ChipIndex(name) >= 0);
            // Pressing add again for the same name must not store a second tag. The lookup below
            // expects exactly one record of this name.
            Device.Tap("imgSearchAdd");
            Device.Tap("txtAdd");
            // The add form opens with an empty name field before a name is typed into it.
            Assert.Contains("edtName: TextInputEditText \"\"", Device.Screen());
            Device.Type("edtName", name + " bar");
            Device.Tap("txtAdd");
            Assert.True(ChipIndex(name + " bar") >= 0);
            Device.Type("searchText", "Software");
            // Software already exists on the server. Its refusal is shown as a dialog, confirmed
            // with positive, and recorded as the only alert.
            Device.Tap("imgSearchAdd");
            Device.Button("positive");
            Device.Tap("imgCloseSearch");
            // Tapping the chip picks the first new tag. After the save, it is the first unnamed
            // view on the create form.
            Device.Tap("-", ChipIndex(name));
            Device.Tap("imgSave");

            Assert.IsType<CreateLeadActivity>(Device.TopActivity);
            Assert.Equal(0, ChipIndex(name));

            // Reopened with that tag, a tag picked before a search stays picked.
            Device.Tap("layoutTag");
            Device.Tap("-", ChipIndex(name + " bar"));
            // A search for "bar" is typed and then closed. The tag picked before the search must
            // survive it.
            Device.Type("searchText", "bar");
            Device.Tap("imgCloseSearch");
            Device.Tap("imgSave");
            Assert.True(ChipIndex(name) >= 0);
            Assert.True(ChipIndex(name + " bar") >= 0);
            // Each name exists exactly once on the server, so neither the second add nor the
            // refused Software created a duplicate.
            Assert.Single(await Find("crm.lead.tag", new JArray { new JArray("name", "=", name) }, "id"));
            Assert.Single(await Find("crm.lead.tag", new JArray { new JArray("name", "=", name + " bar") }, "id"));
            Assert.Single(await Find("crm.lead.tag", new JArray { new JArray("name", "=", "Software") }, "id"));
            Assert.Equal(new[] { "Tag name already exists !" }, Device.Alerts);
        }

        [Fact]
        public async Task ConvertingALeadCreatesLinksOrLeavesOutTheCustomer()
        {
            OpenLead("Meeting room tables");
            Device.Tap("ConvertToOpertunity");
            Assert.IsType<Droid.Activity.ConvertToOpertunityActivity>(Device.TopActivity);
            // For a lead with no linked customer, the convert screen preselects creating one and
            // fills in the salesperson and the sales channel.
            Assert.Contains("createCustomer: RadioButton \"Create a new customer\" [x]", Device.Screen());
            Assert.Equal(new[] { "Administrator" }, Screen.Texts("txtSalesPerson"));
            Assert.Equal(new[] { "Direct Sales" }, Screen.Texts("txtSalesChannel"));
            Device.Tap("btnCreateOpertunity");
            Assert.IsType<LeadOpportunityActivity>(Device.TopActivity);

            // Relaunching the dashboard resets the screen stack, so OpenLead can start again from
            // the CRM tile.
            app.Launch<DashboardActivity>();
            OpenLead("Cafeteria benches");
            Device.Tap("ConvertToOpertunity");
            // For a lead whose customer already exists, linking is preselected and that customer
            // is shown.
            Assert.Contains("linkCustomer: RadioButton \"Link to an existing customer\" [x]", Device.Screen());
            Assert.Equal(new[] { "Deco Addict" }, Screen.Texts("txtCustomer"));
            Device.Tap("btnCreateOpertunity");

            app.Launch<DashboardActivity>();
            OpenLead("Lockers for the gym");
            Device.Tap("ConvertToOpertunity");
            // The third lead is converted with the customer left out.
            Device.Tap("donotLinkCustomer");
            Device.Tap("btnCreateOpertunity");
            Assert.IsType<LeadOpportunityActivity>(Device.TopActivity);

            var created = await Lead(905, "type", "partner_id", "user_id", "team_id");
            Assert.Equal("opportunity", (string)created["type"]);
            // The converted lead's partner is a new contact carrying the lead's contact name and
            // email, with the lead's company as its parent.
            var contact = (JObject)(await app.CallKwAsync("res.partner", "read", new JArray((int)created["partner_id"][0]), new JArray("name", "email", "parent_id")))[0];
            Assert.Equal("Ana Costa", (string)contact["name"]);
            Assert.Equal("ana@tablemakers.example", (string)contact["email"]);
            Assert.Equal("Table Makers", (string)contact["parent_id"][1]);
            Assert.Equal("Administrator", (string)created["user_id"][1]);
            Assert.Equal("Direct Sales", (string)created["team_id"][1]);
            var linked = await Lead(906, "type", "partner_id");
            Assert.Equal("opportunity", (string)linked["type"]);
            // The linked lead points at partner 6, the customer shown on the convert screen.
            Assert.Equal(6, (int)linked["partner_id"][0]);
            var unlinked = await Lead(907, "type", "partner_id");
            Assert.Equal("opportunity", (string)unlinked["type"]);
            // An empty many2one reads back as false, so a JSON boolean means the opportunity has
            // no customer.
            Assert.Equal(JTokenType.Boolean, unlinked["partner_id"].Type);
            Assert.Empty(Device.Alerts);
        }

        [Fact]
        public void ConvertingIsRefusedWithoutCompanyNameAfterTheClosingDateOrWithoutTheCustomerToLink()
        {
            OpenLead("Visitor from the trade fair");
            Device.Tap("ConvertToOpertunity");
            // This lead has no company name, so converting is refused at once with a dialog.
            Device.Button("positive");
            Device.Back();
            Device.Type("searchText", "Reception sofa");
            Device.Tap("RecyclerLead", 0);
            Device.Tap("ConvertToOpertunity");
            // The closing date of this lead has passed. The dialog is confirmed, and the screen
            // stays on the lead's details.
            Device.Button("positive");
            Assert.IsType<LeadDetailsActivity>(Device.TopActivity);
            Device.Back();
            Device.Type("searchText", "Standing desks for HR");
            Device.Tap("RecyclerLead", 0);
            Device.Tap("ConvertToOpertunity");
            Device.Tap("linkCustomer");
            // Linking is chosen with no customer picked, so the create button shows a dialog and
            // the convert screen stays open.
            Device.Tap("btnCreateOpertunity");
            Device.Button("positive");

            Assert.IsType<Droid.Activity.ConvertToOpertunityActivity>(Device.TopActivity);
            // The three refusals are recorded in the order they were triggered.
            Assert.Equal(new[] { LocalizationResources.PleaseEditCompanyName, LocalizationResources.ConvertToopportunitiesCloseDate, LocalizationResources.SelectCustomer }, Device.Alerts);
        }

        [Fact]
        public async Task SchedulingAnActivityOnALeadStoresItAndListsIt()
        {
            OpenLead("Standing desks for HR");
            Device.Tap("fabLeadMore");
            Device.Tap("recyclerBottomSheet", ItemIndex("recyclerBottomSheet", "Call"));
            Assert.IsType<ScheduleActivity>(Device.TopActivity);
            var tomorrow = DateTime.Now.Date.AddDays(1);
            // The due date defaults to tomorrow. It is shown as, for example, "05 Mar 2024" and
            // stored below as "2024-03-05".
            Assert.Equal(new[] { tomorrow.ToString("dd MMM yyyy") }, Screen.Texts("txtDueDate"));

            // Scheduling with an empty summary raises the SummaryEmpty dialog, which is confirmed
            // before the summary is typed.
            Device.Tap("btnSchedule");
            Device.Button("positive");
            Device.Type("edtSummary", "Call Eva about the desk sizes");
            Device.Tap("rltAssignLayout");
            Device.Tap("lstData", ItemIndex("lstData", "Marc Demo"));
            Device.Menu("menu_item_toolbar_action");

            Assert.IsType<LeadDetailsActivity>(Device.TopActivity);
            Assert.Equal(new[] { "Due in 1 days: Call Eva about the desk sizes for Marc Demo" }, Screen.Texts("txtTime"));
            // Activities are found by the lead's id together with its model, so an activity of
            // another model with the same res_id is not matched.
            var stored = (JObject)(await Find("mail.activity", new JArray { new JArray("res_id", "=", 914), new JArray("res_model", "=", "crm.lead") },
                "summary", "activity_type_id", "date_deadline", "user_id"))[0];
            Assert.Equal("Call Eva about the desk sizes", (string)stored["summary"]);
            Assert.Equal("Call", (string)stored["activity_type_id"][1]);
            Assert.Equal(tomorrow.ToString("yyyy-MM-dd"), (string)stored["date_deadline"]);
            Assert.Equal("Marc Demo", (string)stored["user_id"][1]);
            Assert.Equal(new[] { LocalizationResources.SummaryEmpty }, Device.Alerts);
        }

        [Fact]
        public async Task ScheduledActivitiesAreMarkedDoneWithFeedbackCancelledAndEdited()
        {
            OpenLead("Boardroom chairs");
            // The seeded lead 910 starts with three activities.
            Assert.Equal(3, Screen.Texts("txtTime").Length);

            Device.Tap("rltMarkDone", 0);
            // Submit stays disabled until feedback is typed.
            Assert.Contains("bt_submit: AppCompatButton \"Submit\" (disabled)", Device.Screen());
            Device.Type("et_post", "Measured: 6 by 4 m");
            Device.Tap("bt_submit");
            Assert.Equal(2, Screen.Texts("txtTime").Length);
            Device.Tap("rltCancel", 0);
            // Answering no to the cancel dialog keeps the activity, so two remain.
            Device.Button("negative");
            Assert.Equal(2, Screen.Texts("txtTime").Length);
            Device.Tap("rltCancel", 0);
            // Answering yes removes the first activity, leaving one.
            Device.Button("positive");
            Device.Tap("rltEdit", 0);
            Assert.Equal(new[] { "Send fabric samples" }, Screen.Texts("edtSummary"));
            Device.Type("edtSummary", "Send fabric and colour samples");
            Device.Tap("btnSchedule");

            Assert.IsType<LeadDetailsActivity>(Device.TopActivity);
            Assert.Single(Screen.Texts("txtTime"));
            Assert.EndsWith("Send fabric and colour samples for Administrator", Screen.Texts("txtTime")[0]);
            var left = await Find("mail.activity", new JArray { new JArray("res_id", "=", 910), new JArray("res_model", "=", "crm.lead") }, "summary", "date_deadline");
            Assert.Equal(new[] { "Send fabric and colour samples" }, left.Select(a => (string)a["summary"]));
            // Editing only the summary keeps the seeded deadline.
            Assert.Equal("2099-04-03", (string)left[0]["date_deadline"]);
            // The feedback given when marking an activity done is stored as a message on the lead.
            // ilike matches it inside the message body.
            Assert.Single(await Find("mail.message", new JArray { new JArray("res_id", "=", 910), new JArray("body", "ilike", "Measured: 6 by 4 m") }, "id"));
            // Both cancel attempts showed the same question, whether answered no or yes.
            Assert.Equal(new[] { "Do you want to cancel this activity?", "Do you want to cancel this activity?" }, Device.Alerts);
        }

        [Fact]
        public async Task PostingAMessageWithAnAttachmentAddsItToTheHistory()
        {
            var file = Path.Combine(Path.GetTempPath(), $"clinic-quote-{Guid.NewGuid():N}.pdf");
            // The file holds a PDF header line. It gets a unique temporary name, so its name can
            // be checked on the server.
            File.WriteAllText(file, "%PDF-1.4\n% quotation for the clinic\n");
            OpenLead("Reception desk for the clinic");
            Device.Tap("txtWriteComment");
            Assert.IsType<SendMessageActivity>(Device.TopActivity);
            // Send stays disabled until there is text to send.
            Assert.Contains("img_ok: ImageView image=ic_done (disabled)", Device.Screen());

            Device.Type("edt_write", "Quotation attached.");
            Device.Tap("rlt_attachment");
            Device.Pick(file);
            // A picked photo that is no image stops the send; sent again without it, the file goes once.
            var torn = Path.ChangeExtension(file, ".jpg");
            File.WriteAllText(torn, "%PDF-1.4\n");
            Device.Tap("rlt_addphoto");
            Device.Tap("txt_gallery");
            Device.Pick(torn);
            Device.Tap("img_ok");
            // The photo is the second picked item, so cancelling position 1 drops it and keeps the
            // PDF.
            Device.Tap("imgCancel", 1);
            Device.Tap("img_ok");

            Assert.IsType<LeadDetailsActivity>(Device.TopActivity);
            Device.Tap("rltHistoryLine");
            Assert.Equal("Quotation attached.", Screen.Texts("txtAttachmentsDescription")[0]);
            // The attachment's file name appears in the history as a title.
            Assert.Contains(Path.GetFileName(file), Screen.Texts("txtTitle"));
            var message = (JObject)(await Find("mail.message", new JArray { new JArray("res_id", "=", 911), new JArray("body", "ilike", "Quotation attached.") }, "attachment_ids"))[0];
            // Single makes sure the failed first send did not leave a second copy. The attachment
            // is tied to lead 911.
            var attachment = (JObject)(await app.CallKwAsync("ir.attachment", "read", message["attachment_ids"], new JArray("name", "res_model", "res_id"))).Single();
            Assert.Equal(Path.GetFileName(file), (string)attachment["name"]);
            Assert.Equal(911, (int)attachment["res_id"]);
            Assert.Empty(Device.Alerts);
            // Both temporary files are removed once the checks are done.
            File.Delete(file);
            File.Delete(torn);
        }

        [Fact]
        public async Task FollowersAreAddedFromTheSearchOrAsANewContactAndRemoved()
        {
            OpenLead("Waiting room chairs");
            Device.Tap("rltFollow");
            // Typed and cleared before the search answers: the late reply must not replace the followers.
            var shown = Screen.Texts("txtFollowerName");
            // The search box is set and cleared in one step on the device, with no wait in
            // between. A reply for "Deco" can then only arrive after the box is empty.
            Device.Do(() => { var box = ((Android.Support.V4.App.FragmentActivity)Device.TopActivity).SupportFragmentManager.FindFragmentByTag("dialog").View.FindViewById<Android.Widget.EditText>(Resource.Id.edtSearch); box.Text = "Deco"; box.Text = ""; });
            Assert.Equal(shown, Screen.Texts("txtFollowerName"));

            Device.Type("edtSearch", "Deco");
            // The picked search result joins the followers shown on the sheet.
            Device.Tap("lstLeadFollowers", ItemIndex("lstLeadFollowers", "Deco Addict"));
            Assert.Contains("Deco Addict", Screen.Texts("txtFollowerName"));
            Device.Tap("rltAdd");
            Device.Type("edtName", "Nina Holt");
            Device.Type("edtEmail", "nina@");
            Device.Tap("txtDone");
            // "nina@" is refused with the InvalidEmail dialog, which is confirmed before the email
            // is corrected.
            Device.Button("positive");
            Device.Type("edtEmail", "nina@holt.example");
            Device.Tap("txtDone");
            Assert.Contains("Nina Holt", Screen.Texts("txtFollowerName"));
            Assert.Contains("nina@holt.example", Screen.Texts("txtFollowerEmail"));
            // Adding a follower as a new contact creates the partner on the server at once, before
            // the sheet is saved.
            Assert.Equal("nina@holt.example", (string)(await Find("res.partner", new JArray { new JArray("name", "=", "Nina Holt") }, "email")).Single()["email"]);
            // Each follower row has its own cancel image, so the row's index in lstLeadFollowers
            // is also the imgCancel position.
            Device.Tap("imgCancel", ItemIndex("lstLeadFollowers", "Deco Addict"));
            Assert.DoesNotContain("Deco Addict", Screen.Texts("txtFollowerName"));
            Device.Tap("txtSave");

            Assert.Equal(new[] { "1" }, Screen.Texts("txtFollowCount"));
            var followers = await Find("mail.followers", new JArray { new JArray("res_model", "=", "crm.lead"), new JArray("res_id", "=", 912) }, "partner_id");
            // After the save, the lead's followers on the server are the user and the new contact.
            // Deco Addict, removed before the save, is not among them.
            Assert.Equal(new[] { "Administrator", "Nina Holt" }, followers.Select(f => (string)f["partner_id"][1]).OrderBy(n => n));
            Assert.Equal(new[] { LocalizationResources.InvalidEmail }, Device.Alerts);

            // The sheet never offers follow (hidden entry); started as its code starts it, it unfollows the user's partner.
            Device.Do(() => ((LeadDetailsActivity)Device.TopActivity).FollowerLead());
            followers = await Find("mail.followers", new JArray { new JArray("res_model", "=", "crm.lead"), new JArray("res_id", "=", 912) }, "partner_id");
            Assert.Equal(new[] { "Nina Holt" }, followers.Select(f => (string)f["partner_id"][1]));
        }
    }
}
