/*
 * An Android screen that shows meeting tags as selectable chips in a wrapping flex layout, lets
 * the user filter them by typing, and lets them create a tag either from the search text or
 * through a dialog. It returns the chosen tags to the caller as JSON. OnResume attaches the
 * handlers and calls ApiCall. ApiCall binds whatever items the view model already holds, then
 * refreshes them through LoadApi. Three lists are shared: _lstTags is the full loaded set,
 * _lstSearchTags is what BindData renders, and _lstSelectedTags is the selection Chip_Select
 * maintains. The done button sets IsNotBack so OnBackPressed posts that selection, while the close
 * button leaves without a result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Fragments.Meeting;
using GarteVel.Models;
using GarteVel.ViewModels;
using Newtonsoft.Json;

namespace GarteVel.Droid.Activity.Meeting
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MeetingTagListActivity : BaseActivity
    {
        private EditText searchText;
        private ImageView imgCloseSearch, imgSearchAdd, imgDone;
        private Com.Google.Android.Flexbox.FlexboxLayout flexBoxLayout;

        private LinearLayout lnrLoaderView, lnrEmptyView;
        /// <summary>
        /// _lstTags is the set Chip_Select looks tags up in. _lstSearchTags is replaced on every
        /// text change and load. _lstSelectedTags is what gets serialized as "tagList" on return.
        /// </summary>
        private List<MeetingTagModel> _lstTags, _lstSearchTags, _lstSelectedTags;
        /// <summary>
        /// IsDetails comes from the "isDetail" extra and only adds a network check before saving.
        /// IsNotBack decides in OnBackPressed whether a result is set, and only the done path makes
        /// it true.
        /// </summary>
        private bool IsDetails, IsNotBack;
        private RelativeLayout rltNoInternet;
        private LinearLayout lnrTapToRetry;
        private ProgressBar progress_bar;
        private MeetingTagViewModel _meetingTagViewModel;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.TopNavigation);
                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                var titleToolBar = FindViewById<TextView>(Resource.Id.titleToolBar);
                SetUpActionBar(toolbar, titleToolBar, Resources.GetString(Resource.String.str_tags));
                // The up arrow is replaced by a close icon. Pressing it goes through
                // OnOptionsItemSelected and leaves without returning a selection.
                SupportActionBar.SetHomeAsUpIndicator(Resource.Mipmap.ic_Close);
                titleToolBar.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                lnrLoaderView = FindViewById<LinearLayout>(Resource.Id.lnrLoaderView);
                lnrEmptyView = FindViewById<LinearLayout>(Resource.Id.lnrEmptyView);
                var rltAdd = FindViewById<RelativeLayout>(Resource.Id.rltAdd);
                searchText = FindViewById<EditText>(Resource.Id.searchText);
                imgCloseSearch = FindViewById<ImageView>(Resource.Id.imgCloseSearch);
                imgSearchAdd = FindViewById<ImageView>(Resource.Id.imgSearchAdd);
                var ScrollViewContent = FindViewById<ScrollView>(Resource.Id.ScrollViewContent);
                flexBoxLayout = FindViewById<Com.Google.Android.Flexbox.FlexboxLayout>(Resource.Id.FlexBoxLayout);
                imgDone = FindViewById<ImageView>(Resource.Id.imgDone);

                // Chips flow onto new rows when a row is full, start at the top of each row, and
                // rows are spread with space around them.
                flexBoxLayout.FlexWrap = Com.Google.Android.Flexbox.FlexWrap.Wrap;
                flexBoxLayout.AlignItems = Com.Google.Android.Flexbox.AlignItems.FlexStart;
                flexBoxLayout.AlignContent = Com.Google.Android.Flexbox.AlignContent.SpaceAround;
                flexBoxLayout.SetShowDivider(Com.Google.Android.Flexbox.FlexboxLayout.ShowDividerMiddle);
                var image_empty = FindViewById<ImageView>(Resource.Id.image_empty);
                image_empty.SetImageResource(Resource.Mipmap.ic_add_tag);
                // The empty-state image is resized to a 70 dp square, converted to pixels for the
                // current screen density.
                ViewGroup.LayoutParams param = image_empty.LayoutParameters;
                param.Width = Utils.DpToPixels(70);
                param.Height = Utils.DpToPixels(70);
                image_empty.LayoutParameters = param;
                var txt_empty_text = FindViewById<TextView>(Resource.Id.txt_empty_text);
                var txt_empty_description = FindViewById<TextView>(Resource.Id.txt_empty_description);
                txt_empty_text.Text = Resources.GetString(Resource.String.str_empty_tag);
                txt_empty_text.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                // The empty state shows only the "no tags" title for this screen.
                txt_empty_description.Visibility = ViewStates.Gone;

                #region NoInternetLayout
                rltNoInternet = FindViewById<RelativeLayout>(Resource.Id.rltNoInternet);
                lnrTapToRetry = FindViewById<LinearLayout>(Resource.Id.lnrTapToRetry);
                progress_bar = FindViewById<ProgressBar>(Resource.Id.progress_bar);
                // progress_bar is the spinner that LnrTapToRetry_Click shows on the no-internet
                // panel. progressBar is a separate spinner given the same tint.
                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);
                var progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
                progressBar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor,
                    Android.Graphics.PorterDuff.Mode.Multiply);

                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor,
                    Android.Graphics.PorterDuff.Mode.Multiply);
                #endregion

                searchText.Hint = Resources.GetString(Resource.String.txt_search);
                searchText.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                // The lists are created once per activity instance. Later loads clear and refill
                // these same objects instead of replacing them.
                _lstTags = new List<MeetingTagModel>();
                _lstSearchTags = new List<MeetingTagModel>();
                _lstSelectedTags = new List<MeetingTagModel>();
                imgSearchAdd.Visibility = ViewStates.Visible;
                imgSearchAdd.SetColorFilter(Utils.TopNavBackgroundColor);
                lnrEmptyView.Visibility = ViewStates.Gone;

                imgDone.Visibility = ViewStates.Visible;
                _meetingTagViewModel = new MeetingTagViewModel();
                imgDone.SetImageResource(Resource.Mipmap.ic_Save_white);

                // Detail mode only changes ImgDone_Click, which then refuses to leave while
                // offline.
                IsDetails = this.Intent.GetBooleanExtra("isDetail", false);
                if (IsDetails)
                {
                    var detailModel = this.Intent.GetStringExtra("TaskModelObject").Deserialize<ContactModel>();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Handlers are attached on every resume and detached in OnPause, so each is attached once
        /// while the screen is visible. The tag list is reloaded on every resume, including
        /// returning from another screen.
        /// </summary>
        protected override async void OnResume()
        {
            try
            {
                base.OnResume();
                imgCloseSearch.Click += ImgCloseSearch_Click;
                imgSearchAdd.Click += ImgSearchAdd_Click;
                searchText.TextChanged += SearchText_TextChanged;
                imgDone.Click += ImgDone_Click;

                await ApiCall();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// This mirrors OnResume exactly; a handler added there but not removed here would fire
        /// twice after the next resume.
        /// </summary>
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

        /// <summary>
        /// With IsNotBack true, the selection is sent back with Result.Ok. Otherwise the activity
        /// finishes with no result set, which Android reports to the caller as canceled. Hardware
        /// back reaches here with IsNotBack false unless the done path set it.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                if (IsNotBack)
                {
                    var returnIntent = new Intent();
                    returnIntent.PutExtra("tagList", JsonConvert.SerializeObject(_lstSelectedTags));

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
                int id = item.ItemId;
                if (id == Android.Resource.Id.Home)
                {
                    // This is reset so the up/close button never returns the selection, even if
                    // done was pressed before.
                    IsNotBack = false;
                    OnBackPressed();
                    return true;
                }

                return base.OnOptionsItemSelected(item);
            }
            catch (Exception ex)
            {
                ex.LogException();

                return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// A tap with text in the field clears it, which fires TextChanged and re-filters with an
        /// empty string. A tap on an empty field hides the keyboard and the close icon.
        /// </summary>
        private void ImgCloseSearch_Click(object sender, EventArgs e)
        {
            try
            {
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

        /// <summary>
        /// Each change, including text cleared by code, re-filters through the view model's
        /// FilterData and rebinds from FilterItems. _lstTags is left alone, so selection lookups
        /// still see every loaded tag.
        /// </summary>
        private void SearchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                imgCloseSearch.Visibility = ViewStates.Visible;
                _lstSearchTags.Clear();

                _meetingTagViewModel.FilterData(e.Text.ToString());
                _lstSearchTags.AddRange(_meetingTagViewModel.FilterItems);
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// On a first visit with nothing held, FilterItems is empty, so the loader shows and the
        /// screen waits for LoadApi. If items are already held, they are bound at once and LoadApi
        /// refreshes them afterwards, rebinding when it finishes.
        /// </summary>
        private async Task ApiCall()
        {
            try
            {
                _meetingTagViewModel.FilterData("");
                if (_meetingTagViewModel.FilterItems.Count == 0)
                {
                    lnrLoaderView.Visibility = ViewStates.Visible;
                    await LoadApi();
                }
                else
                {
                    _lstTags.Clear();
                    _lstSearchTags.Clear();
                    _lstTags.AddRange(_meetingTagViewModel.FilterItems);
                    _lstSearchTags.AddRange(_meetingTagViewModel.FilterItems);
                    BindData();
                    // This call is not awaited, so the earlier list stays on screen until the
                    // refresh completes. LoadApi catches its own exceptions.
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
        /// Both branches return the selection through OnBackPressed. Detail mode additionally stays
        /// on the screen, silently, when there is no network.
        /// </summary>
        private void ImgDone_Click(object sender, EventArgs e)
        {
            try
            {
                if (IsDetails)
                {
                    if (!Utils.IsNetworkAvailable)
                    {
                        return;
                    }

                    IsNotBack = true;
                    OnBackPressed();
                }
                else
                {
                    IsNotBack = true;
                    OnBackPressed();
                }
            }
            catch (Exception ex)
            {
                // Any shared loading indicator is dismissed so a failure does not leave it
                // covering the screen.
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }

        /// <summary>
        /// With text in the field, that text becomes a new tag; whitespace-only text or no network
        /// does nothing. With an empty field, the add-tag dialog opens instead.
        /// </summary>
        private async void ImgSearchAdd_Click(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(searchText.Text))
                {
                    if (string.IsNullOrWhiteSpace(searchText.Text))
                    {
                        return;
                    }

                    if (!Utils.IsNetworkAvailable)
                    {
                        return;
                    }

                    // On success, clearing the field re-filters with an empty string, and the
                    // reload makes the new tag appear among the chips.
                    var isCreated = await _meetingTagViewModel.CreateTagAsync(searchText.Text);
                    if (isCreated)
                    {
                        searchText.Text = string.Empty;
                        await LoadApi();
                    }
                }
                else
                {
                    // Any fragment already tagged "dialog" is removed in the same transaction, so
                    // only one add-tag dialog is shown at a time.
                    var ft = SupportFragmentManager.BeginTransaction();
                    Android.Support.V4.App.Fragment prev = SupportFragmentManager.FindFragmentByTag("dialog");
                    if (prev != null)
                    {
                        ft.Remove(prev);
                    }

                    ft.AddToBackStack(null);

                    // Create and show the dialog.
                    var newFragment = MeetingAddTagDialogFragment.NewInstace();
                    newFragment.Show(ft, "dialog");

                    // AddNewTags reloads the tags whenever the dialog raises CloseData.
                    newFragment.CloseData += AddNewTags;
                }
            }
            catch (Exception ex)
            {
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }

        /// <summary>
        /// The string argument is ignored; any close of the dialog triggers a full reload.
        /// </summary>
        private async void AddNewTags(string obj)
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

        /// <summary>
        /// Offline, this hides the loader, shows the no-internet panel and arms the retry handler.
        /// Online, it fetches through LoadTagAsync, refills both lists from FilterItems and
        /// rebinds. A failure leaves the empty view showing.
        /// </summary>
        private async Task LoadApi()
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    lnrLoaderView.Visibility = ViewStates.Gone;
                    rltNoInternet.Visibility = ViewStates.Visible;
                    // The retry handler is detached before it is attached, so however many offline
                    // loads came first, one tap on retry runs LoadApi once.
                    lnrTapToRetry.Click -= LnrTapToRetry_Click;
                    lnrTapToRetry.Click += LnrTapToRetry_Click;
                    return;
                }
                else
                {
                    // Hiding the panel here means a retry that finds the network again clears the
                    // no-internet screen.
                    rltNoInternet.Visibility = ViewStates.Gone;
                    await _meetingTagViewModel.LoadTagAsync();
                    lnrLoaderView.Visibility = ViewStates.Gone;
                    _lstTags.Clear();
                    _lstSearchTags.Clear();
                    _lstTags.AddRange(_meetingTagViewModel.FilterItems);
                    _lstSearchTags.AddRange(_meetingTagViewModel.FilterItems);
                    BindData();
                }
            }
            catch (Exception ex)
            {
                lnrLoaderView.Visibility = ViewStates.Gone;
                lnrEmptyView.Visibility = ViewStates.Visible;
                ex.LogException();
            }
        }

        /// <summary>
        /// The spinner stays visible for a fixed 2 seconds, however long the load takes. LoadApi is
        /// started without being awaited.
        /// </summary>
        private void LnrTapToRetry_Click(object sender1, EventArgs e1)
        {
            progress_bar.Visibility = ViewStates.Visible;

            Action action = () =>
            {
                progress_bar.Visibility = ViewStates.Gone;
            };
            // A Handler created without a looper posts to the current thread's looper. This is the
            // UI thread here, since this runs from a click.
            var handler = new Handler();
            handler.PostDelayed(action, 2000);

            LoadApi();
        }

        /// <summary>
        /// Every chip is rebuilt from _lstSearchTags on each call. Selected state is restored from
        /// _lstSelectedTags, so a tag chosen before filtering still shows selected when it
        /// reappears.
        /// </summary>
        private void BindData()
        {
            try
            {
                flexBoxLayout.RemoveAllViews();
                if (_lstSearchTags.Count > 0)
                {
                    lnrEmptyView.Visibility = ViewStates.Gone;

                    // The first bind reads "selectedTags" from the intent and seeds the current
                    // selection when that list is non-empty. The extra is then removed, so
                    // choices made here are kept across later searches and reloads.
                    var tagList = this.Intent.GetStringExtra("selectedTags");
                    // Suppose the caller passes two tags: the first bind that has any tags to show
                    // copies them into the selection. A later bind finds the extra gone and leaves
                    // the selection alone.
                    if (tagList != null)
                    {
                        this.Intent.RemoveExtra("selectedTags");
                        var lstSelectedTags = tagList.Deserialize<List<MeetingTagModel>>();
                        if (lstSelectedTags != null && lstSelectedTags.Any())
                        {
                            _lstSelectedTags.Clear();
                            _lstSelectedTags.AddRange(lstSelectedTags);
                        }
                    }

                    if (_lstSearchTags.Count > 0)
                    {
                        foreach (var tags in _lstSearchTags)
                        {
                            var title = new RelativeLayout(this);
                            var relativePlaceHolder = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

                            title.LayoutParameters = relativePlaceHolder;
                            title.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));

                            var chip = new MaterialChipView.Chip(this);
                            var chipParameters = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

                            chip.LayoutParameters = chipParameters;
                            chip.ChipText = tags.Title;
                            chip.TextColor = (int)Android.Graphics.Color.Black;
                            chip.BackgroundColor = (int)Android.Graphics.Color.Transparent;
                            chip.StrokeSize = 1;
                            chip.StrokeColor = (int)Utils.TopNavBackgroundColor;
                            // The tag's Id is stored on the chip. Chip_Select and the match below
                            // read it back and compare it as a string.
                            chip.Tag = tags.Id;
                            chip.Selectable = true;
                            chip.SelectedTextColor = (int)Android.Graphics.Color.White;
                            chip.SelectedBackgroundColor = (int)Android.Graphics.Color.ParseColor("#7e7e7e");
                            chip.SelectedStrokeColor = (int)Android.Graphics.Color.ParseColor("#7e7e7e");
                            // Handlers go on freshly created chips each bind. The previous chips
                            // were already dropped by RemoveAllViews.
                            chip.ChipSelected += Chip_Select;

                            title.AddView(chip);
                            flexBoxLayout.AddView(title);

                            // Ids are compared as strings, so a stored tag matches a chip whenever
                            // both Ids print the same.
                            foreach (var item in _lstSelectedTags)
                            {
                                if (chip.Tag.ToString() == item.Id.ToString())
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

        /// <summary>
        /// Finds the tag whose Id matches the chip's Tag in _lstTags. It adds that tag when the
        /// chip reports selected, or removes the first entry with that Id otherwise. For example,
        /// deselecting chip 7 finds index 2 and removes it; if no entry matches, FindIndex returns
        /// -1 and nothing changes.
        /// </summary>
        private void Chip_Select(object sender, EventArgs e)
        {
            try
            {
                var item = sender as MaterialChipView.Chip;
                foreach (var tags in _lstTags)
                {
                    if (item.Tag.ToString() == tags.Id.ToString())
                    {
                        if (item.IsSelected)
                        {
                            _lstSelectedTags.Add(tags);
                        }
                        else
                        {
                            var itemIndex = _lstSelectedTags.FindIndex(x => x.Id == tags.Id);
                            if (itemIndex > -1)
                            {
                                _lstSelectedTags.RemoveAt(itemIndex);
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

    }
}
