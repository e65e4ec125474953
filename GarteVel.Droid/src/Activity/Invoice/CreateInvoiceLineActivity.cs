/*
 * Lets the user create or edit one invoice line and hands it back to the screen that started it
 * through the activity result. OnCreate binds and styles the views and hides the master-product,
 * alternate-UOM and attribute rows. When the "IsEditInvoiceLine" extra is true, it fills the form
 * from the JSON line in the "InvoiceLine" extra and shows that line's taxes as chips. The product
 * and tax rows open ProductTaxActivity for a result, and OnActivityResult sends the answer by
 * request code to AddProductList, which refills the form from the view model, or to SetTaxesView,
 * which redraws the chips and stores them in _lstCustomerTaxes. Save builds an InvoiceLineModel
 * from the fields and those taxes, delete returns the opened line marked deleted, and both set the
 * result before closing through OnBackPressed.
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
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Com.Google.Android.Flexbox;
using GarteVel.CRM;
using GarteVel.Droid.Helper;
using GarteVel.Models;
using MaterialChipView;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Square.Picasso;

namespace GarteVel.Droid.Activity.Invoice
{
    /// <summary>
    /// This is screen for create/update Invoice line item
    /// </summary>
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan)]
    public class
        CreateInvoiceLineActivity : BaseActivity
    {
        #region Create && Destroy

        private TextView txtProduct, txtSubTotal, txtMasterProduct, txtDiscountAmount;
        private Button btnDeleteInvoiceLine;

        private RelativeLayout rtlProductLayout, rtlTaxesLayout, rltMasterProductLayout, rltAttributeValuesLayout;
        EditText edtDescription, edtUnitPrice, edtOrderedQty, edtDiscount,edtAltQuantity,edtMultiDiscount;
        /// <summary>
        /// Created in OnCreate; it holds the loaded tax list and ProductItem. Saving reads
        /// ProductItem.PriceTotal, so ProductItem has to be set first, either in edit mode in
        /// OnCreate or by AddProductList after a product is picked.
        /// </summary>
        private CreateInvoicelineViewModel _viewModel;
        /// <summary>
        /// The line passed in for editing, and null in create mode. Whether it is null decides the
        /// saved line's Id, IsEdited and IsAdded flags, and whether AddProductList takes a
        /// snapshot.
        /// </summary>
        private InvoiceLineModel _invoiceLineModel;
        private bool IsEdit;
        /// <summary>
        /// Shown subtotal in numeric form; saving recomputes it from quantity, price and discount
        /// rather than trusting this value.
        /// </summary>
        double _priceSubTotal;
        FlexboxLayout othertagFlexLayout,AttributeValuesFlexLayout;
        View otherflexEmptyView,AttributeflexEmptyView;
        int ProductID, MasterProductId;
        bool masterValues,attributeValues;
        double _discountamount;
        /// <summary>
        /// Set together with _ProductId to the same id; this one goes into the saved line and its
        /// ProductIdObject pair.
        /// </summary>
        private int _productId;
        private int _taxId;
        /// <summary>
        /// Passed to the product picker as its "productId" extra, so the picker receives the
        /// current selection.
        /// </summary>
        private int _ProductId;
        /// <summary>
        /// Values of the edited line as they stood before a different product was picked. It stays
        /// null in create mode, or when no product is picked, and is then sent as JSON null under
        /// "UpdateInvoiceProduct".
        /// </summary>
        private InvoiceLineModel _updatedInvoiceLineOrder;
        /// <summary>
        /// Taxes currently drawn as chips. SetTaxesView replaces it, the tax picker receives it as
        /// the starting selection, and its ids become the saved line's TaxId.
        /// </summary>
        private List<BaseTitleModel> _lstCustomerTaxes = new List<BaseTitleModel>();
        /// <summary>
        /// The two request codes must differ, because OnActivityResult tells tax results from
        /// product results by this value alone.
        /// </summary>
        private int taxRequestCode = 1000;
        private int productRequestCode = 1001;
        /// <summary>
        /// On create life cycle
        /// </summary>
        /// <param name="savedInstanceState">Bundle value return to this activity</param>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            // OnCreate is async void, so it returns to Android at the first await and the
            // lifecycle moves on to OnResume while the taxes still load. Anything thrown after
            // that point is seen only by this catch.
            try
            {

                // base.OnCreate has to run before SetContentView, and the layout has to be set
                // before any FindViewById call below can find its views.
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.CreateInvoiceLineActivity);

                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                var toolbarheading = FindViewById<TextView>(Resource.Id.toolbarheading);
                // Heading starts as the create title; edit mode replaces it further down.
                SetUpActionBar(toolbar, toolbarheading, Resources.GetString(Resource.String.header_create_invoiceline));
                toolbarheading.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                var rtlrealtoolbar = FindViewById<RelativeLayout>(Resource.Id.rlrealtoolbar);
                SetToolRelative(rtlrealtoolbar);

                txtProduct = FindViewById<TextView>(Resource.Id.txtProduct);
                txtSubTotal = FindViewById<TextView>(Resource.Id.txtSubTotal);

                rtlProductLayout = FindViewById<RelativeLayout>(Resource.Id.rtlProductLayout);
                rtlTaxesLayout = FindViewById<RelativeLayout>(Resource.Id.rtlTaxesLayout);
                edtDescription = FindViewById<EditText>(Resource.Id.edtDescription);
                edtUnitPrice = FindViewById<EditText>(Resource.Id.edtUnitPrice);
                edtOrderedQty = FindViewById<EditText>(Resource.Id.edtOrderedQty);
                edtDiscount = FindViewById<EditText>(Resource.Id.edtDiscount);
                othertagFlexLayout = FindViewById<FlexboxLayout>(Resource.Id.othertagFlexLayout);
                otherflexEmptyView = FindViewById<View>(Resource.Id.otherflexEmptyView);

                TextView txtLbInvoiceLineTax = FindViewById<TextView>(Resource.Id.txtLbInvoiceLineTax);
                txtLbInvoiceLineTax.Visibility = ViewStates.Gone;

                RelativeLayout rlOtherFlexLayoutparent = FindViewById<RelativeLayout>(Resource.Id.rlOtherFlexLayoutparent);
                rlOtherFlexLayoutparent.Visibility = ViewStates.Gone;

                //master product
                TextView lblmasterproduct = FindViewById<TextView>(Resource.Id.lblmasterproduct);
                txtMasterProduct = FindViewById<TextView>(Resource.Id.txtMasterProduct);
                rltMasterProductLayout = FindViewById<RelativeLayout>(Resource.Id.rltMasterProductLayout);
                rltAttributeValuesLayout = FindViewById<RelativeLayout>(Resource.Id.rltAttributeValuesLayout);

                TextView lblaltuom = FindViewById<TextView>(Resource.Id.lblaltuom);
                TextView lblaltqty = FindViewById<TextView>(Resource.Id.lblaltqty);
                edtAltQuantity = FindViewById<EditText>(Resource.Id.edtAltQuantity);

                TextView lblaltuomprice = FindViewById<TextView>(Resource.Id.lblaltuomprice);
                edtMultiDiscount = FindViewById<EditText>(Resource.Id.edtMultiDiscount);
                TextView lblDicountAmount = FindViewById<TextView>(Resource.Id.lblDicountAmount);

                txtDiscountAmount = FindViewById<TextView>(Resource.Id.txtDiscountAmount);

                AttributeValuesFlexLayout = FindViewById<FlexboxLayout>(Resource.Id.AttributeValuesFlexLayout);
                AttributeflexEmptyView = FindViewById<View>(Resource.Id.AttributeflexEmptyView);

                //master product
                View viewmasterproduct = FindViewById<View>(Resource.Id.viewmasterproduct);
                View viewtags = FindViewById<View>(Resource.Id.viewtags);

                View viewaltuom = FindViewById<View>(Resource.Id.viewaltuom);
                View viewaltqty = FindViewById<View>(Resource.Id.viewaltqty);
                View viewaltuomprice = FindViewById<View>(Resource.Id.viewaltuomprice);

                // These dividers and the master-product, alternate-UOM and attribute views hidden
                // below are not made visible again anywhere in this activity.
                viewmasterproduct.Visibility = ViewStates.Gone;
                viewtags.Visibility = ViewStates.Gone;

                viewaltuom.Visibility = ViewStates.Gone;
                viewaltqty.Visibility = ViewStates.Gone;
                viewaltuomprice.Visibility = ViewStates.Gone;

                ImageView imgProductDetailBack = FindViewById<ImageView>(Resource.Id.imgProductDetailBack);
                imgProductDetailBack.SetColorFilter(Utils.TopNavBackgroundColor);


                this.txtProduct.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                this.txtSubTotal.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);

                this.edtDescription.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                this.edtUnitPrice.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                this.edtOrderedQty.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                this.edtDiscount.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);

                TextView lblsubtotal = FindViewById<TextView>(Resource.Id.lblsubtotal);
                lblsubtotal.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                TextView txtProductLabel = FindViewById<TextView>(Resource.Id.txtProductLabel);
                txtProductLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                TextView lblquantity = FindViewById<TextView>(Resource.Id.lblquantity);
                lblquantity.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                TextView lblunitprice = FindViewById<TextView>(Resource.Id.lblunitprice);
                lblunitprice.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                TextView lbldescription = FindViewById<TextView>(Resource.Id.lbldescription);
                lbldescription.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                TextView lbldiscount = FindViewById<TextView>(Resource.Id.lbldiscount);
                lbldiscount.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                TextView lbltaxes = FindViewById<TextView>(Resource.Id.lbltaxes);
                lbltaxes.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                btnDeleteInvoiceLine = FindViewById<Button>(Resource.Id.btndeleteProduct);
                btnDeleteInvoiceLine.Text = Resources.GetString(Resource.String.invoiceline_delete);

                //master product
                this.txtMasterProduct.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                lblmasterproduct.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                lblaltuom.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                lblaltqty.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                this.edtAltQuantity.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                lblaltuomprice.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                this.edtMultiDiscount.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                lblDicountAmount.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                this.txtDiscountAmount.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);

                this.btnDeleteInvoiceLine.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                // Tax chips wrap onto new lines when a row is full, with dividers drawn between
                // items.
                othertagFlexLayout.FlexWrap = FlexWrap.Wrap;
                othertagFlexLayout.AlignItems = AlignItems.FlexStart;
                othertagFlexLayout.AlignContent = AlignContent.SpaceAround;
                othertagFlexLayout.SetShowDivider(FlexboxLayout.ShowDividerMiddle);

                //attribute
                AttributeValuesFlexLayout.FlexWrap = FlexWrap.Wrap;
                AttributeValuesFlexLayout.AlignItems = AlignItems.FlexStart;
                AttributeValuesFlexLayout.AlignContent = AlignContent.SpaceAround;
                AttributeValuesFlexLayout.SetShowDivider(FlexboxLayout.ShowDividerMiddle);

                AttributeValuesFlexLayout.Visibility = ViewStates.Gone;
                AttributeflexEmptyView.Visibility = ViewStates.Gone;

                //master product
                txtMasterProduct.Visibility = ViewStates.Gone;
                lblmasterproduct.Visibility = ViewStates.Gone;
                rltMasterProductLayout.Visibility = ViewStates.Gone;
                rltAttributeValuesLayout.Visibility = ViewStates.Gone;
                lblaltuom.Visibility = ViewStates.Gone;
                lblaltqty.Visibility = ViewStates.Gone;
                edtAltQuantity.Visibility = ViewStates.Gone;
                lblaltuomprice.Visibility = ViewStates.Gone;
                edtMultiDiscount.Visibility = ViewStates.Gone;
                lblDicountAmount.Visibility = ViewStates.Gone;
                txtDiscountAmount.Visibility = ViewStates.Gone;
                
                btnDeleteInvoiceLine.Background = DrawableUtils.CustomDrawable(new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(this, Resource.Color.red_AD1457)),30);
                //viewModel   
                _viewModel = new CreateInvoicelineViewModel();

                //check whether we add new record or edit existing line item
                IsEdit = Intent.GetBooleanExtra("IsEditInvoiceLine", false);

                //if edit than delete button visibility show other wise no
                if (IsEdit)
                {
                    // Edit mode: the delete button is shown only here, so the delete handler runs
                    // only for a line opened for editing.
                    toolbarheading.Text = Resources.GetString(Resource.String.header_edit_invoiceline);
                    btnDeleteInvoiceLine.Visibility = ViewStates.Visible;
                    // The form fields are filled only when the JSON deserializes to a line.
                    _invoiceLineModel = Intent.GetStringExtra("InvoiceLine").Deserialize<InvoiceLineModel>();
                    if (_invoiceLineModel != null)
                    {
                        //set the selected values of invoice line item to edit layout
                        txtProduct.Text = _invoiceLineModel.ProductName;
                        this.edtDescription.Text = _invoiceLineModel.Name;
                        this.edtUnitPrice.Text = _invoiceLineModel.PriceUnit.ToString();
                        this.edtOrderedQty.Text = _invoiceLineModel.Quantity.ToString();
                        this.edtDiscount.Text = _invoiceLineModel.Discount.ToString();
                        txtSubTotal.Text = $"{"₹"} {_invoiceLineModel.PriceSubtotal.ToString()}";
                        _priceSubTotal = _invoiceLineModel.PriceSubtotal;
                        _productId = _invoiceLineModel.ProductId;
                        _ProductId = _invoiceLineModel.ProductId;

                        // Rebuilds a Product from the line so the view model has a ProductItem in
                        // edit mode. Only the first of the line's tax ids is copied into TaxId;
                        // the full list is matched below.
                        var product = new Product
                        {
                            Description = _invoiceLineModel.Name,
                            Discount = _invoiceLineModel.Discount,
                            PriceSubtotal = _invoiceLineModel.PriceSubtotal,
                            PriceTotal = _invoiceLineModel.PriceTotal,
                            PriceUnit = _invoiceLineModel.PriceUnit,
                        };
                        if (_invoiceLineModel.TaxId != null)
                        {
                            product.TaxId = _invoiceLineModel.TaxId.FirstOrDefault();
                        }

                        // The taxes must be loaded before TaxFilterData runs, because the chip
                        // lists below are filtered out of TaxFilterList.
                        await _viewModel.LoadTaxesApiAsync();
                        _viewModel.ProductItem = product;
                        
                        List<BaseTitleModel> _lstCustomerTax = new List<BaseTitleModel>();
                        // Called with an empty filter text, and TaxFilterList is read right after.
                        _viewModel.TaxFilterData("");

                        // The line's own tax ids win. For example, TaxId [3, 7] against a loaded
                        // list with ids 3, 5 and 7 gives chips for 3 and 7. Ids missing from the
                        // loaded list are dropped without notice.
                        if (_invoiceLineModel.TaxId != null && _invoiceLineModel.TaxId.Count > 0)
                        {
                            //set the selected taxes  to edit layout
                            _lstCustomerTax = _viewModel.TaxFilterList.Where(p => _invoiceLineModel.TaxId.Any(p2 => p2 == p.Id)).ToList();
                        }
                        else if (_viewModel.ProductItem.TaxIdList != null)
                        {
                            //set the selected taxes  to edit layout

                            _lstCustomerTax = _viewModel.TaxFilterList.Where(p => _viewModel.ProductItem.TaxIdList.Any(p2 => p2 == p.Id)).ToList();
                        }

                        // With no matching taxes SetTaxesView is skipped, so _lstCustomerTaxes
                        // stays empty and save keeps the model's default TaxId.
                        if (_lstCustomerTax.Count > 0)
                        {
                            SetTaxesView(_lstCustomerTax);
                        }
                    }
                }
                else
                {
                    //set value for create line item screen
                    btnDeleteInvoiceLine.Visibility = ViewStates.Gone;
                    // Create mode starts with quantity 1 and discount 0, so save can parse both
                    // fields unless the user clears them; unit price starts empty.
                    this.edtOrderedQty.Text = "1";
                    this.edtDiscount.Text = "0";
                }

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }



        /// <summary>
        /// When resume activity then product, tax  and delete click event enable
        /// </summary>
        protected override void OnResume()
        {
            try
            {
                base.OnResume();
                // Handlers are added here and removed in OnPause, so each is attached once per
                // resume and never stacks across pause and resume cycles.
                rtlProductLayout.Click += RtlProductLayout_Click;
                rtlTaxesLayout.Click += RtlTaxesLayout_Click;
                btnDeleteInvoiceLine.Click += BtnDeleteInvoiceLine_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

        }

        /// <summary>
        /// When pause activity then product, tax  and delete click event disable
        /// </summary>
        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                rtlProductLayout.Click -= RtlProductLayout_Click;
                rtlTaxesLayout.Click -= RtlTaxesLayout_Click;
                btnDeleteInvoiceLine.Click -= BtnDeleteInvoiceLine_Click;

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// On back press event handling
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                // Save and delete both set the result before calling this method, so the finish
                // here delivers their data to the caller. The toolbar Home item and the back key
                // close the screen without SetResult, which leaves Android's default cancelled
                // result.
                base.OnBackPressed();
                Finish();
                Utils.ExitAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }


        }
        #endregion

        #region Menu Handle  And Product and tag selection
        /// <summary>
        /// create menu
        /// </summary>
        /// <param name="menu"></param>
        /// <returns></returns>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Inflates the save menu, then enlarges only the save item's title by 10% with a span
            // covering the whole text.
            MenuInflater.Inflate(Resource.Menu.save_menu, menu);
            try
            {
                for (int i = 0; i < menu.Size(); i++)
                {
                    var item = menu.GetItem(i);
                    //dynamically set the title size of save menu
                    if (item.ItemId == Resource.Id.save)
                    {
                        var saveTitle = new SpannableString(Resources.GetString(Resource.String.txt_save));
                        int length = saveTitle.Length();
                        saveTitle.SetSpan(new RelativeSizeSpan(1.1f), 0, length, SpanTypes.ExclusiveExclusive);
                        item.SetTitle(saveTitle);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();

            }
            return base.OnCreateOptionsMenu(menu);
        }
        /// <summary>
        /// Handle the menu and selected menu events
        /// </summary>
        /// <param name="item"></param>
        /// <returns>return back to caller method</returns>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                // Home closes the screen without returning a line, while save builds and returns
                // one.
                switch (item.ItemId)
                {
                    //on back press event
                    case Android.Resource.Id.Home:
                        OnBackPressed();
                        return true;
                    //invoice line item save event
                    case Resource.Id.save:
                        CrateUpdateInvoiceLine();
                        return true;
                    default:
                        return base.OnOptionsItemSelected(item);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
                return base.OnOptionsItemSelected(item);
            }
        }
        /// <summary>
        /// Product selection event handle
        /// </summary>
        private void RtlProductLayout_Click(object sender, EventArgs e)
        {
            try
            {
                // Offline taps are ignored without any message.
                if (!Utils.IsNetworkAvailable) return;
                //send value to product screen
                Intent intent = new Intent(this, typeof(ProductTaxActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("isProduct", true);
                intent.PutExtra("productId", _ProductId);
                // An invoice line has no product template domain: the picker lists every product.
                intent.PutExtra("isMasterDomain", "[]");
                // Sent with the "isMasterDomain" and "isProduct" extras; the picker is expected to
                // answer with a "productModel" extra under productRequestCode.
                intent.PutExtra("isProductAttribute", true);
                StartActivityForResult(intent, productRequestCode);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

        }

        /// <summary>
        /// Customer tax or other tax selection event handle. 
        /// In both layout we selected the tax that we have pass initially to back this function. 
        /// Why for later user selection and click on save than selected item add to invoice line item else not.
        /// </summary>
        private void RtlTaxesLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable) return;
                Intent intent = new Intent(this, typeof(ProductTaxActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("isTax", true);
                // Sends the chips currently shown as the picker's starting selection. The picker's
                // answer later replaces them as a whole.
                intent.PutExtra("Taxes", JsonConvert.SerializeObject(_lstCustomerTaxes));
                StartActivityForResult(intent, taxRequestCode);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

        }

        /// <summary>
        /// Save invoice line items it's either add to invoice line or modify invoice line record
        /// </summary>
        private void CrateUpdateInvoiceLine()
        {
            try
            {
                // Two-element array holding the product id and the product name shown on screen,
                // stored as the line's ProductIdObject.
                JArray json = new JArray();
                json.Add(_productId);
                json.Add(txtProduct.Text);
                // The subtotal is worked out from the quantity, unit price and discount being saved,
                // as the server does.
                _priceSubTotal = Math.Round(Convert.ToDouble(this.edtOrderedQty.Text) * Convert.ToDouble(this.edtUnitPrice.Text) * (1 - Convert.ToDouble(this.edtDiscount.Text) / 100), 2);
                // A new line gets Id 0. IsEdited and IsAdded are always opposite, both decided by
                // whether a line was opened for editing. PriceTotal comes from the view model's
                // ProductItem and is not recomputed, and a new line gets false as its UOMIdObject.
                var InvoiceLine = new InvoiceLineModel
                {
                    Id = _invoiceLineModel != null ? _invoiceLineModel.Id : 0,
                    ProductId = _productId,
                    ProductName = txtProduct.Text,
                    Name = this.edtDescription.Text,
                    PriceSubtotal = _priceSubTotal,
                    PriceUnit = Convert.ToDouble(this.edtUnitPrice.Text),
                    PriceTotal = _viewModel.ProductItem.PriceTotal,
                    Discount = Convert.ToDouble(this.edtDiscount.Text),
                    Quantity = Convert.ToDouble(this.edtOrderedQty.Text),
                    IsEdited = _invoiceLineModel != null ? true : false,
                    IsAdded = _invoiceLineModel == null,
                    ProductIdObject = JsonExtension.Serialize<JArray>(json),
                    UOMIdObject = _invoiceLineModel?.UOMIdObject ?? false,
                };
                // TaxId is set on the returned line from the taxes shown (the product's, or those
                // picked). Otherwise it keeps whatever InvoiceLineModel gives it by default.
                if (_lstCustomerTaxes.Count > 0)
                {
                    InvoiceLine.TaxId = _lstCustomerTaxes.Select(x => x.Id).ToList();
                }

                // Besides the new line, the caller receives the pre-change snapshot, the line as
                // it was opened (JSON null in create mode) and the chosen product id.
                Intent intent = new Intent();
                //send the update or add invoice line record to invoice screen
                intent.PutExtra("InvoiceLine", JsonConvert.SerializeObject(InvoiceLine));
                //send updated invoice line model object to invoice screen for sale stock deduction
                intent.PutExtra("UpdateInvoiceProduct", JsonConvert.SerializeObject(_updatedInvoiceLineOrder));
                intent.PutExtra("OldInvoice", JsonConvert.SerializeObject(_invoiceLineModel));
                intent.PutExtra("ProductId", _productId);
                // The result must be set before OnBackPressed finishes the activity, or the caller
                // would not receive it.
                SetResult(Result.Ok, intent);
                OnBackPressed();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// On activity result
        /// </summary>
        /// <param name="requestCode">what type of data we gate from under module</param>
        /// <param name="resultCode">Ok,cancel,never</param>
        /// <param name="data">select data return</param>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Only Ok results act; a cancelled picker leaves the form and the chips unchanged.
            base.OnActivityResult(requestCode, resultCode, data);
            try
            {
                //Tax result data
                if (requestCode == taxRequestCode && resultCode == Result.Ok)
                {
                    // Only entries the picker marks IsSelected become chips. For example, three
                    // taxes returned with two selected give two chips, replacing the previous set
                    // rather than adding to it.
                    var JsonResult = data?.GetStringExtra("Taxes");
                    var result = JsonResult?.Deserialize<List<BaseTitleModel>>();
                    //get the selected data from select list.
                    var selectedList = result.Where(x => x.IsSelected).ToList();
                    //set the selected tax to layout
                    SetTaxesView(selectedList);
                }
                //Product result data
                else if (requestCode == productRequestCode && resultCode == Result.Ok)
                {
                    //Get the selected product data from product listing screen
                    var Json = data?.GetStringExtra("productModel");
                    // The chosen product arrives as JSON under "productModel" and is handed to
                    // AddProductList, which refills the form.
                    var _productModel = Json?.Deserialize<BaseTitleModel>();
                    //Add the create edit screen
                    AddProductList(_productModel);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }


        }

        /// <summary>
        /// Delete the invoice line item
        /// </summary>
        private void BtnDeleteInvoiceLine_Click(object sender, EventArgs e)
        {
            try
            {
                // Deletion is reported as the opened line with IsDeleted set and quantity 0, and
                // the "DeleteInvoiceLine" flag tells the caller to remove it.
                _invoiceLineModel.IsDeleted = true;
                _invoiceLineModel.Quantity = 0;
                Intent intent = new Intent();
                intent.PutExtra("InvoiceLine", JsonConvert.SerializeObject(_invoiceLineModel));
                // The line is found by the product it was opened with, even if another was picked.
                intent.PutExtra("ProductId", _invoiceLineModel.ProductId);
                intent.PutExtra("DeleteInvoiceLine", true);
                SetResult(Result.Ok, intent);
                OnBackPressed();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region   --Product --Listing --------------

        /// <summary>
        /// Add the product to layout.No API call require we already have product value in _productModel
        /// </summary>
        /// <param name="_productModel"></param>
        private async void AddProductList(BaseTitleModel _productModel)
        {
            // Runs as async void from OnActivityResult. It sets the ids and product name first,
            // then awaits the product load followed by the tax load, so the chip matching below
            // sees both. The catch also dismisses the loader, so a failure does not leave it
            // showing.
            try
            {
                _ProductId = _productModel.Id;
                txtProduct.Text = _productModel.Title;
                _productId = _productModel.Id;
                LoadingIndicator.Instance.Show("Loading...");
                // The fields filled below come from whatever ProductItem this call leaves on the
                // view model.
                await _viewModel.ProductSelected(_productModel);
                await _viewModel.LoadTaxesApiAsync();
                LoadingIndicator.Instance.Dismiss();

                //We save this data to check which invoice line record is updated so that we can update stock in Invoice screen
                if (_invoiceLineModel != null)
                {
                    // This snapshot reads the fields before the block below overwrites them with
                    // the new product's values. The two blocks must stay in this order, or the
                    // snapshot would hold the new product instead of the edited line. The product
                    // id, name and total were already replaced above, so they come from the edited
                    // line.
                    _updatedInvoiceLineOrder = new InvoiceLineModel();
                    _updatedInvoiceLineOrder.ProductId = _invoiceLineModel.ProductId;
                    _updatedInvoiceLineOrder.Name = edtDescription.Text;
                    _updatedInvoiceLineOrder.Discount = Convert.ToDouble(edtDiscount.Text);
                    // The subtotal is read back from its displayed text, whose layout is described
                    // where OnCreate sets it.
                    _updatedInvoiceLineOrder.PriceSubtotal = Convert.ToDouble(txtSubTotal.Text.Replace("₹", string.Empty));
                    _updatedInvoiceLineOrder.PriceUnit = Convert.ToDouble(edtUnitPrice.Text);
                    _updatedInvoiceLineOrder.PriceTotal = _invoiceLineModel.PriceTotal;
                    _updatedInvoiceLineOrder.ProductName = _invoiceLineModel.ProductName;
                    _updatedInvoiceLineOrder.Quantity = Convert.ToDouble(edtOrderedQty.Text);
                }

                // If the view model has no ProductItem, the form keeps its earlier values and only
                // the product name and ids change.
                if (_viewModel.ProductItem != null)
                {
                    // The fields are overwritten with the new product's discount, description and
                    // price, and the quantity is reset to 1. The subtotal shown is the product's
                    // own figure, and save recomputes it from the fields.
                    edtDiscount.Text = _viewModel.ProductItem.Discount.ToString();
                    edtDescription.Text = _viewModel.ProductItem.Description;
                    edtUnitPrice.Text = _viewModel.ProductItem.PriceUnit.ToString();
                    txtSubTotal.Text = $"{"₹"} {_viewModel.ProductItem.PriceSubtotal.ToString()}";
                    _priceSubTotal = _viewModel.ProductItem.PriceSubtotal;
                    
                    _viewModel.TaxFilterData("");
                    // The new product's taxes replace any chips shown before, including taxes the
                    // user picked by hand.
                    List<BaseTitleModel> _lstCustomerTax = _viewModel.TaxFilterList
                            .Where(p => _viewModel.ProductItem.TaxIdList.Any(p2 => p2 == p.Id)).ToList();
                    SetTaxesView(_lstCustomerTax);
                    edtOrderedQty.Text = "1";
                }
            }
            catch (Exception ex)
            {
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }

        }
        #endregion

        #region Customer Tax

        /// <summary>
        /// Redraws the tax chips and makes the given list the stored one. The stored list is the
        /// passed object itself, not a copy, and the Clear below empties the previous list object.
        /// Passing _lstCustomerTaxes itself would therefore empty it before the loop and draw no
        /// chips.
        /// </summary>
        public void SetTaxesView(List<BaseTitleModel> lstSelectedTags)
        {
            try
            {
                _lstCustomerTaxes.Clear();
                othertagFlexLayout.RemoveAllViews();
                _lstCustomerTaxes = lstSelectedTags;
                // The empty placeholder shows only when there are no taxes.
                otherflexEmptyView.Visibility = lstSelectedTags.Any() ? ViewStates.Gone : ViewStates.Visible;

                foreach (var item in lstSelectedTags)
                {
                    RelativeLayout _rtlTag = new RelativeLayout(this);
                    RelativeLayout.LayoutParams _paramsTag = new RelativeLayout.LayoutParams(
                                     RelativeLayout.LayoutParams.WrapContent,
                                     RelativeLayout.LayoutParams.WrapContent);
                    _rtlTag.LayoutParameters = _paramsTag;
                    // 5 dp of padding around each chip spaces them apart inside the wrapping flex
                    // layout.
                    _rtlTag.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));
                    Chip _chipTag = new Chip(this);
                    RelativeLayout.LayoutParams _chipTagLayout = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent,
                            RelativeLayout.LayoutParams.WrapContent);
                    _chipTag.LayoutParameters = _chipTagLayout;
                    _chipTag.ChipText = item.Title;
                    _chipTag.TextColor = Color.White;
                    _chipTag.BackgroundColor = Color.ParseColor("#7e7e7e");
                    _chipTag.StrokeSize = 1;
                    _chipTag.StrokeColor = Color.ParseColor("#7e7e7e");
                    // Each chip keeps its tax id in Tag, and its Title is what the user sees.
                    _chipTag.Tag = item.Id;
                    _rtlTag.AddView(_chipTag);
                    othertagFlexLayout.AddView(_rtlTag);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Forwards to SetTaxesView inside its own try/catch.
        /// </summary>
        private void AddTaxesList(List<BaseTitleModel> obj)
        {
            try
            {
                SetTaxesView(obj);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
    }
}
