/*
 * Shows one invoice's details in a RecyclerView that holds a single header row. The adapter keeps
 * four values: the invoice model, the customer string, the invoice line list and a second invoice
 * model. OnCreateViewHolder inflates the header layout into an InvoiceDetailsViewHolder, and
 * OnBindViewHolder passes those four values to its BindData. BindData shows or hides each optional
 * section and builds a nested InvoiceLineAdapter for the line list. UpdateItem swaps in new values
 * and calls NotifyDataSetChanged, which makes the RecyclerView call OnBindViewHolder again and
 * refresh the row.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.App;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter.Invoice
{
    using Activity = Android.App.Activity;
    /// <summary>
    /// Adapter whose whole content is one header row; the invoice lines are drawn by a second
    /// RecyclerView nested inside that row, not by this adapter.
    /// </summary>
    public class InvoiceDetailsAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Passed on to every view holder it creates, which uses it for fonts and for the nested
        /// list's layout manager.
        /// </summary>
        Activity _context;
        InvoiceModel _invoiceViewModel;
        string _customer;
        List<InvoiceLineModel> _lstOrderLineModels;
        /// <summary>
        /// Held only to be passed on to BindData, which hands it to InvoiceLineAdapter together
        /// with the line list.
        /// </summary>
        InvoiceModel _invoiceViewLineModel;

        /// <summary>
        /// Used both as the header's view type and as the row count, so changing this public
        /// mutable static changes both at once; with its value 1 there is exactly one row, at
        /// position 0.
        /// </summary>
        public static int View_Header = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:GarteVel.Droid.Adapter.Invoice.InvoiceDetailsAdapter"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="invoiceViewModel">Invoice view model.</param>
        /// <param name="customer">Customer.</param>
        /// <param name="lstOrderLineModels">Lst order line models.</param>
        /// <param name="invoiceViewLineModel">Invoice view line model.</param>
        public InvoiceDetailsAdapter(Activity context, InvoiceModel invoiceViewModel, string customer, List<InvoiceLineModel> lstOrderLineModels, InvoiceModel invoiceViewLineModel)
        {
            _context = context;
            _invoiceViewModel = invoiceViewModel;
            _customer = customer;
            _lstOrderLineModels = lstOrderLineModels;
            _invoiceViewLineModel = invoiceViewLineModel;
        }

        /// <summary>
        /// Gets the number of elements in the data set represented by this Adapter.
        /// </summary>
        /// <value>The item count.</value>
        public override int ItemCount
        {
            // Returns View_Header rather than a list count, so the number of invoice lines never
            // affects how many rows this adapter has.
            get { return View_Header; }
        }

        /// <summary>
        /// Get the view type of the item at position for the purposes of item recycling.
        /// </summary>
        /// <returns>The item view type.</returns>
        /// <param name="position">Position of the item whose data we want within the adapter's
        /// data set.</param>
        public override int GetItemViewType(int position)
        {
            // Position 0 maps to the header type; any other position returns its own index, but
            // with ItemCount 1 only position 0 is ever requested.
            if (position == 0)
            {
                return View_Header;
            }
            else
            {
                return position;
            }
        }

        /// <summary>
        /// Binds the data to the view holder.
        /// </summary>
        /// <param name="holder">Holder.</param>
        /// <param name="position">Position.</param>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {

            try
            {
                // The view type is worked out again from the position, so only the header row is
                // bound and any other type is left untouched.
                var itemViewType = GetItemViewType(position);

                if (itemViewType == View_Header)
                {
                    // The `as` cast gives null for any other holder type, and BindData then throws
                    // a NullReferenceException that the catch below logs.
                    var vh = holder as InvoiceDetailsViewHolder;

                    vh.BindData(_invoiceViewModel, _customer, _lstOrderLineModels, _invoiceViewLineModel);
                }
            }
            catch (Exception e)
            {
                // Binding errors are logged and not rethrown, so a failure part-way leaves the row
                // partly bound rather than crashing the list.
                e.LogException();
            }
        }

        /// <summary>
        /// Creates the view holder for the given view type.
        /// </summary>
        /// <returns>The view holder.</returns>
        /// <param name="parent">Parent.</param>
        /// <param name="viewType">View type.</param>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // A holder is built only for the header type; for any other view type this method
            // returns null.
            if (viewType == View_Header)
            {

                // attachToRoot is false because the RecyclerView attaches the row itself; passing
                // parent still lets the layout's parameters be resolved against it.
                var itemView = LayoutInflater.From(parent.Context).
                    Inflate(Resource.Layout.row_invoice_detail_header, parent, false);

                return new InvoiceDetailsViewHolder(itemView, _context, this);
            }

            // Reached only for a view type other than View_Header.
            return null;
        }

        /// <summary>
        /// Updates the item.
        /// </summary>
        /// <param name="invoiceViewModel">Invoice view model.</param>
        /// <param name="customer">Customer.</param>
        /// <param name="lstOrderLineModels">Lst order line models.</param>
        /// <param name="invoiceViewLineModel">Invoice view line model.</param>
        public void UpdateItem(InvoiceModel invoiceViewModel, string customer, List<InvoiceLineModel> lstOrderLineModels, InvoiceModel invoiceViewLineModel)
        {
            try
            {

                // All four references are replaced together, so the next bind never mixes old and
                // new data.
                _invoiceViewModel = invoiceViewModel;
                _customer = customer;
                _lstOrderLineModels = lstOrderLineModels;
                _invoiceViewLineModel = invoiceViewLineModel;
                // Makes the RecyclerView rebind position 0 through OnBindViewHolder, which calls
                // BindData with the values just stored.
                NotifyDataSetChanged();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
    }

    /// <summary>
    /// Holds the header row's views, which are looked up once in the constructor, and fills them
    /// from the invoice data on every BindData call.
    /// </summary>
    public class InvoiceDetailsViewHolder : RecyclerView.ViewHolder
    {
        Activity _activity;
        InvoiceDetailsAdapter _invoiceDetailsAdapter;
        /// <summary>
        /// Copies of the last values given to BindData; the holder only writes them and reads them
        /// back within BindData.
        /// </summary>
        InvoiceModel _item;
        string _customer;
        List<InvoiceLineModel> _lstorderLineModels;
        InvoiceModel _invoiceViewLineModel;

        #region Variables

        private TextView txtCustomer { get; set; }
        private TextView txtDeliveveredBy { get; set; }
        private TextView txtInvoiceDate { get; set; }
        private TextView txtExpirationDate { get; set; }
        private RecyclerView recyclerViewInvoiceLine { get; set; }
        private TextView txtDeliveredByValue { get; set; }
        private TextView txtPaymentTermsValue { get; set; }
        private TextView txtItems { get; set; }
        private View viewItem { get; set; }
        private View viewDivider { get; set; }
        private LinearLayout lnrInvoiceCustomer { get; set; }
        private LinearLayout lnrDeliveredBy { get; set; }
        private LinearLayout lnrPaymentTerms { get; set; }
        private LinearLayout lnrInvoiceDate { get; set; }
        private LinearLayout lnrDueDate { get; set; }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="T:GarteVel.Droid.Adapter.Invoice.InvoiceDetailsViewHolder"/> class.
        /// </summary>
        /// <param name="itemView">Item view.</param>
        /// <param name="activity">Activity.</param>
        public InvoiceDetailsViewHolder(View itemView, Activity activity, InvoiceDetailsAdapter invoiceDetailsAdapter) : base(itemView)
        {
            // The lookups and font settings share one try, so a missing view id stops at the first
            // null dereference and leaves every later property unset; the error is logged rather
            // than thrown.
            try
            {
                _activity = activity;
                _invoiceDetailsAdapter = invoiceDetailsAdapter;
                txtCustomer = itemView.FindViewById<TextView>(Resource.Id.txtCustomer);
                txtDeliveveredBy = itemView.FindViewById<TextView>(Resource.Id.txtDeliveveredBy);
                txtDeliveredByValue = itemView.FindViewById<TextView>(Resource.Id.txtDeliveredByValue);
                txtInvoiceDate = itemView.FindViewById<TextView>(Resource.Id.txtInvoiceDate);
                txtExpirationDate = itemView.FindViewById<TextView>(Resource.Id.txtExpirationDate);
                // Kept as a local because its text comes from the layout and only its typeface is
                // set here.
                TextView txtPaymentTerms = itemView.FindViewById<TextView>(Resource.Id.txtPaymentTerms);
                txtPaymentTermsValue = itemView.FindViewById<TextView>(Resource.Id.txtPaymentTermsValue);
                txtItems = itemView.FindViewById<TextView>(Resource.Id.txtItems);
                viewItem = itemView.FindViewById<View>(Resource.Id.viewItem);
                viewDivider = itemView.FindViewById<View>(Resource.Id.viewDivider);
                lnrInvoiceCustomer = itemView.FindViewById<LinearLayout>(Resource.Id.lnrInvoiceCustomer);
                lnrDeliveredBy = itemView.FindViewById<LinearLayout>(Resource.Id.lnrDeliveredBy);
                lnrPaymentTerms = itemView.FindViewById<LinearLayout>(Resource.Id.lnrPaymentTerms);
                lnrInvoiceDate = itemView.FindViewById<LinearLayout>(Resource.Id.lnrInvoiceDate);
                lnrDueDate = itemView.FindViewById<LinearLayout>(Resource.Id.lnrDueDate);
                recyclerViewInvoiceLine = itemView.FindViewById<RecyclerView>(Resource.Id.recyclerViewInvoiceLine);
                // The nested list needs a layout manager before it can measure or draw the adapter
                // that BindData attaches to it.
                recyclerViewInvoiceLine.SetLayoutManager(new LinearLayoutManager(activity));
                // Medium is used for the values and headings, and Regular for the two label texts,
                // Delivered By and Payment Terms.
                txtItems.SetTypeface(FontFactory.GetRobotoMedium(_activity), TypefaceStyle.Normal);
                txtCustomer.SetTypeface(FontFactory.GetRobotoMedium(_activity), TypefaceStyle.Normal);
                txtDeliveveredBy.SetTypeface(FontFactory.GetRobotoRegular(_activity), TypefaceStyle.Normal);
                txtDeliveredByValue.SetTypeface(FontFactory.GetRobotoMedium(_activity), TypefaceStyle.Normal);
                txtInvoiceDate.SetTypeface(FontFactory.GetRobotoMedium(_activity), TypefaceStyle.Normal);
                txtExpirationDate.SetTypeface(FontFactory.GetRobotoMedium(_activity), TypefaceStyle.Normal);
                txtPaymentTerms.SetTypeface(FontFactory.GetRobotoRegular(_activity), TypefaceStyle.Normal);
                txtPaymentTermsValue.SetTypeface(FontFactory.GetRobotoMedium(_activity), TypefaceStyle.Normal);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Binds the data.
        /// </summary>
        /// <param name="item">Item.</param>
        /// <param name="customer">Customer.</param>
        /// <param name="lstorderLineModels">Lstorder line models.</param>
        /// <param name="invoicevewlinemodel">Invoicevewlinemodel.</param>
        public void BindData(InvoiceModel item, string customer, List<InvoiceLineModel> lstorderLineModels, InvoiceModel invoicevewlinemodel)
        {
            try
            {

                _item = item;
                _customer = customer;
                _lstorderLineModels = lstorderLineModels;
                _invoiceViewLineModel = invoicevewlinemodel;

                // Each optional section uses the same rule: a null or empty string makes it Gone,
                // so it takes no space. For example, a PartnerShippingName of "" hides
                // lnrDeliveredBy, while its text is still set to "".
                lnrDeliveredBy.Visibility = !string.IsNullOrEmpty(_item.PartnerShippingName) ? ViewStates.Visible : ViewStates.Gone;
                txtDeliveredByValue.Text = _item.PartnerShippingName;
                lnrInvoiceCustomer.Visibility = !string.IsNullOrEmpty(_customer) ? ViewStates.Visible : ViewStates.Gone;
                txtCustomer.Text = _customer;
                lnrPaymentTerms.Visibility = !string.IsNullOrEmpty(_item.PaymentTermName) ? ViewStates.Visible : ViewStates.Gone;
                txtPaymentTermsValue.Text = _item.PaymentTermName;

                // The date rows are only hidden when empty and their text is not cleared, so a
                // reused row keeps the old date text out of sight.
                lnrInvoiceDate.Visibility = !string.IsNullOrEmpty(_item.InvoiceDate) ? ViewStates.Visible : ViewStates.Gone;
                lnrDueDate.Visibility = !string.IsNullOrEmpty(_item.DueDate) ? ViewStates.Visible : ViewStates.Gone;

                if (!string.IsNullOrEmpty(_item.InvoiceDate))
                {
                    // The stored string is parsed with the invariant culture and reformatted with
                    // Utils.DateFormat; an unparseable value throws FormatException, which skips
                    // every later step and is logged.
                    txtInvoiceDate.Text = DateTime.Parse(_item.InvoiceDate, CultureInfo.InvariantCulture).ToString(Utils.DateFormat);
                }

                if (!string.IsNullOrEmpty(_item.DueDate))
                {
                    txtExpirationDate.Text = DateTime.Parse(_item.DueDate, CultureInfo.InvariantCulture).ToString(Utils.DateFormat);
                }

                // A null list changes nothing, so the items section keeps whatever visibility the
                // layout or an earlier bind gave it.
                if (_lstorderLineModels != null)
                {
                    if (_lstorderLineModels.Count > 0)
                    {
                        txtItems.Visibility = ViewStates.Visible;
                        viewItem.Visibility = ViewStates.Visible;
                        viewDivider.Visibility = ViewStates.Visible;
                        recyclerViewInvoiceLine.Visibility = ViewStates.Visible;
                        // A new InvoiceLineAdapter is built on every bind, replacing the nested
                        // list's previous adapter instead of updating it.
                        InvoiceLineAdapter invoiceLineAdapter = new InvoiceLineAdapter(_activity, _invoiceViewLineModel, _lstorderLineModels);
                        recyclerViewInvoiceLine.SetAdapter(invoiceLineAdapter);
                    }
                    else
                    {
                        // An empty list hides the heading, both separator views and the nested
                        // list, so no empty "items" block is shown.
                        recyclerViewInvoiceLine.Visibility = ViewStates.Gone;
                        txtItems.Visibility = ViewStates.Gone;
                        viewItem.Visibility = ViewStates.Gone;
                        viewDivider.Visibility = ViewStates.Gone;
                    }
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
    }
}
