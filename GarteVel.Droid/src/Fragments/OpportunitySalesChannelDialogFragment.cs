/*
 * Shows payment terms in a dialog as a searchable list and returns the one the user picks through
 * the AddPaymentTermsData callback. The caller builds it with NewInstace, passing the currently
 * selected payment id, and sets AddPaymentTermsData before showing it. OnCreateView binds the
 * views, shows a loader and starts Init, which loads the terms through a new
 * CreateQuotationViewModel and then calls BindData. Each edit of the search box calls BindData
 * again, which refilters the view model's items and hands them to a single adapter. Search and
 * cancel handlers are attached in OnResume and detached in OnPause.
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
using GarteVel.Models;
using GarteVel.ViewModels;

namespace GarteVel.Droid.Fragments
{
    public class OpportunitySalesChannelDialogFragment : DialogFragment
    {
        TextView txtProjectDialogCancel;
        LinearLayout lnrPopupEmpty;
        EditText edtSearch;
        RelativeLayout rltLoader;
        ListView lstSalesChannels;
        ImageView imgSearchCancel;
        public Action<UserSearchModel> AddChannelData;
        OpportunitySalesChannelDialogAdapter salesChannelDialogAdapter;
        public CreateOpportunityViewModel _createOpportunityViewModel;
        int _salesChannelId;
        /// <summary>
        /// The id lives only in a field, so it does not survive the system recreating the fragment;
        /// a recreated picker closes itself.
        /// </summary>
        public static OpportunitySalesChannelDialogFragment NewInstace(int salesChannelId)
        {
            var dlgFrag = new OpportunitySalesChannelDialogFragment { _salesChannelId = salesChannelId };
            return dlgFrag;
        }

        public override void OnStart()
        {
            base.OnStart();
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

            var color = new ColorDrawable(Color.Transparent);

            var inset = new InsetDrawable(color, 20);
            Dialog.Window.SetBackgroundDrawable(inset);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.project_willing_dialog_list, container, false);
            try
            {
                // A recreated dialog has lost its AddChannelData callback, so it closes itself.
                if (AddChannelData == null) Dismiss();

                TextView txtTitle = view.FindViewById<TextView>(Resource.Id.txtTitle);
                txtProjectDialogCancel = view.FindViewById<TextView>(Resource.Id.txtProjectDialogCancel);
                RelativeLayout relSearch = view.FindViewById<RelativeLayout>(Resource.Id.relSearch);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.imgSearchCancel);
                RelativeLayout RltList = view.FindViewById<RelativeLayout>(Resource.Id.RltList);
                lstSalesChannels = view.FindViewById<ListView>(Resource.Id.lstTrack);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.loading_indicator);
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;
                TextView txtListEmpty = view.FindViewById<TextView>(Resource.Id.txtListEmpty);
                txtListEmpty.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtListEmpty.Text = Resources.GetString(Resource.String.no_channels);
                ProgressBar progressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBar);
                progressBar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                _createOpportunityViewModel = new CreateOpportunityViewModel();
                txtTitle.Text = LocalizationResources.SalesChannel;
                edtSearch.Hint = Resources.GetString(Resource.String.SearchHere1);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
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
                edtSearch.TextChanged += EdtSearch_TextChanged;
                imgSearchCancel.Click += ImgSearchCancel_Click;
                txtProjectDialogCancel.Click += TxtProjectDialogCancel_Click;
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
                txtProjectDialogCancel.Click -= TxtProjectDialogCancel_Click;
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
                _createOpportunityViewModel.ClearData();
                await _createOpportunityViewModel.LoadSaleschannelApiAsync();
                rltLoader.Visibility = ViewStates.Gone;
                BindData();
            }
            catch (Exception ex)
            {
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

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

                imgSearchCancel.Visibility = ViewStates.Visible;
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        void TxtProjectDialogCancel_Click(object sender, EventArgs e)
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
        void BindData()
        {
            try
            {
                _createOpportunityViewModel.SelectSaleChannelId = _salesChannelId;
                _createOpportunityViewModel.SalesChannelFilterData(edtSearch.Text);

                if (_createOpportunityViewModel.FilterSalesChannelList.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstSalesChannels.Visibility = ViewStates.Visible;
                    if (salesChannelDialogAdapter == null)
                    {
                        salesChannelDialogAdapter = new OpportunitySalesChannelDialogAdapter(Activity, _createOpportunityViewModel.FilterSalesChannelList, this);
                        lstSalesChannels.Adapter = salesChannelDialogAdapter;
                    }
                    else
                    {
                        salesChannelDialogAdapter.UpdateItem(_createOpportunityViewModel.FilterSalesChannelList, this);
                    }
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstSalesChannels.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        public void AddChannel(UserSearchModel addSalesChannel)
        {
            try
            {
                Dialog.Dismiss();
                AddChannelData?.Invoke(addSalesChannel);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
