/*
 * Shows the lines of an invoice being created in a RecyclerView and lets the user change
 * quantities or remove lines in place. The adapter holds the caller's list by reference. Each
 * holder binds one InvoiceLineModel and writes edits back into that same object, so the list
 * changes as the user edits. The plus, minus and editor handlers all change the quantity by
 * writing to the text field. That fires TextChanged, which is the one place the model's quantity
 * and subtotal are recomputed. Holders reach the host by casting the context to
 * CreateInvoiceActivity, which opens a line and rebinds the list.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.CRM;
using GarteVel.Models;
using Java.Lang;
using Newtonsoft.Json;

namespace GarteVel.Droid.Adapter.Invoice
{
    public class CreateInvoiceLineAdapter : RecyclerView.Adapter
    {
        Android.App.Activity _context;
        /// <summary>
        /// The same list object the caller passed in: quantity and delete edits change its elements
        /// directly.
        /// </summary>
        List<InvoiceLineModel> _lstInvoiceLine;

        public CreateInvoiceLineAdapter(Android.App.Activity context, List<InvoiceLineModel> lstInvoiceLine)
        {
            this._context = context;
            this._lstInvoiceLine = lstInvoiceLine;
        }

        public override int ItemCount
        {
            get
            {
                return _lstInvoiceLine.Count;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                CreateInvoicesLineViewHolder vh = holder as CreateInvoicesLineViewHolder;
                // The holder keeps the bound model object, so later clicks and edits on this row
                // act on _lstInvoiceLine[position].
                vh.BindData(_lstInvoiceLine[position]);
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // attachToRoot is false because the RecyclerView attaches the row itself; parent is
            // passed only so the layout parameters resolve.
            View view = LayoutInflater
            .From(parent.Context)
            .Inflate(Resource.Layout.fragment_createinvoice_item, parent, false);

            return new CreateInvoicesLineViewHolder(view, _context);
        }

        public void UpdateItem(List<InvoiceLineModel> lstInvoiceLine)
        {
            try
            {
                // Swaps the reference and redraws every row; holders rebound afterwards point at
                // the new list's objects.
                _lstInvoiceLine = lstInvoiceLine;
                NotifyDataSetChanged();
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }
    }

    public class CreateInvoicesLineViewHolder : RecyclerView.ViewHolder
    {
        Android.App.Activity _context;
        /// <summary>
        /// Replaced on every BindData; all event handlers below act on whichever line was bound
        /// last.
        /// </summary>
        InvoiceLineModel _item;

        ImageView imgMinus;
        LinearLayout lnrQuantity;
        RelativeLayout rltMinus, rltPlus;
        TextView txtProductName, txtUnitPriceTaxes, txtQuantity, txtMultiDiscount, txtDiscount, txtTotal;
        double priceSubTotal;
        int productId;
        CreateInvoicelineViewModel _createInvoicelineViewModel;

        public CreateInvoicesLineViewHolder(View itemView, Android.App.Activity context) : base(itemView)
        {
            try
            {
                _context = context;
                txtProductName = itemView.FindViewById<TextView>(Resource.Id.txtProductName);
                txtUnitPriceTaxes = itemView.FindViewById<TextView>(Resource.Id.txtUnitPriceTaxes);
                // These views are only styled or wired here, so they stay locals instead of
                // fields.
                TextView txtAccountTax = itemView.FindViewById<TextView>(Resource.Id.txtAccountTax);
                txtDiscount = itemView.FindViewById<TextView>(Resource.Id.txtDiscount);
                txtMultiDiscount = itemView.FindViewById<TextView>(Resource.Id.txtMultiDiscount);
                TextView txtQty = itemView.FindViewById<TextView>(Resource.Id.txtQty);
                ImageView imgDelete = itemView.FindViewById<ImageView>(Resource.Id.imgDelete);
                lnrQuantity = itemView.FindViewById<LinearLayout>(Resource.Id.lnrQuantity);
                rltMinus = itemView.FindViewById<RelativeLayout>(Resource.Id.rltMinus);
                imgMinus = itemView.FindViewById<ImageView>(Resource.Id.imgMinus);
                // Looked up as an EditText, so the user can type a quantity directly; TextChanged
                // and EditorAction below depend on that.
                txtQuantity = itemView.FindViewById<EditText>(Resource.Id.txtQuantity);
                rltPlus = itemView.FindViewById<RelativeLayout>(Resource.Id.rltPlus);
                ImageView imgPlus = itemView.FindViewById<ImageView>(Resource.Id.imgPlus);
                RelativeLayout rltMinusNew = itemView.FindViewById<RelativeLayout>(Resource.Id.rltMinusNew);
                RelativeLayout rltPlusNew = itemView.FindViewById<RelativeLayout>(Resource.Id.rltPlusNew);
                TextView txtQuantityTxt = itemView.FindViewById<TextView>(Resource.Id.txtQuantityTxt);
                txtTotal = itemView.FindViewById<TextView>(Resource.Id.txtTotal);

                txtMultiDiscount.Visibility = ViewStates.Gone;
                txtProductName.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                txtUnitPriceTaxes.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                txtAccountTax.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                txtDiscount.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                txtMultiDiscount.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                txtQty.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                txtQuantityTxt.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                txtTotal.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);

                rltMinus.SetBackgroundColor(new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(_context, Resource.Color.color_btn_minuscart_clasic)));
                txtQuantity.SetTextColor(Utils.TopNavBackgroundColor);
                rltPlus.SetBackgroundColor(Utils.TopNavBackgroundColor);

                // Removing before adding keeps exactly one subscription per event; the handlers
                // are never rewired, and each bind only changes _item.
                itemView.Click -= ItemView_Click;
                itemView.Click += ItemView_Click;

                imgDelete.Click -= BtnDeleteOrderLine_Click;
                imgDelete.Click += BtnDeleteOrderLine_Click;

                rltMinusNew.Click -= RltMinusNew_Click;
                rltMinusNew.Click += RltMinusNew_Click;

                rltPlusNew.Click -= RltPlusNew_Click;
                rltPlusNew.Click += RltPlusNew_Click;

                txtQuantity.EditorAction -= TxtQuantity_EditorAction;
                txtQuantity.EditorAction += TxtQuantity_EditorAction;

                txtQuantity.TextChanged -= TxtQuantity_TextChanged;
                txtQuantity.TextChanged += TxtQuantity_TextChanged;
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        public void BindData(InvoiceLineModel item)
        {
            try
            {
                // _item must be set before txtQuantity.Text is written below, because that write
                // fires TextChanged, which reads and updates _item.
                _item = item;
                productId = _item.ProductId;
                priceSubTotal = _item.PriceSubtotal;

                txtProductName.Text = _item.ProductName;
                txtDiscount.Text = string.Format("{0} : {1}", _context.Resources.GetString(Resource.String.discount), _item.Discount.ToString());
                txtMultiDiscount.Text = string.Format("{0} : {1}", _context.Resources.GetString(Resource.String.multidisc), _item.Discount.ToString());
                // If the field is enabled, this write runs TextChanged, which recomputes
                // _item.PriceSubtotal from the quantity, unit price and discount before the total
                // is shown.
                txtQuantity.Text = _item.Quantity.ToString();
                txtUnitPriceTaxes.Text = string.Format("{0} : {1}", _context.Resources.GetString(Resource.String.unitprice), "₹ " + _item.PriceUnit.ToString());
                // Total shows the stored subtotal; a quantity change recomputes it in TextChanged.
                txtTotal.Text = string.Format("{0} {1}", "₹", _item.PriceSubtotal);
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens the detail view for the bound line through the host activity.
        /// </summary>
        void ItemView_Click(object sender, EventArgs e)
        {
            try
            {
                (_context as Activity.Invoice.CreateInvoiceActivity).OpenInvoiceLineView(_item);
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Marks the line deleted, removes it from the view model's updated lines if it is not
        /// saved yet (a saved one stays there to be deleted on save), then has the activity
        /// rebind the list.
        /// </summary>
        void BtnDeleteOrderLine_Click(object sender, EventArgs e)
        {
            try
            {
                _item.IsDeleted = true;
                if (_item.Id == 0) (_context as Activity.Invoice.CreateInvoiceActivity)._createInvoiceViewModel.UpdatedOderlineItems.Remove(_item);
                (_context as Activity.Invoice.CreateInvoiceActivity).BindInvoiceLineData();
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        void RltPlusNew_Click(object sender, EventArgs e)
        {
            try
            {
                // Starts from 0 so that a field showing "0" becomes 1.
                int qty = 0;
                // Example: "2" is parsed, incremented and written back as "3", and that write
                // fires TextChanged to recompute the total; empty text fails to parse and is only
                // logged.
                if (!txtQuantity.Text.EqualsIgnoreCase("0"))
                {
                    qty = Integer.ParseInt(txtQuantity.Text);
                    qty++;
                    txtQuantity.Enabled = true;
                    txtQuantity.Text = qty.ToString();
                }
                else {
                    // Coming from zero, the minus control and the quantity row are shown again.
                    imgMinus.Visibility = ViewStates.Visible;
                    qty++;
                    txtQuantity.Enabled = true;
                    txtQuantity.Text = qty.ToString();
                    lnrQuantity.Visibility = ViewStates.Visible;
                }
                // Repeats the value TextChanged has already stored, so the model matches even when
                // the field is disabled and TextChanged skips it.
                _item.Quantity = qty;
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Subtracts one but not below 1 while the field is enabled: 3 becomes 2, and 1 stays 1.
        /// </summary>
        void RltMinusNew_Click(object sender, EventArgs e)
        {
            try
            {
                int qty = Integer.ParseInt(txtQuantity.Text);
                if (qty > 1)
                {
                    qty--;
                    // Writing the text fires TextChanged, which updates the model and the subtotal
                    // before the next line assigns the same quantity.
                    txtQuantity.Text = qty.ToString();
                }
                else {
                    // When the field is enabled, writing "0" makes TextChanged reset it to "1",
                    // so the model takes whatever the field shows afterwards.
                    txtQuantity.Text = "0";
                    qty = Integer.ParseInt(txtQuantity.Text);
                }
                _item.Quantity = qty;
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        void TxtQuantity_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                // A disabled field is left alone, so writes from the plus or minus buttons then
                // change only what is shown.
                if (txtQuantity.Enabled)
                {
                    if (txtQuantity.Text == "0")
                    {
                        // Setting "1" re-enters this handler, which stores quantity 1 and
                        // recomputes the subtotal; the outer call then just hides the keyboard and
                        // returns.
                        txtQuantity.Text = "1";
                        Utils.HideKeyboard(txtQuantity);
                        return;
                    }
                    int qty = 0;
                    if (!txtQuantity.Text.EqualsIgnoreCase("0"))
                    {
                        // Empty text, for example while the user is clearing the field, leaves the
                        // model unchanged but still shows the minus controls.
                        if (!string.IsNullOrEmpty(txtQuantity.Text))
                        {
                            qty = Integer.ParseInt(txtQuantity.Text);
                            _item.Quantity = qty;
                            var invoiceLine = new BaseTitleModel { Id = _item.ProductId };
                            // The subtotal is worked out again from the new quantity, the unit
                            // price and the discount, as the server does.
                            _item.PriceSubtotal = System.Math.Round(qty * _item.PriceUnit * (1 - _item.Discount / 100), 2);
                            // Example with a discount of 0: a quantity of 3 at a unit price of
                            // 33.333 gives 99.999, which rounds to 100.
                            txtTotal.Text = string.Format("{0} {1}", "₹", _item.PriceSubtotal);
                            if (_createInvoicelineViewModel != null && _createInvoicelineViewModel.ProductItem != null)
                            {
                                // The view model field is never assigned here, so the total above,
                                // worked out from the line itself, stays.
                                txtTotal.Text = string.Format("{0} {1}", "₹", _createInvoicelineViewModel.ProductItem.PriceSubtotal);
                            }
                        }
                        imgMinus.Visibility = ViewStates.Visible;
                        rltMinus.Visibility = ViewStates.Visible;
                    }
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        void TxtQuantity_EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            try
            {
                // Handles the Enter key or the Next and Done IME actions; any other editor action
                // is ignored.
                if ((e != null && e.Event != null && e.Event.KeyCode == Android.Views.Keycode.Enter) || e.ActionId == Android.Views.InputMethods.ImeAction.Next || e.ActionId == Android.Views.InputMethods.ImeAction.Done)
                {
                    string inputedValue = (sender as EditText).Text;
                    if (string.IsNullOrEmpty(inputedValue))
                    {
                        // An empty field is put back to "1", which fires TextChanged so the model
                        // also gets quantity 1.
                        txtQuantity.Text = "1";
                    }
                    Utils.HideKeyboard(txtQuantity);
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
