/*
 * Shows a full-width searchable list of sales channels and hands the one picked back through the
 * AddSalesChannelData callback. OnCreateView looks up the views, creates a fresh
 * CreateQuotationViewModel and starts Init, which loads the channels while the loader is visible
 * and then calls BindData. BindData writes the preselected id into the view model, filters by the
 * search text, and either fills the list through one adapter reused across calls or shows the
 * empty panel. Search and cancel handlers are attached in OnResume and detached in OnPause, and
 * each keystroke reruns BindData. AddChannel closes the dialog and forwards the chosen
 * UserSearchModel.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter;
using GarteVel.Models;
using GarteVel.ViewModels;
using Android.Text;
using Android.Graphics.Drawables;
using Android.Graphics;
using GarteVel.LocalizeStrings;

namespace GarteVel.Droid.Fragments
{
    public class QuotationSalesChannelDialogFragment : DialogFragment
    {
        #region UI Events
        private TextView txtProjectDialogCancel;
        private LinearLayout lnrPopupEmpty;
        private EditText edtSearch;
        private RelativeLayout rltLoader;
        private ListView lstSalesChannels;
        private ImageView imgSearchCancel;
        /// <summary>
        /// Not assigned anywhere in this class; AddChannel invokes it through ?. so an unset
        /// callback is skipped.
        /// </summary>
        public Action<UserSearchModel> AddSalesChannelData;
        #endregion

        #region private variable
        private QuotationSalesChannelDialogAdapter salesChannelDialogAdapter;
        /// <summary>
        /// Replaced by a new instance on every OnCreateView, so the loaded channels and filter
        /// state last only as long as one view.
        /// </summary>
        public CreateQuotationViewModel _createQuotationViewModel;
        private int _salesChannelId;
        #endregion

        #region Constructors

        /// <summary>
        /// The id is kept in a field, not in Arguments, so it is lost if the system recreates the
        /// fragment; a recreated picker closes itself. Each BindData passes it to the view model as
        /// the current selection.
        /// </summary>
        public static QuotationSalesChannelDialogFragment NewInstace(int salesChannelId)
        {
            return new QuotationSalesChannelDialogFragment()
            {
                _salesChannelId = salesChannelId
            };
        }

        public override void OnStart()
        {
            base.OnStart();
            //change dialog fragment size as per the requirement

            //100 percent window size width
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            ColorDrawable drawable = new ColorDrawable(Color.Transparent);
            // The transparent background is inset by 20 pixels on all four sides, so the
            // full-width window keeps a gap at the screen edges instead of the default dialog
            // frame.
            InsetDrawable insetDrawable = new InsetDrawable(drawable, 20);
            Dialog.Window.SetBackgroundDrawable(insetDrawable);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.layout_list_dialog_search, container, false);
            try
            {
                // A recreated dialog has lost its AddSalesChannelData callback, so it closes itself.
                if (AddSalesChannelData == null) Dismiss();
                var txtTitle = view.FindViewById<TextView>(Resource.Id.LblPopuTitle);
                txtProjectDialogCancel = view.FindViewById<TextView>(Resource.Id.DialogCancel);

                RelativeLayout rltMainView = view.FindViewById<RelativeLayout>(Resource.Id.RltMain);

                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.LnrPopuEmpty);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edt_search);
                imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.img_cancel);
                RelativeLayout rlt_popuEmpty = view.FindViewById<RelativeLayout>(Resource.Id.RltPopuEmpty);
                lstSalesChannels = view.FindViewById<ListView>(Resource.Id.LstPopuList);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.RltLoader);


                // Starts in the loading state, with the loader visible and the empty panel hidden;
                // Init and BindData change this once the load finishes.
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;

                var lblSearchEmpty = view.FindViewById<TextView>(Resource.Id.LblPopuSearchEmpty);
                lblSearchEmpty.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                lblSearchEmpty.Text = Resources.GetString(Resource.String.err_no_search_item);

                ProgressBar progressbar = view.FindViewById<ProgressBar>(Resource.Id.id_progressbar);
                // Tints the spinner with the top navigation colour; Multiply blends that colour
                // with the drawable's own pixels.
                progressbar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);

                // Created before Init, which uses it straight away.
                _createQuotationViewModel = new CreateQuotationViewModel();
                txtTitle.Text = LocalizationResources.SalesChannel;
                edtSearch.Hint = Resources.GetString(Resource.String.txt_search);

                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);

                // Init is async void and not awaited, so OnCreateView returns the view while the
                // channels are still loading; Init's own try/catch handles load errors.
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
                // Handlers are attached on each resume and removed on each pause, so each one is
                // subscribed once while visible; without the removals, a second resume would run
                // BindData twice per keystroke.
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

        /// <summary>
        /// ClearData runs first so the filter never works on stale channels. If the load throws,
        /// the loader is hidden and the empty message is shown.
        /// </summary>
        private async void Init()
        {
            try
            {
                _createQuotationViewModel.ClearData();
                await _createQuotationViewModel.LoadSalesChannelApiAsync();
                rltLoader.Visibility = ViewStates.Gone;
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
                rltLoader.Visibility = ViewStates.Gone;
                lstSalesChannels.Visibility = ViewStates.Gone;
                lnrPopupEmpty.Visibility = ViewStates.Visible;
            }
        }

        private void ImgSearchCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Two-step clear: with text present, the first tap empties the field, which raises
                // TextChanged, rebinds the full list and keeps the icon visible; a second tap on
                // the now empty field hides the keyboard and the icon.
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

        private void EdtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // TextChanged fires on every edit, including the clear done by the cancel icon, so
                // the icon is shown even when the text has just become empty.
                imgSearchCancel.Visibility = ViewStates.Visible;
                BindData();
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
                _createQuotationViewModel.SelectSaleChannelId = _salesChannelId;
                _createQuotationViewModel.SaleChannelFilterData(edtSearch.Text);
                // No match and an empty load both take the else branch; for example, typing text
                // found in no channel hides the list and shows the empty panel.
                if (_createQuotationViewModel.SaleChannelFiltertems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstSalesChannels.Visibility = ViewStates.Visible;
                    // The adapter is created on the first bind that has items, and later binds
                    // push the new filtered list into it through UpdateItem. If the first bind is
                    // empty, creation waits for a later bind with items.
                    if (salesChannelDialogAdapter == null)
                    {
                        salesChannelDialogAdapter = new QuotationSalesChannelDialogAdapter(Activity, _createQuotationViewModel.SaleChannelFiltertems, this);
                        lstSalesChannels.Adapter = salesChannelDialogAdapter;
                    }
                    else
                    {
                        salesChannelDialogAdapter.UpdateItem(_createQuotationViewModel.SaleChannelFiltertems, this);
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

        /// <summary>
        /// Public and not called within this class. The dialog is dismissed first and the callback
        /// then runs in the same call, so the receiver gets the channel while the dialog is
        /// closing.
        /// </summary>
        public void AddChannel(UserSearchModel addSalesChannel)
        {
            try
            {
                Dialog.Dismiss();
                AddSalesChannelData?.Invoke(addSalesChannel);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Closes the dialog without invoking AddSalesChannelData, so the caller receives nothing.
        /// </summary>
        private void TxtProjectDialogCancel_Click(object sender, EventArgs e)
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

        #endregion
    }
}
