/*
 * Walks the invoicing screens with three seeded logins and checks both what the screens show and
 * what the server stores. Most tests sign in first, then create their invoice on the server with
 * CreateInvoiceAsync, and only then tap the Invoicing tile, so the list loads with the new invoice
 * in it. Rows are found by their shown amount, which is why each of those tests uses its own unit
 * price. Actions are chosen by name in the invoice's action sheet through TapAction. Alerts()
 * drops the empty entries the date picker adds to Device.Alerts, so alert counts measure real
 * messages only.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AndroidStandIn;
using GarteVel.Droid;
using GarteVel.Droid.Activity;
using GarteVel.Droid.Activity.Invoice;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GarteVel.Tests
{
    /// <summary>
    /// Invoices, bills and payments from the Invoicing tile, a contact's invoices row and the
    /// dashboard's invoice activity card. The admin has the accounting group (journals hub, print
    /// only); the seed's billing user (1200) has not, so the invoice list opens directly and the
    /// invoice actions (validate, payment, credit note, reset, cancel, edit) are offered.
    /// </summary>
    [Collection("App")]
    public class InvoicingTests
    {
        /// <summary>
        /// Login of the seed's billing user. The tests pass its password next to it at each
        /// sign-in.
        /// </summary>
        const string Billing = "billing@sampleco.example";
        readonly AppFixture app;

        /// <summary>
        /// Unlike the employee tests, sign-in is left to each test, because the tests differ in
        /// which user they need and in whether data is created before the list opens.
        /// </summary>
        public InvoicingTests(AppFixture app) => this.app = app;

        #region Helpers

        /// <summary>Signs in and taps the Invoicing tile.</summary>
        void OpenInvoicing(string login = Configuration.DefaultUsername, string password = Configuration.DefaultPassword)
        {
            SignIn(login, password);
            TapInvoicingTile();
        }

        void SignIn(string login, string password)
        {
            // Launch clears the task, so the previous user's screens are gone before the new
            // login.
            app.Launch<LoginActivity>();
            app.SignIn(login, password);
            Assert.IsType<DashboardActivity>(Device.TopActivity);
        }

        /// <summary>
        /// The tile is found by its caption among the dashboard's tiles, as in the employee tests.
        /// </summary>
        static void TapInvoicingTile() => Device.Tap("recyclerViewDashboard", Array.IndexOf(Screen.Texts("txtDashboard"), "Invoicing"));

        /// <summary>The alerts shown (the date picker is a dialog with no message).</summary>
        static string[] Alerts() => Device.Alerts.Where(a => !string.IsNullOrEmpty(a)).ToArray();

        /// <summary>A customer invoice of the given partner with one line (GST 18%), stored on the server; opened (validated) when asked.</summary>
        async Task<int> CreateInvoiceAsync(int partner, double priceUnit, bool open = false)
        {
            // The line is made with the (0, 0, values) command, and its taxes are set by (6,
            // false, [1]) to tax 1, the GST 18% named above. The total is therefore priceUnit ×
            // 1.18, e.g. 131 gives 154.58, the amount the tests then look for in the list.
            var id = (int)await app.CallKwAsync("account.invoice", "create", new JObject
            {
                ["partner_id"] = partner, ["partner_shipping_id"] = partner, ["payment_term_id"] = 1, ["date_invoice"] = "2030-01-15",
                ["invoice_line_ids"] = new JArray(new JArray(0, 0, new JObject { ["name"] = "Large Desk", ["product_id"] = 3, ["quantity"] = 1, ["price_unit"] = priceUnit, ["invoice_line_tax_ids"] = new JArray(new JArray(6, false, new JArray(1))) })),
            });
            // Opening happens on the server as well, so a test can start from an open invoice
            // without going through Validate.
            if (open) await app.CallKwAsync("account.invoice", "action_invoice_open", new JArray(id));
            return id;
        }

        /// <summary>
        /// Reads only the fields the assertions use. read returns a list even for a single id,
        /// hence [0].
        /// </summary>
        async Task<JObject> ReadInvoiceAsync(int id) =>
            (JObject)(await app.CallKwAsync("account.invoice", "read", new JArray(id), new JArray("state", "number", "residual", "amount_total", "partner_id", "invoice_line_ids")))[0];

        /// <summary>Taps the row of the invoice list whose amount reads so.</summary>
        static void TapInvoiceRow(string price)
        {
            // IndexOf returns the first matching row, so amounts must be unique among the listed
            // invoices; each test's own unit price keeps them so.
            var row = Array.IndexOf(Screen.Texts("txtPrice"), price);
            // Fails with the missing amount in its message, instead of tapping row -1.
            Assert.True(row >= 0, $"no invoice of {price}");
            Device.Tap("rippleInvoiceId", row);
        }

        /// <summary>Taps the invoice action of that name in the invoice screen's action sheet.</summary>
        static void TapAction(string name)
        {
            // The action sheet lists its actions as txtName rows; the index of the name is the row
            // to tap in recyclerBottomSheet.
            var row = Array.IndexOf(Screen.Texts("txtName"), name);
            Assert.True(row >= 0, $"no action {name}");
            Device.Tap("recyclerBottomSheet", row);
        }

        #endregion

        [Fact]
        public void TheJournalsHubLeadsToCustomerInvoicesSearchedFilteredAndGrouped()
        {
            // The default user has the accounting group, so the tile opens the journals hub, not a
            // list.
            OpenInvoicing();

            Assert.IsType<InvoicesOptionsActivity>(Device.TopActivity);
            Assert.Equal(new[] { "Sales", "Purchases" }, Screen.Texts("txtInvoiceSectionName"));
            Assert.Equal(new[] { "Customer Invoices", "Export Invoices", "Vendor Bills" }, Screen.Texts("txtInvoiceListName"));

            // Row 0 is the first journal, customer invoices. Its list shows sales invoice numbers
            // but not those of the export journal.
            Device.Tap("lnrInvoiceListRow", 0);
            Assert.IsType<InvoiceListActivity>(Device.TopActivity);
            Assert.Contains("INV/2020/0001", Screen.Texts("textInvoiceNumber"));
            Assert.Contains("INV/2020/0101", Screen.Texts("textInvoiceNumber"));
            Assert.DoesNotContain("EXP/2020/0001", Screen.Texts("textInvoiceNumber"));

            // A search narrows the rows to one partner; Distinct is needed because a partner may
            // have several invoices.
            Device.Type("edtSearchView", "Deco");
            Assert.Equal(new[] { "Deco Addict" }, Screen.Texts("textPartnerTitle").Distinct());
            Device.Tap("imgCloseSearch");
            Assert.Contains("Azure Interior", Screen.Texts("textPartnerTitle"));

            Device.Tap("imgsearch");
            Assert.Equal(new[] { "Clear" }, Screen.Texts("txt_clear"));
            Assert.Equal(new[] { "Apply" }, Screen.Texts("btn_apply"));
            // The Paid filter is picked by its caption; Apply reloads the list with only that
            // state.
            Device.Tap("ripple_distChannel", Array.IndexOf(Screen.Texts("txt_filter_name"), "Paid"));
            Device.Tap("btn_apply");
            Assert.Equal(new[] { "paid" }, Screen.Texts("textState").Distinct());
            Assert.Contains("INV/2020/0101", Screen.Texts("textInvoiceNumber"));

            Device.Tap("imgsearch");
            // Tapping Paid a second time deselects it, so the grouping below starts from the
            // unfiltered list.
            Device.Tap("ripple_distChannel", Array.IndexOf(Screen.Texts("txt_filter_name"), "Paid"));
            Device.Tap("btn_apply");
            Device.Tap("imgfilter");
            // Grouping by Status turns the list into tabs, one for each state present. The tab
            // strip is the single dump line of the TabLayout.
            Device.Tap("rippleInvoiceGroupBy", Array.IndexOf(Screen.Texts("txtInvoiceGroupByName"), "Status"));
            var tabs = Device.Screen().Split('\n').Single(l => l.Contains("tabs: TabLayout"));
            Assert.Contains("draft", tabs);
            Assert.Contains("open", tabs);
            Assert.Contains("paid", tabs);
            Device.Tap("imgfilter");
            Device.Tap("rippleInvoiceGroupBy", Array.IndexOf(Screen.Texts("txtInvoiceGroupByName"), "Salesperson"));
            tabs = Device.Screen().Split('\n').Single(l => l.Contains("tabs: TabLayout"));
            // The leading * marks the selected tab. The first salesperson's tab is selected, so
            // only that user's invoices are listed.
            Assert.Contains("*Administrator", tabs);
            Assert.Contains("Bella Billing", tabs);
            Assert.Contains("INV/2020/0001", Screen.Texts("textInvoiceNumber"));
            Assert.DoesNotContain("INV/2020/0101", Screen.Texts("textInvoiceNumber"));
            // A search narrows the tab's group: Azure's paid invoice is Bella's, not the Administrator's.
            Device.Type("edtSearchView", "Azure");
            Assert.Equal(new[] { "Azure Interior" }, Screen.Texts("textPartnerTitle").Distinct());
            Assert.DoesNotContain("INV/2020/0101", Screen.Texts("textInvoiceNumber"));
            Device.Tap("imgCloseSearch");

            // Two status filters are alternatives in the groups too, as in the list.
            Device.Tap("imgsearch");
            // Two selected states are combined with or: both states' groups appear, and the
            // unselected state has no tab.
            Device.Tap("ripple_distChannel", Array.IndexOf(Screen.Texts("txt_filter_name"), "Draft"));
            Device.Tap("ripple_distChannel", Array.IndexOf(Screen.Texts("txt_filter_name"), "Paid"));
            Device.Tap("btn_apply");
            Device.Tap("imgfilter");
            Device.Tap("rippleInvoiceGroupBy", Array.IndexOf(Screen.Texts("txtInvoiceGroupByName"), "Status"));
            tabs = Device.Screen().Split('\n').Single(l => l.Contains("tabs: TabLayout"));
            Assert.Contains("draft", tabs);
            Assert.Contains("paid", tabs);
            Assert.DoesNotContain("open", tabs);
            // None of these screens raised a message.
            Assert.Empty(Alerts());
        }

        [Fact]
        public void VendorBillsAreListedSearchedAndGrouped()
        {
            OpenInvoicing();
            // The vendor bills journal is opened by its caption in the hub.
            Device.Tap("lnrInvoiceListRow", Array.IndexOf(Screen.Texts("txtInvoiceListName"), "Vendor Bills"));

            Assert.IsType<InvoicePurchaseListActivity>(Device.TopActivity);
            Assert.Contains("BILL/2020/0101", Screen.Texts("textInvoiceNumber"));
            // The purchase list writes the amount first, then the currency sign, with a leading
            // space.
            Assert.Contains(" 840 ₹", Screen.Texts("textTotal"));
            Assert.DoesNotContain("Deco Addict", Screen.Texts("textPartnerTitle"));

            Device.Type("edtSearchView", "Azure");
            // A partner with no bills leaves the list empty.
            Assert.Empty(Screen.Texts("textPartnerTitle"));
            Device.Tap("imgCloseSearch");
            Assert.Contains("Wood Corner", Screen.Texts("textPartnerTitle"));
            Device.Tap("imgFilter");
            Device.Tap("rippleInvoiceGroupBy", Array.IndexOf(Screen.Texts("txtInvoiceGroupByName"), "Salesperson"));
            // Tab 1 is the second salesperson; the dump marks it as selected with *.
            Device.Tap("tabsInvoicePurchase", 1);
            Assert.Contains("tabsInvoicePurchase: TabLayout Administrator | *Marc Demo", Device.Screen());
            // That salesperson's group holds a single draft bill.
            Assert.Equal(new[] { "draft" }, Screen.Texts("textState"));
            // A search narrows the tab's group: Wood Corner's open bill is the Administrator's.
            Device.Type("edtSearchView", "Wood");
            Assert.Equal(new[] { "draft" }, Screen.Texts("textState"));
            // No step of the purchase list raised a message.
            Assert.Empty(Alerts());
        }

        [Fact]
        public void AContactsInvoicesAndMyLateActivityInvoices_ForAUserWithoutTheAccountingGroup()
        {
            // Signs in without opening Invoicing, because this test starts from the dashboard's
            // activity card.
            app.Launch<LoginActivity>();
            app.SignIn(Billing, "billing");
            // The billing user's late activity is on the paid invoice INV/2020/0101 of Azure Interior.
            Device.Tap("txtLate", Array.IndexOf(Screen.Texts("txtInvoice"), "Invoice"));
            Assert.IsType<InvoicesActivity>(Device.TopActivity);
            // A single row shows the one invoice, with its amount and its paid state.
            Assert.Equal(new[] { "₹ 531" }, Screen.Texts("txtPrice"));
            Assert.Equal(new[] { "paid" }, Screen.Texts("txtStatus"));

            Device.Back();
            Device.Tap("recyclerViewDashboard", Array.IndexOf(Screen.Texts("txtDashboard"), "Contacts"));
            Device.Tap("rippleLayout", Array.IndexOf(Screen.Texts("txtContactName"), "Azure Interior"));
            // Row 3 of the contact's info list is the one that opens its invoices.
            Device.Tap("rltContactInfoOuter", 3);

            Assert.IsType<InvoicesActivity>(Device.TopActivity);
            // Posted invoices of the company and its people; the draft one is not listed.
            Assert.Contains("Brandon Freeman", Screen.Texts("txtName"));
            Assert.Contains("Azure Interior", Screen.Texts("txtName"));
            // Draft invoices are left out of a contact's invoices.
            Assert.DoesNotContain("draft", Screen.Texts("txtStatus"));
            Assert.DoesNotContain("Deco Addict", Screen.Texts("txtName"));
            // A new invoice from the contact's invoices has the contact as its customer.
            Device.Tap("fabInvoices");
            Assert.IsType<CreateInvoiceActivity>(Device.TopActivity);
            // The new invoice's customer field comes filled with the contact.
            Assert.Equal(new[] { "Azure Interior" }, Screen.Texts("txt_customer_name"));
            Device.Back();

            // The search box on this list is txtSearch, not edtSearchView as in the journal lists;
            // Distinct because one person may have several invoices.
            Device.Type("txtSearch", "Brandon");
            Assert.Equal(new[] { "Brandon Freeman" }, Screen.Texts("txtName").Distinct());
            Assert.Empty(Alerts());
        }

        [Fact]
        public void AnInvoiceShowsItsHeaderLinesAndTotals_AndOnlyActionsItsStateAllows()
        {
            // Without the accounting group, the Invoicing tile opens InvoicesActivity directly.
            OpenInvoicing(Billing, "billing");
            Assert.IsType<InvoicesActivity>(Device.TopActivity);

            TapInvoiceRow("₹ 200.6");

            Assert.IsType<InvoiceDetailActivity>(Device.TopActivity);
            Assert.Equal(new[] { "Invoice EXP/2020/0001" }, Screen.Texts("txtTitleToolbar"));
            Assert.Equal(new[] { "Brandon Freeman" }, Screen.Texts("txtCustomer"));
            Assert.Equal(new[] { "16 Mar 2020" }, Screen.Texts("txtInvoiceDate"));
            Assert.Equal(new[] { "15 Apr 2020" }, Screen.Texts("txtExpirationDate"));
            Assert.Equal(new[] { "30 Net Days" }, Screen.Texts("txtPaymentTermsValue"));
            Assert.Equal(new[] { "Office Chair (Wood)" }, Screen.Texts("txtArticle"));
            // The untaxed amount is 200.6 − 30.6 = 170.
            Assert.Equal(new[] { "₹ 30.6" }, Screen.Texts("txtTaxesValue"));
            Assert.Equal(new[] { "₹ 200.6" }, Screen.Texts("txtTotalValue"));
            // An open invoice offers exactly these four actions in this order, and no menu_edit in
            // the toolbar.
            Assert.Equal(new[] { "Print", "Register Payment", "Add Credit Note", "Cancel" }, Screen.Texts("txtName"));
            Assert.DoesNotContain("menu_edit", Device.Screen());

            // The customer is the invoice's partner, not its (unset) delivery address.
            Device.Back();
            // This row is found by its shown date. The second invoice checks that the customer
            // shown is the invoice's partner.
            Device.Tap("rippleInvoiceId", Array.IndexOf(Screen.Texts("txtDate"), "07 Mar 2020"));
            Assert.Equal(new[] { "Invoice INV/2020/0001" }, Screen.Texts("txtTitleToolbar"));
            Assert.Equal(new[] { "Deco Addict" }, Screen.Texts("txtCustomer"));
        }

        [Fact]
        public async Task CreateAnInvoiceWithALineFromTheProductOnchange_AndSavingWithNoCustomerIsRefused()
        {
            OpenInvoicing(Billing, "billing");
            Device.Tap("fabInvoices");
            Assert.IsType<CreateInvoiceActivity>(Device.TopActivity);

            // Saving with no customer is refused by the app itself. The only alert is the
            // compulsory-field message for Customer.
            Device.Menu("menu_action_create");
            Assert.Equal(string.Format(LocalizationResources.Global_CompulsoryField, "\n- " + LocalizationResources.Customer), Alerts().Single());
            Device.Button("positive");

            Device.Tap("rlt_customer_layout");
            // Picking the customer runs the partner onchange, which fills the payment term.
            Device.Tap("txtTitle", Array.IndexOf(Screen.Texts("txtTitle"), "Azure Interior"));
            // The partner onchange gives Azure's payment term and the due date from it.
            Assert.Equal(new[] { "30 Net Days" }, Screen.Texts("txt_payment_terms"));
            // The address picker lists what its load brings, here a contact added on the server meanwhile.
            var dock = "Dock " + Guid.NewGuid().ToString("N").Substring(0, 6);
            // The contact is created on the server after the form opened, so the address picker
            // shows it only if it loads its rows when tapped.
            await app.CallKwAsync("res.partner", "create", new JObject { ["name"] = dock });
            Device.Tap("rlt_delivery_address_layout");
            Assert.Contains(dock, Screen.Texts("txtTitle"));
            Device.Tap("txtTitle", Array.IndexOf(Screen.Texts("txtTitle"), "Brandon Freeman"));
            // Confirming the date dialog keeps today's date, and the 30-day term gives the due
            // date from it. That dialog is also the empty alert that Alerts() leaves out.
            Device.Tap("rlt_invoice_date");
            Device.Button("positive");
            // The expected text uses the dd MMM yyyy format of the form and the local clock.
            Assert.Equal(new[] { DateTime.Now.AddDays(30).ToString("dd MMM yyyy") }, Screen.Texts("txt_due_date"));
            Assert.Equal(new[] { "Bella Billing" }, Screen.Texts("txt_sales_person"));
            Assert.Equal(new[] { "Direct Sales" }, Screen.Texts("txt_sales_channel"));

            Device.Tap("rlt_invoiceslineheader");
            // Products are listed as txtName rows; choosing one runs the product onchange.
            Device.Tap("rtlProductLayout");
            Device.Tap("txtName", Array.IndexOf(Screen.Texts("txtName"), "Large Desk"));
            // The product onchange fills the description, price and taxes.
            Assert.Equal(new[] { "450" }, Screen.Texts("edtUnitPrice"));
            Assert.Contains("Chip \"GST 18%\"", Device.Screen());
            // Quantity 7 at 450 with 18% tax gives 3150 × 1.18 = 3717, the total looked for after
            // saving.
            Device.Type("edtOrderedQty", "7");
            Device.Menu("save");
            Assert.Equal(new[] { "Large Desk" }, Screen.Texts("txtProductName"));
            // menu_action_create saves the invoice and returns to the list.
            Device.Menu("menu_action_create");

            Assert.IsType<InvoicesActivity>(Device.TopActivity);
            Assert.Contains("₹ 3717", Screen.Texts("txtPrice"));
            // The line is found by quantity 7 and product 3; [0] takes the first match.
            var line = (await app.CallKwAsync("account.invoice.line", "search_read", new JArray { new JArray("quantity", "=", 7), new JArray("product_id", "=", 3) }, new JArray("invoice_id", "invoice_line_tax_ids", "price_unit")))[0];
            // Tax ids come back as a plain list of ids, here [1].
            Assert.Equal(new JArray(1), line["invoice_line_tax_ids"]);
            var invoice = await ReadInvoiceAsync((int)line["invoice_id"][0]);
            Assert.Equal("draft", (string)invoice["state"]);
            Assert.Equal("Azure Interior", (string)invoice["partner_id"][1]);
            Assert.Equal(3717.0, (double)invoice["amount_total"]);
            // The only alert was the compulsory-field message from the first attempt to save.
            Assert.Single(Alerts());
        }

        [Fact]
        public async Task EditADraftInvoicesLine()
        {
            SignIn(Billing, "billing");
            // Partner 6 with one 121 line: 121 × 1.18 = 142.78.
            var id = await CreateInvoiceAsync(6, 121);
            // A second line of 150 with no tax is added through write, so the list shows 142.78 +
            // 150 = 292.78.
            await app.CallKwAsync("account.invoice", "write", new JArray(id), new JObject { ["invoice_line_ids"] = new JArray(new JArray(0, 0, new JObject { ["name"] = "Office Chair (Steel)", ["product_id"] = 1, ["quantity"] = 1, ["price_unit"] = 150 })) });
            TapInvoicingTile();
            TapInvoiceRow("₹ 292.78");
            Device.Menu("menu_edit");
            Assert.IsType<CreateInvoiceActivity>(Device.TopActivity);
            Assert.Equal(new[] { "Deco Addict" }, Screen.Texts("txt_customer_name"));
            // Minus on a quantity of 1 leaves the line at the 1 the field shows.
            Device.Tap("rltMinusNew", Array.IndexOf(Screen.Texts("txtProductName"), "Large Desk"));
            // Plus recomputes the row's total from the new quantity.
            var chair = Array.IndexOf(Screen.Texts("txtProductName"), "Office Chair (Steel)");
            // Plus raises the chair's quantity from 1 to 2, so its row shows 2 × 150 = 300.
            Device.Tap("rltPlusNew", chair);
            Assert.Equal("₹ 300", Screen.Texts("txtTotal")[chair]);
            // A saved line's total follows the quantity typed on the line screen.
            Device.Tap("recycler_invoice_line", chair);
            // Typing 1.5 gives 1.5 × 150 = 225.
            Device.Type("edtOrderedQty", "1.5");
            Device.Menu("save");
            Assert.Equal("₹ 225", Screen.Texts("txtTotal")[chair]);

            // Row 0 is the desk. Its field shows 1 because the minus above did not take it lower.
            Device.Tap("recycler_invoice_line", 0);
            Assert.Equal(new[] { "1" }, Screen.Texts("edtOrderedQty"));
            // Two desks make 2 × 121 = 242 before tax.
            Device.Type("edtOrderedQty", "2");
            Device.Menu("save");
            // The chair line is removed from the form's list.
            Device.Tap("imgDelete", Array.IndexOf(Screen.Texts("txtProductName"), "Office Chair (Steel)"));
            // A line whose product is changed on its screen and then deleted there is the one removed.
            Device.Tap("rlt_invoiceslineheader");
            Device.Tap("rtlProductLayout");
            Device.Tap("txtName", Array.IndexOf(Screen.Texts("txtName"), "Office Chair (Wood)"));
            Device.Menu("save");
            Device.Tap("recycler_invoice_line", Array.IndexOf(Screen.Texts("txtProductName"), "Office Chair (Wood)"));
            Device.Tap("rtlProductLayout");
            Device.Tap("txtName", Array.IndexOf(Screen.Texts("txtName"), "Office Chair (Steel)"));
            Device.Tap("btndeleteProduct");
            // Only the desk line is left on the form.
            Assert.Equal(new[] { "Large Desk" }, Screen.Texts("txtProductName"));
            Device.Menu("menu_action_create");

            Assert.IsType<InvoiceDetailActivity>(Device.TopActivity);
            Assert.Equal(new[] { "Large Desk" }, Screen.Texts("txtArticle"));
            // 242 × 1.18 = 285.56, shown on screen and stored on the server.
            Assert.Equal(new[] { "₹ 285.56" }, Screen.Texts("txtTotalValue"));
            var invoice = await ReadInvoiceAsync(id);
            Assert.Equal(285.56, (double)invoice["amount_total"]);
            // The server keeps one line, so both deletions reached it.
            Assert.Single((JArray)invoice["invoice_line_ids"]);
            Assert.Empty(Alerts());
        }

        [Fact]
        public void PrintSavesTheRenderedPdfAndOpensItInAViewer()
        {
            // The default user goes through the hub: the first journal, then the invoice row found
            // by its number.
            OpenInvoicing();
            Device.Tap("lnrInvoiceListRow", 0);
            Device.Tap("lnrInvoicesSale", Array.IndexOf(Screen.Texts("textInvoiceNumber"), "INV/2020/0001"));
            // With the accounting group the sheet offers printing only.
            Assert.Equal(new[] { "Print" }, Screen.Texts("txtName"));

            // The button opens the action sheet; Print is tapped there.
            Device.Tap("fabLeadMore");
            // IsFabExpanded is true after the tap, so the sheet is open when Print is tapped.
            Assert.True(Assert.IsType<InvoiceDetailActivity>(Device.TopActivity).IsFabExpanded);
            TapAction("Print");

            var screen = Device.Screen();
            // The PDF is handed to another app through a VIEW intent with the pdf MIME type, which
            // the device records in the screen dump.
            Assert.Contains("intent for another app: Intent { act=android.intent.action.VIEW", screen);
            Assert.Contains("InvoiceINV20200001.pdf typ=application/pdf", screen);
            // The file is stored under the app's files folder in GarteVel/PDFFolder, named Invoice
            // plus the invoice number without its slashes.
            var pdf = File.ReadAllText(Path.Combine(Device.TopActivity.FilesDir.AbsolutePath, "GarteVel", "PDFFolder", "InvoiceINV20200001.pdf"));
            // The content begins with the PDF header and contains the invoice number.
            Assert.StartsWith("%PDF", pdf);
            Assert.Contains("INV/2020/0001", pdf);
            Assert.Empty(Alerts());
        }

        [Fact]
        public async Task ValidateADraftInvoice_AndOneWithNoLinesIsRefused()
        {
            SignIn(Billing, "billing");
            // The new draft totals 131 × 1.18 = 154.58; it is validated after the empty one.
            var id = await CreateInvoiceAsync(6, 131);
            TapInvoicingTile();

            // The ₹ 0 row is a seeded draft with no lines.
            TapInvoiceRow("₹ 0");
            TapAction("Validate");
            // The refusal is the app's own message about missing lines. Invoice 1204, read back
            // from the server, is still a draft.
            Assert.Equal(new[] { LocalizationResources.Invoicelineempty }, Alerts());
            Device.Button("positive");
            Assert.Equal("draft", (string)(await ReadInvoiceAsync(1204))["state"]);

            Device.Back();
            TapInvoiceRow("₹ 154.58");
            // Validating the new draft opens it on the server, which gives it a number.
            TapAction("Validate");

            var invoice = await ReadInvoiceAsync(id);
            Assert.Equal("open", (string)invoice["state"]);
            Assert.StartsWith("INV/2030/", (string)invoice["number"]);
            // The sheet then shows the actions of an open invoice.
            Assert.Equal(new[] { "Print", "Register Payment", "Add Credit Note", "Cancel" }, Screen.Texts("txtName"));
            // The single alert is the refusal above.
            Assert.Single(Alerts());
        }

        [Fact]
        public async Task RegisterPayments_KeepOpen_ThenElectronicWithASavedTokenAndAWriteOff()
        {
            // Brandon Freeman's company has a saved card; the Bank journal takes manual and electronic payments.
            SignIn(Billing, "billing");
            // 141 × 1.18 = 166.38, opened on the server.
            var id = await CreateInvoiceAsync(5, 141, open: true);
            TapInvoicingTile();
            TapInvoiceRow("₹ 166.38");
            TapAction("Register Payment");
            Assert.IsType<RegisterPaymentActivity>(Device.TopActivity);
            // The amount field starts at the invoice's residual, and the journal at Bank.
            Assert.Equal(new[] { "166.38" }, Screen.Texts("edtPaymentAmount"));
            Assert.Equal(new[] { "Bank" }, Screen.Texts("txtPaymentJournalValue"));

            // Zero first, then an amount: journals are loaded for an amount again, not for zero.
            Device.Type("edtPaymentAmount", "0");
            // isZeroAmount is false again after 100, so the journals are loaded again for the new
            // amount.
            Device.Type("edtPaymentAmount", "100");
            Assert.False(Assert.IsType<RegisterPaymentActivity>(Device.TopActivity).isZeroAmount);
            // 166.38 − 100 = 66.38 is left.
            Assert.Equal(new[] { "₹ 66.38" }, Screen.Texts("txtPaymentDifferenceValue"));
            // Keep open leaves the difference as the invoice's residual.
            Device.Tap("lnrKeepOpen");
            Device.Tap("btnValidate");

            Assert.IsType<InvoiceDetailActivity>(Device.TopActivity);
            var invoice = await ReadInvoiceAsync(id);
            Assert.Equal("open", (string)invoice["state"]);
            // The residual on the server equals the difference shown.
            Assert.Equal(66.38, (double)invoice["residual"]);

            TapAction("Register Payment");
            Device.Type("edtPaymentAmount", "60");
            // An electronic payment needs a saved token; validating without one gives the token
            // alert.
            Device.Tap("lnrElectronic");
            Device.Tap("lnrMarkInvoicePaid");
            Device.Tap("btnValidate");
            Assert.Equal(new[] { LocalizationResources.SelectPaymentToken }, Alerts());
            Device.Button("positive");

            Device.Tap("rltSavedPayment");
            // Row 0 of the picker is the partner's saved card.
            Device.Tap("txtPaymentJounral", 0);
            Assert.Equal(new[] { "Brandon Freeman card ending 4242" }, Screen.Texts("txtSavedPaymentTokenValue"));
            // Marking the invoice paid with 6.38 left needs a write-off account: the server says so.
            Device.Tap("btnValidate");
            // Paying 60 of 66.38 leaves 6.38. Marking the invoice paid needs a write-off account,
            // which the server's error names.
            Assert.Contains("Difference Account", Alerts().Last());
            Device.Button("positive");
            Device.Tap("rltPostDifference");
            // The account is picked by its shown code and name.
            Device.Tap("txtPaymentJounral", Array.IndexOf(Screen.Texts("txtPaymentJounral"), "400000 Product Sales"));
            Device.Tap("btnValidate");

            Assert.IsType<InvoiceDetailActivity>(Device.TopActivity);
            invoice = await ReadInvoiceAsync(id);
            Assert.Equal("paid", (string)invoice["state"]);
            Assert.Equal(0.0, (double)invoice["residual"]);
            // The refused payment stays a draft; the two posted ones paid the invoice.
            var payments = (JArray)await app.CallKwAsync("account.payment", "search_read", new JArray { new JArray("invoice_ids", "in", new JArray(id)), new JArray("state", "=", "posted") },
                new JArray("amount", "state", "payment_method_id", "payment_token_id", "payment_difference_handling", "writeoff_account_id"));
            // Only the two posted payments are counted, 100 and then 60, in the order the server
            // returns them.
            Assert.Equal(new[] { 100.0, 60.0 }, payments.Select(p => (double)p["amount"]));
            Assert.Equal("Electronic", (string)payments[1]["payment_method_id"][1]);
            Assert.Equal("Brandon Freeman card ending 4242", (string)payments[1]["payment_token_id"][1]);
            // reconcile is the difference handling stored for marking paid, and account id 2 is
            // the write-off picked above.
            Assert.Equal("reconcile", (string)payments[1]["payment_difference_handling"]);
            Assert.Equal(2, (int)payments[1]["writeoff_account_id"][0]);
            // A paid invoice offers only Print and Add Credit Note.
            Assert.Equal(new[] { "Print", "Add Credit Note" }, Screen.Texts("txtName"));
            // Two alerts were shown: the token message and the write-off message.
            Assert.Equal(2, Alerts().Length);
        }

        [Fact]
        public async Task ACreditNoteThatCancelsTheInvoice_AndAnEmptyReasonCannotBeSent()
        {
            SignIn(Billing, "billing");
            // 151 × 1.18 = 178.18, opened on the server.
            var id = await CreateInvoiceAsync(6, 151, open: true);
            TapInvoicingTile();
            TapInvoiceRow("₹ 178.18");
            // Opened offline, no default reason comes: the faded button is disabled from the start.
            try
            {
                Device.SetNetwork(false);
                TapAction("Add Credit Note");
            }
            finally
            {
                Device.SetNetwork(true);
            }
            Assert.IsType<CreditNotesActivity>(Device.TopActivity);
            // The button stays disabled until a reason is typed.
            Assert.Contains("btnAddCreditNotes: Button \"Add Credit Note\" (disabled)", Device.Screen());

            Device.Type("edtReason", "");
            Assert.Contains("btnAddCreditNotes: Button \"Add Credit Note\" (disabled)", Device.Screen());
            // A tap on the disabled button does nothing, and the screen stays.
            Device.Tap("btnAddCreditNotes");
            Assert.IsType<CreditNotesActivity>(Device.TopActivity);

            Device.Type("edtReason", "Desk returned scratched");
            // CancelDraft picks the credit-note mode that cancels the invoice.
            Device.Tap("CancelDraft");
            // A double tap sends one credit note.
            Device.Do(() => { var add = Device.TopActivity.FindViewById<Android.Widget.Button>(Resource.Id.btnAddCreditNotes); add.PerformClick(); add.PerformClick(); });

            Assert.IsType<InvoiceDetailActivity>(Device.TopActivity);
            // Found by refund_invoice_id; [0] reads the first, and the later Single check shows
            // there is only one.
            var refund = (JObject)(await app.CallKwAsync("account.invoice", "search_read", new JArray { new JArray("refund_invoice_id", "=", id) },
                new JArray("type", "state", "name", "amount_total", "residual")))[0];
            Assert.Equal("out_refund", (string)refund["type"]);
            Assert.Equal("Desk returned scratched", (string)refund["name"]);
            // Both the refund and the invoice are paid, so the credit note was reconciled with the
            // invoice.
            Assert.Equal("paid", (string)refund["state"]);
            Assert.Equal(178.18, (double)refund["amount_total"]);
            Assert.Equal("paid", (string)(await ReadInvoiceAsync(id))["state"]);
            Assert.Empty(Alerts());

            // Modifying the now reconciled invoice is refused: the message shows, the screen stays.
            TapAction("Add Credit Note");
            Device.Type("edtReason", "Wrong price");
            // ModifyDraft asks for a new refund of the reconciled invoice, which the server
            // refuses with the message shown.
            Device.Tap("ModifyDraft");
            Device.Tap("btnAddCreditNotes");
            Assert.IsType<CreditNotesActivity>(Device.TopActivity);
            Assert.StartsWith("Cannot refund invoice which is already reconciled", Alerts().Single());
            // Still one refund: the double tap made one, and the refused request made none.
            Assert.Single(await app.CallKwAsync("account.invoice", "search_read", new JArray { new JArray("refund_invoice_id", "=", id) }, new JArray("id")));
        }

        [Fact]
        public async Task CancelAnInvoiceThenResetItToDraft()
        {
            SignIn(Billing, "billing");
            // 161 × 1.18 = 189.98, left as a draft.
            var id = await CreateInvoiceAsync(6, 161);
            TapInvoicingTile();
            TapInvoiceRow("₹ 189.98");

            TapAction("Cancel");
            Assert.Equal("cancel", (string)(await ReadInvoiceAsync(id))["state"]);
            // A cancelled invoice offers only a credit note and a reset.
            Assert.Equal(new[] { "Add Credit Note", "Reset to Draft" }, Screen.Texts("txtName"));

            TapAction("Reset to Draft");
            // The reset returns the invoice to draft, and Validate is offered again.
            Assert.Equal("draft", (string)(await ReadInvoiceAsync(id))["state"]);
            Assert.Contains("Validate", Screen.Texts("txtName"));
            Assert.Empty(Alerts());
        }

        [Fact]
        public async Task TheInvoiceScreensMessageAndFollowCodeWorksWhenCalledAsTheCodeDoes()
        {
            SignIn(Billing, "billing");
            // 171 × 1.18 = 201.78.
            var id = await CreateInvoiceAsync(6, 171);
            TapInvoicingTile();
            TapInvoiceRow("₹ 201.78");
            var detail = Assert.IsType<InvoiceDetailActivity>(Device.TopActivity);

            // No view starts these (the schedule sheet row is never added, the comment handler never attached).
            Task<bool> sent = null, followed = null;
            // Runs on the UI thread. Settle lets the request finish before Result is read, so
            // reading Result does not block.
            Device.Do(() => sent = detail._viewModel.SendMessage("Customer asked for a copy"));
            Device.Settle();
            Assert.True(sent.Result);
            var messages = await app.CallKwAsync("mail.message", "search_read", new JArray { new JArray("model", "=", "account.invoice"), new JArray("res_id", "=", id) }, new JArray("body"));
            Assert.Contains(messages, m => ((string)m["body"]).Contains("Customer asked for a copy"));

            // Adds partner 3 as a follower; mail.followers on the invoice is then checked for that
            // partner.
            Device.Do(() => followed = detail._viewModel.FollowInvoiceAsync(3));
            Device.Settle();
            Assert.True(followed.Result);
            var followers = await app.CallKwAsync("mail.followers", "search_read", new JArray { new JArray("res_model", "=", "account.invoice"), new JArray("res_id", "=", id) }, new JArray("partner_id"));
            Assert.Contains(followers, f => (int)f["partner_id"][0] == 3);

            // ScheduleActivity opens the CRM schedule screen on top of the invoice.
            Device.Do(() => detail.ScheduleActivity());
            Assert.IsType<GarteVel.Droid.Activity.CRM.ScheduleActivity>(Device.TopActivity);
            Assert.Empty(Alerts());
        }

        [Fact]
        public void AUserWithReadOnlyInvoicesGoesStraightToTheListAndIsOfferedNoActions()
        {
            // A user with read-only invoice rights lands on the invoice list directly.
            OpenInvoicing("demo@sampleco.example", "demo");

            Assert.IsType<InvoicesActivity>(Device.TopActivity);
            TapInvoiceRow("₹ 200.6");
            Assert.IsType<InvoiceDetailActivity>(Device.TopActivity);
            // The invoice screen shows no action rows and no edit menu.
            Assert.Empty(Screen.Texts("txtName"));
            Assert.DoesNotContain("menu_edit", Device.Screen());
            Assert.Empty(Alerts());
        }
    }
}
