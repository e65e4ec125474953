/*
 * Runs the contact screens against the server. The constructor signs in and opens the dashboard's
 * Contacts tile before every test. Helpers find list rows by their shown text and read partners
 * back with search_read. Each test taps and types, then compares the screen and the alerts with
 * what the server stored. Records a test creates carry a random suffix from Unique, so runs
 * sharing the one fixture and server never meet each other's records. The seeded partners 800 to
 * 802 are the ones the tests open and filter on.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AndroidStandIn;
using GarteVel.Droid;
using GarteVel.Droid.Activity;
using GarteVel.Droid.Activity.Contacts;
using GarteVel.Droid.Activity.CRM;
using GarteVel.Droid.Activity.Invoice;
using GarteVel.Droid.Activity.Meeting;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GarteVel.Tests
{
    /// <summary>
    /// What a user does with contacts from the dashboard's Contacts tile, against the server
    /// replacement. The seed's contacts 800-802 (Orbit Fixtures with its opportunity, quotation,
    /// invoice and meeting, its person Nina Patel, the vendor Pine Supplies) are these tests' own.
    /// </summary>
    [Collection("App")]
    public class ContactsTests
    {
        /// <summary>
        /// Shared with the other classes of the collection. The sign-in state and server records
        /// outlive a single test.
        /// </summary>
        readonly AppFixture app;

        /// <summary>
        /// xUnit builds a new instance for every test, so every test starts signed in on the
        /// contact list.
        /// </summary>
        public ContactsTests(AppFixture app)
        {
            this.app = app;
            app.Launch<LoginActivity>();
            app.SignIn();
            // The tile is found by its label's position among the dashboard texts, not by a fixed
            // index.
            Device.Tap("recyclerViewDashboard", Array.IndexOf(Screen.Texts("txtDashboard"), "Contacts"));
            Assert.IsType<ContactActivity>(Device.TopActivity);
        }

        /// <summary>
        /// Appends the first six hex digits of a dashless GUID. For example "Item" becomes
        /// something like "Item 3fa91c", which keeps repeated runs from matching older records by
        /// exact name.
        /// </summary>
        static string Unique(string name) => $"{name} {Guid.NewGuid().ToString("N").Substring(0, 6)}";

        /// <summary>Taps the item of a list whose view <paramref name="textId"/> shows the text.</summary>
        static void TapItem(string listId, string textId, string text)
        {
            // Texts lists only visible rows, top to bottom, so the index is the row's position on
            // screen. The assert names the missing text instead of failing on a tap at index -1.
            var index = Array.IndexOf(Screen.Texts(textId), text);
            Assert.True(index >= 0, $"'{text}' is not in {listId}");
            Device.Tap(listId, index);
        }

        static void OpenContact(string name)
        {
            // Searching first narrows the list, so the wanted row is visible to TapItem.
            Device.Type("searchText", name);
            TapItem("rltLstRecyContact", "txtContactName", name);
            Assert.IsType<ContactDetailActivity>(Device.TopActivity);
        }

        /// <summary>
        /// Exact-name match. The result is null when no partner has the name, and SingleOrDefault
        /// throws if two do, which the Unique suffixes avoid.
        /// </summary>
        async Task<JObject> Partner(string name, params string[] fields) =>
            (JObject)(await app.CallKwAsync("res.partner", "search_read", new JArray { new JArray("name", "=", name) }, new JArray(fields))).SingleOrDefault();

        /// <summary>
        /// Sorted so it can be compared with the sorted names read off the screen.
        /// </summary>
        async Task<string[]> PartnerNames(JArray domain) =>
            (await app.CallKwAsync("res.partner", "search_read", domain, new JArray("name"))).Select(p => (string)p["name"]).OrderBy(n => n).ToArray();

        /// <summary>
        /// Clearing first means earlier filters never carry over. The listed ones are then ticked
        /// by their shown names and applied, returning to the list.
        /// </summary>
        static void ApplyFilters(params string[] filters)
        {
            Device.Tap("imgFilter");
            Device.Tap("txt_clear");
            foreach (var filter in filters) TapItem("recyclerView", "txt_filter_name", filter);
            Device.Tap("btn_apply");
            Assert.IsType<ContactActivity>(Device.TopActivity);
        }

        [Fact]
        public async Task TheListIsSortedAndSearchedByNameAndTheFiltersAskTheServer()
        {
            // Both seeded contacts are present, and the list must already be in the order OrderBy
            // gives the same names.
            var names = Screen.Texts("txtContactName");
            Assert.Contains("Orbit Fixtures", names);
            Assert.Contains("Pine Supplies", names);
            Assert.Equal(names.OrderBy(n => n).ToArray(), names);

            // A lowercase search still finds the contact, so the search ignores case.
            Device.Type("searchText", "orbit");
            Assert.Equal(new[] { "Orbit Fixtures" }, Screen.Texts("txtContactName"));
            // The row's counters for opportunities, meetings and sale orders each show the seeded
            // single record.
            Assert.Equal(new[] { "1" }, Screen.Texts("txtContactOpportunity"));
            Assert.Equal(new[] { "1" }, Screen.Texts("txtContactMeeting"));
            Assert.Equal(new[] { "1" }, Screen.Texts("txtContactSaleOrder"));
            // Closing the search matters: the filter results below would otherwise be narrowed by
            // it too.
            Device.Tap("imgCloseSearch");

            ApplyFilters("Vendors");
            var vendors = Screen.Texts("txtContactName").OrderBy(n => n).ToArray();
            Assert.Contains("Pine Supplies", vendors);
            // The Vendors filter must show exactly the server's suppliers that have no parent
            // company.
            Assert.Equal(await PartnerNames(new JArray { new JArray("supplier", "=", true), new JArray("parent_id", "=", false) }), vendors);

            // Two ticked filters combine, so the list must match companies owned by the signed-in
            // user; the seeded vendor is not among them.
            ApplyFilters("Companies", "My Partners");
            var mine = Screen.Texts("txtContactName").OrderBy(n => n).ToArray();
            Assert.Contains("Orbit Fixtures", mine);
            Assert.DoesNotContain("Pine Supplies", mine);
            Assert.Equal(await PartnerNames(new JArray { new JArray("is_company", "=", true), new JArray("user_id", "=", Settings.UserId) }), mine);
            Assert.Empty(Device.Alerts);
        }

        [Fact]
        public void TheDetailsRowsStartThePhonesAppsAndItsCardsOpenItsOwnRecords()
        {
            // Opens the seeded company by search and checks the header, the composed address and
            // the four count cards.
            OpenContact("Orbit Fixtures");
            Assert.Equal(new[] { "Orbit Fixtures" }, Screen.Texts("txtContactDetailContactName"));
            Assert.Equal(new[] { "8 Marine Drive, Mumbai, Maharashtra, India" }, Screen.Texts("txtLocationContactDetail"));
            Assert.Equal(new[] { "1", "1", "1", "1180 ₹" }, Screen.Texts("txtInfoCount"));

            // Each row starts an intent that Device.Screen() lists with its action and data, so
            // the assertions check the dial number, mail address and web link passed on.
            Device.Tap("lnr_phone");
            Assert.Contains("act=android.intent.action.DIAL dat=tel:+91 22 4000 8000", Device.Screen());
            Device.Tap("lnr_mail");
            Assert.Contains("act=android.intent.action.SENDTO dat=mailto:sales@orbit.example", Device.Screen());
            Device.Tap("lnr_website");
            Assert.Contains("act=android.intent.action.VIEW dat=http://orbit.example", Device.Screen());

            // Each card opens a list limited to this contact's own records; Back returns to the
            // details.
            TapItem("recycleInfoItem", "txtInfo", "Opportunities");
            Assert.IsType<LeadOpportunityActivity>(Device.TopActivity);
            Assert.Equal(new[] { "Orbit showroom fit-out" }, Screen.Texts("txtLeadName"));
            Device.Back();
            TapItem("recycleInfoItem", "txtInfo", "Meetings");
            Assert.IsType<MeetingActivity>(Device.TopActivity);
            Assert.Equal(new[] { "Orbit kickoff call" }, Screen.Texts("txtName"));
            Device.Back();
            // Sales opens an intermediate menu first, hence the extra tap here and the two Backs
            // afterwards.
            TapItem("recycleInfoItem", "txtInfo", "Sales");
            Assert.IsType<SalesOrderActivity>(Device.TopActivity);
            TapItem("recyclerViewSales", "salesText", "Quotations");
            Assert.IsType<QuotationActivity>(Device.TopActivity);
            Assert.Equal(new[] { "SO800" }, Screen.Texts("txtName"));
            Device.Back();
            Device.Back();
            TapItem("recycleInfoItem", "txtInfo", "Invoices");
            Assert.IsType<InvoicesActivity>(Device.TopActivity);
            Assert.Equal(new[] { "Orbit Fixtures" }, Screen.Texts("txtName"));
            // The invoice list writes the currency before the amount, while the detail card wrote
            // it after.
            Assert.Equal(new[] { "₹ 1180" }, Screen.Texts("txtPrice"));
            Assert.Empty(Device.Alerts);
        }

        [Fact]
        public async Task ACompanyIsCreatedWithItsPickersAndAddressAndAPersonOfItTakesItsAddress()
        {
            var company = Unique("Quill Traders");
            Device.Tap("fab_menu");
            // The third floating menu item opens the company form, as its title confirms.
            Device.Tap("fab_menu_item3");
            Assert.Equal(new[] { "Create Company" }, Screen.Texts("txtTitle"));
            Device.Type("edtCompanyContactName", company);
            Device.Type("edtPhone", "+91 79 4000 1234");
            Device.Type("edtEmail", "info@quill.example");
            Device.Tap("rltSalesPerson");
            // Each picker opens a list whose row is tapped by its shown text.
            TapItem("lstData", "txt_FollowerName", "Marc Demo");
            Device.Tap("rltSalesPricelist");
            TapItem("lstSalePriceList", "txt_customer_vendor", "Public Pricelist");
            Device.Tap("rltCustomerPaymentterms");
            TapItem("lstData", "txt_customer_vendor", "30 Net Days");
            Device.Tap("rltVendorPaymentTerms");
            TapItem("lstData", "txt_customer_vendor", "Immediate Payment");
            Device.Tap("rltFiscalPositionInvoicing");
            TapItem("lstCommon", "txtFiscalPostion", "Export");
            // Ticks vendor, so the saved company is expected to be both customer and supplier.
            Device.Tap("lnrIsaVendor");

            Device.Tap("rtlAddressLayout");
            Assert.IsType<AddAddressActivity>(Device.TopActivity);
            Device.Type("edtStreet1", "5 Ashram Road");
            Device.Type("edtCity", "Ahmedabad");
            Device.Tap("rltCountryLayout");
            // The country is searched and its first match taken before the state list can open.
            Device.Type("edtSearch", "India");
            Device.Tap("lstShippingPolicy", 0);
            Device.Tap("rltStateLayout");
            TapItem("lstShippingPolicy", "txtitem", "Gujarat");
            // Done returns to the form with the address composed as street, city, state, country.
            Device.Menu("toolDone");
            Assert.Equal(new[] { "5 Ashram Road, Ahmedabad, Gujarat, India" }, Screen.Texts("txtAddress"));
            Assert.Equal(new[] { "Marc Demo" }, Screen.Texts("txtSalesPersonValue"));

            Device.Menu("action_save");
            Assert.Equal(new[] { LocalizationResources.ContactCreatedAlert }, Device.Alerts);
            Device.Button("positive");
            Assert.IsType<ContactActivity>(Device.TopActivity);
            Assert.Contains(company, Screen.Texts("txtContactName"));
            // search_read returns many-to-one fields as id and name pairs, so index 1 below is the
            // display name.
            var saved = await Partner(company, "is_company", "customer", "supplier", "phone", "email", "user_id", "property_product_pricelist",
                "property_payment_term_id", "property_supplier_payment_term_id", "property_account_position_id", "street", "city", "state_id", "country_id");
            Assert.True((bool)saved["is_company"] && (bool)saved["customer"] && (bool)saved["supplier"]);
            Assert.Equal("+91 79 4000 1234", (string)saved["phone"]);
            Assert.Equal(new[] { "Marc Demo", "Public Pricelist", "30 Net Days", "Immediate Payment", "Export", "Gujarat", "India" },
                new[] { "user_id", "property_product_pricelist", "property_payment_term_id", "property_supplier_payment_term_id", "property_account_position_id", "state_id", "country_id" }
                    .Select(f => (string)saved[f][1]));
            Assert.Equal("5 Ashram Road", (string)saved["street"]);

            var person = Unique("Asha Rao");
            Device.Tap("fab_menu");
            Device.Tap("fab_menu_item4");
            Assert.Equal(new[] { "Create Contact" }, Screen.Texts("txtTitle"));
            Device.Type("edtContactName", person);
            Device.Type("edtJobPosition", "Buyer");
            Device.Tap("rltCompanyLayout");
            // Picking the new company fills the person's address from it. StartsWith leaves room
            // for anything after the address.
            TapItem("lstData", "txt_FollowerName", company);
            Assert.Equal(new[] { company }, Screen.Texts("txtCompanyValue"));
            Assert.StartsWith("5 Ashram Road, Ahmedabad, Gujarat, India", Screen.Texts("txtAddress").Single());
            Device.Menu("action_save");
            Device.Button("positive");

            var child = await Partner(person, "parent_id", "function", "is_company", "street", "state_id", "user_id");
            Assert.Equal(company, (string)child["parent_id"][1]);
            Assert.Equal("Buyer", (string)child["function"]);
            Assert.False((bool)child["is_company"]);
            Assert.Equal("5 Ashram Road", (string)child["street"]);
            Assert.Equal("Gujarat", (string)child["state_id"][1]);
            // No salesperson was picked for the person, yet the signed-in user is expected to be
            // stored as one.
            Assert.Equal("Administrator", (string)child["user_id"][1]);
        }

        [Fact]
        public async Task AContactIsEditedAndTaggedThenDeletedAfterTheConfirmation()
        {
            var name = Unique("Kiran Shah");
            var tag = Unique("Key account");
            // Created straight on the server; tapping the refresh layout is what brings it into
            // the local list.
            await app.CallKwAsync("res.partner", "create", new JObject { ["name"] = name, ["email"] = "kiran@shah.example", ["user_id"] = Settings.UserId });
            Device.Tap("swipeRefreshLayoutContact");
            OpenContact(name);

            Device.Menu("action_edit");
            Assert.Equal(new[] { "Edit Contact" }, Screen.Texts("txtTitle"));
            Device.Type("edtPhone", "+91 80 2222 3333");
            // This row opens the tag list, not a tax number field.
            Device.Tap("rltGstinLayout");
            Assert.IsType<ContactTagListActivity>(Device.TopActivity);
            Device.Type("searchEmailList", "Prospect");
            // The "-" id with index 0 taps the first row the search left.
            Device.Tap("-", 0);
            Device.Type("searchEmailList", "");
            // Adds a brand-new tag by name, then finds and ticks it like an existing one.
            Device.Tap("imgSearchAdd");
            Device.Type("edtName", tag);
            Device.Tap("txtAdd");
            Device.Type("searchEmailList", tag);
            Device.Tap("-", 0);
            Device.Tap("imgDone");
            Assert.Contains($"Chip \"{tag}\"", Device.Screen());
            Device.Menu("action_save");

            Assert.IsType<ContactDetailActivity>(Device.TopActivity);
            Assert.Equal(new[] { "+91 80 2222 3333" }, Screen.Texts("txtPhoneContactDetail"));
            var saved = await Partner(name, "id", "phone", "category_id");
            Assert.Equal("+91 80 2222 3333", (string)saved["phone"]);
            var tags = (await app.CallKwAsync("res.partner.category", "read", saved["category_id"], new JArray("name"))).Select(t => (string)t["name"]);
            // OrderBy on t == tag puts false first, so the order is the existing tag, then the new
            // one, whatever ids the server gave.
            Assert.Equal(new[] { "Prospect", tag }, tags.OrderBy(t => t == tag));

            // A chip tapped off before a search stays off.
            Device.Menu("action_edit");
            Device.Tap("rltGstinLayout");
            Device.Type("searchEmailList", "Prospect");
            Device.Tap("-", 0);
            Device.Type("searchEmailList", "");
            Device.Tap("imgDone");
            Device.Menu("action_save");
            saved = await Partner(name, "id", "category_id");
            // Only the new tag is left on the server.
            Assert.Equal(new[] { tag }, (await app.CallKwAsync("res.partner.category", "read", saved["category_id"], new JArray("name"))).Select(t => (string)t["name"]));

            Device.Menu("action_edit");
            Device.Tap("btnDeleteContact");
            Assert.Equal(LocalizationResources.DeleteContactAlert, Device.Alerts.Last());
            // The partner is still on the server while the confirmation is open.
            Assert.NotNull(await Partner(name));
            Device.Button("positive");

            Assert.IsType<ContactActivity>(Device.TopActivity);
            // The search left from OpenContact is closed so the whole list is checked.
            Device.Tap("imgCloseSearch");
            Assert.DoesNotContain(name, Screen.Texts("txtContactName"));
            Assert.Null(await Partner(name));
        }

        [Fact]
        public async Task ThePartnerLedgerShowsItsDefaultsAndPrintsTheServersPdfForTheViewer()
        {
            OpenContact("Orbit Fixtures");
            Device.Tap("btngeneratepartnerLedger");
            Assert.IsType<PartnerLedgerActivity>(Device.TopActivity);
            // A customer's ledger starts on posted entries only, receivable accounts, and chips
            // for the partner and four journals.
            Assert.Contains("allPostedEntires: RadioButton \"All posted entries\" [x]", Device.Screen());
            Assert.Equal(new[] { "Receivable Account" }, Screen.Texts("txtPartnersValue"));
            var screen = Device.Screen();
            foreach (var chip in new[] { "Orbit Fixtures", "Customer Invoices", "Vendor Bills", "Cash", "Bank" })
                Assert.Contains($"Chip \"{chip}\"", screen);

            // Switches to all entries and ticks reconciled. The date row opens a picker, and its
            // positive button accepts today's date.
            Device.Tap("allEntries");
            Device.Tap("lnrReconciled");
            Device.Tap("rltStartDateLayout");
            Device.Button("positive");
            Assert.Contains("allPostedEntires: RadioButton \"All posted entries\" [ ]", Device.Screen());
            Device.Menu("itmPrint");

            screen = Device.Screen();
            Assert.Contains("notification: Download completed", screen);
            // The report record with the highest id is the one this print just created.
            var ledger = (await app.CallKwAsync("account.report.partner.ledger", "search_read", new JArray(), new JArray("partner_ids", "target_move", "reconciled", "journal_ids", "date_from")))
                .OrderBy(l => (int)l["id"]).Last();
            Assert.Equal(new[] { 800 }, ledger["partner_ids"].Select(p => (int)p));
            Assert.Equal("all", (string)ledger["target_move"]);
            Assert.True((bool)ledger["reconciled"]);
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), (string)ledger["date_from"]);
            // Every journal on the server is expected in the report, not only the four shown as
            // chips.
            Assert.Equal((int)await app.CallKwAsync("account.journal", "search_count", new JArray()), ledger["journal_ids"].Count());
            // The name pattern is PartnerLedger-contact name-report id.pdf; for report id 5 it
            // ends in "-5.pdf".
            var file = $"PartnerLedger-Orbit Fixtures-{ledger["id"]}.pdf";
            Assert.Contains($"act=android.intent.action.VIEW dat=content://{Device.PackageName}.provider/files/{file} typ=application/pdf", screen);
            // Exactly one such file is expected anywhere under the device's data folder.
            var pdf = File.ReadAllText(Directory.GetFiles(Device.DataPath, file, SearchOption.AllDirectories).Single());
            Assert.StartsWith("%PDF", pdf);
            Assert.Contains("partner_ids: Orbit Fixtures", pdf);

            // A vendor's ledger is made for payables, with the box left unticked.
            Device.Back();
            // The first Back leaves the ledger, the second leaves the details for the list.
            Device.Back();
            OpenContact("Pine Supplies");
            Device.Tap("btngeneratepartnerLedger");
            Assert.Equal(new[] { "Payable Account" }, Screen.Texts("txtPartnersValue"));
            Device.Menu("itmPrint");
            ledger = (await app.CallKwAsync("account.report.partner.ledger", "search_read", new JArray(), new JArray("result_selection", "reconciled"))).OrderBy(l => (int)l["id"]).Last();
            Assert.Equal("supplier", (string)ledger["result_selection"]);
            Assert.False((bool)ledger["reconciled"]);
            // Only one alert was recorded, and it has no message.
            Assert.Equal(new string[] { null }, Device.Alerts); // the date picker, a dialog without a message
        }

        /// <summary>
        /// The positive button closes whichever alert the save raised, a mistake or a success.
        /// </summary>
        static void SaveAndClose()
        {
            Device.Menu("action_save");
            Device.Button("positive");
        }

        [Fact]
        public async Task FormMistakesAndAServerRefusalAreShownAndNothingIsSaved()
        {
            var name = Unique("Mira Sen");
            Device.Tap("fab_menu");
            Device.Tap("fab_menu_item4");
            // An empty form names the missing Name field after a newline and dash in the
            // compulsory-field message.
            SaveAndClose();
            Device.Type("edtContactName", name);
            Device.Type("edtPhone", "call me");
            // Each save corrects the previous mistake and brings in the next, so every save meets
            // exactly one error.
            SaveAndClose();
            Device.Type("edtPhone", "+91 22 1234 5678");
            Device.Type("edtMobile", "98x");
            SaveAndClose();
            // An empty mobile number is accepted; only the malformed one is refused.
            Device.Type("edtMobile", "");
            Device.Type("edtEmail", "mira@");
            SaveAndClose();
            // Exactly four alerts, in save order.
            Assert.Equal(new[]
            {
                string.Format(LocalizationResources.Global_CompulsoryField, "\n- " + LocalizationResources.Global_Name),
                LocalizationResources.InvalidPhone, LocalizationResources.MobileInvalid, LocalizationResources.InvalidEmail,
            }, Device.Alerts);

            Device.Tap("rtlAddressLayout");
            // Opening states before a country gives a toast and shows no state rows.
            Device.Tap("rltStateLayout");
            Assert.Contains("toast: Please select a country first", Device.Screen());
            Assert.DoesNotContain("txtitem", Device.Screen());
            Device.Back();

            try
            {
                // With the network off, saving leaves the create screen open and nothing reaches
                // the server. The finally turns it back on so later tests are not offline.
                Device.SetNetwork(false);
                Device.Type("edtEmail", "mira@sen.example");
                Device.Menu("action_save");
                Assert.IsType<CreateContactActivity>(Device.TopActivity);
            }
            finally
            {
                Device.SetNetwork(true);
            }
            Assert.Null(await Partner(name));
            Device.Back();

            // Cleared so Alerts.Last() below can only be the refusal.
            lock (Device.Alerts) Device.Alerts.Clear();
            OpenContact("Administrator");
            Device.Menu("action_edit");
            Device.Tap("btnDeleteContact");
            Device.Button("positive");
            // The server refuses to delete the signed-in user's own partner. The message is shown,
            // the edit screen stays, and the partner remains.
            Assert.StartsWith("The operation cannot be completed", Device.Alerts.Last());
            Assert.IsType<CreateContactActivity>(Device.TopActivity);
            Assert.NotNull(await Partner("Administrator"));
        }
    }
}
