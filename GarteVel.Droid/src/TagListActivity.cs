/*
 * Lets the user pick tags for a task from a wrapping layout of selectable chips, filter them with
 * a search box and create new ones. The picked tags are then handed back to the calling screen.
 * OnCreate reads the caller's extras and prepares a TaskTagViewModel. OnResume wires the handlers
 * and loads tags, drawing cached ones first when the view model already has items. Every load or
 * search copies the view model's FilterItems into the drawn list and rebuilds all chips, and chip
 * taps update the selected list. Done either saves the selection to the task through the view
 * model or just returns it as JSON under tagList.
 */
namespace GarteVel.Droid
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Android.App;
    using Android.Content;
    using Android.Content.PM;
    using Android.OS;
    using Android.Support.V7.Widget;
    using Android.Text.Method;
    using Android.Views;
    using Android.Widget;
    using Android.Graphics;
    using Android.Util;
    using Android.Content.Res;
    using Com.Google.Android.Flexbox;
    using MaterialChipView;
    using Newtonsoft.Json;
    using GarteVel.Models;
    using GarteVel.ViewModels;
    using GarteVel.Helpers;
    using Android.Graphics.Drawables;

    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class TagListActivity : BaseActivity
    {
        EditText searchText;
        ImageView imgCloseSearch, imgSearchAdd, imgDone;
        FlexboxLayout flexboxLayout;
        ScrollView tagScrollView;
        LinearLayout lnrLoaderView, lnrEmptyView, lnrTapToRetry;
        /// <summary>
        /// Kept so that the retry handler attached by one offline load can be detached by the next.
        /// </summary>
        EventHandler tapToRetryHandler;

        /// <summary>
        /// _lstTags holds every loaded tag and is what chip taps search. _lstSearchTags is the
        /// filtered subset that is drawn. _lstSelectedTags is the current pick, which is returned
        /// to the caller.
        /// </summary>
        List<TaskTagModel> _lstTags, _lstSearchTags, _lstSelectedTags;
        public GarteVel.ViewModels.TaskTagViewModel _taskTagViewModel;
        /// <summary>
        /// IsDetails comes from the isDetail extra and decides whether Done saves to the task.
        /// IsNotBack is set only by Done, and it makes OnBackPressed return a result.
        /// </summary>
        private bool IsDetails, IsNotBack;
        RelativeLayout rltNoInternet;
        ProgressBar progress_bar;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.activity_tag_list);

                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                var txtViewTitle = FindViewById<TextView>(Resource.Id.tv_toolbar_title);
                SetUpActionBar(toolbar, txtViewTitle, Resources.GetString(Resource.String.tag));
                SupportActionBar.SetHomeAsUpIndicator(Resource.Mipmap.action_ic_close);
                txtViewTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                lnrLoaderView = FindViewById<LinearLayout>(Resource.Id.lnrLoaderView);
                lnrEmptyView = FindViewById<LinearLayout>(Resource.Id.lnrEmptyView);
                var rltSearchView = FindViewById<RelativeLayout>(Resource.Id.rltSearchView);
                searchText = FindViewById<EditText>(Resource.Id.editTxtSearch);
                imgCloseSearch = FindViewById<ImageView>(Resource.Id.imgCloseSearch);
                imgSearchAdd = FindViewById<ImageView>(Resource.Id.imgSearchAdd);
                tagScrollView = FindViewById<ScrollView>(Resource.Id.tagScrollView);
                flexboxLayout = FindViewById<FlexboxLayout>(Resource.Id.flexbox_layout);
                imgDone = FindViewById<ImageView>(Resource.Id.imgDone);

                // Chips wrap onto new rows and start at the left, with spare vertical space spread
                // around the rows.
                flexboxLayout.FlexWrap = FlexWrap.Wrap;
                flexboxLayout.AlignItems = AlignItems.FlexStart;
                flexboxLayout.AlignContent = AlignContent.SpaceAround;
                flexboxLayout.SetShowDivider(FlexboxLayout.ShowDividerMiddle);

				var imgNoData = FindViewById<ImageView>(Resource.Id.imgNoData);
                imgNoData.SetImageResource(Resource.Mipmap.no_data_icon);
                var layoutParams = imgNoData.LayoutParameters;
                // Sets the empty-state image to 70 dp square for this screen.
                layoutParams.Width = Utils.DpToPixels(70);
                layoutParams.Height = Utils.DpToPixels(70);
                imgNoData.LayoutParameters = layoutParams;

                var txtMessageFirst = FindViewById<TextView>(Resource.Id.txtMessageFirst);
                var txtMessageSecond = FindViewById<TextView>(Resource.Id.txtMessageSecond);

                txtMessageFirst.Text = Resources.GetString(Resource.String.no_records_found);
                txtMessageFirst.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtMessageSecond.Visibility = ViewStates.Gone;

                rltNoInternet = FindViewById<RelativeLayout>(Resource.Id.rltNoInternet);
                lnrTapToRetry = FindViewById<LinearLayout>(Resource.Id.lnrTapToRetry);
                progress_bar = FindViewById<ProgressBar>(Resource.Id.progress_bar);
                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

				var progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
                progressBar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                searchText.Hint = Resources.GetString(Resource.String.search_tag);
                searchText.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                _lstTags = new List<TaskTagModel>();
                _lstSearchTags = new List<TaskTagModel>();
                _lstSelectedTags = new List<TaskTagModel>();

                imgSearchAdd.Visibility = ViewStates.Visible;
                imgSearchAdd.SetColorFilter(Utils.TopNavBackgroundColor);
                lnrEmptyView.Visibility = ViewStates.Gone;
                imgDone.Visibility = ViewStates.Visible;
                imgDone.SetImageResource(Resource.Mipmap.ic_done);

                // The isDetail extra defaults to false. In that case no task is read, and Done
                // just returns the selection.
                IsDetails = Intent.GetBooleanExtra("isDetail", false);
               
                _taskTagViewModel = new TaskTagViewModel();

                if (IsDetails)
                {
                    // TaskModelObject holds a task serialized to a string. Only its Id is used, as
                    // the view model's RefId.
                    var taskDetails = Intent.GetStringExtra("TaskModelObject").Deserialize<TaskModel>();
                    _taskTagViewModel.RefId = taskDetails.Id;
                } 

                // Starts the view model's filter from empty search text before any tags are
                // loaded.
                _taskTagViewModel.FilterData(string.Empty);

                // The add icon is shown only with create permission on project tags. This
                // overrides the Visible set earlier in this method.
                imgSearchAdd.Visibility = ModulePermission.ProjectTag.CanCreate ? ViewStates.Visible : ViewStates.Gone;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Handlers are attached here and detached in OnPause, so they are live only while the
        /// screen is in front and don't stack up across resumes.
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
        /// In detail mode the selection is written to the task first, and the screen closes only
        /// when UpdateTask reports success. On false the screen stays open with the selection
        /// intact.
        /// </summary>
        private async void ImgDone_Click(object sender, EventArgs e)
        {
            try
            {
                if(IsDetails)
                {
                    _taskTagViewModel.SelectedTagItems = _lstSelectedTags;
                    if (await _taskTagViewModel.UpdateTask())
                    {
                        IsNotBack = true;
                        // IsNotBack is set before OnBackPressed so that it returns the selection
                        // as a result.
                        OnBackPressed();
                    }
                }
                else
                {
                    IsNotBack = true;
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
        /// Closes the screen with a slide-out animation. A result is set only after Done. The
        /// toolbar close, or a back press before Done, finishes without a result, which Android
        /// reports to the caller as cancelled.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                if(IsNotBack)
                {
                    Intent data = new Intent();
                    // The selected tags go back as a JSON array under the tagList key.
                    data.PutExtra("tagList", JsonConvert.SerializeObject(_lstSelectedTags));
                    SetResult(Result.Ok, data);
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
                        // The close icon discards the pick: clearing IsNotBack makes OnBackPressed
                        // finish without a result.
                        IsNotBack = false;
                        OnBackPressed();
                        return true;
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

        /// <summary>
        /// Works as a two-step close. With text in the box, a tap clears it, which fires
        /// TextChanged and refilters with empty text. With the box already empty, a tap hides the
        /// keyboard and the close icon.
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
        /// With typed text, the add icon creates a tag named by that text. With an empty box, it
        /// opens the add-tag dialog.
        /// </summary>
        private async void ImgSearchAdd_Click(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(searchText.Text))
                {
                    // Text made only of spaces passes the check above but creates no tag.
                    if (string.IsNullOrWhiteSpace(searchText.Text)) { return; }

                    // After a successful create the box is cleared, which refilters, and tags are
                    // reloaded so the new tag appears as a chip.
                    if (await _taskTagViewModel.CreateTagAsync(searchText.Text))
                    {
                        searchText.Text = string.Empty;
                        await LoadApi();
                    }
                }
                else
                {
                    var ft = SupportFragmentManager.BeginTransaction();
                    // Any fragment still under the dialog tag is removed in the same transaction,
                    // so only one add-tag dialog is open at a time.
                    var prev = SupportFragmentManager.FindFragmentByTag("dialog");
                    if (prev != null)
                    {
                        ft.Remove(prev);
                    }

                    // The dialog is added to the back stack, so a back press closes the dialog
                    // before this screen.
                    ft.AddToBackStack(null);
                    var addTagDialog = Fragments.Projects.AddTagDialogFragment.NewInstace();
                    addTagDialog.Show(ft, "dialog");
                    // When the dialog reports closing, AddNewTags reloads the tags so a tag made
                    // there appears.
                    addTagDialog.CloseData += AddNewTags;
                }
            }
            catch (Exception ex)
            {
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }
         
        /// <summary>
        /// Chooses between a blocking first load and a refresh. With no items in the view model,
        /// the loader stays up until LoadApi ends. Otherwise cached FilterItems are drawn at once,
        /// and LoadApi runs without being awaited, rebinding when it finishes.
        /// </summary>
        private async Task ApiCall()
        {
            try
            {
                if (_taskTagViewModel.Items.Count == 0)
                {
                    lnrLoaderView.Visibility = ViewStates.Visible;
                    await LoadApi();
                }
                else
                {
                    _lstTags.Clear();
                    _lstSearchTags.Clear();

                    _lstTags.AddRange(_taskTagViewModel.FilterItems);
                    _lstSearchTags.AddRange(_taskTagViewModel.FilterItems);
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
        /// Every keystroke refilters through the view model and redraws all chips. _lstTags is left
        /// whole, so chip taps still match against every loaded tag.
        /// </summary>
        private void SearchText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                // Any change, including clearing the box, shows the close icon; only
                // ImgCloseSearch_Click hides it.
                imgCloseSearch.Visibility = ViewStates.Visible;
                _lstSearchTags.Clear();
                _taskTagViewModel.FilterData(e.Text.ToString());
                _lstSearchTags.AddRange(_taskTagViewModel.FilterItems);
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Loads tags into the view model and redraws. Offline, it shows the no-internet panel and
        /// arms a retry instead. On failure it hides the loader and shows the empty view.
        /// </summary>
        private async Task LoadApi()
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    lnrLoaderView.Visibility = ViewStates.Gone;
                    rltNoInternet.Visibility = ViewStates.Visible;

                    // The handler of an earlier offline load is removed first, so one tap starts
                    // one reload.
                    lnrTapToRetry.Click -= tapToRetryHandler;
                    lnrTapToRetry.Click += tapToRetryHandler = (sender1, e1) =>
                    {
                        // A retry tap shows the small spinner for 2000 ms on a timer, however long
                        // the retried load takes. If the device is still offline, the same panel
                        // and a fresh handler are set up again.
                        progress_bar.Visibility = ViewStates.Visible;
                        Action action = () =>
                        {
                            progress_bar.Visibility = ViewStates.Gone;
                        };
                        Handler handler = new Handler();
                        handler.PostDelayed(action, 2000);

                        LoadApi();
                    };
                    return;
                }

                rltNoInternet.Visibility = ViewStates.Gone;

                // Both lists are replaced only after the load completes, so the previous chips
                // stay on screen while it runs.
                await _taskTagViewModel.LoadTagAsync();
                lnrLoaderView.Visibility = ViewStates.Gone;

                _lstTags.Clear();
                _lstSearchTags.Clear();

                _lstTags.AddRange(_taskTagViewModel.FilterItems);
                _lstSearchTags.AddRange(_taskTagViewModel.FilterItems);
                BindData();
            }
            catch (Exception ex)
            {
                lnrLoaderView.Visibility = ViewStates.Gone;
                lnrEmptyView.Visibility = ViewStates.Visible;
                ex.LogException();
            }
        }

        /// <summary>
        /// Rebuilds every chip from _lstSearchTags and re-marks those whose Id is in
        /// _lstSelectedTags, so the selection survives filtering and reloads. An empty search list
        /// shows the empty view instead.
        /// </summary>
        private void BindData()
        {
            try
            {
                flexboxLayout.RemoveAllViews();
                if (_lstSearchTags.Count > 0)
                {
                    lnrEmptyView.Visibility = ViewStates.Gone;
                    // The caller's preselected tags are applied once and the extra is then
                    // removed, so picks made in this screen survive later rebinds.
                    string selectedTags = Intent.GetStringExtra("selectedTags");

                    if (selectedTags != null)
                    {
                        Intent.RemoveExtra("selectedTags");
                        var taskTagChipList = selectedTags.Deserialize<List<TaskTagModel>>();
                        // A null or empty list leaves the current selection as it is.
                        if (taskTagChipList != null && taskTagChipList.Any())
                        {
                            _lstSelectedTags.Clear();
                            _lstSelectedTags.AddRange(taskTagChipList);
                        }
                    }

                    if (_lstSearchTags.Count > 0)
                    {
                        foreach (var tag in _lstSearchTags)
                        {
                            // Each chip sits in its own wrapper with 5 dp padding on every side,
                            // which spaces the chips apart inside the flexbox.
                            var rltMain = new Android.Widget.RelativeLayout(this);
                            RelativeLayout.LayoutParams paramsrltMain = new RelativeLayout.LayoutParams(
                                  ViewGroup.LayoutParams.WrapContent,
                                  ViewGroup.LayoutParams.WrapContent);
                            rltMain.LayoutParameters = paramsrltMain;
                            rltMain.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));


                            var chip = new Chip(this);
                            RelativeLayout.LayoutParams paramsChip = new RelativeLayout.LayoutParams(
                                  ViewGroup.LayoutParams.WrapContent,
                                  ViewGroup.LayoutParams.WrapContent);
                            chip.LayoutParameters = paramsChip;
                            chip.ChipText = tag.Name;
                            chip.TextColor = (int)Color.Black;
                            chip.BackgroundColor = (int)Color.Transparent;
                            chip.StrokeSize = 1;
                            chip.StrokeColor = (int)Utils.TopNavBackgroundColor;
                            // The tag's Id is stored on the chip. Chip_Select and the reselection
                            // loop below match tags by comparing its string form.
                            chip.Tag = tag.Id;
                            chip.Selectable = true;
                            chip.SelectedTextColor = (int)Color.White;

                            // White text on a white selected chip would not be readable, so a tag
                            // coloured "#FFFFFF" is filled with the top bar colour; any other
                            // colour fills with itself. The selected stroke still uses the tag
                            // colour. ParseColor throws on text it can't parse; the catch then
                            // logs it, and chips after that tag are not built.
                            if (Color.ParseColor(tag.Color) == Color.White)
                            {
                                chip.SelectedBackgroundColor = (int)Utils.TopNavBackgroundColor;
                            }
                            else
                            {
                                chip.SelectedBackgroundColor = (int)Color.ParseColor(tag.Color);
                            }

                            chip.SelectedStrokeColor = (int)Color.ParseColor(tag.Color);

                            chip.ChipSelected += Chip_Select;

                            rltMain.AddView(chip);
                            flexboxLayout.AddView(rltMain);

                            // Ids are compared as strings, so a tag preselected by the caller or
                            // picked earlier shows as selected after each rebuild.
                            foreach (var taskTag in _lstSelectedTags)
                            {
                                if (chip.Tag.ToString() == taskTag.Id.ToString())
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
        /// Keeps _lstSelectedTags in step with a chip's state. The tag with the chip's Id is found
        /// in the full list. It is added when the chip is selected, and its first entry with that
        /// Id is removed when the chip is deselected.
        /// </summary>
        private void Chip_Select(Object sender, EventArgs e)
        {
            try
            {
                var chip = sender as Chip;

                foreach (var item in _lstTags)
                {
                    if (chip.Tag.ToString() == item.Id.ToString())
                    {
                        if (chip.IsSelected)
                        {
                            _lstSelectedTags.Add(item);
                        }
                        else
                        {
                            var index = _lstSelectedTags.FindIndex(x => x.Id == item.Id);
                            if (index > -1)
                            {
                                _lstSelectedTags.RemoveAt(index);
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
