/*
 * Builds the order-line list for the create-quotation screen: a RecyclerView adapter that shows
 * one row per entry in the view model's UpdatedOderlineItems, followed by a single footer row with
 * the untaxed amount, taxes, round-off and total. OnCreateViewHolder and OnBindViewHolder pick the
 * row kind from GetItemViewType, which treats the position just past the last item as the footer.
 * The footer holder reads and writes round-off state on the hosting CreateQuotationActivity's view
 * model and its previousRoundOffCountValue, so the context must be that activity. Choosing a
 * round-off mode goes through a dialog fragment and then QuotationUpdateCart on the activity.
 * Typing a manual amount reruns the view model's totals calculation asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity.CRM;
using GarteVel.Droid.Helper;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.ViewModels;

namespace GarteVel.Droid.Adapter.CRM
{
    /// <summary>
    /// Row kinds are told apart only by position: positions below the item count are order lines,
    /// and the position equal to the count is the footer.
    /// </summary>
    public class CreateQuotationOrderLineAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Holds the totals footer; it is created once per footer view and rebound through BindData
        /// whenever the footer position is refreshed.
        /// </summary>
        public class OrderLineFooterViewHolder : RecyclerView.ViewHolder
        {
            /// <summary>
            /// Cast to CreateQuotationActivity throughout, so the holder depends on that activity
            /// type for the view model, the fragment manager and the shared previous round-off
            /// text.
            /// </summary>
            Android.App.Activity _context;

            //Define the Control
            public TextView txtUntaxedAmountValue { get; set; }
            /// <summary>
            /// Editable only when the round-off mode is Manual; its TextChanged handler drives
            /// recalculation.
            /// </summary>
            public EditText txtRoundOffAmountValue { get; set; }
            public TextView txtTaxesValue { get; set; }
            public TextView txtTotalValue { get; set; }
            public RelativeLayout rltAmountoffRoundValue { get; set; }
            public TextView txtQuoationAmountoffRoundValue { get; set; }
            public ProgressBar progRoundOffAmount { get; set; }

            /// <summary>
            /// Gates TextChanged so an edit to the round-off field triggers recalculation only
            /// while the mode is Manual; it is recomputed from the mode in the constructor,
            /// BindData and AddApplyRoundOff.
            /// </summary>
            bool canChangeRoundOff;

            /// <summary>
            /// Starts as the name of the ApplyRoundOff enum's zero value and is replaced by the
            /// bound mode in BindData; it is passed to the dialog as the current selection.
            /// </summary>
            public string strApplyRoundOff = default(ApplyRoundOff).ToString();

            /// <summary>
            /// Set only in BindData, so TxtRoundOffAmountValue_TextChanged reads its totals from
            /// whichever view model was last bound.
            /// </summary>
            CreateQuotationViewModel _createQuotationViewModel;

            /// <summary>
            /// Reads the activity's view model directly, so OrderlineCounting must already be set
            /// when the footer is created; if it is not, the exception is caught and logged and the
            /// rest of the setup is skipped, leaving handlers unattached.
            /// </summary>
            public OrderLineFooterViewHolder(View v, Android.App.Activity context) : base(v)
            {
                try
                {
                    _context = context;

                    TextView txtUntaxedAmount = v.FindViewById<TextView>(Resource.Id.txtUntaxedAmount);
                    TextView txtRoundOffAmount = v.FindViewById<TextView>(Resource.Id.txtRoundOffAmount);
                    TextView txtTaxes = v.FindViewById<TextView>(Resource.Id.txtTaxes);

                    txtUntaxedAmountValue = v.FindViewById<TextView>(Resource.Id.txtUntaxedAmountValue);
                    txtRoundOffAmountValue = v.FindViewById<EditText>(Resource.Id.txtRoundOffAmountValue);
                    TextView txtAmountoffRound = v.FindViewById<TextView>(Resource.Id.txtAmountoffRound);
                    txtTaxesValue = v.FindViewById<TextView>(Resource.Id.txtTaxesValue);
                    txtTotalValue = v.FindViewById<TextView>(Resource.Id.txtTotalValue);
                    TextView txtTotal = v.FindViewById<TextView>(Resource.Id.txtTotal);

                    rltAmountoffRoundValue = v.FindViewById<RelativeLayout>(Resource.Id.rltAmountoffRoundValue);
                    TextView txtQuoationAmountoffRound = v.FindViewById<TextView>(Resource.Id.txtQuoationAmountoffRound);
                    txtQuoationAmountoffRoundValue = v.FindViewById<TextView>(Resource.Id.txtQuoationAmountoffRoundValue);

                    TextView CurrencyValue = v.FindViewById<TextView>(Resource.Id.CurrencyValue);
                    LinearLayout llQuotationOrderLineAmount = v.FindViewById<LinearLayout>(Resource.Id.llQuotationOrderLineAmount);
                    progRoundOffAmount = v.FindViewById<ProgressBar>(Resource.Id.progRoundOffAmount);

                    //Set Progress Color
                    progRoundOffAmount.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                    txtUntaxedAmount.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                    txtRoundOffAmount.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                    txtTaxes.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);

                    txtUntaxedAmountValue.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                    txtRoundOffAmountValue.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                    txtTaxesValue.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                    txtTotalValue.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                    txtAmountoffRound.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                    txtTotal.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                    txtQuoationAmountoffRound.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                    txtQuoationAmountoffRoundValue.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);

                    txtTaxes.SetTextColor(Utils.TopNavBackgroundColor);
                    txtTotalValue.SetTextColor(Utils.TopNavBackgroundColor);

                    // Decides editability from the activity's current mode before any data is
                    // bound, so the field starts in the right state.
                    if (((CreateQuotationActivity)_context)._createQuotationViewModel.OrderlineCounting.applyRoundOff == ApplyRoundOff.Manual.ToString())
                    {
                        canChangeRoundOff = true;
                    }
                    else
                    {
                        canChangeRoundOff = false;
                    }

                    if (((CreateQuotationActivity)_context)._createQuotationViewModel.OrderlineCounting.applyRoundOff == ApplyRoundOff.Manual.ToString())
                    {
                        txtRoundOffAmountValue.Enabled = true;
                    }
                    else
                    {
                        txtRoundOffAmountValue.Enabled = false;
                    }

                    // The currency label is a fixed rupee sign, matching the prefix used on each
                    // amount value.
                    CurrencyValue.Text = "₹";

                    // Gives the amount block a custom gray and white background drawable.
                    llQuotationOrderLineAmount.Background = DrawableUtils.CustomDrawable(Android.Graphics.Color.Gray, 2, 1, (int)Android.Graphics.Color.White);

                    // Unsubscribing before subscribing keeps exactly one handler attached even if
                    // this setup runs again on the same views.
                    rltAmountoffRoundValue.Click -= RltAmountoffRoundValue_Click;
                    rltAmountoffRoundValue.Click += RltAmountoffRoundValue_Click;

                    txtRoundOffAmountValue.TextChanged -= TxtRoundOffAmountValue_TextChanged;
                    txtRoundOffAmountValue.TextChanged += TxtRoundOffAmountValue_TextChanged;
                }
                catch (Exception ex)
                {
                    ExceptionExtension.LogException(ex);
                }
            }

            //Bind the data
            public void BindData(CreateQuotationViewModel createQuotationViewModel)
            {
                try
                {
                    _createQuotationViewModel = createQuotationViewModel;

                    if (_createQuotationViewModel.OrderlineCounting != null)
                    {
                        if (_createQuotationViewModel.OrderlineCounting.applyRoundOff == ApplyRoundOff.Manual.ToString())
                        {
                            canChangeRoundOff = true;
                        }
                        else
                        {
                            canChangeRoundOff = false;
                        }

                        // Amounts are shown as the rupee sign, a space and the value as formatted
                        // by string.Format, for example an untaxed amount of 100 becomes "₹ 100".
                        txtUntaxedAmountValue.Text = string.Format("{0} {1}", "₹", _createQuotationViewModel.OrderlineCounting.amount_untaxed);
                        txtTaxesValue.Text = string.Format("{0} {1}", "₹", _createQuotationViewModel.OrderlineCounting.amount_tax);
                        txtRoundOffAmountValue.Text = _createQuotationViewModel.OrderlineCounting.amountRoundOff.ToString();
                        ((CreateQuotationActivity)_context).previousRoundOffCountValue = _createQuotationViewModel.OrderlineCounting.amountRoundOff.ToString();
                        txtTotalValue.Text = string.Format("{0} {1}", "₹", _createQuotationViewModel.OrderlineCounting.amount_total);
                        txtQuoationAmountoffRoundValue.Text = _createQuotationViewModel.OrderlineCounting.applyRoundOff;
                        // Keeps the current mode so the dialog opens with it preselected.
                        strApplyRoundOff = _createQuotationViewModel.OrderlineCounting.applyRoundOff;

                        // Non-manual modes also make the field unclickable; the Manual branch
                        // re-enables it but leaves Clickable untouched.
                        if (_createQuotationViewModel.OrderlineCounting.applyRoundOff == ApplyRoundOff.Manual.ToString())
                        {
                            txtRoundOffAmountValue.Enabled = true;
                        }
                        else
                        {
                            txtRoundOffAmountValue.Enabled = false;
                            txtRoundOffAmountValue.Clickable = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionExtension.LogException(ex);
                }
            }

            #region Events
            /// <summary>
            /// Opens the round-off mode picker; without a network connection the tap is ignored.
            /// </summary>
            private void RltAmountoffRoundValue_Click(object sender, EventArgs e)
            {
                try
                {
                    if (!Utils.IsNetworkAvailable)
                        return;

                    var ft = ((CreateQuotationActivity)_context).SupportFragmentManager.BeginTransaction();
                    // Any fragment already tagged "dialog" is removed in the same transaction so
                    // only one picker is shown at a time.
                    var prev = ((CreateQuotationActivity)_context).SupportFragmentManager.FindFragmentByTag("dialog");
                    if (prev != null)
                    {
                        ft.Remove(prev);
                    }

                    // Adding the transaction to the back stack lets the back button undo the
                    // dialog.
                    ft.AddToBackStack(null);

                    var createQuotationOrderLinePopupDialogFragment = Fragments.ApplyRoundOffDialogFragment.NewInstace(strApplyRoundOff);
                    createQuotationOrderLinePopupDialogFragment.Show(ft, "dialog");
                    // The selection callback is attached after Show; each tap creates a new
                    // fragment with its own subscription.
                    createQuotationOrderLinePopupDialogFragment.AddApplyRoundOff += AddApplyRoundOff;
                }
                catch (Exception ex)
                {
                    ExceptionExtension.LogException(ex);
                }
            }

            /// <summary>
            /// Receives the chosen mode name from the dialog, stores it on the activity's view
            /// model and asks the activity to refresh the cart through QuotationUpdateCart.
            /// </summary>
            private void AddApplyRoundOff(string applyRoundOff)
            {
                try
                {
                    ((CreateQuotationActivity)_context)._createQuotationViewModel.OrderlineCounting.applyRoundOff = applyRoundOff;
                    txtQuoationAmountoffRoundValue.Text = applyRoundOff;

                    // Switching to NoRoundoff zeroes the stored round-off amount before the cart
                    // refresh, so the old manual value does not carry over.
                    if (((CreateQuotationActivity)_context)._createQuotationViewModel.OrderlineCounting.applyRoundOff == ApplyRoundOff.NoRoundoff.ToString())
                    {
                        ((CreateQuotationActivity)_context)._createQuotationViewModel.OrderlineCounting.amountRoundOff = 0;
                    }

                    // Only the edit gate changes here; the field's Enabled state follows the new
                    // mode on the next BindData.
                    if (applyRoundOff == ApplyRoundOff.Manual.ToString())
                    {
                        canChangeRoundOff = true;
                    }
                    else
                    {
                        canChangeRoundOff = false;
                    }

                    ((CreateQuotationActivity)_context).QuotationUpdateCart();
                }
                catch (Exception ex)
                {
                    ExceptionExtension.LogException(ex);
                }
            }

            /// <summary>
            /// Recalculates totals when the user changes the round-off amount; it acts only when
            /// the text differs from previousRoundOffCountValue and the mode is Manual.
            /// </summary>
            private async void TxtRoundOffAmountValue_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
            {
                try
                {
                    // Comparing with the stored previous text skips recalculation when the field
                    // is set to the value already recorded.
                    if (((CreateQuotationActivity)_context).previousRoundOffCountValue != txtRoundOffAmountValue.Text && canChangeRoundOff)
                    {
                        ((CreateQuotationActivity)_context)._createQuotationViewModel.OrderlineCounting.amountRoundOff = Convert.ToDouble(txtRoundOffAmountValue.Text);

                        // A positive amount goes through the round-off calculation, while zero or
                        // a negative amount recomputes plain totals for the selected price list;
                        // for example typing 5 takes the first path and typing 0 the second.
                        if (((CreateQuotationActivity)_context)._createQuotationViewModel.OrderlineCounting.amountRoundOff > 0)
                        {
                            // The spinner is visible only while the awaited calculation runs; if
                            // it throws, the catch below leaves the spinner showing.
                            progRoundOffAmount.Visibility = ViewStates.Visible;
                            await ((CreateQuotationActivity)_context)._createQuotationViewModel.OrderlineRoundOffAmountCounting(false);
                            progRoundOffAmount.Visibility = ViewStates.Invisible;
                        }
                        else
                        {
                            progRoundOffAmount.Visibility = ViewStates.Visible;
                            await ((CreateQuotationActivity)_context)._createQuotationViewModel.OrderlineAmountCounting(((CreateQuotationActivity)_context).SelectedPriceList.Id, false);
                            progRoundOffAmount.Visibility = ViewStates.Invisible;
                        }

                        // Only the total is refreshed here; untaxed and tax values keep their text
                        // until the next BindData.
                        txtTotalValue.Text = string.Format("{0} {1}", "₹", _createQuotationViewModel.OrderlineCounting.amount_total);
                        ((CreateQuotationActivity)_context).previousRoundOffCountValue = _createQuotationViewModel.OrderlineCounting.amountRoundOff.ToString();
                    }
                }
                catch (Exception ex)
                {
                    ExceptionExtension.LogException(ex);
                }
            }
            #endregion
        }

        /// <summary>
        /// One extra row is added for the footer, for example 3 order lines give 4 rows with the
        /// footer at position 3.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                return _createQuotationViewModel.UpdatedOderlineItems.Count + LAYOUT_CHILD;
            }
        }

        /// <summary>
        /// Both values are view type ids, and LAYOUT_CHILD being 1 is also what ItemCount adds for
        /// the footer row.
        /// </summary>
        static int LAYOUT_FOOTER = 0, LAYOUT_CHILD = 1;

        Android.App.Activity _context;

        /// <summary>
        /// Only stores the references; no views are created until the RecyclerView asks for rows.
        /// </summary>
        public CreateQuotationOrderLineAdapter(Android.App.Activity context, OrderlineCountingModelsub orderlineCountingModelSub, CreateQuotationViewModel createQuotationViewModel)
        {
            try
            {
                _context = context;
                _orderlineCountingModelSub = orderlineCountingModelSub;
                _createQuotationViewModel = createQuotationViewModel;
            }
            catch (Exception ex)
            {
                ExceptionExtension.LogException(ex);
            }
        }

        //Decide the list is footer or item
        public override int GetItemViewType(int position)
        {
            try
            {
                // Matching the item count exactly marks the last row as the footer, consistent
                // with ItemCount.
                if (position == _createQuotationViewModel.UpdatedOderlineItems.Count)
                    return LAYOUT_FOOTER;
                else
                    return LAYOUT_CHILD;
            }
            catch (Exception ex)
            {
                ExceptionExtension.LogException(ex);
            }

            return position;
        }

        /// <summary>
        /// Keeps the footer holder most recently bound.
        /// </summary>
        OrderLineFooterViewHolder orderLineFooterViewHolder;

        //Bind the List until list view completed
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                // The view type is recomputed from the position instead of taken from the holder,
                // so binding follows the current item count.
                var viewType = GetItemViewType(position);
                if (viewType == LAYOUT_FOOTER)
                {
                    orderLineFooterViewHolder = holder as OrderLineFooterViewHolder;
                    orderLineFooterViewHolder.BindData(_createQuotationViewModel);
                }
                else if (viewType == LAYOUT_CHILD)
                {
                    CreateQuotationOrderLineViewHolder childViewHolder = holder as CreateQuotationOrderLineViewHolder;
                    // The child row receives its item and its position, which also indexes into
                    // UpdatedOderlineItems.
                    childViewHolder.BindData(_createQuotationViewModel.UpdatedOderlineItems[position], position);
                }
            }
            catch (Exception ex)
            {
                ExceptionExtension.LogException(ex);
            }
        }

        //Create View
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            try
            {
                // The footer and child rows use different layouts and holder classes, matching the
                // ids returned by GetItemViewType.
                if (viewType == LAYOUT_FOOTER)
                {
                    var footerView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.CreateQuotationOrderlineCounting, parent, false);
                    // The adapter's context, not the parent's, is passed because the footer holder
                    // casts it to CreateQuotationActivity.
                    return new OrderLineFooterViewHolder(footerView, _context);
                }
                else if (viewType == LAYOUT_CHILD)
                {
                    var itemView = LayoutInflater.From(parent.Context).
                    Inflate(Resource.Layout.CreateQuotationOrderLineInner, parent, false);
                    return new CreateQuotationOrderLineViewHolder(itemView, _context);
                }
            }
            catch (Exception ex)
            {
                ExceptionExtension.LogException(ex);
            }
            return null;
        }

        OrderlineCountingModelsub _orderlineCountingModelSub;
        CreateQuotationViewModel _createQuotationViewModel;

        //Update the Item when background value passed
        public void UpdateItem(OrderlineCountingModelsub orderlineCountingModelSub, CreateQuotationViewModel createQuotationViewModel)
        {
            try
            {
                _orderlineCountingModelSub = orderlineCountingModelSub;
                _createQuotationViewModel = createQuotationViewModel;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ExceptionExtension.LogException(ex);
            }
        }

        //Update Footer
        public void UpdateFooterItem(CreateQuotationViewModel createQuotationViewModel)
        {
            try
            {
                _createQuotationViewModel = createQuotationViewModel;

                if (_createQuotationViewModel != null && _createQuotationViewModel.UpdatedOderlineItems != null)
                {
                    NotifyItemChanged(_createQuotationViewModel.UpdatedOderlineItems.Count);
                }
            }
            catch (Exception ex)
            {
                ExceptionExtension.LogException(ex);
            }
        }
    }
}
