/*
 * Shows the available lead tags as selectable chips and lets the user filter and create tags. The
 * chosen tags are either saved to a quotation, opportunity or lead through LeadTagViewModel, or
 * handed back to the calling activity. OnCreate reads the intent extras that pick the mode and the
 * target record, OnResume attaches the handlers and starts loading, and OnPause detaches them.
 * Loading fills two lists from the view model's FilterItems: lstTags, the full set used to resolve
 * chip taps, and lstSearchTags, the set BindData draws. Search text only refilters lstSearchTags.
 * Chip taps keep lstSelectedTags in step, and OnBackPressed returns that list as JSON only when
 * IsNotBack is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.ViewModels;
using MaterialChipView;
using Newtonsoft.Json;

namespace GarteVel.Droid.Activity.CRM
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class LeadTagListActivity : BaseActivity
    {
        #region Property

        Android.Support.V7.Widget.Toolbar toolbar;
        EditText searchText;
        ImageView imgCloseSearch;
        ImageView imgSearchAdd;
        ImageView imgDone;
        Com.Google.Android.Flexbox.FlexboxLayout flexboxLayout;
        LinearLayout lnrLoaderView;
        LinearLayout lnrEmptyView;

        /// <summary>
        /// Holds every loaded tag. Chip_Select looks ids up here rather than in the filtered list,
        /// so a tap still resolves while a search is active.
        /// </summary>
        List<LeadTagModel> lstTags;
        /// <summary>
        /// Holds the tags currently drawn by BindData. It is replaced on each load and on each
        /// change to the search text.
        /// </summary>
        List<LeadTagModel> lstSearchTags;
        /// <summary>
        /// Holds the user's current selection. It may be seeded from the "selectedTags" extra, is
        /// kept in step by Chip_Select, and is sent to the view model or returned as "tagList".
        /// </summary>
        List<LeadTagModel> lstSelectedTags;

        LeadModel _leadModel;
        QuotationModel _quotationModel;
        OpportunityModel _opportunityModel;
        /// <summary>
        /// When true, Done saves the selection through the API. When false, Done only hands the
        /// selection back to the caller.
        /// </summary>
        bool IsDetails;
        /// <summary>
        /// Decides whether OnBackPressed attaches the selection as an Ok result. Only a completed
        /// Done sets it; the toolbar home button clears it.
        /// </summary>
        bool IsNotBack;
        RelativeLayout rltNoInternet;
        LinearLayout lnrTapToRetry;
        ProgressBar progress_bar;
        public LeadTagViewModel _leadTagViewModel;
        LeadModel Item => _leadTagViewModel.Item;
        #endregion

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.leadTagListLayout);

                toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                // SetUpActionBar uses the toolbar field, so it has to run after the FindViewById
                // above.
                SetUpActionBar();
                // The title is left empty because the centred toolbarText view below shows the
                // screen caption instead.
                SupportActionBar.Title = string.Empty;

                TextView txto = FindViewById<TextView>(Resource.Id.toolbarText);
                txto.Text = Resources.GetString(Resource.String.lblAddTags);
                txto.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                lnrLoaderView = FindViewById<LinearLayout>(Resource.Id.lnrLoaderView);
                lnrEmptyView = FindViewById<LinearLayout>(Resource.Id.lnrEmptyView);
                RelativeLayout serachLayout = FindViewById<RelativeLayout>(Resource.Id.searchLayout);
                searchText = FindViewById<EditText>(Resource.Id.searchText);
                imgCloseSearch = FindViewById<ImageView>(Resource.Id.imgCloseSearch);
                imgSearchAdd = FindViewById<ImageView>(Resource.Id.imgSearchAdd);
                ScrollView scrollView = FindViewById<ScrollView>(Resource.Id.scrollView);
                flexboxLayout = FindViewById<Com.Google.Android.Flexbox.FlexboxLayout>(Resource.Id.flexboxLayout);
                imgDone = FindViewById<ImageView>(Resource.Id.imgSave);
                flexboxLayout.FlexWrap = Com.Google.Android.Flexbox.FlexWrap.Wrap;
                flexboxLayout.AlignItems = Com.Google.Android.Flexbox.AlignItems.FlexStart;
                flexboxLayout.AlignContent = Com.Google.Android.Flexbox.AlignContent.SpaceAround;
                flexboxLayout.SetShowDivider(Com.Google.Android.Flexbox.FlexboxLayout.ShowDividerMiddle);

                ImageView imgNoData = FindViewById<ImageView>(Resource.Id.imgNoData);
                imgNoData.SetImageResource(Resource.Drawable.circle_blue_icon);

                // Forces the empty-state image to 70 dp square, converted to pixels for the
                // current screen density.
                var lp = imgNoData.LayoutParameters;
                lp.Width = Utils.DpToPixels(70);
                lp.Height = Utils.DpToPixels(70);
                imgNoData.LayoutParameters = lp;

                rltNoInternet = FindViewById<RelativeLayout>(Resource.Id.rltNoInternet);
                lnrTapToRetry = FindViewById<LinearLayout>(Resource.Id.lnrTapToRetry);

                progress_bar = FindViewById<ProgressBar>(Resource.Id.progress);
                // Both progress indicators are tinted with the navigation bar colour by
                // multiplying it into their drawables.
                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                ProgressBar progress1 = FindViewById<ProgressBar>(Resource.Id.progress1);
                progress1.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                ((TextView)searchText).Hint = this.Resources.GetString(Resource.String.enterTag);
                ((TextView)searchText).SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                TextView text = FindViewById<TextView>(Resource.Id.typePageText);
                TextView text1 = FindViewById<TextView>(Resource.Id.typePageDesc);
                text.Text = this.Resources.GetString(Resource.String.lblNoTag);
                text.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                text1.Visibility = ViewStates.Gone;

                lstTags = new List<LeadTagModel>();
                lstSearchTags = new List<LeadTagModel>();
                lstSelectedTags = new List<LeadTagModel>();

                imgSearchAdd.Visibility = ViewStates.Visible;
                imgSearchAdd.SetColorFilter(Utils.TopNavBackgroundColor);
                lnrEmptyView.Visibility = ViewStates.Gone;

                imgDone.Visibility = ViewStates.Visible;
                imgDone.SetImageResource(Resource.Drawable.ic_done_googleblue_36px_24);

                // In detail mode, exactly one target record is deserialized. isQuotation wins over
                // isOpportunity, and when neither is set the JSON under "TaskModelObject" is read
                // as a LeadModel.
                IsDetails = Intent.GetBooleanExtra("isDetail", false);
                bool isSchedule = Intent.GetBooleanExtra("isSchedule", false);
                bool isQuotation = Intent.GetBooleanExtra("isQuotation", false);
                bool isOpportunity = Intent.GetBooleanExtra("isOpportunity", false);
                _leadTagViewModel = new LeadTagViewModel();
                if (IsDetails)
                {
                    imgDone.Visibility = ViewStates.Visible;
                    imgDone.SetImageResource(Resource.Drawable.ic_done_googleblue_36px_24);
                    if (isQuotation)
                    {
                        _quotationModel = JsonExtension.Deserialize<QuotationModel>(Intent.GetStringExtra("QuotationModelObject"));
                        _leadTagViewModel.QuotationItem = _quotationModel;
                    }
                    else if (isOpportunity)
                    {
                        _opportunityModel = JsonExtension.Deserialize<OpportunityModel>(Intent.GetStringExtra("OpportunityModelObject"));
                        _leadTagViewModel.OpportunityItem = _opportunityModel;
                    }
                    else
                    {
                        _leadModel = JsonExtension.Deserialize<LeadModel>(Intent.GetStringExtra("TaskModelObject"));
                    }
                    // RefId is set only in the lead case, because _leadModel stays null when a
                    // quotation or opportunity was passed.
                    if (_leadModel != null)
                    {
                        _leadTagViewModel.RefId = _leadModel.Id;
                    }
                }

                // Runs a filter with empty text on the fresh view model before any tags have been
                // loaded.
                _leadTagViewModel.FilterData("");
                // Overrides the earlier Visible setting, so the add icon disappears for users
                // without CRMLeadTag create permission.
                imgSearchAdd.Visibility = ModulePermission.CRMLeadTag.CanCreate ? ViewStates.Visible : ViewStates.Gone;
            }
            catch (Exception ex)
            {
                // A failure here is only logged. The activity stays open with whatever fields were
                // assigned before the exception.
                ex.LogException();
            }

        }

        #region Event

        protected override async void OnResume()
        {
            try
            {
                base.OnResume();
                // Handlers are attached on every resume and detached in OnPause. Without that
                // pairing, each pause and resume cycle would add another subscription and a tap
                // would run its handler several times.
                imgCloseSearch.Click += ImgCloseSearch_Click;
                imgSearchAdd.Click += ImgSearchAdd_Click;
                searchText.TextChanged += SearchText_TextChanged;
                imgDone.Click += ImgDone_Click;
                // Each resume reloads the tags. See ApiCall for when the cached list is shown
                // first.
                await ApiCall();

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                imgCloseSearch.Click -= ImgCloseSearch_Click;
                imgSearchAdd.Click -= ImgSearchAdd_Click;
                searchText.TextChanged -= SearchText_TextChanged;
                imgDone.Click -= ImgDone_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override void OnBackPressed()
        {
            try
            {
                // Only a successful Done sets IsNotBack, so a plain back press or the home button
                // finishes without setting any result.
                if (IsNotBack)
                {
                    Intent returnIntent = new Intent();
                    // The caller receives the selection serialized with Newtonsoft under the
                    // "tagList" extra.
                    returnIntent.PutExtra("tagList", JsonConvert.SerializeObject(lstSelectedTags));
                    SetResult(Result.Ok, returnIntent);
                }
                Finish();
                Utils.ExitBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }


        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                switch (item.ItemId)
                {
                    case Android.Resource.Id.Home:
                        // Clearing the flag makes the toolbar up arrow discard the selection, even
                        // after an earlier Done set the flag.
                        IsNotBack = false;
                        OnBackPressed();
                        return true; ;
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

        void ImgCloseSearch_Click(object sender, EventArgs e)
        {
            try
            {
                // The close icon works in two steps. The first tap clears the text, which raises
                // TextChanged and shows the full list again; a tap on an already empty box hides
                // the keyboard and the icon.
                if (string.IsNullOrEmpty(searchText.Text))
                {
                    Utils.HideKeyboard(searchText);
                    imgCloseSearch.Visibility = ViewStates.Gone;
                }
                else
                {
                    searchText.Text = string.Empty;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        void SearchText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                imgCloseSearch.Visibility = ViewStates.Visible;
                // Only the displayed list is refiltered; lstTags keeps every tag. For example,
                // typing "ho" draws just the view model's FilterItems for "ho", while earlier
                // selections stay in lstSelectedTags.
                lstSearchTags.Clear();
                _leadTagViewModel.FilterData(e.Text.ToString());
                lstSearchTags.AddRange(_leadTagViewModel.FilterItems);
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        async void ImgDone_Click(object sender, EventArgs e)
        {
            try
            {
                if (IsDetails)
                {
                    // With no network, the tap does nothing: nothing is saved and the screen stays
                    // open.
                    if (!Utils.IsNetworkAvailable)
                    {
                        return;
                    }

                    // The view model reads the selection from SelectedTagItems, so this assignment
                    // must come before any of the update calls below.
                    _leadTagViewModel.SelectedTagItems = lstSelectedTags;

                    // The three checks run in sequence: quotation, then opportunity, then the view
                    // model's Item. Each update that reports success marks the result and calls
                    // OnBackPressed, which finishes the activity.
                    if (_quotationModel != null)
                    {
                        var isTask = await _leadTagViewModel.UpdateQuotationTag();
                        if (isTask)
                        {
                            IsNotBack = true;
                            OnBackPressed();
                        }
                    }
                    if (_opportunityModel != null)
                    {
                        var isTask = await _leadTagViewModel.UpdateOpportunity();
                        if (isTask)
                        {
                            IsNotBack = true;
                            OnBackPressed();
                        }
                    }
                    if (_leadTagViewModel.Item != null)
                    {
                        var isTask = await _leadTagViewModel.UpdateLead();
                        if (isTask)
                        {
                            IsNotBack = true;
                            OnBackPressed();
                        }
                    }
                }
                else
                {

                    // Outside detail mode nothing is sent to the server; the selection goes
                    // straight back to the caller.
                    IsNotBack = true;
                    OnBackPressed();
                }
            }
            catch (Exception ex)
            {
                // The shared LoadingIndicator is dismissed on any failure before logging.
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }

        }

        async void ImgSearchAdd_Click(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(searchText.Text))
                {
                    // Text made only of spaces passes the empty check above but stops here. For
                    // example, "  " gives IsNullOrEmpty false, then IsNullOrWhiteSpace true, so
                    // the method returns.
                    if (string.IsNullOrWhiteSpace(searchText.Text))
                    {
                        return;
                    }
                    else
                    {

                        if (!Utils.IsNetworkAvailable)
                        {
                            return;
                        }

                        var isTask = await _leadTagViewModel.CreateTagAsync(searchText.Text);
                        if (isTask)
                        {
                            // Clearing the box raises TextChanged, which refilters with empty
                            // text. LoadApi then replaces both lists with the freshly loaded tags.
                            searchText.Text = string.Empty;
                            await LoadApi();
                        }
                    }
                }
                else
                {

                    // With an empty search box, the add icon opens the add-tag dialog instead. Any
                    // fragment already registered under "dialog" is removed first, so only one
                    // copy is shown.
                    Android.Support.V4.App.FragmentTransaction ft = SupportFragmentManager.BeginTransaction();
                    Android.Support.V4.App.Fragment prev = SupportFragmentManager.FindFragmentByTag("dialog");
                    if (prev != null)
                    {
                        ft.Remove(prev);
                    }
                    ft.AddToBackStack(null);
                    // Create and show the dialog.
                    Droid.Fragments.CRM.LeadAddTagDialogFragment newFragment = Droid.Fragments.CRM.LeadAddTagDialogFragment.NewInstace();
                    newFragment.Show(ft, "dialog");
                    // When the dialog raises CloseData, AddNewTags reloads the tag list.
                    newFragment.CloseData += AddNewTags;
                }
            }
            catch (Exception ex)
            {
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }



        #endregion


        async Task ApiCall()
        {
            try
            {
                // The view model is created in OnCreate, so its Items are empty on the first
                // resume. That case shows the loader and waits for the network load.
                if (_leadTagViewModel.Items.Count == 0)
                {
                    lnrLoaderView.Visibility = ViewStates.Visible;
                    await LoadApi();
                }
                else
                {
                    // On later resumes, the cached tags are drawn immediately. LoadApi then
                    // refreshes them without being awaited; its own catch handles any failure.
                    lstTags.Clear();
                    lstSearchTags.Clear();
                    _leadTagViewModel.FilterData("");
                    lstTags.AddRange(_leadTagViewModel.FilterItems);
                    lstSearchTags.AddRange(_leadTagViewModel.FilterItems);
                    BindData();
                    LoadApi();
                }
            }
            catch (Exception ex)
            {
                lnrLoaderView.Visibility = ViewStates.Gone;
                ex.LogException();
            }

        }

        /// <summary>
        /// The dialog's string argument is ignored; any close simply reloads the tags.
        /// </summary>
        async void AddNewTags(string obj)
        {
            try
            {
                await LoadApi();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }


        async Task LoadApi()
        {
            try
            {
                if (Utils.IsNetworkAvailable) {


                    rltNoInternet.Visibility = ViewStates.Gone;
                    await _leadTagViewModel.LoadTagAsync();


                    lnrLoaderView.Visibility = ViewStates.Gone;
                    // Both lists are cleared before refilling, so repeated loads never duplicate
                    // chips.
                    lstTags.Clear();
                    lstSearchTags.Clear();
                    lstTags.AddRange(_leadTagViewModel.FilterItems);
                    lstSearchTags.AddRange(_leadTagViewModel.FilterItems);
                    BindData();

                } else {
                    lnrLoaderView.Visibility = ViewStates.Gone;
                    rltNoInternet.Visibility = ViewStates.Visible;
                    // Removing the handler before adding it leaves exactly one subscription,
                    // however many offline loads run in a row.
                    lnrTapToRetry.Click -= LnrTapToRetry_Click;
                    lnrTapToRetry.Click += LnrTapToRetry_Click;
                }
            }
            catch (Exception ex)
            {
                lnrLoaderView.Visibility = ViewStates.Gone;
                // Any load failure is shown as the empty state rather than the no-internet panel.
                lnrEmptyView.Visibility = ViewStates.Visible;
                ex.LogException();
            }

        }

        void LnrTapToRetry_Click(object sender1, EventArgs e1)
        {
            // The spinner is hidden after a fixed 2000 ms, whatever the outcome of the load.
            // LoadApi is started without being awaited.
            progress_bar.Visibility = ViewStates.Visible;
            Action action = () =>
            {
                progress_bar.Visibility = ViewStates.Gone;

            };
            Handler handler = new Handler();

            //2 Second delay
            handler.PostDelayed(action, 2000);

            LoadApi();
        }

        void BindData()
        {
            try
            {
                // Every rebind rebuilds all chips from scratch. Selected state is restored from
                // lstSelectedTags rather than kept on the old views.
                flexboxLayout.RemoveAllViews();

                if (lstSearchTags.Count > 0)
                {
                    lnrEmptyView.Visibility = ViewStates.Gone;

                    // A non-empty "selectedTags" extra replaces the current selection on the first
                    // rebind only, then the extra is removed. An empty or missing extra keeps the selection made on this screen.
                    string tags = Intent.GetStringExtra("selectedTags");
                    if (tags != null)
                    {
                        Intent.RemoveExtra("selectedTags");
                        var _selectedTags = JsonExtension.Deserialize<List<LeadTagModel>>(tags);
                        if (_selectedTags != null && _selectedTags.Any())
                        {
                            lstSelectedTags.Clear();
                            lstSelectedTags.AddRange(_selectedTags);
                        }
                    }

                    if (lstSearchTags.Count > 0)
                    {
                        foreach (var item in lstSearchTags)
                        {
                            // Each chip is wrapped in its own RelativeLayout with 5 dp padding on
                            // every side, which spaces the chips inside the wrapping flexbox.
                            RelativeLayout rltLayout = new RelativeLayout(this);
                            RelativeLayout.LayoutParams parms = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                            (rltLayout).LayoutParameters = parms;
                            (rltLayout).SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));
                            Chip chip = new Chip(this);
                            RelativeLayout.LayoutParams param = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                            (chip).LayoutParameters = param;
                            chip.ChipText = item.Name;
                            chip.TextColor = (int)Color.Black;
                            chip.BackgroundColor = (int)Color.Transparent;
                            chip.StrokeSize = (1);
                            chip.StrokeColor = (int)Utils.TopNavBackgroundColor;
                            // The tag id is stored on the chip so that Chip_Select and the
                            // selection pass below can match it back to a LeadTagModel.
                            chip.Tag = item.Id;
                            chip.Selectable = true;
                            chip.SelectedTextColor = (int)Color.White;
                            // A selected chip shows white text. A tag whose colour parses to white
                            // therefore uses the navigation bar colour as its background, so the
                            // label stays visible. Color.ParseColor throws for a string it cannot
                            // parse; the catch below then ends binding and keeps the chips already
                            // added.
                            chip.SelectedBackgroundColor = (int)(Color.ParseColor(item.Color) == Color.White ? Utils.TopNavBackgroundColor : Color.ParseColor(item.Color));
                            chip.SelectedStrokeColor = (int)Color.ParseColor(item.Color);
                            chip.ChipSelected += Chip_Select;

                            rltLayout.AddView(chip);
                            flexboxLayout.AddView(rltLayout);

                            // Ids are compared as strings because the chip's Tag comes back as an
                            // object. Any match re-marks the chip as selected after a rebuild.
                            foreach (var data in lstSelectedTags)
                            {
                                if (chip.Tag.ToString() == data.Id.ToString())
                                {
                                    chip.SetSelectedChip(true);
                                }
                            }


                        }
                    }
                }
                else
                {
                    lnrEmptyView.Visibility = ViewStates.Visible;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

        }

        void Chip_Select(object sender, EventArgs e)
        {
            try
            {
                // The tapped chip's id is matched against the full lstTags, not the filtered list.
                MaterialChipView.Chip chip = sender as MaterialChipView.Chip;
                foreach (var item in lstTags)
                {
                    if (chip.Tag.ToString() == item.Id.ToString())
                    {
                        // Selecting a chip appends the tag. Deselecting it removes the first entry
                        // in lstSelectedTags with the same Id, and nothing happens if none is
                        // found.
                        if (chip.IsSelected)
                        {
                            lstSelectedTags.Add(item);
                        }
                        else
                        {
                            int index = lstSelectedTags.FindIndex(x => x.Id == item.Id);
                            if (index > -1)
                            {
                                lstSelectedTags.RemoveAt(index);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #region Method

        public void SetUpActionBar()
        {
            try
            {
                toolbar.SetBackgroundColor(Utils.TopNavBackgroundColor);
                // The toolbar gets the shared navigation colours and a black back arrow as its
                // home indicator. Utils.EditToolbar then applies further styling.
                toolbar.SetTitleTextColor((int)Utils.TopNavBarForegroundColor);
                SetSupportActionBar(toolbar);
                SupportActionBar.SetHomeButtonEnabled(true);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_back_black_24dp);
                Utils.EditToolbar(toolbar, this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion
    }
}
