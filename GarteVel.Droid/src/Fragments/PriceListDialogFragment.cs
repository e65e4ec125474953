/*
 * Shows price lists in a dialog as a searchable list and returns the one the user picks through
 * the AddPriceListData callback. The caller creates it with NewInstace, giving the currently
 * selected price list id, and assigns AddPriceListData before showing it. OnCreateView looks up
 * the views, shows a loader and starts Init, which loads price lists through a new
 * CreateQuotationViewModel and then calls BindData. Later search edits call BindData again, which
 * refilters the view model's items and passes them to one adapter. Search and cancel handlers are
 * attached in OnResume and removed in OnPause.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter;
using GarteVel.LocalizeStrings;
using GarteVel.ViewModels;

namespace GarteVel.Droid.Fragments
{
    public class PriceListDialogFragment : DialogFragment
    {
        TextView txtOrderLineCancel;
        LinearLayout lnrPopupEmpty;
        EditText edtSearch;
        RelativeLayout rltLoader;
        ListView lstPriceList;
        ImageView imgSearchCancel;
        /// <summary>
        /// Receives the picked price list; AddPriceList calls it after closing the dialog, and a
        /// null value makes OnCreateView dismiss the dialog at once.
        /// </summary>
        public Action<Models.BaseTitleModel> AddPriceListData;
        /// <summary>
        /// Created by the first BindData pass with items and reused by later passes.
        /// </summary>
        PriceListDialogAdapter priceListDialogAdapter;
        public CreateQuotationViewModel _createQuotationViewModel;
        /// <summary>
        /// Id of the price list already selected; BindData writes it into SelectQuotationId before
        /// each filter pass.
        /// </summary>
        int _priceListId;
        /// <summary>
        /// The id is kept only in a field, not in arguments, so it is lost if the system recreates
        /// the fragment; a recreated picker closes itself.
        /// </summary>
        public static PriceListDialogFragment NewInstace(int priceListId)
        {
            var dlgFrag = new PriceListDialogFragment { _priceListId = priceListId };
            return dlgFrag;
        }


        public override void OnStart()
        {
            base.OnStart();
            // Window takes the full width and only the height its content needs.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

            var color = new ColorDrawable(Color.Transparent);
            // The transparent inset keeps a 20 pixel empty margin around the window, so the
            // full-width dialog stays off the screen edges.
            var inset = new InsetDrawable(color, 20);
            Dialog.Window.SetBackgroundDrawable(inset);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the dialog attaches the view to its window.
            View view = inflater.Inflate(Resource.Layout.dialog_search_list, container, false);
            try
            {
                // A recreated dialog has lost its AddPriceListData callback, so it closes itself.
                if (AddPriceListData == null) Dismiss();

                TextView txtTitle = view.FindViewById<TextView>(Resource.Id.txtTitle);
                txtOrderLineCancel = view.FindViewById<TextView>(Resource.Id.txtOrderLineCancel);
                RelativeLayout relSearch = view.FindViewById<RelativeLayout>(Resource.Id.relSearch);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.imgSearchCancel);
                RelativeLayout RltList = view.FindViewById<RelativeLayout>(Resource.Id.RltList);
                lstPriceList = view.FindViewById<ListView>(Resource.Id.lstTrack);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.loading_indicator);
                // The loader stays up until Init ends, whether the load succeeds or throws.
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;
                TextView txtListEmpty = view.FindViewById<TextView>(Resource.Id.txtListEmpty);
                txtListEmpty.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtListEmpty.Text = Resources.GetString(Resource.String.no_pricelist_found);
                ProgressBar progressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBar);
                progressBar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                // Each created view gets a new view model, so price lists are loaded again rather
                // than kept from before.
                _createQuotationViewModel = new CreateQuotationViewModel();
                txtTitle.Text = LocalizationResources.Pricelist;
                edtSearch.Hint = Resources.GetString(Resource.String.SearchHere1);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                // Init is async void and returns at its first await; the view is returned while
                // the load runs, and Init catches its own exceptions.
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
                // Pairing this with the removal in OnPause keeps each handler attached once across
                // pause and resume cycles.
                edtSearch.TextChanged += EdtSearch_TextChanged;
                imgSearchCancel.Click += ImgSearchCancel_Click;
                txtOrderLineCancel.Click += TxtOrderLineCancel_Click;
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
                txtOrderLineCancel.Click -= TxtOrderLineCancel_Click;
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
                // BindData runs only after this load returns, so the first list shown comes from
                // the loaded data.
                await _createQuotationViewModel.LoadPriceListApiAsync();
                rltLoader.Visibility = ViewStates.Gone;
                BindData();
            }
            catch (Exception ex)
            {
                // On failure BindData is skipped, so neither the empty message nor a filtered list
                // is shown.
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// Two-step clear: with text "ab" a tap empties the box, which raises TextChanged, shows
        /// the icon and rebinds with an empty filter; a second tap on the empty box hides the
        /// keyboard and the icon.
        /// </summary>
        void ImgSearchCancel_Click(object sender, EventArgs e)
        {
            try
            {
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

        void EdtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {

                // Any change, including clearing to empty, shows the icon; only
                // ImgSearchCancel_Click hides it.
                imgSearchCancel.Visibility = ViewStates.Visible;
                // Each change refilters, so typing "ab" gives a pass for "a" and a pass for "ab".
                BindData();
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
                // The selected id is set before filtering on every pass, so the filtered items
                // reflect it.
                _createQuotationViewModel.SelectQuotationId = _priceListId;
                _createQuotationViewModel.CustomerFilterData(edtSearch.Text);

                // Zero matches show the empty message and hide the list; the adapter is left with
                // its old items.
                if (_createQuotationViewModel.QuotationFiltertems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstPriceList.Visibility = ViewStates.Visible;
                    if (priceListDialogAdapter == null)
                    {
                        // The fragment itself is handed to the adapter along with the filtered
                        // items.
                        priceListDialogAdapter = new PriceListDialogAdapter(Activity, _createQuotationViewModel.QuotationFiltertems, this);
                        lstPriceList.Adapter = priceListDialogAdapter;
                    }
                    else
                    {
                        // Later passes reuse the existing adapter with the new items instead of
                        // assigning a new one.
                        priceListDialogAdapter.UpdateItem(_createQuotationViewModel.QuotationFiltertems, this);
                    }
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstPriceList.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Public entry for a picked price list: the dialog is dismissed before the callback runs,
        /// and with no callback set it only closes.
        /// </summary>
        public void AddPriceList(Models.BaseTitleModel addPriceList)
        {
            try
            {
                Dialog.Dismiss();
                AddPriceListData?.Invoke(addPriceList);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Closes without calling AddPriceListData, so the caller gets no price list.
        /// </summary>
        void TxtOrderLineCancel_Click(object sender, EventArgs e)
        {
            try
            {
                Dialog.Dismiss();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

}
