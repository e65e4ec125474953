/*
 * Shows a full-width searchable list of titles and returns the one picked through AddTitleData.
 * OnCreateView finds the views, creates a new CreateLeadViewModel and starts Init, which loads
 * titles behind the loader and then calls BindData. BindData sets the preselected title id on the
 * view model and filters by the search text. It then fills the list through a single reused
 * adapter, or shows the empty panel when nothing matches. Search and cancel handlers are attached
 * only between OnResume and OnPause, and AddTitle closes the dialog and forwards the chosen
 * BaseTitleModel.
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
    public class TitleDialogFragment : DialogFragment
    {
        #region UI Events
        private TextView txtOrderLineCancel;
        private LinearLayout lnrPopupEmpty;
        private EditText edtSearch;
        private RelativeLayout rltLoader;
        private ListView lstTitle;
        private ImageView imgSearchCancel;
        /// <summary>
        /// Invoked only in AddTitle, through ?. so an unset callback is skipped.
        /// </summary>
        public Action<BaseTitleModel> AddTitleData;
        #endregion

        #region private variable
        private TitleDialogAdapter titleDialogAdapter;
        /// <summary>
        /// Replaced by a new instance on every OnCreateView, so loaded titles and filter state
        /// belong to one view.
        /// </summary>
        public CreateLeadViewModel _createLeadViewModel;
        private int _titleId;
        #endregion

        #region Constructors

        /// <summary>
        /// The title id is held in a field, not in Arguments, so it does not survive recreation by
        /// the system; a recreated picker closes itself. BindData marks it as selected.
        /// </summary>
        public static TitleDialogFragment NewInstace(int titleId)
        {
            return new TitleDialogFragment()
            {
                _titleId = titleId
            };
        }

        /// <summary>
        /// Full width, height wrapping the content, and a transparent background inset 20 pixels on
        /// every side.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            //change dialog fragment size as per the requirement

            //100 percent window size width
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            ColorDrawable drawable = new ColorDrawable(Color.Transparent);
            InsetDrawable insetDrawable = new InsetDrawable(drawable, 20);
            Dialog.Window.SetBackgroundDrawable(insetDrawable);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflates layout_list_dialog_search_with_radio, whose cancel view is looked up by the
            // id TxtProjectCancel rather than DialogCancel.
            var view = inflater.Inflate(Resource.Layout.layout_list_dialog_search_with_radio, container, false);
            try
            {
                // A recreated dialog has lost its AddTitleData callback, so it closes itself.
                if (AddTitleData == null) Dismiss();
                var txtTitle = view.FindViewById<TextView>(Resource.Id.LblPopuTitle);
                txtOrderLineCancel = view.FindViewById<TextView>(Resource.Id.TxtProjectCancel);

                RelativeLayout rltMainView = view.FindViewById<RelativeLayout>(Resource.Id.RltMain);

                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.LnrPopuEmpty);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edt_search);
                RelativeLayout rlt_popuEmpty = view.FindViewById<RelativeLayout>(Resource.Id.RltPopuEmpty);
                lstTitle = view.FindViewById<ListView>(Resource.Id.LstPopuList);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.RltLoader);
                imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.img_cancel);

                // Starts in the loading state until Init finishes or fails.
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;

                var lblSearchEmpty = view.FindViewById<TextView>(Resource.Id.LblPopuSearchEmpty);
                lblSearchEmpty.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                // The empty panel uses err_no_search_title both when nothing matches and when
                // nothing was loaded.
                lblSearchEmpty.Text = Resources.GetString(Resource.String.err_no_search_title);

                ProgressBar progressbar = view.FindViewById<ProgressBar>(Resource.Id.id_progressbar);
                progressbar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);

                _createLeadViewModel = new CreateLeadViewModel();
                txtTitle.Text = LocalizationResources.Title;
                edtSearch.Hint = Resources.GetString(Resource.String.txt_search);

                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                
                // Init is async void and not awaited, so the view is returned while titles are
                // still loading.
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
                // Handlers are added on resume and removed on pause, so each is subscribed once
                // per visible period and a keystroke runs BindData only once.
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

        private async void Init()
        {
            try
            {
                // No ClearData call precedes this load; the view model was created fresh in
                // OnCreateView.
                await _createLeadViewModel.LoadTitleApiAsync();
                rltLoader.Visibility = ViewStates.Gone;
                BindData();
            }
            catch (Exception ex)
            {
                // A failed load only hides the loader; BindData is not reached, so no adapter is
                // created.
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        private void ImgSearchCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // With text present, a tap empties the field, which raises TextChanged and rebinds
                // the full list; a tap on an empty field hides the keyboard and the icon.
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
                // Fires on every edit, including the clear made by the cancel icon, so the icon
                // stays visible after clearing.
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
                // Set on every bind, so filtering always runs with _titleId, which nothing in this
                // class changes after NewInstace.
                _createLeadViewModel.SelectTitleId = _titleId;
                _createLeadViewModel.FilterTitleData(edtSearch.Text);
                // No match, for example a search for text found in no title, hides the list and
                // shows the empty panel.
                if (_createLeadViewModel.TitleFiltertems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstTitle.Visibility = ViewStates.Visible;
                    // Created on the first bind with items and reused afterwards through
                    // UpdateItem. If the first bind is empty, creation waits for a later bind that
                    // has items.
                    if (titleDialogAdapter == null)
                    {
                        titleDialogAdapter = new TitleDialogAdapter(Activity, _createLeadViewModel.TitleFiltertems, this);
                        lstTitle.Adapter = titleDialogAdapter;
                    }
                    else
                    {
                        titleDialogAdapter.UpdateItem(_createLeadViewModel.TitleFiltertems, this);
                    }
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstTitle.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Dismisses first, then invokes AddTitleData in the same call with the chosen title.
        /// </summary>
        public void AddTitle(BaseTitleModel addTitle)
        {
            try
            {
                Dialog.Dismiss();
                AddTitleData?.Invoke(addTitle);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Closes the dialog without invoking AddTitleData, so the caller receives no title.
        /// </summary>
        private void TxtOrderLineCancel_Click(object sender, EventArgs e)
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
