/*
 * Shows contact tags as selectable chips in a wrapping flexbox, lets the user filter them by
 * typing or create new ones, and hands the chosen tags back to the caller as JSON. OnResume hooks
 * the UI handlers and calls ApiCall, which draws any tags the view model already holds and then
 * reloads them through LoadApi; OnPause unhooks the same handlers so repeated resumes don't stack
 * them. Three lists share state: _lstTags holds the full loaded set, _lstSearchTags holds the
 * filtered set that BindData draws, and _lstSelectedTags holds the selection that Chip_Select
 * edits and OnBackPressed returns. The selection is seeded once from the "selectedTags" intent
 * extra.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Fragments.Contacts;
using GarteVel.Models;
using GarteVel.ViewModels;
using Com.Google.Android.Flexbox;
using MaterialChipView;
using Newtonsoft.Json;

namespace GarteVel.Droid.Activity.Contacts
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class ContactTagListActivity : BaseActivity
    {
        #region → Global Veriable             

        EditText searchText;

        ImageView imgCloseSearch, imgSearchAdd, imgDone;
        FlexboxLayout flexboxLayout;
        LinearLayout lnrLoaderView, lnrEmptyView;

        /// <summary>
        /// Full set of tags from the last load; search never changes it, so Chip_Select can find a
        /// tag even when the filter hides it.
        /// </summary>
        List<ContactTagModel> _lstTags;
        /// <summary>
        /// Tags currently drawn as chips; refilled by loads and by every search keystroke.
        /// </summary>
        List<ContactTagModel> _lstSearchTags;
        /// <summary>
        /// Current selection, sent back under the "tagList" extra when the screen closes with a
        /// result.
        /// </summary>
        List<ContactTagModel> _lstSelectedTags;

        /// <summary>
        /// _isDetails comes from the "isDetail" extra, _isNotBack decides whether OnBackPressed
        /// returns a result, and _isRetryHooked keeps the retry tap handler from being added twice.
        /// </summary>
        bool _isDetails, _isNotBack, _isRetryHooked;

        //No Internet Access
        RelativeLayout rltNoInternet;
        LinearLayout lnrTapToRetry;
        ProgressBar progress_bar;

        ContatTagViewModel _contatTagViewModel;
        #endregion

        #region → Activity Creating and event defination     
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.ContactTagLayout);
                // Set data
                Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                TextView title = FindViewById<TextView>(Resource.Id.title);
                SetUpActionBar(toolbar, title, Resources.GetString(Resource.String.lbl_TagList));
                title.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.Back); // set a custom icon for the default home button

                lnrLoaderView = FindViewById<LinearLayout>(Resource.Id.lnrLoaderView);
                lnrEmptyView = FindViewById<LinearLayout>(Resource.Id.lnrEmpty);
                RelativeLayout rltSearch = FindViewById<RelativeLayout>(Resource.Id.rltSearch);
                searchText = FindViewById<EditText>(Resource.Id.searchEmailList);
                imgCloseSearch = FindViewById<ImageView>(Resource.Id.imgCloseSearch);
                imgSearchAdd = FindViewById<ImageView>(Resource.Id.imgSearchAdd);
                ScrollView scrollView1 = FindViewById<ScrollView>(Resource.Id.scrollView1);
                flexboxLayout = FindViewById<FlexboxLayout>(Resource.Id.flexboxLayout);
                imgDone = FindViewById<ImageView>(Resource.Id.imgDone);

                // flexboxLayout 
                flexboxLayout.FlexWrap = Com.Google.Android.Flexbox.FlexWrap.Wrap;
                flexboxLayout.AlignItems = AlignItems.FlexStart;
                flexboxLayout.AlignContent = AlignContent.SpaceAround;
                flexboxLayout.SetShowDivider(2);
                // The empty-state image is resized to 70dp square in code, overriding its layout
                // size.
                ImageView imgNoTiketFound = FindViewById<ImageView>(Resource.Id.imgNoTiketFound);
                imgNoTiketFound.SetImageResource(Resource.Drawable.empty_box);
                ViewGroup.LayoutParams layoutParams = imgNoTiketFound.LayoutParameters;
                layoutParams.Width = Utils.DpToPixels(70);
                layoutParams.Height = Utils.DpToPixels(70);
                imgNoTiketFound.LayoutParameters = layoutParams;

                TextView txtEmpty = FindViewById<TextView>(Resource.Id.txtEmpty);
                TextView txtEmptyDes = FindViewById<TextView>(Resource.Id.txtEmptyDes);
                txtEmpty.Text = Resources.GetString(Resource.String.lbl_EmptyTaglist);
                txtEmpty.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                // Only the main empty text is shown for this screen; the description line stays
                // hidden.
                txtEmptyDes.Visibility = ViewStates.Gone;

                // No internet 
                rltNoInternet = FindViewById<RelativeLayout>(Resource.Id.rlt_NonetAccess);
                lnrTapToRetry = FindViewById<LinearLayout>(Resource.Id.Lnertap_retry);
                progress_bar = FindViewById<ProgressBar>(Resource.Id.progress_bar);
                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                ProgressBar progressBarLoadMore = FindViewById<ProgressBar>(Resource.Id.loadItemsProgressBar);
                progressBarLoadMore.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                // data bind 
                searchText.Hint = Resources.GetString(Resource.String.lbl_tag);
                searchText.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                _lstTags = new List<ContactTagModel>();
                _lstSearchTags = new List<ContactTagModel>();
                _lstSelectedTags = new List<ContactTagModel>();

                imgSearchAdd.Visibility = ViewStates.Visible;
                imgSearchAdd.SetColorFilter(Utils.TopNavBackgroundColor);
                lnrEmptyView.Visibility = ViewStates.Gone;
                imgDone.Visibility = ViewStates.Visible;
                // One view model instance lives for the activity, so its FilterItems survive pause
                // and resume and let ApiCall skip the loader on later resumes.
                _contatTagViewModel = new ContatTagViewModel();
                imgDone.SetImageResource(Resource.Drawable.Blue_tick);
                _isDetails = Intent.GetBooleanExtra("isDetail", false);

                if (_isDetails)
                {
                    ContactModel contactModel = Intent.GetStringExtra("TaskModelObject").Deserialize<ContactModel>();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected override async void OnResume()
        {
            try
            {
                base.OnResume();
                // Handlers are added here and removed in OnPause, so each pair stays balanced
                // across resume cycles.
                imgCloseSearch.Click += ImgCloseSearch_Click;
                imgSearchAdd.Click += ImgSearchAdd_Click;
                searchText.TextChanged += SearchText_TextChanged;
                imgDone.Click += ImgDone_Click;

                //call api
                await ApiCall();                
            }
            catch (Exception ex)
            {
                // Hides the loader if the load throws, so the screen does not spin forever.
                lnrLoaderView.Visibility = ViewStates.Gone;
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
                // A result is set only when the Done tick set _isNotBack; the toolbar up button
                // clears it first, and a hardware back press keeps whatever value it last had,
                // which starts as false.
                if (_isNotBack)
                {
                    Intent intent = new Intent();
                    // The result carries the whole selection serialized as a JSON list, empty if
                    // nothing is selected.
                    intent.AddFlags(ActivityFlags.ClearTop);
                    intent.PutExtra("tagList", JsonConvert.SerializeObject(_lstSelectedTags));
                    SetResult(Result.Ok, intent);
                }

                Finish();
                // The exit animation is applied after Finish so the screen leaves with the bottom
                // transition.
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
                        // Up navigation closes without returning the selection.
                        _isNotBack = false;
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

        void ImgCloseSearch_Click(object sender, EventArgs e)
        {
            try
            {
                // The close icon acts in two steps: the first tap clears the text, which fires
                // TextChanged and shows the icon again, and a second tap on the now empty field
                // hides the keyboard and the icon.
                if (string.IsNullOrEmpty(searchText.Text))
                {
                    Utils.HideKeyboard(searchText);
                    imgCloseSearch.Visibility = ViewStates.Gone;
                    return;
                }
                searchText.Text = string.Empty;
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
                // Any text change, including clearing the field, shows the close icon.
                imgCloseSearch.Visibility = ViewStates.Visible;
                _lstSearchTags.Clear();
                // The view model filters its own items by the typed text; only the shown list is
                // rebuilt, while _lstTags and the selection stay as they are.
                _contatTagViewModel.FilterData(e.Text.ToString());

                _lstSearchTags.AddRange(_contatTagViewModel.FilterItems);
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        void ImgDone_Click(object sender, EventArgs e)
        {
            try
            {               
                // In detail mode the tick does nothing while offline; otherwise both branches set
                // the result flag and close through OnBackPressed.
                if (_isDetails)
                {
                    if (!Utils.IsNetworkAvailable)
                    {
                        return;
                    }

                    _isNotBack = true;
                    OnBackPressed();

                }
                else
                {
                    _isNotBack = true;
                    OnBackPressed();
                }
            }
            catch (Exception ex)
            {
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }

        /// <summary>
        /// One button does two jobs: with text typed it creates a tag named by that text, and with
        /// an empty field it opens the add-tag dialog.
        /// </summary>
        async void ImgSearchAdd_Click(object sender, EventArgs e)
        {
            try
            {
                // search done button
                if (!string.IsNullOrEmpty(searchText.Text))
                {
                    // Text made only of spaces is not empty, so it passes the first check; this
                    // second check stops it from becoming a tag.
                    if (string.IsNullOrWhiteSpace(searchText.Text))
                    {
                        return;
                    }
                    if (!Utils.IsNetworkAvailable)
                    {
                        return;
                    }

                    var result = await _contatTagViewModel.CreateTagAsync(searchText.Text);

                    if (result)
                    {
                        // Clearing the text fires TextChanged, which resets the filter before the
                        // reload redraws the chips.
                        searchText.Text = string.Empty;
                        await LoadApi();
                    }
                }
                else
                {                   
                    Android.Support.V4.App.FragmentTransaction ft1 = SupportFragmentManager.BeginTransaction();
                    // Any earlier dialog with the same "dialog" tag is removed first, so only one
                    // instance is shown.
                    var prev = SupportFragmentManager.FindFragmentByTag("dialog");
                    if (prev != null)
                        ft1.Remove(prev);
                    ft1.AddToBackStack(null);
                    var dialog = ContactAddTagDialogFragment.NewInstace();
                    dialog.Show(ft1, "dialog");
                    // When the dialog closes it calls AddNewTags with a string, which just reloads
                    // the list; the string itself is not used.
                    dialog.CloseData += AddNewTags;
                }
            }
            catch (Exception ex)
            {
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }

        #endregion

        #region → Get Data From internet

        async System.Threading.Tasks.Task ApiCall()
        {
            try
            {
                // An empty filter resets FilterItems to all tags the view model holds, which also
                // tells whether anything was loaded before.
                _contatTagViewModel.FilterData("");

                //Load Data Only First time
                if (_contatTagViewModel.FilterItems.Count == 0)
                {
                    // The full-screen loader shows only when there is nothing cached to draw.
                    lnrLoaderView.Visibility = ViewStates.Visible;
                    await LoadApi();
                }
                else
                {
                    _lstTags.Clear();
                    _lstSearchTags.Clear();
                    _lstTags.AddRange(_contatTagViewModel.FilterItems);
                    _lstSearchTags.AddRange(_contatTagViewModel.FilterItems);
                    BindData();
                    // Not awaited, so cached chips appear at once while the fresh load runs and
                    // redraws them when it finishes.
                    LoadApi();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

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

        /// <summary>
        /// Loads tags through the view model and redraws them; while offline it shows the
        /// no-internet panel and arms the retry tap instead.
        /// </summary>
        async System.Threading.Tasks.Task LoadApi()
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    // The loader is hidden so the no-internet panel is not covered by it.
                    lnrLoaderView.Visibility = ViewStates.Gone;
                    rltNoInternet.Visibility = ViewStates.Visible;
                    // A tap on retry shows the progress bar for 2000 ms, then tries the load
                    // again. The handler is added on the first offline pass only.
                    if (_isRetryHooked) return;
                    _isRetryHooked = true;
                    lnrTapToRetry.Click += (sender1, e1) =>
                    {
                        progress_bar.Visibility = ViewStates.Visible;
                        Action action = () =>
                        {
                            progress_bar.Visibility = ViewStates.Gone;
                        };
                        var handler = new Android.OS.Handler();
                        handler.PostDelayed(action, 2000);
                        // The retry load is not awaited; the 2000 ms timer only hides the progress
                        // bar and does not wait for the load.
                        LoadApi();
                    };
                    return;
                }

                rltNoInternet.Visibility = ViewStates.Gone;
                await _contatTagViewModel.LoadTagAsync();
                // The loader is hidden only after the load returns, so it covers the whole first
                // fetch.
                lnrLoaderView.Visibility = ViewStates.Gone;

                _lstTags.Clear();
                _lstSearchTags.Clear();

                // FilterItems is used as loaded data here; if the view model keeps the last
                // filter, typed search text may still narrow this list.
                _lstTags.AddRange(_contatTagViewModel.FilterItems);
                _lstSearchTags.AddRange(_contatTagViewModel.FilterItems);
                BindData();
            }
            catch (Exception ex)
            {
                lnrLoaderView.Visibility = ViewStates.Gone;
                // A failed load shows the empty view, so a load error looks the same as having no
                // tags.
                lnrEmptyView.Visibility = ViewStates.Visible;
                ex.LogException();
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds every chip from _lstSearchTags, so any change to the shown list or the
        /// selection needs a call here to reach the screen.
        /// </summary>
        void BindData()
        {
            try
            {
                // All old chips are dropped first; without this each rebind would append a second
                // copy of the list.
                flexboxLayout.RemoveAllViews();

                // The first rebind with tags replaces the current selection with the
                // "selectedTags" extra when that extra holds at least one tag. The extra is then
                // removed, so later search keystrokes and reloads keep the in-memory selection.
                // If the extra is missing or empty, the in-memory selection is left as it is.
                if (_lstSearchTags.Count > 0)
                {
                    lnrEmptyView.Visibility = ViewStates.Gone;

                    // The extra is read only when at least one tag is shown, so an empty first
                    // load keeps it for a later rebind.
                    String lstvalue = Intent.GetStringExtra("selectedTags");
                    if (lstvalue != null)
                    {
                        Intent.RemoveExtra("selectedTags");
                        var result = lstvalue.Deserialize<List<ContactTagModel>>();
                        if (result != null && result.Any())
                        {
                            _lstSelectedTags.Clear();
                            _lstSelectedTags.AddRange(result);
                        }
                    }

                    if (_lstSearchTags.Count > 0)
                    {
                        foreach (var item in _lstSearchTags)
                        {
                            // Each chip is wrapped in a RelativeLayout with 5dp padding on every
                            // side, which gives the gap between chips in the flexbox.
                            RelativeLayout relativeLayout1 = new RelativeLayout(this);
                            // WrapContent sizes each chip to its text, so the flexbox wraps rows.
                            var layoutParams1 = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                            relativeLayout1.LayoutParameters = layoutParams1;
                            relativeLayout1.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));

                            Chip chip = new Chip(this);
                            var chipLayoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                            chip.LayoutParameters = chipLayoutParams;
                            chip.ChipText = item.Name;
                            chip.TextColor = (int)Color.Black;
                            chip.BackgroundColor = (int)Color.Transparent;
                            chip.StrokeSize = 1;
                            chip.StrokeColor = (int)Utils.TopNavBackgroundColor;
                            // The tag id is stored on the chip and compared as a string in the
                            // selection loop below and in Chip_Select, e.g. id 7 matches "7".
                            chip.Tag = item.Id;
                            chip.Selectable = true;
                            chip.SelectedTextColor = (int)Color.White;

                            // A white tag color would hide the white selected text, so white tags
                            // use light gray as the selected background; the stroke below still
                            // uses the tag's own color.
                            if (Color.ParseColor(item.Color) == Color.White)
                            {
                                chip.SelectedBackgroundColor = new Color(ContextCompat.GetColor(this, Resource.Color.light_gray));
                            }
                            else
                            {
                                chip.SelectedBackgroundColor = Color.ParseColor(item.Color);
                            }
                            chip.SelectedStrokeColor = Color.ParseColor(item.Color);

                            // The handler is added to a new chip each time, so a rebind does not
                            // add a second handler to any chip.
                            chip.ChipSelected += Chip_Select;
                            relativeLayout1.AddView(chip);
                            flexboxLayout.AddView(relativeLayout1);

                            // Chips whose id matches a selected tag are drawn as selected, which
                            // keeps the selection visible after a search or reload redraws the
                            // list.
                            foreach (var innerItem in _lstSelectedTags)
                            {
                                if (chip.Tag.ToString() == innerItem.Id.ToString())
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
        /// Updates the selection from the chip's new state by matching its stored id against the
        /// full list, not the filtered one.
        /// </summary>
        void Chip_Select(object sender, EventArgs e)
        {
            try
            {
                Chip chip = sender as Chip;

                foreach (var item in _lstTags)
                {
                    if (chip.Tag.ToString() == item.Id.ToString())
                    {
                        if (chip.IsSelected)
                        {
                            // Adding does not check for an existing entry with the same id.
                            _lstSelectedTags.Add(item);
                        }
                        else
                        {
                            // Deselecting removes only the first entry with a matching id, and
                            // does nothing if none is found.
                            var itemFind = _lstSelectedTags.FindIndex(x => x.Id == item.Id);
                            if (itemFind > -1)
                            {
                                _lstSelectedTags.RemoveAt(itemFind);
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
