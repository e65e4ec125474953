/*
 * Drives the Sales tile through the simulated device and checks each result twice: on the screen
 * and in the server records that `app.CallKwAsync` reads back. Every test starts signed in at the
 * dashboard, because the constructor launches the login activity and signs in. The helpers take a
 * test to the Quotations or Orders list, to one order and to its action sheet. The shared "App"
 * collection makes xUnit run these tests one at a time. The seed orders are left changed between
 * tests (confirmed, cancelled, deleted, invoiced), so each test uses its own order number or a
 * random customer reference.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AndroidStandIn;
using GarteVel.Droid.Activity.CRM;
using GarteVel.LocalizeStrings;
using Newtonsoft.Json.Linq;
using Xunit;
using DroidString = GarteVel.Droid.Resource.String;

namespace GarteVel.Tests
{
    /// <summary>Quotations and sales orders from the Sales tile, against the server replacement (seed orders SO1100-SO1107).</summary>
    [Collection("App")]
    public class SalesTests
    {
        /// <summary>
        /// Shared fixture from the "App" collection; it holds the server connection that the Read
        /// and Search helpers go through.
        /// </summary>
        readonly AppFixture app;

        /// <summary>
        /// xUnit builds a new instance for every test, so every test starts from a fresh login and
        /// a signed-in dashboard.
        /// </summary>
        public SalesTests(AppFixture app)
        {
            this.app = app;
            app.Launch<Droid.LoginActivity>();
            app.SignIn();
        }

        #region Helpers

        /// <summary>Taps the Sales tile (after the activity cards), then Quotations or Orders.</summary>
        static void OpenList(bool orders = false)
        {
            // The dashboard list rltMain holds one activity card per txtInvoice text before its
            // tiles, so the Sales row index is the card count plus the position of "Sales" among
            // the tile names; for example, 2 cards and Sales as the third tile give index 4.
            Device.Tap("rltMain", Screen.Texts("txtInvoice").Length + Array.IndexOf(Screen.Texts("txtDashboard"), "Sales"));
            // Row 0 of the Sales hub is Quotations and row 1 is Orders, the order the hub test
            // asserts.
            Device.Tap("rltMain", orders ? 1 : 0);
        }

        /// <summary>Searches the list for the order and opens it.</summary>
        static void OpenOrder(string name, bool orders = false)
        {
            OpenList(orders);
            Device.Type("edtSearchView", name);
            // The search must leave exactly this one row, so tapping the first header opens the
            // intended order and no other.
            Assert.Equal(new[] { name }, Screen.Texts("txtName"));
            Device.Tap("sticky_list_header", 0);
            // Quotations and confirmed orders both open in the same details activity.
            Assert.IsType<QuotationDetailsActivity>(Device.TopActivity);
        }

        /// <summary>Opens the action sheet and taps the row with that name.</summary>
        static void SheetAction(string name)
        {
            Device.Tap("fabLeadMore");
            // On the action sheet, txtName holds the action labels, so the row index is found by
            // label rather than by a fixed position.
            Device.Tap("rltMain", Array.IndexOf(Screen.Texts("txtName"), name));
        }

        /// <summary>
        /// Types into the picker's search box and takes the first match, so the search text must
        /// match a single item or the intended one first.
        /// </summary>
        static void Pick(string search, string list)
        {
            Device.Type("edtSearch", search);
            Device.Tap(list, 0);
        }

        /// <summary>
        /// Turns an Android string resource id into its text, so toasts can be compared with the
        /// app's own resources.
        /// </summary>
        static string Text(int id) => Device.Resources.GetString(id);

        /// <summary>
        /// Toasts show up in the screen dump as lines beginning "toast: ", so this looks for that
        /// exact prefix and text.
        /// </summary>
        static bool Toasted(string text) => Device.Screen().Contains("toast: " + text);

        /// <summary>
        /// Calls the model's read with one id and returns the first record, so it expects the
        /// record to exist.
        /// </summary>
        async Task<JObject> Read(string model, int id, params string[] fields) =>
            (JObject)(await app.CallKwAsync(model, "read", new JArray(id), new JArray(fields)))[0];

        /// <summary>
        /// The domain is a JArray of [field, operator, value] triples; the result is every matching
        /// record with only the listed fields.
        /// </summary>
        async Task<JArray> Search(string model, JArray domain, params string[] fields) =>
            (JArray)await app.CallKwAsync(model, "search_read", domain, new JArray(fields));

        #endregion

        [Fact]
        public void HubListsQuotationsAndOrdersByStateAndSearchesThemOfflineToo()
        {
            // Opens the Sales hub the way OpenList does, but stops to check the hub's two rows
            // before choosing one.
            Device.Tap("rltMain", Screen.Texts("txtInvoice").Length + Array.IndexOf(Screen.Texts("txtDashboard"), "Sales"));
            Assert.Equal(new[] { "Quotations", "Orders" }, Screen.Texts("salesText"));

            Device.Tap("rltMain", 0);
            var quotations = Screen.Texts("txtName");
            Assert.Contains("SO1100", quotations);
            // SO1101 is a confirmed order, so it must be missing from Quotations and present under
            // Orders.
            Assert.DoesNotContain("SO1101", quotations);
            Device.Back();
            Device.Tap("rltMain", 1);
            Assert.Equal("Orders", Screen.Texts("txtTitle")[0]);
            Assert.Contains("SO1101", Screen.Texts("txtName"));
            Assert.DoesNotContain("SO1100", Screen.Texts("txtName"));

            // With the network off, the search has to be answered from the data the app already
            // holds.
            try
            {
                Device.SetNetwork(false);
                Device.Type("edtSearchView", "SO1102");
                Assert.Equal(new[] { "SO1102" }, Screen.Texts("txtName"));
                // In this list the row's txtDate field holds the customer name.
                Assert.Equal(new[] { "Lakeside Offices" }, Screen.Texts("txtDate"));
            }
            finally
            {
                // The network is switched back on in finally so that a failed assertion can't
                // leave later tests offline.
                Device.SetNetwork(true);
            }
            // Searching offline must not raise any alert dialog.
            Assert.Empty(Device.Alerts);
        }

        [Fact]
        public void OrdersFilterToMyOrdersAndQuotationsGroupByCustomer()
        {
            OpenList(orders: true);
            Device.Tap("imgSearch");
            // The filter sheet's rows are matched by label, so a change in order doesn't break the
            // test.
            Device.Tap("ripple_distChannel", Array.IndexOf(Screen.Texts("txt_filter_name"), "My Orders"));
            Device.Tap("btn_apply");
            Assert.Contains("SO1102", Screen.Texts("txtName"));
            Assert.DoesNotContain("SO1101", Screen.Texts("txtName")); // the demo user's order
            Device.Back();

            Device.Tap("rltMain", 0);
            Device.Tap("imgFilter");
            Device.Tap("rippleQuotationGroupBy", Array.IndexOf(Screen.Texts("txtQuotationGroupByName"), "Customer"));
            // Group-by results show as tabs on one line of the screen dump; Single fails if that
            // line is missing or repeated.
            var tabs = Device.Screen().Split('\n').Single(l => l.Contains("tabsQuotation:"));
            Assert.Contains("Lakeside Offices", tabs);
            Assert.Contains("Harbor Cafe", tabs);
            Device.Back();

            Device.Tap("rltMain", 1);
            Device.Tap("imgFilter");
            Device.Tap("rippleQuotationGroupBy", Array.IndexOf(Screen.Texts("txtQuotationGroupByName"), "Salesperson"));
            // The dump lists the salesperson tabs in order, so tab 1 further down is Marc Demo's.
            Assert.Contains("tabsQuotation: TabLayout *Administrator | Marc Demo", Device.Screen());
            Assert.Contains("SO1102", Screen.Texts("txtQuotationName"));
            Device.Tap("tabsQuotation", 1);
            // Only SO1101 belongs to the second salesperson tab.
            Assert.Equal(new[] { "SO1101" }, Screen.Texts("txtQuotationName"));
            Assert.Empty(Device.Alerts);
        }

        [Fact]
        public async Task CreateQuotationThroughTheFourStepsWithALineThatTheServerPrices()
        {
            // A random customer reference lets the server search below find exactly the quotation
            // this run created.
            var reference = "PO-" + Guid.NewGuid().ToString("N").Substring(0, 6);
            OpenList();
            Device.Tap("fabQuotation");
            Assert.IsType<CreateQuotationActivity>(Device.TopActivity);
            // Going on without a customer raises an alert, which is closed here; it is checked
            // later among Device.Alerts.
            Device.Tap("lytNext");
            Device.Button("positive");

            Device.Tap("rltCustomerLayout");
            Pick("Lakeside", "lstData");
            // Choosing the customer fills the invoice address, pricelist and payment terms from
            // that customer's record.
            Assert.Equal(new[] { "Lakeside Offices" }, Screen.Texts("txtInvoiceAddress"));
            Assert.Equal(new[] { "Trade Pricelist" }, Screen.Texts("txtPriceList"));
            Assert.Equal(new[] { "30 Net Days" }, Screen.Texts("txtPaymentTerms"));
            Device.Tap("lytNext");
            Device.Type("edtCustomerReference", reference);
            Device.Tap("lytNext");
            // The second Next on the order-line step comes with no line yet, so it raises the
            // order-line alert that is closed here.
            Device.Tap("lytNext");
            Device.Button("positive");

            Device.Tap("rtlOrderLine");
            Device.Tap("rtl_productLayout");
            Pick("Desk", "lstTaxes");
            Assert.Equal(new[] { "405" }, Screen.Texts("edt_unitprice")); // list price 450 less the pricelist's 10 %
            Device.Type("edt_orderedqty", "2.5");
            // 405 x 2.5 = 1012.5.
            Assert.Equal(new[] { "₹ 1012.5" }, Screen.Texts("txt_sub_total"));
            Device.Type("edt_orderedqty", "0"); // a quantity of 0 becomes 1, and the line is priced for 1
            Assert.Equal(new[] { "1" }, Screen.Texts("edt_orderedqty"));
            Assert.Contains("edt_altquantity: EditText \"1\" (disabled)", Device.Screen());
            Assert.Equal(new[] { "₹ 405" }, Screen.Texts("txt_sub_total"));
            Device.Type("edt_orderedqty", ""); // saving a cleared quantity asks for one
            Device.Menu("action_done");
            // An empty quantity stops the save with a toast, and the line stays open for editing.
            Assert.True(Toasted(LocalizationResources.unitPrice));
            Device.Type("edt_orderedqty", "3");
            Device.Type("edt_unitprice", "400");
            Device.Type("edt_discount", "10");
            // 3 x 400 = 1200, and 10 % off leaves 1080.
            Assert.Equal(new[] { "₹ 1080" }, Screen.Texts("txt_sub_total"));
            Assert.Contains("Chip \"GST 18%\"", Device.Screen());
            Device.Menu("action_done");
            Assert.Equal(new[] { "Large Desk" }, Screen.Texts("txtProductName"));
            // The GST 18% on the line is 0.18 x 1080 = 194.4.
            Assert.Equal(new[] { "₹ 194.4" }, Screen.Texts("txtTaxesValue"));
            Assert.Equal(new[] { "₹ 1274" }, Screen.Texts("txtTotalValue")); // 1274.4 rounded off automatically

            Device.Tap("lytNext");
            Assert.Equal(new[] { "Standard terms" }, Screen.Texts("txtNameTermsConditions"));
            Device.Tap("rltTermsandConditions");
            Device.Tap("lstTermsConditions", 0);
            Device.Tap("btnApply");
            // Delivery terms are added after the standard terms the customer brings with it.
            Assert.Equal(new[] { "Standard terms", "Delivery terms" }, Screen.Texts("txtNameTermsConditions"));
            Device.Tap("lytNext");

            Assert.IsType<QuotationActivity>(Device.TopActivity);
            // Alerts are kept in the order they were raised: first the missing customer, then the
            // missing order line.
            Assert.Equal(new[] { LocalizationResources.SelectCustomer, LocalizationResources.Orderlinevalidation }, Device.Alerts);
            var order = (JObject)(await Search("sale.order", new JArray { new JArray("client_order_ref", "=", reference) },
                "name", "state", "partner_id", "pricelist_id", "payment_term_id", "amount_untaxed", "amount_total", "round_off_value", "terms_conditions", "order_line"))[0];
            Assert.Contains((string)order["name"], Screen.Texts("txtName"));
            Assert.Equal("draft", (string)order["state"]);
            // 1100 is the seed id of Lakeside Offices, and the pricelist id shown next is the same
            // number.
            Assert.Equal(1100, (int)order["partner_id"][0]);
            Assert.Equal(1100, (int)order["pricelist_id"][0]);
            Assert.Equal(2, (int)order["payment_term_id"][0]);
            // The server's untaxed amount matches the 1080 worked out on screen, and its total
            // matches the rounded 1274.
            Assert.Equal(1080, (double)order["amount_untaxed"]);
            Assert.Equal(1274, (double)order["amount_total"]);
            // The terms are stored as ids, standard terms first.
            Assert.Equal(new[] { 1, 1100 }, order["terms_conditions"].Select(t => (int)t));
            var line = await Read("sale.order.line", (int)order["order_line"][0], "product_id", "product_uom_qty", "price_unit", "discount", "price_subtotal", "tax_id");
            Assert.Equal(3, (int)line["product_id"][0]);
            Assert.Equal(3, (double)line["product_uom_qty"]);
            Assert.Equal(400, (double)line["price_unit"]);
            Assert.Equal(10, (double)line["discount"]);
            // The discount is stored as a percentage on the line, and the server's subtotal agrees
            // with the app's 1080.
            Assert.Equal(1080, (double)line["price_subtotal"]);
            Assert.Equal(new[] { 1 }, line["tax_id"].Select(t => (int)t));
        }

        [Fact]
        public async Task OrderLineFromAMasterProductsAttributeWithTheMistakesItsChecksCatch()
        {
            var reference = "PO-" + Guid.NewGuid().ToString("N").Substring(0, 6);
            OpenList();
            Device.Tap("fabQuotation");
            Device.Tap("rltCustomerLayout");
            Pick("Harbor", "lstData");
            Device.Tap("lytNext");
            Device.Type("edtCustomerReference", reference);
            Device.Tap("lytNext");
            Device.Tap("rtlOrderLine");

            Device.Tap("rtl_masterproductlayout");
            // Choosing a master product and then the second attribute value resolves to the
            // variant that fills the product field.
            Pick("Chair", "lstCountrys");
            Device.Tap("rtl_attributeValuesLayout");
            Device.Tap("lstCountrys", 1);
            Device.Tap("imgDone");
            Assert.Equal(new[] { "Office Chair (Wood)" }, Screen.Texts("txt_product"));
            Assert.Equal(new[] { "Unit(s)" }, Screen.Texts("txt_uomValue"));
            Assert.Equal(new[] { "170" }, Screen.Texts("edt_unitprice"));
            Device.Type("edt_orderedqty", "2");
            // Changing the quantity keeps the unit price the variant brought, 170, and 2 x 170 =
            // 340.
            Assert.Equal(new[] { "170" }, Screen.Texts("edt_unitprice"));
            Assert.Equal(new[] { "₹ 340" }, Screen.Texts("txt_sub_total"));

            Device.Type("edt_unitprice", "0");
            Device.Type("edt_discount", "5");
            Device.Menu("action_done");
            // A unit price of 0 with a discount is refused with this toast, and the line stays
            // unsaved.
            Assert.True(Toasted(Text(DroidString.unitprice_purchase_alert)));
            Device.Type("edt_unitprice", "160");
            // A multi-discount with a leading comma raises an alert, and positive closes it;
            // "10,x" below raises the second.
            Device.Type("edt_multiDiscount", ",10");
            Device.Type("etd_description", "Office Chair (Wood) for the lobby");
            Device.Button("positive");
            Device.Type("edt_multiDiscount", "10,x");
            Device.Type("etd_description", "Office Chair (Wood) for the lobby");
            Device.Button("positive");
            // The first alert is the localized text; the second quotes the wrong value and gives
            // the expected form.
            Assert.Equal(new[] { LocalizationResources.MultiDiscountInvalied, "Wrong multi-discount \"10,x\": write percentages separated by commas, e.g. 10,5" }, Device.Alerts);
            Device.Type("edt_multiDiscount", "10,5");
            Device.Menu("action_done");

            // The discounts compound rather than add: 20 % off 320 would give 256, not 259.92.
            Assert.Equal(new[] { "₹ 259.92" }, Screen.Texts("txtTotal").Where(t => t != "Total").ToArray()); // 2 x 160 less 5 %, 10 % and 5 %
            Device.Tap("lytNext");
            // The second Next saves the quotation; that is when the server search finds it.
            Device.Tap("lytNext");
            var order = (JObject)(await Search("sale.order", new JArray { new JArray("client_order_ref", "=", reference) }, "order_line", "amount_untaxed"))[0];
            var line = await Read("sale.order.line", (int)order["order_line"][0], "product_id", "name", "discount2", "price_subtotal");
            Assert.Equal(2, (int)line["product_id"][0]);
            Assert.Equal("Office Chair (Wood) for the lobby", (string)line["name"]);
            // discount2 keeps the multi-discount as the text typed, not as a computed percentage.
            Assert.Equal("10,5", (string)line["discount2"]);
            Assert.Equal(259.92, (double)order["amount_untaxed"]);
        }

        [Fact]
        public void QuotationShowsItsDetailsLinesAndHistoryAndPrintsAsPdf()
        {
            OpenOrder("SO1100");
            Assert.Equal(new[] { "Lakeside Offices" }, Screen.Texts("txtCustomerValue"));
            Assert.Equal(new[] { "Trade Pricelist" }, Screen.Texts("txtPriceListValue"));
            Assert.Equal(new[] { "30 Net Days" }, Screen.Texts("txtPaymentTermsValue"));
            // A draft quotation offers these five sheet actions in this order.
            Assert.Equal(new[] { "Add Tag", "Print", "Confirm Sale", "Cancel", "Schedule Activity" }, Screen.Texts("txtName"));

            Device.Tap("rltOrderLines");
            Assert.IsType<OrderLineListActivity>(Device.TopActivity);
            // Take(2) checks only the first two line names.
            Assert.Equal(new[] { "Large Desk", "Office Chair (Steel)" }, Screen.Texts("txtProductName").Take(2));
            Assert.Equal(new[] { "₹ 1593" }, Screen.Texts("txtTotalValue"));
            Device.Back();

            Device.Tap("rltHistoryLine");
            Assert.IsType<LeadHistoryActivity>(Device.TopActivity);
            Assert.Contains("Quotation sent to the customer.", Screen.Texts("txtAttachmentsDescription"));
            Device.Back();

            SheetAction("Print");
            // Printing hands the PDF to a viewer through a content URI from the app's file
            // provider.
            Assert.Contains("intent for another app: Intent { act=android.intent.action.VIEW dat=content://com.gartevel.droid.provider/files/Quotation-SO1100.pdf typ=application/pdf }", Device.Screen());
            // The same file is written under the app's PDFFolder in device storage, so its
            // contents can be checked.
            var pdf = File.ReadAllText(Path.Combine(Device.StoragePath, "GarteVel", "PDFFolder", "Quotation-SO1100.pdf"));
            Assert.StartsWith("%PDF", pdf);
            Assert.Contains("SO1100", pdf);
            Assert.Empty(Device.Alerts);
        }

        [Fact]
        public async Task EditQuotationChangesAddsAndDeletesLines()
        {
            OpenOrder("SO1107");
            // The edit screen reopens the four-step flow filled with the order's current values.
            Device.Menu("menu_edit");
            Assert.Equal(new[] { "Harbor Cafe" }, Screen.Texts("txtCustomer"));
            Device.Tap("lytNext");
            Device.Tap("lytNext");
            Assert.Equal(new[] { "Large Desk", "Office Chair (Steel)" }, Screen.Texts("txtProductName"));

            // Plus on the first line raises Large Desk from 1 to 2, and the delete removes Office
            // Chair (Steel).
            Device.Tap("rltPlusNew", 0);
            Device.Tap("btnDeleteOrderLine", 1);
            Device.Tap("rtlOrderLine");
            Device.Tap("rtl_productLayout");
            Pick("Wood", "lstTaxes");
            Device.Type("edt_discount", ""); // a cleared discount saves as none
            Device.Menu("action_done");
            Assert.Equal(new[] { "Large Desk", "Office Chair (Wood)" }, Screen.Texts("txtProductName"));
            Device.Tap("rtlOrderLine");
            Device.Tap("rtl_productLayout");
            Pick("Steel", "lstTaxes");
            Device.Menu("action_done");
            Device.Tap("recyclerOrderLine", 2); // a line opened again is deleted from its own screen
            Assert.IsType<CreateOrderLineActivity>(Device.TopActivity);
            Device.Tap("btn_deletOrderline");
            Assert.Equal(new[] { "Large Desk", "Office Chair (Wood)" }, Screen.Texts("txtProductName"));
            // The Wood line goes 1, 2, 1 through the plus and the first minus.
            Device.Tap("rltPlusNew", 1);
            Device.Tap("rltMinusNew", 1);
            Device.Tap("rltMinusNew", 1); // minus at 1 keeps the line at 1, on screen and when saved
            Assert.Equal(new[] { "2", "1" }, Screen.Texts("txtQuantity"));
            Device.Tap("lytNext");
            Device.Tap("lytNext");

            Assert.IsType<QuotationDetailsActivity>(Device.TopActivity);
            var order = await Read("sale.order", 1107, "order_line", "amount_untaxed", "team_id", "warehouse_id");
            var lines = await app.CallKwAsync("sale.order.line", "read", order["order_line"], new JArray("product_id", "product_uom_qty"));
            // Each line is read back as product id and quantity: Large Desk (3) at 2 and Office
            // Chair (Wood) (2) at 1.
            Assert.Equal(new[] { "3:2", "2:1" }, lines.Select(l => $"{l["product_id"][0]}:{l["product_uom_qty"]}"));
            Assert.Equal(1070, (double)order["amount_untaxed"]);
            // Editing the lines must leave the order's sales team and warehouse unchanged.
            Assert.Equal(1, (int)order["team_id"][0]);
            Assert.Equal(1, (int)order["warehouse_id"][0]);
            Assert.Empty(Device.Alerts);
        }

        [Fact]
        public async Task DeleteQuotationAfterConfirming()
        {
            OpenOrder("SO1105");
            Device.Menu("menu_edit");
            // In edit mode the done menu item turns into Delete for this quotation.
            Assert.Contains("menu: menuRolesDone \"Delete\"", Device.Screen());
            Device.Menu("menuRolesDone");
            Device.Button("positive");

            // After the positive answer the record is gone from the server, so the id search
            // returns nothing.
            Assert.Empty(await Search("sale.order", new JArray { new JArray("id", "=", 1105) }, "name"));
            Assert.Equal(new[] { LocalizationResources.DeleteQuotationAlert }, Device.Alerts);
            Assert.IsType<QuotationActivity>(Device.TopActivity);
        }

        [Fact]
        public async Task ConfirmCancelAndSetBackToQuotation()
        {
            OpenOrder("SO1104");
            SheetAction("Confirm Sale");
            // Confirming changes the state on the server to "sale", and the sheet then offers
            // Create Invoice in place of Confirm Sale.
            Assert.Equal("sale", (string)(await Read("sale.order", 1104, "state"))["state"]);
            Assert.Contains("Create Invoice", Screen.Texts("txtName"));
            Assert.DoesNotContain("Confirm Sale", Screen.Texts("txtName"));
            Device.Back();
            // Two Backs leave the details and the Quotations list and return to the Sales hub,
            // where row 1 opens Orders.
            Device.Back();

            Device.Tap("rltMain", 1);
            Device.Type("edtSearchView", "SO1106");
            Device.Tap("sticky_list_header", 0);
            SheetAction("Cancel");
            Assert.Equal("cancel", (string)(await Read("sale.order", 1106, "state"))["state"]);
            Assert.Contains("Set to Quotation", Screen.Texts("txtName"));
            SheetAction("Set to Quotation");
            // Set to Quotation takes a cancelled order back to "draft", and Confirm Sale is
            // offered again.
            Assert.Equal("draft", (string)(await Read("sale.order", 1106, "state"))["state"]);
            Assert.Contains("Confirm Sale", Screen.Texts("txtName"));
            Assert.Empty(Device.Alerts);
            // Cancelled by someone else meanwhile: the server's refusal shows, not "confirmed".
            await app.CallKwAsync("sale.order", "action_cancel", new JArray(1106));
            SheetAction("Confirm Sale");
            // The confirmation toast must not show when the server refused the call.
            Assert.False(Toasted(Text(DroidString.str_sale_order_confirm)));
            Assert.Equal(new[] { "You cannot confirm the order SO1106 in the state cancel." }, Device.Alerts);
        }

        [Fact]
        public async Task InvoiceTheOrderedLinesOfAnOrder()
        {
            OpenOrder("SO1101", orders: true);
            SheetAction("Create Invoice");
            foreach (var option in new[] { "Invoiceable lines", "Invoiceable lines (deduct down payments)", "Down payment (percentage)", "Down payment (fixed amount)" })
                Assert.Contains($"RadioButton \"{option}\" [ ]", Device.Screen());
            Device.Tap("InvoiceableLine");
            Device.Tap("btnCreateInvoice");
            // Creating the invoice raises this alert, which the positive button then closes.
            Assert.Equal(new[] { LocalizationResources.createInvoiceAlert }, Device.Alerts);
            Device.Button("positive");

            Assert.IsType<QuotationDetailsActivity>(Device.TopActivity);
            var order = await Read("sale.order", 1101, "invoice_ids", "invoice_status");
            Assert.Equal("invoiced", (string)order["invoice_status"]);
            // Last() takes the newest invoice id, the one this test just created.
            var invoice = await Read("account.invoice", (int)order["invoice_ids"].Last(), "origin", "state", "partner_id", "amount_untaxed", "amount_total", "invoice_line_ids");
            Assert.Equal("SO1101", (string)invoice["origin"]);
            Assert.Equal("draft", (string)invoice["state"]);
            Assert.Equal(1101, (int)invoice["partner_id"][0]);
            // 3 x 170 = 510 untaxed, and 601.8 means 91.8 of tax on top.
            Assert.Equal(601.8, (double)invoice["amount_total"]);
            var line = await Read("account.invoice.line", (int)invoice["invoice_line_ids"][0], "product_id", "quantity", "price_unit", "invoice_line_tax_ids");
            Assert.Equal(2, (int)line["product_id"][0]);
            Assert.Equal(3, (double)line["quantity"]);
            Assert.Equal(170, (double)line["price_unit"]);
        }

        [Fact]
        public async Task DownPaymentsByPercentageAndFixedAmountAskForAmountIncomeAccountAndTaxes()
        {
            OpenOrder("SO1102", orders: true);
            SheetAction("Create Invoice");
            Device.Tap("DownPaymentPercentage");
            Device.Type("edtDownPaymentAmount", "");
            // The checks come in a fixed order, one at a time: empty amount, then income account,
            // then customer taxes.
            Device.Tap("btnCreateInvoice");
            Assert.True(Toasted(Text(DroidString.DownPayment_Amount_cant_empty)));
            Device.Type("edtDownPaymentAmount", "10");
            Device.Tap("btnCreateInvoice");
            Assert.True(Toasted(Text(DroidString.Please_select_Income_account)));
            Device.Tap("rltIncomeAccount");
            // Accounts and taxes share one picker list, so rows are found by their txtTaxesName
            // label.
            Device.Tap("lstCountrys", Array.IndexOf(Screen.Texts("txtTaxesName"), "400000 Product Sales"));
            Device.Tap("btnCreateInvoice");
            Assert.True(Toasted(Text(DroidString.Please_select_atleast_one_customer_taxes)));
            Device.Tap("rltCustomerTaxes");
            Device.Tap("lstCountrys", Array.IndexOf(Screen.Texts("txtTaxesName"), "GST 18%"));
            Device.Tap("txtDone");
            Device.Tap("btnCreateInvoice");
            Device.Button("positive");

            SheetAction("Create Invoice");
            Device.Tap("DownPaymentFixedAmount");
            Device.Type("edtDownPaymentAmount", "100");
            Device.Tap("rltIncomeAccount");
            Device.Tap("lstCountrys", Array.IndexOf(Screen.Texts("txtTaxesName"), "400000 Product Sales"));
            Device.Tap("rltCustomerTaxes");
            Device.Tap("lstCountrys", Array.IndexOf(Screen.Texts("txtTaxesName"), "VAT 12%"));
            Device.Tap("txtDone");
            Device.Tap("btnCreateInvoice");
            Device.Button("positive");

            Assert.Equal(new[] { LocalizationResources.createInvoiceAlert, LocalizationResources.createInvoiceAlert }, Device.Alerts);
            var order = await Read("sale.order", 1102, "invoice_ids", "invoice_status");
            // Down payments alone leave the order "to invoice".
            Assert.Equal("to invoice", (string)order["invoice_status"]);
            var invoices = await app.CallKwAsync("account.invoice", "read", order["invoice_ids"], new JArray("origin", "state", "amount_untaxed", "amount_tax", "invoice_line_ids"));
            // 10 % of the 405 untaxed order is 40.5, and GST 18% on it is 7.29; the fixed 100
            // under VAT 12% gives 12 of tax. TakeLast(2) takes the two new invoices in the order
            // they were made.
            Assert.Equal(new[] { "SO1102 draft 40.5+7.29", "SO1102 draft 100+12" }, invoices.TakeLast(2).Select(i => $"{i["origin"]} {i["state"]} {i["amount_untaxed"]}+{i["amount_tax"]}"));
            var line = await Read("account.invoice.line", (int)invoices.Last()["invoice_line_ids"][0], "account_id", "invoice_line_tax_ids");
            Assert.Equal(2, (int)line["account_id"][0]);
            // The fixed-amount line carries 1100, the tax picked as VAT 12%.
            Assert.Equal(new[] { 1100 }, line["invoice_line_tax_ids"].Select(t => (int)t));
        }

        [Fact]
        public async Task TagScheduleMessageAndFollowersOnAQuotation()
        {
            OpenOrder("SO1100");
            SheetAction("Add Tag");
            // The second tag chip is Software, stored as tag id 2.
            Device.Tap("flexboxLayout", 1);
            Device.Tap("imgSave");
            Assert.Contains("Chip \"Software\"", Device.Screen());
            Assert.Equal(new[] { 2 }, (await Read("sale.order", 1100, "tag_ids"))["tag_ids"].Select(t => (int)t));

            SheetAction("Schedule Activity");
            Device.Tap("rltActivityLayout");
            Device.Tap("lstProject", 1);
            Device.Tap("rltAssignLayout");
            Pick("Marc", "lstData");
            Device.Type("edtSummary", "Call about the delivery date");
            Device.Menu("menu_item_toolbar_action");
            Assert.Contains("Call about the delivery date for Marc Demo", string.Join("\n", Screen.Texts("txtTime")));
            // Single fails unless exactly one activity with this summary is linked to order 1100.
            var activity = (await Search("mail.activity", new JArray { new JArray("res_id", "=", 1100), new JArray("summary", "=", "Call about the delivery date") }, "res_model", "user_id")).Single();
            Assert.Equal("sale.order", (string)activity["res_model"]);
            // Marc Demo is user 6 on the server.
            Assert.Equal(6, (int)activity["user_id"][0]);

            Device.Tap("rltHistoryLine");
            Device.Tap("rltAttachments");
            Device.Type("edt_write", "The customer asked for a delivery in May.");
            Device.Tap("img_ok");
            Assert.Contains("The customer asked for a delivery in May.", Screen.Texts("txtAttachmentsDescription"));
            // The note written in the history is stored as one mail.message on the order.
            Assert.Single(await Search("mail.message", new JArray { new JArray("model", "=", "sale.order"), new JArray("res_id", "=", 1100), new JArray("body", "ilike", "delivery in May") }, "body"));
            Device.Back();

            Device.Tap("rltFollow");
            Device.Type("edt_search", "Brandon");
            Device.Tap("lst_quotation_follower", 0);
            Assert.Contains("Brandon Freeman", Screen.Texts("txtFollowerName"));
            Device.Tap("rlt_add");
            Device.Type("edt_name", "Nina Patel");
            Device.Type("edt_email", "x@");
            Device.Tap("txt_done");
            // An email address without a domain is refused with an alert, and the new contact is
            // not added.
            Assert.Equal(new[] { LocalizationResources.InvalidEmail }, Device.Alerts);
            var followers = await Search("mail.followers", new JArray { new JArray("res_model", "=", "sale.order"), new JArray("res_id", "=", 1100) }, "partner_id");
            // Partner 5 is the follower added from the Brandon search.
            Assert.Contains(5, followers.Select(f => (int)f["partner_id"][0]));

            Device.Button("positive");
            Device.Tap("txt_cancel");
            // Each tap removes the first remaining follower row, so two taps clear both before the
            // save.
            Device.Tap("imgCancel", 0);
            Device.Tap("imgCancel", 0);
            Device.Tap("txt_save");
            Assert.Empty(await Search("mail.followers", new JArray { new JArray("res_model", "=", "sale.order"), new JArray("res_id", "=", 1100) }, "partner_id"));
            Assert.DoesNotContain("imgFollowProfile", Device.Screen());
        }
    }
}
