/*
 * Android screen for creating or editing one sales order line. The user picks a master product,
 * attribute values, a product, taxes and a unit of measure, then types a quantity, unit price and
 * discounts, and the screen returns the line as JSON to the activity that started it. Pickers are
 * ProductTaxActivity launches or a dialog fragment, and OnActivityResult tells their results apart
 * by request codes 1000 to 1003. Price changes go through CreateOrderlineViewModel, whose
 * ProductItem carries the computed subtotal and discount amount that each handler copies back into
 * the views and into priceSubTotal and _discountamount. Text and focus handlers are attached in
 * OnResume and detached in OnPause, and several handlers write into other fields, so one edit can
 * set off a chain of handler calls.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using GarteVel.CRM;
using GarteVel.Models;
using Android.App;
using MaterialChipView;
using Android.Content;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Android.Support.V7.Widget;
using Android.Support.V4.App;
using GarteVel.Helpers;
using GarteVel.Droid.Fragments.CRM;
using Newtonsoft.Json.Linq;
using GarteVel.LocalizeStrings;
using Android.Graphics;
using Android.Support.V4.Content;
using Com.Google.Android.Flexbox;

namespace GarteVel.Droid.Activity.CRM
{

	/// <summary>
	/// Locked to portrait. The activity is its own focus listener, for the multi-discount field,
	/// and its own global-layout listener, for keyboard detection, so both callbacks land in
	/// methods of this class.
	/// </summary>
	[Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class CreateOrderLineActivity : BaseActivity, View.IOnFocusChangeListener, ViewTreeObserver.IOnGlobalLayoutListener
    {
        /// <summary>
        /// View references filled in OnCreate. Handlers read their current text as the input to
        /// each recalculation, so each field's text is the live state of the line.
        /// </summary>
        private TextView txtProduct, txtAttributeValuesLabel, txtSubTotal, txtUnitMeasureValue, txtMasterProduct, txtDiscountAmount;
        private Button btnDeleteOrderLine;
        private RelativeLayout rtlProductLayout, rtlTaxesLayout, rltUnitMeasure, rltMasterProductLayout, rltAttributeValuesLayout;
        private EditText edtDescription, edtUnitPrice, edtOrderedQty, edtDiscount, edtDiscountFixed, edtAltQuantity, edtMultiDiscount;
        /// <summary>
        /// Taxes currently shown as chips. SetTaxesView replaces this list as a whole, and
        /// CreateUpdateOrderLine saves its ids as the line's TaxId list.
        /// </summary>
        private List<BaseTitleModel> _lstCustomerTaxes = new List<BaseTitleModel>();
        View viewAttributeValue;
        /// <summary>
        /// Holds ProductItem, the tax and UOM lists and the master product and attribute data.
        /// Every pricing call in this class writes its result into ProductItem, which the caller
        /// then reads back.
        /// </summary>
        public CreateOrderlineViewModel _createOrderLineViewModel;
        /// <summary>
        /// The line passed in by the caller in edit mode. It stays null when a new line is created,
        /// and CreateUpdateOrderLine derives IsEdited and IsAdded from whether it is null.
        /// </summary>
        OrderLineModel orderLineModel;
        /// <summary>
        /// Snapshot that AddProductList builds when a product is picked while editing. It is
        /// returned as UpdateQuotationProduct, and serializes to JSON null when no product was
        /// picked.
        /// </summary>
        private OrderLineModel _updatedOrder;
        /// <summary>
        /// Attribute value chips currently shown. Their ids are saved as the line's
        /// Attribute_value_ids.
        /// </summary>
        List<BaseTitleModel> _lstAttributevalues = new List<BaseTitleModel>();
        /// <summary>
        /// Reused one-element list that wraps the view model's MasterProductdomain so it can be
        /// sent to the product picker as a JSON array.
        /// </summary>
        List<MasterDomain> _lstMasterDomain = new List<MasterDomain>();
        bool IsEdit;
        /// <summary>
        /// Last subtotal received from the view model. It is the base amount passed to
        /// MultiDiscountSelected, and a value of zero blocks saving.
        /// </summary>
        double priceSubTotal;
        /// <summary>
        /// Starts true and is replaced by the result of LoadAttributeValueApiAsync when a master
        /// product is chosen. It decides whether OnResume wires the product picker, and it is
        /// passed to that picker.
        /// </summary>
        public bool IsAttribute = true;
        /// <summary>
        /// Product id written into the saved line and its product array; ProductID below tracks the
        /// same value for the picker.
        /// </summary>
        int _productId;
        int _taxId;
        /// <summary>
        /// Price list id from the intent, default 0, passed to every view-model pricing call.
        /// </summary>
        int _priceList;
        /// <summary>
        /// UOM id that is saved and sent to the view model; UnitofMeasureId mirrors it to preselect
        /// the UOM dialog.
        /// </summary>
        int _unitMeasureId;
        BaseTitleModel _objMasterProductList;
        FlexboxLayout othertagFlexLayout, AttributeValuesFlexLayout;
        View otherflexEmptyView, AttributeflexEmptyView;
        /// <summary>
        /// Request codes 1000 to 1003 identify which picker a result in OnActivityResult comes
        /// from: taxes, product, master product or attribute values.
        /// </summary>
        int taxRequestCode = 1000;
        int productRequestCode = 1001;
        int MasterproductRequestCode = 1002;
        int AttributeCode = 1003;
        /// <summary>
        /// Product currently selected for pricing. It is null until a product is loaded, and the
        /// recalculating handlers do nothing while it is null.
        /// </summary>
        ProductModel _objProductList;
        int MasterProductId;
        /// <summary>
        /// masterValues becomes true once a master product is picked and is the only gate for
        /// opening the attribute value picker.
        /// </summary>
        bool masterValues, attributeValues;
        /// <summary>
        /// _orderqtydefault is the last quantity the quantity handler acted on; a text change that
        /// equals it as a string is ignored.
        /// </summary>
        double _discountamount, _orderqtydefault;
        ViewGroup LnrOrderlineMain;
        /// <summary>
        /// State for keyboard detection in OnGlobalLayout; prevContentHeight starts at 0, so the
        /// first positive height is only recorded.
        /// </summary>
        bool keyboardListenersAttached, isKeyboardShown;
        int prevContentHeight;
        int ProductID;
        int UnitofMeasureId;
        /// <summary>
        /// orderlinePosition (default -1) and pos come from the intent and are handed back
        /// unchanged in the save result, so the caller can find the line it sent.
        /// </summary>
        int orderlinePosition;
        int pos;
        int _branchId;

        /// <summary>
        /// Builds the view, reads the intent extras and, in edit mode, fills the views from the
        /// passed line and reloads its product, taxes, UOM and attributes. It is async void, so
        /// Android resumes the activity while the awaited loads are still running.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                // base.OnCreate must run before SetContentView and any FindViewById call.
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.activity_create_order_line);
                Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                TextView txtTitle = FindViewById<TextView>(Resource.Id.txt_title);
                SetUpActionBar(toolbar, txtTitle, Resources.GetString(Resource.String.txt_edit_order));
                txtTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                RelativeLayout toolRelative = (RelativeLayout)FindViewById(Resource.Id.toolRelative);
                SetToolRelative(toolRelative); //Progress Bar inside ToolBar

                txtProduct = FindViewById<TextView>(Resource.Id.txt_product);
                txtSubTotal = FindViewById<TextView>(Resource.Id.txt_sub_total);
                rtlProductLayout = FindViewById<RelativeLayout>(Resource.Id.rtl_productLayout);
                rtlTaxesLayout = FindViewById<RelativeLayout>(Resource.Id.rtl_taxesLayout);
                edtDescription = FindViewById<EditText>(Resource.Id.etd_description);
                edtUnitPrice = FindViewById<EditText>(Resource.Id.edt_unitprice);
                edtOrderedQty = FindViewById<EditText>(Resource.Id.edt_orderedqty);
                edtDiscount = FindViewById<EditText>(Resource.Id.edt_discount);
                edtDiscountFixed = FindViewById<EditText>(Resource.Id.edt_discountFixed);
                rltUnitMeasure = FindViewById<RelativeLayout>(Resource.Id.rtl_uom);
                txtUnitMeasureValue = FindViewById<TextView>(Resource.Id.txt_uomValue);
                ImageView imgDiscount = FindViewById<ImageView>(Resource.Id.imb_discount);
                othertagFlexLayout = FindViewById<FlexboxLayout>(Resource.Id.othertagFlexBoxlayout);
                otherflexEmptyView = FindViewById<View>(Resource.Id.flexboxEmptyView);                                 
                TextView txtTaxes = FindViewById<TextView>(Resource.Id.txt_taxes);
                txtMasterProduct = FindViewById<TextView>(Resource.Id.txt_masterproduct);
                rltMasterProductLayout = FindViewById<RelativeLayout>(Resource.Id.rtl_masterproductlayout);
                rltAttributeValuesLayout = FindViewById<RelativeLayout>(Resource.Id.rtl_attributeValuesLayout);
                txtAttributeValuesLabel = FindViewById<TextView>(Resource.Id.txt_attributeValuesLabel);
                viewAttributeValue = FindViewById<View>(Resource.Id.viewAttributeValue);
                TextView txtAltQuantity = FindViewById<TextView>(Resource.Id.txt_altquantity);
                edtAltQuantity = FindViewById<EditText>(Resource.Id.edt_altquantity);
                TextView txtMultiDiscount = FindViewById<TextView>(Resource.Id.txt_multiDiscount);
                edtMultiDiscount = FindViewById<EditText>(Resource.Id.edt_multiDiscount);
                TextView txtTaxAmount = FindViewById<TextView>(Resource.Id.txt_taxAmount);
                txtDiscountAmount = FindViewById<TextView>(Resource.Id.txt_discountAmmount);
                AttributeValuesFlexLayout = FindViewById<FlexboxLayout>(Resource.Id.attributeValuesFlexBoxlayout);
                AttributeflexEmptyView = FindViewById<View>(Resource.Id.flexboxEmptyView_attributevalues);
                ImageView imgMasterproducticon = FindViewById<ImageView>(Resource.Id.imgMasterproducticon);
                imgMasterproducticon.SetColorFilter(Utils.TopNavBackgroundColor); //Change Image Icon Color

                txtProduct.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtSubTotal.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtDescription.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtUnitPrice.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtOrderedQty.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtDiscount.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtDiscountFixed.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtUnitMeasureValue.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtMasterProduct.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtTaxes.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtAttributeValuesLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtAltQuantity.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                edtAltQuantity.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtMultiDiscount.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                edtMultiDiscount.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtTaxAmount.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtDiscountAmount.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);

                TextView txtAmountLabel = FindViewById<TextView>(Resource.Id.txt_amountlabel);
                txtAmountLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                TextView txtQtyLabel = FindViewById<TextView>(Resource.Id.txt_qtylabel);
                txtQtyLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                TextView txtDiscountPercentageLabel = FindViewById<TextView>(Resource.Id.txt_discountpercentagelabel);
                txtDiscountPercentageLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                TextView txtDiscountLabel = FindViewById<TextView>(Resource.Id.txt_discountlabel);
                txtDiscountLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                TextView txtDiscountFixedLabel = FindViewById<TextView>(Resource.Id.txt_discountfixedlabel);
                txtDiscountFixedLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                TextView txtRemarksLabel = FindViewById<TextView>(Resource.Id.txt_remarkslabel);
                txtRemarksLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                TextView txtAltQtyLabel = FindViewById<TextView>(Resource.Id.txt_altqtylabel);
                txtAltQtyLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                btnDeleteOrderLine = (Button)FindViewById(Resource.Id.btn_deletOrderline);
                // Rounded red background for the delete button; it stays hidden below unless the
                // screen is editing an existing line.
                btnDeleteOrderLine.Background = Helper.DrawableUtils.CustomDrawable(new Color(ContextCompat.GetColor(this, Resource.Color.theme_red)), 30);
                btnDeleteOrderLine.Text = Resources.GetString(Resource.String.txt_delete);
                btnDeleteOrderLine.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                btnDeleteOrderLine.Visibility = ViewStates.Gone;
                                
                _createOrderLineViewModel = new CreateOrderlineViewModel();
                // Intent extras: IsEditOrderLine switches to edit mode, and PriceList and BranchId
                // default to 0 when absent.
                IsEdit = Intent.GetBooleanExtra("IsEditOrderLine", false);
                _priceList = Intent.GetIntExtra("PriceList", 0);
                _branchId = Intent.GetIntExtra("BranchId", 0);

                orderlinePosition = Intent.GetIntExtra("OrderLinePosition", -1);

                // Both chip containers wrap onto new lines, align chips to the start and draw
                // dividers between them.
                othertagFlexLayout.FlexWrap = FlexboxLayout.FlexWrapWrap;
                othertagFlexLayout.AlignItems = FlexboxLayout.AlignItemsFlexStart;
                othertagFlexLayout.AlignContent = FlexboxLayout.AlignContentSpaceAround;
                othertagFlexLayout.SetShowDivider(FlexboxLayout.ShowDividerMiddle);
                
                AttributeValuesFlexLayout.FlexWrap = FlexboxLayout.FlexWrapWrap;
                AttributeValuesFlexLayout.AlignItems = FlexboxLayout.AlignItemsFlexStart;
                AttributeValuesFlexLayout.AlignContent = FlexboxLayout.AlignContentSpaceAround;
                AttributeValuesFlexLayout.SetShowDivider(FlexboxLayout.ShowDividerMiddle);

                // Registers the layout listener once; OnGlobalLayout then reports keyboard show
                // and hide.
                attachKeyboardListers();
                // Alternate quantity is not typed by the user; it is filled from the product or
                // attribute data and from quantity recalculations.
                edtAltQuantity.Enabled = false;
                // When the multi-discount field loses focus, OnFocusChange on this activity
                // recomputes the line with the multi-discount string.
                edtMultiDiscount.OnFocusChangeListener = this;

                // Edit mode only; a new line starts with empty fields and waits for a product to
                // be picked.
                if (IsEdit)
                {
                    txtTitle.Text = Resources.GetString(Resource.String.txt_update_order_line);
                    btnDeleteOrderLine.Visibility = ViewStates.Visible;

                    // The line arrives as a JSON string and is deserialized into orderLineModel,
                    // which later feeds the product, tax and attribute loads.
                    orderLineModel = Intent.GetStringExtra("OrderLine").Deserialize<OrderLineModel>();
                    pos = Intent.GetIntExtra("OrderLineModel", 0);

                    // UOM id and name come as separate extras; the name is shown only when
                    // present, and the id is kept either way in UnitofMeasureId.
                    var unitofmeasureid = Intent.GetIntExtra("OrderLineUOM", 0);
                    var unitofmeasurename = Intent.GetStringExtra("OrderLineUOMName");

                    if (orderLineModel != null)
                    {
                        // These text assignments run before the first await, so they finish before
                        // OnResume subscribes the TextChanged handlers and do not trigger
                        // recalculation.
                        txtMasterProduct.Text = orderLineModel.MasterProductName;
                        MasterProductId = orderLineModel.MasterProductId;
                        txtProduct.Text = orderLineModel.ProductName;
                        edtDescription.Text = orderLineModel.Name;
                        if (!string.IsNullOrEmpty(orderLineModel.PriceUnitPerSqFt.ToString()))
                        {
                            edtUnitPrice.Text = orderLineModel.PriceUnitPerSqFt.ToString();
                        }
                        edtOrderedQty.Text = orderLineModel.ProductUOMQty.ToString();
                        edtDiscount.Text = orderLineModel.Discount.ToString();
                        edtDiscountFixed.Text = orderLineModel.DiscountFixed.ToString();
                        // Amounts are shown as the rupee sign, a space and the number, for example
                        // "₹ 250"; AddProductList strips the sign again to read the value back.
                        txtSubTotal.Text = string.Format("{0} {1}", "₹", orderLineModel.PriceSubtotal.ToString());
                        if (!string.IsNullOrEmpty(unitofmeasurename))
                        {
                            txtUnitMeasureValue.Text = unitofmeasurename;
                            _unitMeasureId = unitofmeasureid;
                        }
                        edtAltQuantity.Text = orderLineModel.ALTQuantity.ToString();
                        edtMultiDiscount.Text = orderLineModel.Discount2;
                        txtDiscountAmount.Text = string.Format("{0} {1}", "₹", orderLineModel.DiscountAmount.ToString());
                        // Seeding the saved discount amount, quantity and subtotal lets a save
                        // with no further edits return the same figures.
                        _discountamount = orderLineModel.DiscountAmount;
                        // With a saved quantity of 2, _orderqtydefault.ToString() is "2", so the
                        // quantity handler ignores the field until its text differs from "2".
                        _orderqtydefault = orderLineModel.ProductUOMQty;
                        priceSubTotal = orderLineModel.PriceSubtotal;
                        _productId = orderLineModel.ProductId;
                        ProductID = orderLineModel.ProductId;
                        UnitofMeasureId = unitofmeasureid;

                        // Product built from the saved line; it is assigned to ProductItem before
                        // the loads and again after them, so ProductItem ends up holding the saved
                        // line's prices, discounts and UOM.
                        Product product = new Product
                        {
                            Description = orderLineModel.Name,
                            Discount = orderLineModel.Discount,
                            PriceSubtotal = orderLineModel.PriceSubtotal,
                            PriceTotal = orderLineModel.PriceTotal,
                            PriceUnit = orderLineModel.PriceUnit,
                            PriceUnitPerSqFt = orderLineModel.PriceUnitPerSqFt,
                            DiscountFixed = orderLineModel.DiscountFixed,
                            UOMId = orderLineModel.UOMId,
                            ALTQuantity = orderLineModel.ALTQuantity
                        };

                        // Only the first saved tax id goes into the single TaxId field; the full
                        // list is matched against the tax catalogue further down.
                        if (orderLineModel.TaxId != null)
                        {
                            product.TaxId = orderLineModel.TaxId.FirstOrDefault();
                        }

                        _createOrderLineViewModel.ProductItem = product;

                        // Product reference used by the load below and by every later
                        // recalculation. ProductSelected is called with IsUpdated true and the
                        // saved quantity, prices, discounts, alternate quantity, UOM and
                        // multi-discount; the tax and UOM catalogues are then loaded so they can
                        // be matched.
                        _objProductList = new ProductModel
                        {
                            Id = orderLineModel.ProductId,
                            Title = orderLineModel.ProductName
                        };

                        // Load Product Details
                        await _createOrderLineViewModel.ProductSelected(_objProductList, _priceList, IsUpdated: true,
                                                                        productQty: orderLineModel.ProductUOMQty,
                                                                        productUnitPrice: orderLineModel.PriceUnit,
                                                                        orderLineModel.Discount,
                                                                        orderLineModel.DiscountFixed,
                                                                        orderLineModel.ALTQuantity,
                                                                        orderLineModel.UOMId,
                                                                        orderLineModel.Discount2,
                                                                        orderLineModel.PriceUnit);

                        // Load Tax Details
                        await _createOrderLineViewModel.LoadTaxesApiAsync();

                        // Load UoM Details
                        await _createOrderLineViewModel.LoadUOMApiAsync();

                        // Attribute values are loaded only when the saved line has at least one.
                        if (orderLineModel.Attribute_value_ids != null && orderLineModel.Attribute_value_ids.Count > 0)
                        {
                            await _createOrderLineViewModel.LoadAttributesApiAsync(orderLineModel.Attribute_value_ids);
                        }

                        SetAttributesView(_createOrderLineViewModel.SelecteAttributeIds.FindAll(x => x.IsSelected = true));

                        // Set evry Details
                        _createOrderLineViewModel.ProductItem = product;

                        List<BaseTitleModel> lstSelectedTaxes = new List<BaseTitleModel>();

                        // The subtotal is taken from ProductItem, which at this point is the
                        // product built from the saved line.
                        priceSubTotal = Convert.ToDouble(_createOrderLineViewModel.ProductItem.PriceSubtotal.ToString());

                        // An empty filter fills TaxFilterList with the loaded taxes, so the saved
                        // ids can be matched against it.
                        _createOrderLineViewModel.TaxFilterData("");

                        // Tax chips come from the saved line's tax ids when it has any, otherwise
                        // from the product's default TaxIdList, and otherwise no chips are set.
                        if (orderLineModel.TaxId != null && orderLineModel.TaxId.Count > 0)
                        {
                            lstSelectedTaxes = _createOrderLineViewModel.TaxFilterList.Where(p => orderLineModel.TaxId.Any(p2 => p2 == p.Id)).ToList();
                        }
                        else if (_createOrderLineViewModel.ProductItem.TaxIdList != null && _createOrderLineViewModel.ProductItem.TaxIdList.Count > 0)
                        {
                            lstSelectedTaxes = _createOrderLineViewModel.TaxFilterList.Where(p => _createOrderLineViewModel.ProductItem.TaxIdList.Any(p2 => p2 == p.Id)).ToList();
                        }

                        // With no matching taxes, SetTaxesView is not called, and the empty-state
                        // view keeps whatever visibility the layout gave it.
                        if (lstSelectedTaxes.Count > 0)
                        {
                            SetTaxesView(lstSelectedTaxes);
                        }

                        // Same id and title as _objProductList; it is reassigned after
                        // MasterProductSelected so later handlers price against the saved product.
                        ProductModel _objproduct = new ProductModel
                        {
                            Id = orderLineModel.ProductId,
                            Title = orderLineModel.ProductName
                        };

                        // Loads the saved master product into the view model, which includes
                        // MasterProductdomain, the data later sent to the product picker.
                        await _createOrderLineViewModel.MasterProductSelected(MasterProductId);

                        _objProductList = _objproduct;

                        // ProductItem is set back to the saved-line product once all loads are
                        // done.
                        _createOrderLineViewModel.ProductItem = product;
                        // In edit mode the attribute section is hidden and attributeValues is set
                        // true, so attributes are changed only by picking the master product
                        // again.
                        txtAttributeValuesLabel.Visibility = rltAttributeValuesLayout.Visibility = viewAttributeValue.Visibility = ViewStates.Gone;
                        attributeValues = true;
                    }
                }

            }
            catch (Exception ex)
            {
                // Any failure in setup is only logged; the screen stays open with whatever fields
                // were already filled.
                ex.LogException();
            }

        }

        /// <summary>
        /// Finds the main container and adds this activity as its global-layout listener; the flag
        /// makes repeated calls return early, so the listener is added only once.
        /// </summary>
        public void attachKeyboardListers()
        {
            if (keyboardListenersAttached)
            {
                return;
            }
            LnrOrderlineMain = FindViewById<ViewGroup>(Resource.Id.rltOrderlineContainerMain);
            LnrOrderlineMain.ViewTreeObserver.AddOnGlobalLayoutListener(this);
            keyboardListenersAttached = true;
        }
        /// <summary>
        /// Removes the layout listener only if it was added, so the flag keeps removal paired with
        /// attachKeyboardListers.
        /// </summary>
        protected override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                if (keyboardListenersAttached)
                {
                    LnrOrderlineMain.ViewTreeObserver.RemoveGlobalOnLayoutListener(this);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Replaces the tax chips with one chip per given tax and stores a copy of the list as the
        /// current taxes. Because the field list is cleared first, passing _lstCustomerTaxes itself
        /// would leave nothing to show.
        /// </summary>
        private void SetTaxesView(List<BaseTitleModel> lstSelectedTags)
        {
            try
            {
                _lstCustomerTaxes.Clear();
                othertagFlexLayout.RemoveAllViews();
                _lstCustomerTaxes = lstSelectedTags.ToList();
                // The placeholder view shows only when the list is empty, which also leaves the
                // flex layout with no chips.
                otherflexEmptyView.Visibility = lstSelectedTags.Any() ? ViewStates.Gone : ViewStates.Visible;

                foreach (var tag in lstSelectedTags)
                {
                    // Each chip sits in its own wrap-content RelativeLayout with 5 dp padding on
                    // every side; the padding is the spacing between chips in the flex layout.
                    RelativeLayout rltView = new RelativeLayout(this);
                    RelativeLayout.LayoutParams rltParams = new RelativeLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
                    rltView.LayoutParameters = rltParams;
                    rltView.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));

                    Chip tagChip = new Chip(this);
                    RelativeLayout.LayoutParams chipParams = new RelativeLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
                    tagChip.LayoutParameters = chipParams;
                    tagChip.ChipText = tag.Title;
                    tagChip.TextColor = (int)Color.White;
                    tagChip.BackgroundColor = (int)Color.ParseColor("#7e7e7e");
                    tagChip.StrokeSize = 1;
                    tagChip.StrokeColor = (int)Color.ParseColor("#7e7e7e");
                    // The chip's Tag holds the tax id.
                    tagChip.Tag = tag.Id;

                    rltView.AddView(tagChip);
                    othertagFlexLayout.AddView(rltView);
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Same chip building as SetTaxesView, for attribute values; the stored copy supplies
        /// Attribute_value_ids at save time and the preselection for the attribute picker.
        /// </summary>
        public void SetAttributesView(List<BaseTitleModel> lstSelectedTags)
        {
            try
            {
                _lstAttributevalues.Clear();

                AttributeValuesFlexLayout.RemoveAllViews();
                _lstAttributevalues = lstSelectedTags.ToList();

                // Placeholder shows only for an empty list.
                AttributeflexEmptyView.Visibility = lstSelectedTags.Any() ? ViewStates.Gone : ViewStates.Visible;

                foreach (var tag in lstSelectedTags)
                {
                    RelativeLayout rltView = new RelativeLayout(this);
                    RelativeLayout.LayoutParams rltParams = new RelativeLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
                    rltView.LayoutParameters = rltParams;
                    rltView.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));

                    Chip tagChip = new Chip(this);
                    RelativeLayout.LayoutParams chipParams = new RelativeLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
                    tagChip.LayoutParameters = chipParams;
                    tagChip.ChipText = tag.Title;
                    tagChip.TextColor = (int)Color.White;
                    tagChip.BackgroundColor = (int)Color.ParseColor("#7e7e7e");
                    tagChip.StrokeSize = 1;
                    tagChip.StrokeColor = (int)Color.ParseColor("#7e7e7e");
                    tagChip.Tag = tag.Id;

                    rltView.AddView(tagChip);
                    AttributeValuesFlexLayout.AddView(rltView);
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }
       
        /// <summary>
        /// Subscribes all click, text and focus handlers each time the screen resumes; OnPause
        /// removes the same set, so a handler is never attached twice.
        /// </summary>
        protected override void OnResume()
        {
            try
            {
                base.OnResume();
                // The product picker is wired only while IsAttribute is true at resume. OnPause
                // removes it unconditionally, which for a C# event that was never subscribed does
                // nothing.
                if (IsAttribute)
                {
                    rtlProductLayout.Click += RtlProductLayout_Click;
                }

                rtlTaxesLayout.Click += RtlTaxesLayout_Click;
                btnDeleteOrderLine.Click += BtnDeleteOrderLine_Click;
                edtDiscount.TextChanged += EdtDiscount_TextChanged;
                edtDiscountFixed.TextChanged += EdtDiscountFixed_TextChanged;
                rltUnitMeasure.Click += RltUnitMeasure_Click;
                edtOrderedQty.TextChanged += EdtOrderedQty_TextChanged;
                edtUnitPrice.TextChanged += EdtUnitPrice_TextChanged;
                rltMasterProductLayout.Click += RltMasterProductLayout_Click;
                rltAttributeValuesLayout.Click += RltAttributeValuesLayout_Click;
                edtMultiDiscount.TextChanged += EdtMultiDiscount_TextChanged;
                edtUnitPrice.FocusChange += EdtUnitPrice_FocusChange;
                edtDiscount.FocusChange += EdtDiscount_FocusChange;
                edtDiscountFixed.FocusChange += EdtDiscountFixed_FocusChange;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// base.OnPause runs first and then every handler added in OnResume is removed, so no
        /// recalculation runs while another activity is on top.
        /// </summary>
        protected override void OnPause()
        {
            try
            {
                base.OnPause();

                rtlProductLayout.Click -= RtlProductLayout_Click;
                rtlTaxesLayout.Click -= RtlTaxesLayout_Click;
                btnDeleteOrderLine.Click -= BtnDeleteOrderLine_Click;
                edtDiscount.TextChanged -= EdtDiscount_TextChanged;
                edtDiscountFixed.TextChanged -= EdtDiscountFixed_TextChanged;
                rltUnitMeasure.Click -= RltUnitMeasure_Click;
                edtOrderedQty.TextChanged -= EdtOrderedQty_TextChanged;
                edtUnitPrice.TextChanged -= EdtUnitPrice_TextChanged;
                rltMasterProductLayout.Click -= RltMasterProductLayout_Click;
                rltAttributeValuesLayout.Click -= RltAttributeValuesLayout_Click;
                edtMultiDiscount.TextChanged -= EdtMultiDiscount_TextChanged;
                edtUnitPrice.FocusChange -= EdtUnitPrice_FocusChange;
                edtDiscount.FocusChange -= EdtDiscount_FocusChange;
                edtDiscountFixed.FocusChange -= EdtDiscountFixed_FocusChange;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens ProductTaxActivity in master-product mode with the current id preselected; the
        /// result returns under request code 1002. Offline, it shows a toast and opens nothing.
        /// </summary>
        private void RltMasterProductLayout_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    Utils.ToastMessage(this, Resources.GetString(Resource.String.txt_nointernet_connection));
                    return;
                }

                var intent = new Intent(this, typeof(ProductTaxActivity));
                intent.AddFlags(ActivityFlags.ClearTop); //remove activity from backstack
                intent.PutExtra("isMasterProduct", true);
                intent.PutExtra("MasterproductId", MasterProductId);
                StartActivityForResult(intent, MasterproductRequestCode);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens the attribute value picker only after a master product has been picked in this
        /// session (masterValues). It sends the current values and the master domain's
        /// AttributeValue data; the result returns under request code 1003.
        /// </summary>
        private void RltAttributeValuesLayout_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    Utils.ToastMessage(this, Resources.GetString(Resource.String.txt_nointernet_connection));
                    return;
                }

                if (masterValues == true)
                {
                    var intent = new Intent(this, typeof(ProductTaxActivity));
                    intent.AddFlags(ActivityFlags.ClearTop); //remove activity from backstack
                    intent.PutExtra("isAttributesValue", true);
                    // All runs the lambda on each item until one returns false; the assignment
                    // returns true, so every current value is visited and marked selected for the
                    // picker.
                    _lstAttributevalues.All(x => x.IsSelected = true); // make all selected
                    intent.PutExtra("AttributesValues", JsonConvert.SerializeObject(_lstAttributevalues));
                    intent.PutExtra("AttributesValuesIDs", JsonConvert.SerializeObject(_createOrderLineViewModel.MasterProductdomain.AttributeValue));
                    StartActivityForResult(intent, AttributeCode);
                    Utils.EnterBottomAnim(this);
                }

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// A multi-discount makes sense only on top of a percentage discount. If the percentage
        /// field is empty or "0", any non-empty value is replaced by "0" with a toast.
        /// </summary>
        private void EdtMultiDiscount_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(e.Text.ToString()))
                {
                    if (string.IsNullOrEmpty(edtDiscount.Text) || edtDiscount.Text == "0")
                    {
                        // Setting "0" raises this handler again; the text is then "0", so the
                        // nested call makes no change and shows no second toast.
                        if (edtMultiDiscount.Text != "0")
                        {
                            edtMultiDiscount.Text = "0";
                            Utils.ToastMessage(this, LocalizationResources.DiscountAlert);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Detects the soft keyboard from the container's height: a drop below the previous height
        /// counts as shown, a rise counts as hidden. Example: prev 1800, height 1100 means shown,
        /// with 2000 - 1100 = 900 passed as the keyboard height when the root is 2000; a later 1800
        /// means hidden.
        /// </summary>
        public void OnGlobalLayout()
        {
            try
            {
                var heightDiff = LnrOrderlineMain.Height;
                var screenHeight = LnrOrderlineMain.RootView.Height;
                LocalBroadcastManager localBroadcastManager = LocalBroadcastManager.GetInstance(this);

                // A zero height, as before the first layout, is neither compared nor stored.
                if (heightDiff > 0)
                {
                    if (!isKeyboardShown)
                    {
                        if (heightDiff < prevContentHeight)
                        {
                            // softkeyboard shown
                            isKeyboardShown = true;
                            onShowKeyboard(screenHeight - heightDiff);
                        }
                    }
                    else
                    {
                        if (heightDiff > prevContentHeight)
                        {
                            // softkeyboard hidden
                            isKeyboardShown = false;
                            onHideKeyboard();
                        }
                    }
                    // The height is stored on every pass with a positive height, so each
                    // comparison is against the last layout.
                    prevContentHeight = heightDiff;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Called with the root height minus the container height; it currently has no body.
        /// </summary>
        private void onShowKeyboard(int keyboardHeight)
        {
        }
        /// <summary>
        /// When the keyboard closes, a focus-loss event is simulated, so a multi-discount typed
        /// without leaving the field is still applied.
        /// </summary>
        private void onHideKeyboard()
        {
            try
            {
                OnFocusChange(null, false);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Recomputes the line through MultiDiscountSelected when focus is lost, but only if the
        /// percentage discount is non-empty and not "0" and a product is selected. It passes
        /// priceSubTotal as the base; empty discount, fixed, alternate quantity and unit price
        /// fields count as 0.
        /// </summary>
        public async void OnFocusChange(View v, bool hasFocus)
        {
            try
            {
                if (!(hasFocus) && !string.IsNullOrEmpty(edtDiscount.Text.ToString()) && edtDiscount.Text.ToString() != "0" && _objProductList != null)
                {
                    await _createOrderLineViewModel.MultiDiscountSelected(_objProductList, _priceList, Convert.ToDouble(edtOrderedQty.Text.ToString()), priceSubTotal,
                          !string.IsNullOrEmpty(edtDiscount.Text.ToString()) ? Convert.ToDouble(edtDiscount.Text.ToString()) : 0,
                          !string.IsNullOrEmpty(edtDiscountFixed.Text.ToString()) ? Convert.ToDouble(edtDiscountFixed.Text.ToString()) : 0,
                          !string.IsNullOrEmpty(edtAltQuantity.Text) ? Convert.ToDouble(edtAltQuantity.Text.ToString()) : 0,
                          edtMultiDiscount.Text.ToString(), !string.IsNullOrEmpty(edtUnitPrice.Text.ToString()) ? Convert.ToDouble(edtUnitPrice.Text) : 0);

                    // The new subtotal and discount amount are shown and stored, so the next
                    // multi-discount pass and the save use them.
                    txtSubTotal.Text = string.Format("{0} {1}", "₹", _createOrderLineViewModel.ProductItem.PriceSubtotal.ToString());
                    txtDiscountAmount.Text = string.Format("{0} {1}", "₹", _createOrderLineViewModel.ProductItem.DiscountAmount.ToString());
                    _discountamount = _createOrderLineViewModel.ProductItem.DiscountAmount;
                    priceSubTotal = Convert.ToDouble(_createOrderLineViewModel.ProductItem.PriceSubtotal.ToString());
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Reprices the line when the quantity changes. It is skipped for empty text and for text
        /// that equals the last handled quantity as a string, so "1" after _orderqtydefault 1 is
        /// ignored but "2" is processed.
        /// </summary>
        private async void EdtOrderedQty_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(e.Text.ToString()) && _orderqtydefault.ToString() != e.Text.ToString())
                {
                    _orderqtydefault = Convert.ToDouble(e.Text.ToString());
                    // The unit price is reset to "0" before the recalculation so the view model
                    // treats it as unset and derives a fresh price, which is written back below.
                    // This fires EdtUnitPrice_TextChanged, which ignores "0".
                    edtUnitPrice.Text = "0"; //unitprice should be set default,if unitprice is zero it will check for sales history price check
                    // The fixed discount is reset with the price; "0" is ignored by
                    // EdtDiscountFixed_TextChanged, so this starts no separate recalculation.
                    edtDiscountFixed.Text = "0";
                    _createOrderLineViewModel.ProductItem.PriceUnit = 0;
                    // A quantity of "0" is replaced by "1". This raises this handler again, and
                    // the nested call recalculates with quantity 1; this call then reads the
                    // field too, so it also recalculates with 1.
                    if (edtOrderedQty.Text == "0")
                    {
                        edtOrderedQty.Text = "1";
                    }
                    // The UOM argument is the attribute's second UOM when attribute data exists,
                    // otherwise _unitMeasureId; productArgs "product_uom_qty" names the changed
                    // input.
                    if (_objProductList != null)
                    {
                        await _createOrderLineViewModel.ProductSelected(
                                                                _objProductList,
                                                                _priceList,
                                                                IsUpdated: false,
                                                                productQty: Convert.ToDouble(edtOrderedQty.Text.ToString()),
                                                                productUnitPrice: !string.IsNullOrEmpty(edtUnitPrice.Text) ? Convert.ToDouble(edtUnitPrice.Text) : 0,
                                                                !string.IsNullOrEmpty(edtDiscount.Text.ToString()) ? Convert.ToDouble(edtDiscount.Text.ToString()) : 0,
                                                                !string.IsNullOrEmpty(edtDiscountFixed.Text.ToString()) ? Convert.ToDouble(edtDiscountFixed.Text.ToString()) : 0,
                                                                !string.IsNullOrEmpty(edtAltQuantity.Text) ? Convert.ToDouble(edtAltQuantity.Text.ToString()) : 0,
                                                                _createOrderLineViewModel.ProductAttributeValue == null ? _unitMeasureId : _createOrderLineViewModel.ProductAttributeValue.ProductAttributeUOMId2,
                                                                edtMultiDiscount.Text.ToString(), !string.IsNullOrEmpty(edtUnitPrice.Text.ToString()) ? Convert.ToDouble(edtUnitPrice.Text) : 0,
                                                                productArgs: "product_uom_qty", true, 0, _unitMeasureId
                                                                );

                        txtSubTotal.Text = string.Format("{0} {1}", "₹", _createOrderLineViewModel.ProductItem.PriceSubtotal.ToString());
                        txtDiscountAmount.Text = string.Format("{0} {1}", "₹", _createOrderLineViewModel.ProductItem.DiscountAmount.ToString());
                        _discountamount = _createOrderLineViewModel.ProductItem.DiscountAmount;
                        // The recalculated alternate quantity is written back, since the user
                        // cannot edit that field.
                        edtAltQuantity.Text = _createOrderLineViewModel.ProductItem.ALTQuantity.ToString();
                        priceSubTotal = Convert.ToDouble(_createOrderLineViewModel.ProductItem.PriceSubtotal.ToString());
                        // Writing the derived unit price back fires EdtUnitPrice_TextChanged,
                        // which reprices through UnitPriceSelected when the price is not "0".
                        edtUnitPrice.Text = _createOrderLineViewModel.ProductItem.PriceUnitPerSqFt.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        private void EdtUnitPrice_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(edtUnitPrice.Text.ToString()))
                {
                    edtUnitPrice.Text = "0";
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Reprices through UnitPriceSelected when the user types a price. "0" is skipped, so the
        /// resets to "0" done by the quantity handler do not trigger a pass of their own.
        /// </summary>
        private async void EdtUnitPrice_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(e.Text.ToString()) && e.Text.ToString() != "0" && _objProductList != null)
                {
                    // The quantity, discount and fixed-discount texts are converted without an
                    // empty check; an empty one throws, the catch logs it, and the totals keep
                    // their previous values.
                    await _createOrderLineViewModel.UnitPriceSelected(_objProductList, _priceList,
                                                                        Convert.ToDouble(edtOrderedQty.Text.ToString()), Convert.ToDouble(edtUnitPrice.Text.ToString()),
                                                                        Convert.ToDouble(edtDiscount.Text.ToString()),
                                                                        Convert.ToDouble(edtDiscountFixed.Text.ToString()),
                                                                        !string.IsNullOrEmpty(edtAltQuantity.Text) ? Convert.ToDouble(edtAltQuantity.Text.ToString()) : 0,
                                                                        edtMultiDiscount.Text);

                    txtSubTotal.Text = string.Format("{0} {1}", "₹", _createOrderLineViewModel.ProductItem.PriceSubtotal.ToString());
                    txtDiscountAmount.Text = string.Format("{0} {1}", "₹", _createOrderLineViewModel.ProductItem.DiscountAmount.ToString());
                    _discountamount = _createOrderLineViewModel.ProductItem.DiscountAmount;
                    priceSubTotal = Convert.ToDouble(_createOrderLineViewModel.ProductItem.PriceSubtotal.ToString());
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Closes the screen with the exit animation. Any result set earlier with SetResult is
        /// kept, and base.OnBackPressed is not called.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                Finish();
                Utils.ExitAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Home goes back without a result; the done action starts the asynchronous save and
        /// returns true at once.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                switch (item.ItemId)
                {
                    case Android.Resource.Id.Home:
                        OnBackPressed();
                        return true;
                    case Resource.Id.action_done:
                        CreateUpdateOrderLine();
                        return true;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Inflates the create_order menu and shows the done action's "save" title at 1.1 times its
        /// normal size across its whole length.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.create_order, menu);

            try
            {
                for (int i = 0; i < menu.Size(); i++)
                {
                    IMenuItem itemview = menu.GetItem(i);
                    if (itemview.ItemId == Resource.Id.action_done)
                    {
                        Android.Text.SpannableString s = new Android.Text.SpannableString(this.Resources.GetString(Resource.String.text_save));
                        var length = s.Length();
                        s.SetSpan(new Android.Text.Style.RelativeSizeSpan(1.1f), 0, length, Android.Text.SpanTypes.ExclusiveExclusive);
                        itemview.SetTitle(s);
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
        /// On any focus change an empty fixed discount becomes "0", matching the value other
        /// handlers treat as no discount.
        /// </summary>
        private void EdtDiscountFixed_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(edtDiscountFixed.Text.ToString()))
                {
                    edtDiscountFixed.Text = "0";
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// On any focus change an empty percentage discount becomes "0", which the multi-discount
        /// checks and the unit price handler expect.
        /// </summary>
        private void EdtDiscount_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(edtDiscount.Text.ToString()))
                {
                    edtDiscount.Text = "0";
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Reprices with the typed percentage discount (productArgs "discount"), then sets the
        /// fixed discount to "0" unless the new percentage is "0", so only one discount kind is in
        /// use. The fixed handler ignores "0", so that reset does not reprice again.
        /// </summary>
        private async void EdtDiscount_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(e.Text.ToString()))
                {                    
                    if (_objProductList != null)
                    {
                        await _createOrderLineViewModel.ProductSelected(
                                                                _objProductList,
                                                                _priceList,
                                                                IsUpdated: false,
                                                                productQty: Convert.ToDouble(edtOrderedQty.Text.ToString()),
                                                                productUnitPrice: Convert.ToDouble(edtUnitPrice.Text.ToString()),
                                                                produtDiscount: Convert.ToDouble(e.Text.ToString()),
                                                                productDiscountFixeed: Convert.ToDouble(edtDiscountFixed.Text),
                                                                !string.IsNullOrEmpty(edtAltQuantity.Text) ? Convert.ToDouble(edtAltQuantity.Text.ToString()) : 0,
                                                                UMO2: _unitMeasureId,
                                                                edtMultiDiscount.Text.ToString(), !string.IsNullOrEmpty(edtUnitPrice.Text.ToString()) ? Convert.ToDouble(edtUnitPrice.Text) : 0, 
                                                                productArgs: "discount"
                                                                ); ;
                        // The null-conditional reads show "₹ " with no number when ProductItem is
                        // null.
                        txtDiscountAmount.Text = string.Format("{0} {1}", "₹", _createOrderLineViewModel.ProductItem?.DiscountAmount.ToString());
                        txtSubTotal.Text = string.Format("{0} {1}", "₹", _createOrderLineViewModel.ProductItem?.PriceSubtotal.ToString());
                        _discountamount = Convert.ToDouble(_createOrderLineViewModel.ProductItem?.DiscountAmount.ToString());
                        priceSubTotal = Convert.ToDouble(_createOrderLineViewModel.ProductItem?.PriceSubtotal.ToString());
                    }
                    if(e.Text.ToString() != "0")
                    edtDiscountFixed.Text = "0";
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
      
        /// <summary>
        /// A non-zero fixed discount clears both the multi-discount and the percentage discount to
        /// "0" before repricing with productArgs "discount_fixed".
        /// </summary>
        private async void EdtDiscountFixed_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(e.Text.ToString()) && e.Text.ToString() != "0")
                {
                    edtMultiDiscount.Text = "0";
                    // Setting "0" here fires EdtDiscount_TextChanged, which reprices with a zero
                    // percentage and leaves the fixed field alone because its new text is "0";
                    // this handler then reprices again with the fixed amount.
                    edtDiscount.Text = "0";
                    if (_objProductList != null)
                    {
                        await _createOrderLineViewModel.ProductSelected(
                                                                _objProductList,
                                                                _priceList,
                                                                IsUpdated: false,
                                                                productQty: Convert.ToDouble(edtOrderedQty.Text.ToString()),
                                                                productUnitPrice: Convert.ToDouble(edtUnitPrice.Text.ToString()),
                                                                produtDiscount: !string.IsNullOrEmpty(edtDiscount.Text.ToString()) ? Convert.ToDouble(edtDiscount.Text.ToString()) : 0, 
                                                                productDiscountFixeed: Convert.ToDouble(e.Text.ToString()),
                                                                !string.IsNullOrEmpty(edtAltQuantity.Text) ? Convert.ToDouble(edtAltQuantity.Text.ToString()) : 0,
                                                                UMO2: _unitMeasureId,
                                                                edtMultiDiscount.Text.ToString(), !string.IsNullOrEmpty(edtUnitPrice.Text.ToString()) ? Convert.ToDouble(edtUnitPrice.Text) : 0,
                                                                productArgs: "discount_fixed"
                                                                );
                        txtSubTotal.Text = string.Format("{0} {1}", "₹", _createOrderLineViewModel.ProductItem?.PriceSubtotal.ToString());
                        txtDiscountAmount.Text = string.Format("{0} {1}", "₹", _createOrderLineViewModel.ProductItem?.DiscountAmount.ToString());
                        _discountamount = _createOrderLineViewModel.ProductItem.DiscountAmount;
                        priceSubTotal = Convert.ToDouble(_createOrderLineViewModel.ProductItem?.PriceSubtotal.ToString());
                    }                    
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens the unit-of-measure dialog with the current id preselected. Any dialog already
        /// tagged "dialog" is removed first, so only one is shown. Offline it returns without a
        /// message.
        /// </summary>
        private void RltUnitMeasure_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }
                Android.Support.V4.App.FragmentTransaction ft = SupportFragmentManager.BeginTransaction();
                Android.Support.V4.App.Fragment prev = SupportFragmentManager.FindFragmentByTag("dialog");
                if (prev != null)
                {
                    ft.Remove(prev);
                }
                ft.AddToBackStack(null);
                UnitOfMesureDialogFragment uomDialog = UnitOfMesureDialogFragment.NewInstance(UnitofMeasureId);
                uomDialog.Show(ft, "dialog");
                // The selection callback is subscribed after Show; it only updates the label and
                // ids and does not reprice.
                uomDialog.AddUnityOfMeasure += AddUnityOfMeasure;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Stores the chosen id in both UnitofMeasureId, for the next dialog, and _unitMeasureId,
        /// for saving and pricing.
        /// </summary>
        private void AddUnityOfMeasure(BaseTitleModel obj)
        {
            try
            {
                UnitofMeasureId = obj.Id;
                txtUnitMeasureValue.Text = obj.Title;
                _unitMeasureId = obj.Id;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens the product picker with the current product, branch, attribute flag and master
        /// domain; the result returns under request code 1001.
        /// </summary>
        private void RtlProductLayout_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }
                var intent = new Intent(this, typeof(ProductTaxActivity));
                intent.AddFlags(ActivityFlags.ClearTop); //remove activity from backstack
                intent.PutExtra("isProduct", true);
                intent.PutExtra("isProductAttribute", IsAttribute);
                intent.PutExtra("productId", ProductID);
                intent.PutExtra("BranchId", _branchId);
                intent.PutExtra("IsBranch", Configuration.IsBranchShow);

                // The list is rebuilt each time so it carries exactly the current
                // MasterProductdomain, which may be null before a master product is chosen.
                _lstMasterDomain.Clear();
                _lstMasterDomain.Add(_createOrderLineViewModel.MasterProductdomain);
                intent.PutExtra("isMasterDomain", JsonConvert.SerializeObject(_lstMasterDomain));
                StartActivityForResult(intent, productRequestCode);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens the tax picker with the current taxes marked selected so it can pre-check them;
        /// the result returns under request code 1000.
        /// </summary>
        private void RtlTaxesLayout_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }

                var intent = new Intent(this, typeof(ProductTaxActivity));
                intent.AddFlags(ActivityFlags.ClearTop);//remove activity from backstack
                intent.PutExtra("isTax", true);
                _lstCustomerTaxes.All(x => x.IsSelected = true); // make all selected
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
        /// Validates the inputs, applies a pending multi-discount, builds the OrderLineModel from
        /// the fields and returns it to the caller with SetResult before closing. Each failed check
        /// shows a toast and keeps the screen open.
        /// </summary>
        private async void CreateUpdateOrderLine()
        {
            try
            {
                // A quantity or unit price cleared and not yet left cannot be read, so the user is
                // asked for both, as for a zero subtotal below.
                if (string.IsNullOrEmpty(edtOrderedQty.Text) || string.IsNullOrEmpty(edtUnitPrice.Text))
                {
                    Toast.MakeText(this, LocalizationResources.unitPrice, ToastLength.Short).Show();
                    return;
                }
                // When a non-zero percentage discount is set, the multi-discount is applied once
                // more, so a value typed but never blurred still counts.
                if (edtMultiDiscount.Focusable && !string.IsNullOrEmpty(edtDiscount.Text.ToString()) && edtDiscount.Text.ToString() != "0" && _objProductList != null)
                {
                    await _createOrderLineViewModel.MultiDiscountSelected(
                                     _objProductList,
                                     _priceList,
                                     Convert.ToDouble(edtOrderedQty.Text.ToString()),
                                     priceSubTotal,
                                     !string.IsNullOrEmpty(edtDiscount.Text.ToString()) ? Convert.ToDouble(edtDiscount.Text.ToString()) : 0,
                                     !string.IsNullOrEmpty(edtDiscountFixed.Text.ToString()) ? Convert.ToDouble(edtDiscountFixed.Text.ToString()) : 0,
                                     !string.IsNullOrEmpty(edtAltQuantity.Text) ? Convert.ToDouble(edtAltQuantity.Text.ToString()) : 0,
                                     edtMultiDiscount.Text.ToString(), !string.IsNullOrEmpty(edtUnitPrice.Text.ToString()) ? Convert.ToDouble(edtUnitPrice.Text) : 0
                                     );
                    txtSubTotal.Text = string.Format("{0} {1}", "₹", _createOrderLineViewModel.ProductItem.PriceSubtotal.ToString());
                    txtDiscountAmount.Text = string.Format("{0} {1}", "₹", _createOrderLineViewModel.ProductItem.DiscountAmount.ToString());
                    _discountamount = _createOrderLineViewModel.ProductItem.DiscountAmount;
                    priceSubTotal = Convert.ToDouble(_createOrderLineViewModel.ProductItem.PriceSubtotal.ToString());
                }

                // A zero unit price is allowed only when neither discount field reads "0"-free; if
                // either discount text differs from "0", saving is refused with the purchase-price
                // alert.
                if (edtUnitPrice.Text == "0")
                {
                    if(edtDiscountFixed.Text != "0" || edtDiscount.Text != "0")
                    {
                        Toast.MakeText(this, Resources.GetString(Resource.String.unitprice_purchase_alert), ToastLength.Short).Show();
                        return;
                    }                    
                }
                // A zero subtotal means the line has no price, so saving is refused.
                if (priceSubTotal == 0)
                {
                    Toast.MakeText(this, LocalizationResources.unitPrice, ToastLength.Short).Show();
                    return;
                }

                // The product and the master product are each saved as a two-item array, id then
                // name, for example [12, "Tile"], and serialized into ProductIdObject and
                // product_tmpl_id.
                JArray prodArray = new JArray();
                prodArray.Add(_productId);
                prodArray.Add(txtProduct.Text);

                JArray products = prodArray;

                JArray tmpl_prodArray = new JArray();
                tmpl_prodArray.Add(MasterProductId);
                tmpl_prodArray.Add(txtMasterProduct.Text);

                JArray tmpl_prod = tmpl_prodArray;

                OrderLineModel orderLine = new OrderLineModel
                {
                    Id = IsEdit ? orderLineModel.Id : 0,
                    MasterProductId = MasterProductId,
                    MasterProductName = txtMasterProduct.Text,
                    ProductId = _productId,
                    ProductName = txtProduct.Text,
                    Name = edtDescription.Text,
                    PriceSubtotal = priceSubTotal,
                    PriceUnitPerSqFt = Convert.ToDouble(edtUnitPrice.Text.ToString()),
                    PriceUnit = _createOrderLineViewModel.ProductItem != null ? _createOrderLineViewModel.ProductItem.PriceUnit : 0,
                    PriceTotal = _createOrderLineViewModel.ProductItem.PriceTotal,
                    // A cleared discount field counts as 0, as it does once the field is left.
                    Discount = !string.IsNullOrEmpty(edtDiscount.Text) ? Convert.ToDouble(edtDiscount.Text.ToString()) : 0,
                    DiscountFixed = !string.IsNullOrEmpty(edtDiscountFixed.Text) ? Convert.ToDouble(edtDiscountFixed.Text.ToString()) : 0,
                    ProductUOMQty = Convert.ToDouble(edtOrderedQty.Text.ToString()),
                    UOMId = _unitMeasureId,
                    ALTQuantity = Convert.ToDouble(edtAltQuantity.Text.ToString()),
                    Discount2 = edtMultiDiscount.Text.ToString(),
                    DiscountAmount = _discountamount,
                    IsEdited = orderLineModel != null, //editable state notchange if not edit 
                    IsAdded = orderLineModel == null, //added state should bechange if not edit,the reason is to know if order added or edited state already changed
                    ProductIdObject = products.Serialize(),
                    product_tmpl_id = tmpl_prod.Serialize()
                };
                // Taxes and attribute values are saved as id lists taken from the current chips,
                // so an empty chip list saves an empty list.
                orderLine.TaxId = _lstCustomerTaxes.Select(x => x.Id).ToList();

                orderLine.Attribute_value_ids = _lstAttributevalues.Select(x => x.Id).ToList();

                // The keyboard is hidden before closing so it does not stay open over the caller.
                Utils.HideKeyboard(edtDiscount);

                Intent returnIntent = new Intent();
                returnIntent.PutExtra("OrderLine", JsonConvert.SerializeObject(orderLine));
                returnIntent.PutExtra("OrderLineUOM", orderLine.UOMId);
                returnIntent.PutExtra("OrderLineUOMName", txtUnitMeasureValue.Text);
                // Returns the new line, its UOM id and name, the snapshot from AddProductList, the
                // old line, and the position values that came in, so the caller can replace or
                // append the line.
                returnIntent.PutExtra("UpdateQuotationProduct", JsonConvert.SerializeObject(_updatedOrder));
                returnIntent.PutExtra("OrderLineModel", pos);
                returnIntent.PutExtra("OldOrderLine", JsonConvert.SerializeObject(orderLineModel));
                returnIntent.PutExtra("OrderLinePosition", orderlinePosition);
                returnIntent.PutExtra("ProductId", _productId);
                SetResult(Result.Ok, returnIntent);
                OnBackPressed();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Dispatches picker results by request code and ignores any result that is not Ok.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            try
            {
                if (requestCode == taxRequestCode && resultCode == Android.App.Result.Ok)
                {
                    List<BaseTitleModel> models = (data != null) ? JsonConvert.DeserializeObject<List<BaseTitleModel>>(data.GetStringExtra("Taxes")) : null;
                    // Only entries still marked selected become tax chips, so taxes unchecked in
                    // the picker are dropped.
                    var selecttag = models.Where(x => x.IsSelected).ToList();
                    SetTaxesView(selecttag);
                }
                else if (requestCode == productRequestCode && resultCode == Android.App.Result.Ok)
                {
                    ProductModel model = (data != null) ? JsonConvert.DeserializeObject<ProductModel>(data.GetStringExtra("productModel")) : null;
                    // A picked product reloads all pricing and tax data through AddProductList
                    // with its default IsNonEditable true.
                    AddProductList(model);
                }
                else if (requestCode == MasterproductRequestCode && resultCode == Android.App.Result.Ok)
                {
                    BaseTitleModel model = JsonConvert.DeserializeObject<BaseTitleModel>(data != null ? data.GetStringExtra("MasterproductModel") : null);
                    // The returned Task is not awaited; the master product is loaded in the
                    // background while this method returns.
                    AddMasterProductList(model);
                }
                else if (requestCode == AttributeCode && resultCode == Android.App.Result.Ok)
                {
                    List<BaseTitleModel> attributeValues = JsonConvert.DeserializeObject<List<BaseTitleModel>>(data != null ? data.GetStringExtra("AttributesValues") : null);
                    // Selected values replace the chips, then resolve the matching product through
                    // AttributeValueAfterGetProduct.
                    var selectedValues = attributeValues.Where(x => x.IsSelected).ToList();
                    SetAttributesView(selectedValues);
                    AttributeValueAfterGetProduct(selectedValues);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Builds a delete result from the loaded line and closes the screen.
        /// </summary>
        private void BtnDeleteOrderLine_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Deletion is reported as a flagged line with quantity 0, not as a removal. This
                // button is shown only in edit mode, where orderLineModel is the loaded line.
                orderLineModel.IsDeleted = true;
                orderLineModel.ProductUOMQty = 0;
                Intent returnIntent = new Intent();
                returnIntent.PutExtra("OrderLine", JsonConvert.SerializeObject(orderLineModel));
                returnIntent.PutExtra("ProductId", _productId);
                // The result carries the flagged line, the product id and a DeleteOrderLine flag,
                // but no position extras.
                returnIntent.PutExtra("DeleteOrderLine", true);
                SetResult(Result.Ok, returnIntent);
                OnBackPressed();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Loads the chosen master product, asks the view model whether it has attribute values and
        /// shows or hides the attribute section to match. The product fields are then cleared,
        /// because a product picked for another master product no longer applies.
        /// </summary>
        private async Task AddMasterProductList(BaseTitleModel obj, bool IsNonEditable = true)
        {
            try
            {
                MasterProductId = obj.Id;
                txtMasterProduct.Text = obj.Title;
                _objMasterProductList = obj;

                await _createOrderLineViewModel.MasterProductSelected(MasterProductId);

                // The returned flag becomes IsAttribute, which decides whether the product picker
                // is wired on the next OnResume.
                IsAttribute = await _createOrderLineViewModel.LoadAttributeValueApiAsync();
                
                masterValues = true;

                // Without attributes the section is hidden and attributeValues is set true; with
                // attributes it is shown and attributeValues is reset to false until values are
                // picked.
                if(IsAttribute == false)
                {
                    txtAttributeValuesLabel.Visibility = rltAttributeValuesLayout.Visibility = viewAttributeValue.Visibility = ViewStates.Gone;
                    attributeValues = true;
                }
                else
                {
                    txtAttributeValuesLabel.Visibility = rltAttributeValuesLayout.Visibility = viewAttributeValue.Visibility = ViewStates.Visible;
                    attributeValues = false;
                }

                // The non-short-circuit | evaluates both operands; with IsNonEditable at its
                // default true the fields are cleared in both modes.
                if (!IsEdit | IsNonEditable)
                {
                    RemoveAllData();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Sends the master product and the picked value ids to the view model, which resolves them
        /// to one product variant in ProductAttributeValue. That product then fills the product,
        /// description, alternate quantity and UOM fields before its prices are loaded.
        /// </summary>
        private async Task AttributeValueAfterGetProduct(List<BaseTitleModel> lstSelectedAttribute, bool IsNonEditable = true)
        {
            try
            {
                List<int> listIDs = new List<int>();

                for (int i = 0; i < lstSelectedAttribute.Count; i++)
                {
                    listIDs.Add(lstSelectedAttribute[i].Id);
                }

                await _createOrderLineViewModel.AttributeValueSelected(MasterProductId, listIDs);
                
                _objProductList = new ProductModel
                {
                    Id = _createOrderLineViewModel.ProductAttributeValue.productAttributeId,
                    Title = _createOrderLineViewModel.ProductAttributeValue.productAttributeName,
                    IsSelected = true
                };
                
                // An id of 0 or an empty name means no product matches this combination; the form
                // is cleared and an alert is shown.
                if (_objProductList.Id == 0 || string.IsNullOrEmpty(_objProductList.Title))
                {
                    RemoveAllData();
                    AlertExtensions.ShowAlert(this, LocalizationResources.ProductNotDefined, LocalizationResources.Ok, "", null);
                    return;
                }

                ProductID = _createOrderLineViewModel.ProductAttributeValue.productAttributeId;
                this.txtProduct.Text = _createOrderLineViewModel.ProductAttributeValue.productAttributeName;
                _productId = _createOrderLineViewModel.ProductAttributeValue.productAttributeId;
                edtDescription.Text = _createOrderLineViewModel.ProductAttributeValue.ProductAttributeValueName;
                edtAltQuantity.Text = _createOrderLineViewModel.ProductAttributeValue.ProductAttributeUnitQty.ToString();
                txtUnitMeasureValue.Text = _createOrderLineViewModel.ProductAttributeValue.ProductAttributeUOMName;
                _unitMeasureId = _createOrderLineViewModel.ProductAttributeValue.ProductAttributeUOMId;
                UnitofMeasureId = _createOrderLineViewModel.ProductAttributeValue.ProductAttributeUOMId;

                // IsNonEditable false keeps the attribute's description, alternate quantity and
                // UOM from being replaced by the product's defaults in AddProductList.
                AddProductList(_objProductList, false);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Clears every product-dependent field and id. Each cleared field becomes empty text,
        /// which every TextChanged handler skips, so clearing starts no recalculation.
        /// </summary>
        private void RemoveAllData()
        {
            try
            {
                AttributeValuesFlexLayout.RemoveAllViews();
                _lstAttributevalues.Clear();
                txtProduct.Text = string.Empty;
                ProductID = 0;
                edtDiscount.Text = string.Empty;
                edtDiscountFixed.Text = string.Empty;
                edtDescription.Text = string.Empty;
                edtUnitPrice.Text = string.Empty;
                txtSubTotal.Text = string.Empty;
                txtUnitMeasureValue.Text = string.Empty;
                _unitMeasureId = 0;
                UnitofMeasureId = 0;
                edtAltQuantity.Text = string.Empty;
                txtDiscountAmount.Text = string.Empty;
                _discountamount = 0;
                edtMultiDiscount.Text = string.Empty;
                edtOrderedQty.Text = string.Empty;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Loads a newly picked product at quantity 1 with no price or discounts, then fills
        /// prices, discounts and tax chips from the result. With IsNonEditable true it also takes
        /// the description, alternate quantity and UOM from the product.
        /// </summary>
        private async void AddProductList(ProductModel obj, bool IsNonEditable = true)
        {
            try
            {
                // _orderqtydefault is set before the text, so the quantity handler sees "1" equal
                // to "1" and does not start its own pricing pass.
                _orderqtydefault = 1;
                edtOrderedQty.Text = "1";
                ProductID = obj.Id;
                this.txtProduct.Text = obj.Title;
                _productId = obj.Id;
                _objProductList = obj;

                // The indicator is dismissed after the three loads, or in the catch if any of them
                // throws.
                LoadingIndicator.Instance.Show("Loading...");

                // Load Product Details
                await _createOrderLineViewModel.ProductSelected(obj, _priceList, IsUpdated: false, productQty: 1, productUnitPrice: 0, 0, 0, 0,
                                                                _createOrderLineViewModel.ProductAttributeValue == null ? 0 : _createOrderLineViewModel.ProductAttributeValue.ProductAttributeUOMId2, "",
                                                                0, "product_id", false, 0, 0);

                // Load Tax Details
                await _createOrderLineViewModel.LoadTaxesApiAsync();

                // Load UoM Details
                await _createOrderLineViewModel.LoadUOMApiAsync();

                LoadingIndicator.Instance.Dismiss();

                // In edit mode a snapshot of the fields is taken before they are refreshed from
                // ProductItem below. The subtotal is read back from its label, "₹ 250" becoming "
                // 250" and then 250, and the UOM is kept from the original line.
                if (orderLineModel != null)
                {
                    string subTotal = txtSubTotal.Text.Replace("₹", string.Empty);
                    _updatedOrder = new OrderLineModel();
                    _updatedOrder.ProductId = _productId;
                    _updatedOrder.Name = edtDescription.Text;
                    _updatedOrder.Discount = !string.IsNullOrEmpty(edtDiscount.Text.ToString()) ? Convert.ToDouble(edtDiscount.Text.ToString()) : 0;
                    _updatedOrder.DiscountFixed = !string.IsNullOrEmpty(edtDiscountFixed.Text.ToString()) ? Convert.ToDouble(edtDiscountFixed.Text.ToString()) : 0;
                    _updatedOrder.PriceSubtotal = !string.IsNullOrEmpty(subTotal) ? Convert.ToDouble(subTotal) : 0;
                    _updatedOrder.PriceUnit = !string.IsNullOrEmpty(subTotal) ? Convert.ToDouble(subTotal) : 0;
                    _updatedOrder.PriceUnitPerSqFt = !string.IsNullOrEmpty(edtUnitPrice.Text.ToString()) ? Convert.ToDouble(edtUnitPrice.Text.ToString()) : 0;
                    _updatedOrder.PriceTotal = _createOrderLineViewModel.ProductItem.PriceTotal;
                    _updatedOrder.ProductName = txtProduct.Text;
                    _updatedOrder.ProductUOMQty = !string.IsNullOrEmpty(edtOrderedQty.Text.ToString()) ? Convert.ToDouble(edtOrderedQty.Text.ToString()) : 0;
                    _updatedOrder.UOMId = orderLineModel.UOMId;
                    _unitMeasureId = orderLineModel.UOMId;
                }

                // Writing the discount and unit price texts fires their TextChanged handlers while
                // subscribed, and those reprice against _objProductList, which was set above.
                if (_createOrderLineViewModel.ProductItem != null)
                {
                    edtDiscount.Text = _createOrderLineViewModel.ProductItem.Discount.ToString();
                    edtDiscountFixed.Text = _createOrderLineViewModel.ProductItem.DiscountFixed.ToString();
                    edtUnitPrice.Text = _createOrderLineViewModel.ProductItem.PriceUnitPerSqFt.ToString();
                    txtSubTotal.Text = string.Format("{0} {1}", "₹", _createOrderLineViewModel.ProductItem.PriceSubtotal.ToString());
                    priceSubTotal = _createOrderLineViewModel.ProductItem.PriceSubtotal;
                    txtDiscountAmount.Text = string.Format("{0} {1}", "₹", _createOrderLineViewModel.ProductItem.DiscountAmount.ToString());
                    _taxId = _createOrderLineViewModel.ProductItem.TaxId;

                    List<BaseTitleModel> lstSelectedTaxes = new List<BaseTitleModel>();

                    // Taxes are matched against the product's TaxIdList, so a product with no
                    // matching taxes leaves the chips empty with the placeholder shown.
                    _createOrderLineViewModel.TaxFilterData("");
                    lstSelectedTaxes = _createOrderLineViewModel.TaxFilterList.Where(p => _createOrderLineViewModel.ProductItem.TaxIdList.Any(p2 => p2 == p.Id)).ToList();

                    SetTaxesView(lstSelectedTaxes);


                    // Multi-discount is reset for the new product.
                    edtMultiDiscount.Text = "0";

                    if (IsNonEditable)
                    {
                        edtDescription.Text = _createOrderLineViewModel.ProductItem.Description;
                        edtAltQuantity.Text = _createOrderLineViewModel.ProductItem.ALTQuantity.ToString();
                        // The product's UOM replaces the current one only when it has a name;
                        // otherwise the existing UOM stays.
                        if (!string.IsNullOrEmpty(_createOrderLineViewModel.ProductItem.UOMName))
                        {
                            txtUnitMeasureValue.Text = _createOrderLineViewModel.ProductItem.UOMName;
                            _unitMeasureId = _createOrderLineViewModel.ProductItem.UOMId;
                            UnitofMeasureId = _createOrderLineViewModel.ProductItem.UOMId;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }
        /// <summary>
        /// Shows the given taxes as chips through SetTaxesView; it must not be handed
        /// _lstCustomerTaxes itself, which SetTaxesView clears first.
        /// </summary>
        public void AddTaxesList(List<BaseTitleModel> obj)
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
    }
}
