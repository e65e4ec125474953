/*
 * Shows a searchable list of attribute values, loaded through a view model from the ID lists
 * passed in the fragment arguments. OnCreateView reads two JSON arguments and starts Init, which
 * loads the values and calls BindData. Every later search edit calls BindData again. BindData
 * filters the loaded values by the search text and puts in any entry from the passed-in list whose
 * Id matches, so those passed objects are what the list shows. The Done tap hands the passed-in
 * list, not the filtered one, to AddTaxesData. Handlers are attached in OnResume and detached in
 * OnPause.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter.CRM.Quotation;
using GarteVel.Models;
using GarteVel.ViewModels;
using Newtonsoft.Json;

namespace GarteVel.Droid.Fragments.CRM
{
    public class AttributeValueDialogFragment : BaseFragment
    {
        private TextView txtDialogName;
        private LinearLayout lnrSearch;
        private LinearLayout lnrPopupEmpty;
        private EditText edtSearch;
        private RelativeLayout rltSearchBg;
        private RelativeLayout rltList;
        private RelativeLayout rltLoader;
        private ListView lstCountrys;
        private ImageView imgSearchCancel;
        private AttributeValueDialogAdapter adapter;
        /// <summary>
        /// Holds the loaded attribute values and the filtered list that BindData reads; it is
        /// created in OnCreateView before Init uses it.
        /// </summary>
        private SearchProductTaxViewModel _viewModel;
        /// <summary>
        /// Raised by TxtDone_Click with _lstAddCustomeTaxes; when it is null the tap does nothing.
        /// </summary>
        public Action<List<BaseTitleModel>> AddTaxesData;
        /// <summary>
        /// Entries read from the "AttributesValues" argument. BindData shows these objects in place
        /// of loaded values with the same Id, and Done reports this list.
        /// </summary>
        private List<BaseTitleModel> _lstAddCustomeTaxes;
        private TextView txtDone;
        /// <summary>
        /// Nested ID lists from the "AttributesValuesIDs" argument, passed as they are to the view
        /// model's load call.
        /// </summary>
        private List<List<object>> attributevalues;
        /// <summary>
        /// The list most recently given to the adapter; each BindData call replaces it.
        /// </summary>
        public List<BaseTitleModel> _lstAttributesValue = new List<BaseTitleModel>();

        public static AttributeValueDialogFragment NewInstace(Bundle bundle)
        {
            // The bundle is expected to hold both "AttributesValues" and "AttributesValuesIDs" as
            // JSON strings, because BindData loops over the first list and the load uses the
            // second.
            var frag = new AttributeValueDialogFragment { Arguments = bundle };
            return frag;
        }

        public override void OnStart()
        {
            base.OnStart();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.crm_quotation_customer_taxes_dialog, container, false);
            try
            {
                txtDialogName = view.FindViewById<TextView>(Resource.Id.txtDialogName);
                lnrSearch = view.FindViewById<LinearLayout>(Resource.Id.lnrSearch);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                rltList = view.FindViewById<RelativeLayout>(Resource.Id.rltList);
                rltSearchBg = view.FindViewById<RelativeLayout>(Resource.Id.rltSearchBg);
                lstCountrys = view.FindViewById<ListView>(Resource.Id.lstCountrys);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                txtDone = view.FindViewById<TextView>(Resource.Id.txtDone);
                imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.imgSearchCancel);
                var txtEmpty = view.FindViewById<TextView>(Resource.Id.txtEmpty);
                txtEmpty.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtEmpty.Text = Resources.GetString(Resource.String.alert_no_data);
                ProgressBar prgLoader = view.FindViewById<ProgressBar>(Resource.Id.prgLoader);
                prgLoader.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                // The loader stays visible until Init finishes.
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;
                txtDone.Visibility = ViewStates.Visible;

                lnrSearch.SetBackgroundColor(Utils.TopNavBackgroundColor);
                rltSearchBg.Background = Helper.DrawableUtils.CustomDrawable(Color.Transparent, 5, 0, (int)Color.White, false);
                _viewModel = new SearchProductTaxViewModel();

                txtDialogName.Text = Resources.GetString(Resource.String.dialog_attributes_value);
                edtSearch.Hint = Resources.GetString(Resource.String.dialog_search_hint);
                edtSearch.SetTypeface(FontFactory.GetRobotoBold(Activity), TypefaceStyle.Normal);

                if (Arguments != null)
                {
                    // A missing key gives GetString a null string, and DeserializeObject rejects
                    // null with an exception. The catch below then logs it, Init is skipped and
                    // the loader stays up.
                    _lstAddCustomeTaxes = JsonConvert.DeserializeObject<List<BaseTitleModel>>(Arguments?.GetString("AttributesValues"));
                    attributevalues = JsonConvert.DeserializeObject<List<List<object>>>(Arguments?.GetString("AttributesValuesIDs"));
                }



                // Init is async void, so the view is returned while loading may still be running;
                // Init handles its own load errors.
                Init();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return view;
        }

        public override void OnResume()
        {
            try
            {
                base.OnResume();
                // Attached here and removed in OnPause, so each resume adds one subscription per
                // event instead of stacking a new handler after every pause and resume.
                edtSearch.TextChanged += EdtSearch_TextChanged;
                imgSearchCancel.Click += ImgSearchCancel_Click;
                txtDone.Click += TxtDone_Click;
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
                edtSearch.TextChanged -= EdtSearch_TextChanged;
                imgSearchCancel.Click -= ImgSearchCancel_Click;
                txtDone.Click -= TxtDone_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private async void Init()
        {
            try
            {
                // Offline, nothing is loaded; the loader is hidden and the empty notice shown.
                if (!Utils.IsNetworkAvailable)
                {
                    rltLoader.Visibility = ViewStates.Gone;
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    return;
                }
                // Only reached when online; the view model keeps the loaded values, and BindData
                // reads them back through its filter.
                await _viewModel.LoadAttributeValueApiAsync(attributevalues);
                rltLoader.Visibility = ViewStates.Gone;
                BindData();
            }
            catch (Exception ex)
            {
                // A failed load hides the spinner but leaves the empty notice hidden, as
                // OnCreateView set it.
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        private void EdtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Any edit, including one that clears the text, shows the cancel icon again; only
                // ImgSearchCancel_Click hides it.
                imgSearchCancel.Visibility = ViewStates.Visible;
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void ImgSearchCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Cancel works in two steps. With text present, the tap clears it, which fires
                // TextChanged and rebinds with an empty filter. A second tap on the empty box
                // hides the icon and the keyboard.
                if (string.IsNullOrEmpty(edtSearch.Text))
                {
                    imgSearchCancel.Visibility = ViewStates.Gone;
                    Utils.HideKeyboard(edtSearch);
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

        private void BindData()
        {
            try
            {
                _viewModel.AttributeValueFilterData(edtSearch.Text);
                _lstAttributesValue = _viewModel.AttributeValueFilterList;

                // Swaps each filtered value for the passed-in object with the same Id. Example:
                // filtered Ids [4, 7, 9] and passed Ids [7, 12] replace index 1 with the passed 7,
                // and 12 is skipped because it has no match. FindIndex replaces only the first
                // match.
                foreach (var item in _lstAddCustomeTaxes)
                {
                    int indx = _lstAttributesValue.FindIndex(x => x.Id.Equals(item.Id));
                    if (indx != -1)
                    {
                        _lstAttributesValue[indx] = item;
                    }
                }

                if (_lstAttributesValue.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstCountrys.Visibility = ViewStates.Visible;
                    // The adapter is built on the first non-empty result; later binds pass it the
                    // new list, so the ListView keeps one adapter.
                    if (adapter == null)
                    {
                        adapter = new AttributeValueDialogAdapter(Activity, _lstAttributesValue, this);
                        lstCountrys.Adapter = adapter;
                    }
                    else
                    {
                        adapter.UpdateItem(_lstAttributesValue, this);
                    }
                }
                else
                {
                    // An empty filter result hides the list and shows the notice; the existing
                    // adapter is left as it is.
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstCountrys.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Txts the done click.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event argument.</param>
        public void TxtDone_Click(object sender, EventArgs e)
        {
            try
            {
                // Reports the passed-in list rather than the filtered one, and does not dismiss
                // anything here.
                AddTaxesData?.Invoke(_lstAddCustomeTaxes);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
