/*
 * Shows a searchable list of picking policies in a dialog and returns the chosen
 * PickingPolicyModel through AddShippingPolicyData. OnCreateView finds the views, shows the
 * loader, hides the cancel label and starts Init, which loads the data into a
 * CreateQuotationViewModel and then calls BindData. BindData passes the current selection as text
 * rather than an id, filters by the search text, and either fills the list through one reused
 * adapter or shows the empty panel. Only the search box and its clear icon get handlers, attached
 * in OnResume and detached in OnPause. AddShippingPolicy closes the dialog and then hands the
 * chosen item to the caller.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter;
using GarteVel.ViewModels;
using System;

namespace GarteVel.Droid.Fragments
{
    public class ShippingPolicyDialogFragment : DialogFragment
    {
        TextView txtOrderLineCancel;
        LinearLayout lnrPopupEmpty;
        EditText edtSearch;
        ImageView imgSearchCancel;
        RelativeLayout rltLoader;
        ListView lstShippingPolicy;

        /// <summary>
        /// The caller sets this after NewInstace and before showing the dialog; AddShippingPolicy
        /// passes the chosen item to it.
        /// </summary>
        public Action<PickingPolicyModel> AddShippingPolicyData;
        /// <summary>
        /// Stays null until the first bind with at least one match, and is then refreshed through
        /// UpdateItem rather than rebuilt.
        /// </summary>
        ShippingPolicyDialogAdapter shippingPolicyDialogAdapter;
        /// <summary>
        /// A new instance is created in each OnCreateView, so a new view loads its list again.
        /// </summary>
        public CreateQuotationViewModel _createQuotationViewModel;
        /// <summary>
        /// The current selection's text, given to the view model as SelectFilterPickingPolicy on
        /// every bind.
        /// </summary>
        string _shipphingPolicyText;

        /// <summary>
        /// The text is kept in a field, not in Arguments, so it is not restored if Android
        /// recreates the fragment; a recreated picker closes itself.
        /// </summary>
        public static ShippingPolicyDialogFragment NewInstace(string shipphingPolicyText)
        {
            var dialogFragment = new ShippingPolicyDialogFragment() { _shipphingPolicyText = shipphingPolicyText };
            return dialogFragment;
        }
        public override void OnStart()
        {

            base.OnStart();
            // -1 and -2 are MATCH_PARENT and WRAP_CONTENT, so the dialog is full window width and
            // as tall as its content.
            Dialog.Window.SetLayout(-1, -2);

            var colorDrawable = new ColorDrawable(Android.Graphics.Color.Transparent);
            // The transparent inset replaces the default dialog background and keeps a 20 pixel
            // gap on all four sides.
            InsetDrawable inset = new InsetDrawable(colorDrawable, 20);
            Dialog.Window.SetBackgroundDrawable(inset);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View v = inflater.Inflate(Resource.Layout.layout_shipping_policy_dialog, container, false);
            try
            {
                // A recreated dialog has lost its AddShippingPolicyData callback, so it closes itself.
                if (AddShippingPolicyData == null) Dismiss();
                TextView txtTitle = v.FindViewById<TextView>(Resource.Id.txtTitle);
                txtOrderLineCancel = v.FindViewById<TextView>(Resource.Id.txtCartCheckCancel);
                RelativeLayout rltSearch = v.FindViewById<RelativeLayout>(Resource.Id.rltSearch);
                lnrPopupEmpty = v.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                edtSearch = v.FindViewById<EditText>(Resource.Id.edtSearch);
                imgSearchCancel = v.FindViewById<ImageView>(Resource.Id.imgSearchCancel);
                RelativeLayout rltPopupEmpty = v.FindViewById<RelativeLayout>(Resource.Id.rltPopupEmpty);
                lstShippingPolicy = v.FindViewById<ListView>(Resource.Id.lstShippingPolicy);
                rltLoader = v.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                // The loader stays visible and the empty panel hidden until Init and BindData
                // decide what to show.
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;
                TextView txtEmpty = v.FindViewById<TextView>(Resource.Id.txtEmpty);
                txtEmpty.SetTypeface(FontFactory.GetRobotoRegular(Activity), Android.Graphics.TypefaceStyle.Normal);
                txtEmpty.Text = Resources.GetString(Resource.String.no_data_available_aa);
                ProgressBar progressBar = v.FindViewById<ProgressBar>(Resource.Id.PB1);
                progressBar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);
                _createQuotationViewModel = new CreateQuotationViewModel();
                txtTitle.Text = LocalizeStrings.LocalizationResources.ShippingPolicy;
                edtSearch.Hint = Resources.GetString(Resource.String.search_aa);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), Android.Graphics.TypefaceStyle.Normal);
                // Init is async void and normally returns at its first await, so the next two
                // lines run while the data is still loading.
                Init();
                // The search row is shown and the cancel label hidden here, whether the load later
                // succeeds or fails.
                rltSearch.Visibility = ViewStates.Visible;
                txtOrderLineCancel.Visibility = ViewStates.Gone;
            }
            catch (Exception ex)
            {
                // Setup failures are only logged, and the view is still returned.
                ex.LogException();
            }
            return v;
        }

        public override void OnResume()
        {
            try
            {
                base.OnResume();
                // No cancel handler is attached because the cancel label is hidden in
                // OnCreateView. Subscriptions are paired with the removals in OnPause, so a
                // handler never runs twice per edit.
                imgSearchCancel.Click += ImgSearchCancel_Click;
                edtSearch.TextChanged += EdtSearch_TextChanged;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        public override void OnPause()
        {
            try
            {
                base.OnPause();
                imgSearchCancel.Click -= ImgSearchCancel_Click;
                edtSearch.TextChanged -= EdtSearch_TextChanged;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        async void Init()
        {
            try
            {
                // Unlike the address pickers, there is no network check before loading. If the
                // load throws, the catch hides the loader and only logs the error.
                await _createQuotationViewModel.LoadPaymentTermsApiAsync();
                rltLoader.Visibility = ViewStates.Gone;
                BindData();
            }
            catch (Exception ex)
            {
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        void EdtSearch_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                // Each edit shows the clear icon and refilters against the full loaded data, so
                // clearing the box brings back every item.
                imgSearchCancel.Visibility = ViewStates.Visible;
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        void ImgSearchCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // With text present, a tap empties the box, and the resulting TextChanged rebinds
                // the whole list. A second tap on the empty box hides the keyboard and the icon.
                if (string.IsNullOrEmpty(edtSearch.Text))
                {
                    Utils.HideKeyboard(edtSearch);
                    imgSearchCancel.Visibility = ViewStates.Gone;
                }
                else
                {
                    edtSearch.Text = string.Empty;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        void BindData()
        {
            try
            {
                // The selection is set before filtering on every call, so each rebind uses the
                // same current value.
                _createQuotationViewModel.SelectFilterPickingPolicy = _shipphingPolicyText;
                _createQuotationViewModel.CustomerPickingPolicyFilterData(edtSearch.Text);

                // If no item matches the search text, the list is hidden and the empty panel is
                // shown.
                if (_createQuotationViewModel.FilterPickingPolicyItems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstShippingPolicy.Visibility = ViewStates.Visible;
                    if (shippingPolicyDialogAdapter == null)
                    {
                        // The adapter receives this fragment together with the filtered items.
                        shippingPolicyDialogAdapter = new ShippingPolicyDialogAdapter(Activity, _createQuotationViewModel.FilterPickingPolicyItems, this);
                        lstShippingPolicy.Adapter = shippingPolicyDialogAdapter;
                    }
                    else
                    {
                        shippingPolicyDialogAdapter.UpdateItem(_createQuotationViewModel.FilterPickingPolicyItems, this);
                    }
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstShippingPolicy.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void AddShippingPolicy(PickingPolicyModel addPickingPolicy)
        {
            try
            {
                // The dialog is dismissed before the callback runs, so it closes even if the
                // callback throws; that exception is logged here.
                Dialog.Dismiss();

                AddShippingPolicyData?.Invoke(addPickingPolicy);
                
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
