/*
 * A RecyclerView row holder for one order line of a quotation. It shows the product name,
 * discounts, unit price, quantity and subtotal, and lets the user delete the line, step the
 * quantity with plus and minus buttons, or type a quantity. The constructor finds and styles the
 * views and attaches each handler once. BindData stores the line and position that every handler
 * then acts on. The plus and minus buttons only rewrite the quantity text, so the quantity's
 * TextChanged handler does the real work: it stores the quantity, puts the line back into the
 * activity's updated list, reprices it through the view model and refreshes the cart.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.CRM;
using GarteVel.Droid.Activity.CRM;
using GarteVel.Droid.Fragments.CRM;
using GarteVel.Models;
using Java.Lang;
using System;

namespace GarteVel.Droid.Adapter.CRM
{
    public class CreateQuotationOrderLineViewHolder : RecyclerView.ViewHolder
    {

        /// <summary>
        /// Hosting activity, which the handlers cast to CreateQuotationActivity; when it is another
        /// type the cast gives null, and the resulting exception is caught and logged.
        /// </summary>
        Android.App.Activity _context;
        /// <summary>
        /// Line last passed to BindData; every handler reads or changes this object.
        /// </summary>
        OrderLineModel _item;
        ImageView imgMinus, imgPlus, btnDeleteOrderLine;
        LinearLayout lnrQuantity;
        View _itemView;
        RelativeLayout rltMinus, rltPlus,rltMinusNew, rltPlusNew;

        TextView txtProductName, txtUnitPriceTaxes, txtMultiDiscount,
           txtQuantity, txtDiscount, txtTotal;
        /// <summary>
        /// View model owned by this holder and used only by the quantity handler to reprice the
        /// line; its ProductItem holds the latest result, and its ProductAttributeValue, when set,
        /// supplies the UOM id for the first repricing call.
        /// </summary>
        public CreateOrderlineViewModel _createOrderlineViewModel;
        double _priceSubTotal;
        int _priceList, _unitMeasureId, _productId;
        /// <summary>
        /// Adapter position from BindData; it is used as the index into the activity's
        /// UpdatedOderlineItems when a typed quantity replaces the line, so it is expected to match
        /// that list's order.
        /// </summary>
        int _position;

        public CreateQuotationOrderLineViewHolder(View itemView, Android.App.Activity context) : base(itemView)
        {
            try
            {
                this._context = context;
                this._itemView = itemView;
                txtProductName = itemView.FindViewById<TextView>(Resource.Id.txtProductName);
                txtUnitPriceTaxes = itemView.FindViewById<TextView>(Resource.Id.txtUnitPriceTaxes);
                TextView txtQuantitylbl = itemView.FindViewById<TextView>(Resource.Id.txtQuantitylbl);
                txtDiscount = itemView.FindViewById<TextView>(Resource.Id.txtDiscount);
                txtMultiDiscount = itemView.FindViewById<TextView>(Resource.Id.txtMultiDiscount);
                TextView lasttxt = itemView.FindViewById<TextView>(Resource.Id.lasttxt);
                btnDeleteOrderLine = itemView.FindViewById<ImageView>(Resource.Id.btnDeleteOrderLine);
                lnrQuantity = itemView.FindViewById<LinearLayout>(Resource.Id.lnrQuantity);
                rltMinus = itemView.FindViewById<RelativeLayout>(Resource.Id.rltMinus);
                imgMinus = itemView.FindViewById<ImageView>(Resource.Id.imgMinus);
                // Looked up as an EditText but kept as a TextView; its Enabled flag decides
                // whether TxtQuantity_TextChanged reprices anything.
                txtQuantity = itemView.FindViewById<EditText>(Resource.Id.txtQuantity);
                rltPlus = itemView.FindViewById<RelativeLayout>(Resource.Id.rltPlus);
                imgPlus = itemView.FindViewById<ImageView>(Resource.Id.imgPlus);
                rltMinusNew = itemView.FindViewById<RelativeLayout>(Resource.Id.rltMinusNew);
                rltPlusNew = itemView.FindViewById<RelativeLayout>(Resource.Id.rltPlusNew);
                TextView txtTotalLbl = itemView.FindViewById<TextView>(Resource.Id.txtTotalLbl);
                txtTotal = itemView.FindViewById<TextView>(Resource.Id.txtTotal);


                txtProductName.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                txtUnitPriceTaxes.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                txtQuantitylbl.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                txtDiscount.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                txtMultiDiscount.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);

                txtQuantity.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                lasttxt.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                txtTotalLbl.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                txtTotal.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
               
                // The minus background is gray, while the plus button and the quantity text use
                // the app's top-bar color.
                rltMinus.SetBackgroundColor(new Color(ContextCompat.GetColor(_context, Resource.Color.Gray400)));
                txtQuantity.SetTextColor(Utils.TopNavBackgroundColor);
                rltPlus.SetBackgroundColor(Utils.TopNavBackgroundColor);

                _createOrderlineViewModel = new CreateOrderlineViewModel();

                // The price list id comes from the launching intent's PriceList extra and defaults
                // to 0 when absent; it is passed to every repricing call.
                _priceList = _context.Intent.GetIntExtra("PriceList", 0);

                // Each handler is removed before it is added, so it is subscribed exactly once; a
                // click on the whole row opens the line editor.
                _itemView.Click -= ItemView_Click;
                _itemView.Click += ItemView_Click;

                btnDeleteOrderLine.Click -= BtnDeleteOrderLine_Click;
                btnDeleteOrderLine.Click += BtnDeleteOrderLine_Click;

                // The plus and minus handlers are attached to the rltMinusNew and rltPlusNew
                // containers, not to the image views found above.
                rltMinusNew.Click -= ImgMinus_Click;
                rltMinusNew.Click += ImgMinus_Click;

                rltPlusNew.Click -= ImgPlus_Click;
                rltPlusNew.Click += ImgPlus_Click;

                txtQuantity.Click -= TxtQuantity_Click;
                txtQuantity.Click += TxtQuantity_Click;

                txtQuantity.EditorAction -= TxtQuantity_EditorAction;
                txtQuantity.EditorAction += TxtQuantity_EditorAction;

                // TextChanged fires on every Text assignment, including those made by the plus and
                // minus handlers, so all quantity changes are repriced here.
                txtQuantity.TextChanged -= TxtQuantity_TextChanged;
                txtQuantity.TextChanged += TxtQuantity_TextChanged;
            }
            catch (System.Exception ex)
            {
                // A failure while finding or styling views is logged and leaves the holder only
                // partly set up.
                ex.LogException();
            }
        }

        /// <summary>
        /// Stores the line and position that the handlers act on and fills in the texts; the row's
        /// Tag keeps the position for ItemView_Click.
        /// </summary>
        public void BindData(OrderLineModel item, int position)
        {
            try
            {
                this._item = item;
                _itemView.Tag = position;
                _position = position;
                _productId = this._item.ProductId;
                _priceSubTotal = _item.PriceSubtotal;
                _unitMeasureId = item.UOMId;

                txtProductName.Text = _item.ProductName;
                // Labels come from string resources, giving for example "Discount : 5" for a
                // discount of 5; the prices carry a rupee sign.
                txtDiscount.Text = string.Format("{0} : {1}", _context.Resources.GetString(Resource.String.Discount), _item.Discount.ToString());
                txtMultiDiscount.Text = string.Format("{0} : {1}", _context.Resources.GetString(Resource.String.MultiDiscount), _item.Discount2.ToString());
                txtQuantity.Text = _item.ProductUOMQty.ToString();
                txtUnitPriceTaxes.Text = string.Format("{0} : {1}", _context.Resources.GetString(Resource.String.UnitPrice), "₹ " + _item.PriceUnitPerSqFt.ToString());
                txtTotal.Text = string.Format("{0} {1}", "₹", _item.PriceSubtotal);
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Reads the position back from the row's Tag and asks the activity to open the line editor
        /// for this line.
        /// </summary>
        private void ItemView_Click(object sender, EventArgs e)
        {
            try
            {
                _position = (int)_itemView.Tag;
                (_context as CreateQuotationActivity).OpenOrderLineView(_item, _position);
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Flags the line as deleted, moves it from the activity's updated list to its delete list,
        /// and redraws the order lines; if the line is not found, Remove changes nothing.
        /// </summary>
        private void BtnDeleteOrderLine_Click(object sender, EventArgs e)
        {
            try
            {
                _item.IsDeleted = true;
                (_context as CreateQuotationActivity)._createQuotationViewModel.DeleteOderlineItems.Add(_item);
                (_context as CreateQuotationActivity)._createQuotationViewModel.UpdatedOderlineItems.Remove(_item);
                (_context as CreateQuotationActivity).SetOrderlineView();
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Adds one to the shown quantity, so "4" becomes 5. From "0" it also shows the minus icon
        /// and the quantity block, and the result is 1. Enabled is set before Text so the
        /// TextChanged raised by the new text reprices the line. Text that is not a number makes
        /// ParseInt throw, and that is logged.
        /// </summary>
        private void ImgPlus_Click(object sender, EventArgs e)
        {
            try
            {
                int intQuantity = 0;
                if (!txtQuantity.Text.EqualsIgnoreCase("0"))
                {
                    intQuantity = Integer.ParseInt(txtQuantity.Text);
                    intQuantity++;
                    txtQuantity.Enabled = true;
                    txtQuantity.Text = intQuantity.ToString();
                }
                else
                {
                    imgMinus.Visibility = ViewStates.Visible;
                    intQuantity++;
                    txtQuantity.Enabled = true;
                    txtQuantity.Text = intQuantity.ToString();
                    lnrQuantity.Visibility = ViewStates.Visible;
                }
                // The quantity is stored on the line here as well as in the repricing handler.
                _item.ProductUOMQty = intQuantity;
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Subtracts one while the quantity is above 1, so 3 becomes 2; at 1 or below the text is
        /// set to "0" and the line quantity to 0.
        /// </summary>
        private void ImgMinus_Click(object sender, EventArgs e)
        {
            try
            {
                int intQuantity = Integer.ParseInt(txtQuantity.Text);
                if (intQuantity > 1)
                {
                    intQuantity--;
                    txtQuantity.Enabled = true;
                    txtQuantity.Text = intQuantity.ToString();
                }
                else
                {
                    txtQuantity.Text = "0";
                    intQuantity = Integer.ParseInt(txtQuantity.Text);
                }

                _item.ProductUOMQty = intQuantity;
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Tapping the field enables it, which turns on the repricing in TxtQuantity_TextChanged.
        /// </summary>
        private void TxtQuantity_Click(object sender, EventArgs e)
        {
            try
            {
                txtQuantity.Enabled = true;
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Runs only while the field is enabled. Empty text or "0" is replaced by "1" and the
        /// keyboard is hidden; that assignment raises this handler again with "1". Any other text
        /// is parsed, stored as the line quantity, written back into the activity's list at
        /// _position and repriced, and then the cart is refreshed.
        /// </summary>
        private async void TxtQuantity_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                if (txtQuantity.Enabled)
                {
                    if (txtQuantity.Text == "0" || txtQuantity.Text == string.Empty)
                    {
                        txtQuantity.Text = "1";
                        Utils.HideKeyboard(txtQuantity);
                        return;
                    }

                    int qty = 0;
                    if (!txtQuantity.Text.EqualsIgnoreCase("0"))
                    {
                        if (!string.IsNullOrEmpty(txtQuantity.Text))
                        {
                            // Text that is not a number makes ParseInt throw; the exception is
                            // logged and none of the steps below run.
                            qty = Integer.ParseInt(txtQuantity.Text);
                            _item.ProductUOMQty = qty;
                            // item keeps the line this edit started with, because the awaits below
                            // can let BindData rebind the holder to another line.
                            OrderLineModel item = _item;
                            (_context as CreateQuotationActivity)._createQuotationViewModel.UpdatedOderlineItems.RemoveAt(_position);
                            (_context as CreateQuotationActivity)._createQuotationViewModel.UpdatedOderlineItems.Insert(_position, _item);
                            // The view model needs only the product id to look up a price.
                            ProductModel baseTitleModel = new ProductModel { Id = _item.ProductId };
                            if (baseTitleModel != null)
                            {
                                // The first call recalculates from the typed quantity with field
                                // name product_uom_qty. It uses the attribute UOM id when the view
                                // model has one and the line's own UOM otherwise.
                                await _createOrderlineViewModel.ProductSelected(baseTitleModel, _priceList, false, Convert.ToDouble(txtQuantity.Text), _item.PriceUnitPerSqFt, _item.Discount, _item.DiscountFixed, _item.ALTQuantity,
                                _createOrderlineViewModel.ProductAttributeValue == null ? _item.UOMId : _createOrderlineViewModel.ProductAttributeValue.ProductAttributeUOMId2, _item.Discount2, _item.PriceUnit
                                              , "product_uom_qty",
                                              true, _item.PriceUnit, _item.UOMId);
                                if (_createOrderlineViewModel.ProductItem != null)
                                {
                                    // The alternate quantity from the first result feeds the
                                    // second call.
                                    item.ALTQuantity = _createOrderlineViewModel.ProductItem.ALTQuantity;
                                }
                                // The second call repeats the pricing with field name price_unit
                                // and the parsed quantity; the ProductItem read below is whatever
                                // the view model holds after this call.
                                await _createOrderlineViewModel.ProductSelected(baseTitleModel, _priceList, false, Convert.ToDouble(qty), item.PriceUnitPerSqFt, item.Discount, item.DiscountFixed, item.ALTQuantity,
                                                                item.UOMId, item.Discount2, item.PriceUnit, "price_unit", true, item.PriceUnit, 0);
                            }
                            if (_createOrderlineViewModel.ProductItem != null)
                            {
                                // The total text changes only if the holder still shows the same
                                // line, but the line's subtotal and discount amount are updated
                                // either way.
                                if (_item == item)
                                    txtTotal.Text = string.Format("{0} {1}", "₹", _createOrderlineViewModel.ProductItem.PriceSubtotal);
                                item.PriceSubtotal = _createOrderlineViewModel.ProductItem.PriceSubtotal;

                                item.DiscountAmount = _createOrderlineViewModel.ProductItem.DiscountAmount;
                            }
                        }

                        // The minus controls become visible once a nonzero quantity is in place.
                        imgMinus.Visibility = ViewStates.Visible;
                        rltMinus.Visibility = ViewStates.Visible;
                    }
                    (_context as CreateQuotationActivity).QuotationUpdateCart();
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Handles Enter, Next or Done from the keyboard: an empty field becomes "1" and the
        /// keyboard is hidden.
        /// </summary>
        private void TxtQuantity_EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            try
            {
                if (((e != null) && (e.Event != null) && (e.Event.KeyCode == Keycode.Enter)) ||
                    (e.ActionId == Android.Views.InputMethods.ImeAction.Next) || (e.ActionId == Android.Views.InputMethods.ImeAction.Done))
                {
                    // Reads the text through sender, which is txtQuantity, because this handler is
                    // attached only there.
                    string Value = (sender as EditText).Text;
                    if (string.IsNullOrEmpty(Value))
                    {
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
