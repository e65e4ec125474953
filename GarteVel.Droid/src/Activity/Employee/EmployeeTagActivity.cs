/*
 * Shows the available tags as selectable chips in a wrapping flex layout, filters them from a
 * search box and lets the user create new tags from the typed text or from a dialog. OnCreate
 * reads the intent extras, creates the view model for the employee id and then either binds the
 * items the view model already holds or waits for the API. Three lists are kept: every loaded tag,
 * the tags matching the current search (these drive the chips) and the current selection. The
 * selection survives refiltering, and on Done it is either sent to the server first (detail mode)
 * or returned to the caller as JSON. Click and text handlers are attached in OnResume and detached
 * in OnPause.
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
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using Com.Google.Android.Flexbox;
using GarteVel.Droid.Fragments.Employee;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.ViewModels;
using MaterialChipView;
using Newtonsoft.Json;

namespace GarteVel.Droid.Activity.Employee 
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class EmployeeTagActivity : BaseActivity {
        
        EditText searchText;
        ImageView imgCloseSearch;
        ImageView imgSearchAdd;
        ImageView imgDone;
        FlexboxLayout flexboxLayout;
        
        LinearLayout lnrLoaderView, lnrEmptyView;
        
        /// <summary>
        /// Every tag from the last load or cached read; Chip_Select looks up tapped chips here, not
        /// in the filtered list, so a tag can be selected whatever the search text is.
        /// </summary>
        List<EmployeeTagModel> lstEmployeeTags;
        /// <summary>
        /// Tags matching the current search text; BindData creates one chip per entry, and an empty
        /// list shows the empty view instead.
        /// </summary>
        List<EmployeeTagModel> lstEmployeeSearchTags;
        /// <summary>
        /// The user's selection. It is never cleared by filtering or reloading, so chips rebuilt by
        /// BindData come back selected. It is returned under "tagList" or handed to the view model
        /// on Done.
        /// </summary>
        List<EmployeeTagModel> lstEmployeeSelectedTags;

        EmployeeModel employeeModel;

        EmployeeModel Item => _employeeTagViewModel.Item;
        
        /// <summary>
        /// Set from the "isDetail" extra. When true, Done saves the selection through
        /// UpdateEmployee before closing; otherwise Done closes at once.
        /// </summary>
        bool IsDetails;
        /// <summary>
        /// True only when Done closes the screen, which makes OnBackPressed return the selection.
        /// The toolbar home button sets it to false, and the hardware back key leaves it at its
        /// default of false.
        /// </summary>
        bool IsNotBack;
        /// <summary>
        /// Stops the retry tap handler from being added again on each offline pass of LoadApi.
        /// </summary>
        bool IsRetryHooked;
        /// <summary>
        /// Makes the "selectedTags" extra apply only once, so later rebinds don't undo the user's
        /// taps.
        /// </summary>
        bool IsSelectionSeeded;
        /// <summary>
        /// Stays 0 unless detail mode supplies "EmployeeId"; it is passed to the view model as
        /// RefId.
        /// </summary>
        int _employeeId = 0;
        
        RelativeLayout rltNoInternet;
        LinearLayout lnrTapToRetry;
        ProgressBar progress_bar;
        public EmployeeTagViewModel _employeeTagViewModel;

        /// <summary>
        /// Because this is async void, an exception thrown after the first await is caught only by
        /// the catch below. The views must be looked up before the lists are filled, because
        /// BindData and LoadApi use the fields assigned here.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState) {
            
            try {
                base.OnCreate( savedInstanceState );
                
                SetContentView( Resource.Layout.activity_tag_list );

                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>( Resource.Id.toolBar );
                var mTitle = FindViewById<TextView>( Resource.Id.mTitle );
                SetUpActionBar( toolbar, mTitle, Resources.GetString( Resource.String.employee_tags ) );
                mTitle.SetTypeface( FontFactory.GetRobotoBold( this ), TypefaceStyle.Normal );
                SupportActionBar.SetHomeAsUpIndicator( Resource.Drawable.ic_back_arrow );

                lnrLoaderView = FindViewById<LinearLayout>( Resource.Id.lnrLoaderView );
                lnrEmptyView = FindViewById<LinearLayout>( Resource.Id.lnrEmptyView );
                RelativeLayout rltSearchBar = FindViewById<RelativeLayout>( Resource.Id.rltSearchBar );
                searchText = FindViewById<EditText>( Resource.Id.searchText );
                imgCloseSearch = FindViewById<ImageView>( Resource.Id.imgCloseSearch );
                imgSearchAdd = FindViewById<ImageView>( Resource.Id.imgSearchAdd );
                var sclView = FindViewById<ScrollView>( Resource.Id.sclView );
                flexboxLayout = FindViewById<FlexboxLayout>( Resource.Id.flexboxLayout );
                imgDone = FindViewById<ImageView>( Resource.Id.imgDone );

                #region FlexboxLayout
                // Wrapping lets chips flow onto new lines instead of one row that overflows.
                flexboxLayout.FlexWrap = FlexWrap.Wrap;
                flexboxLayout.AlignItems = AlignItems.FlexStart;
                flexboxLayout.AlignContent = AlignContent.SpaceAround;
                flexboxLayout.SetShowDivider( ( int ) ShowDividers.Middle );
                #endregion
                
                #region Empty view
                ImageView imgEmptyChat = FindViewById<ImageView>( Resource.Id.imgEmptyChat );
                imgEmptyChat.SetImageResource( Resource.Drawable.ic_no_tag );
                var emptyParams = imgEmptyChat.LayoutParameters;
                emptyParams.Width = Utils.DpToPixels( 70 );
                emptyParams.Height = Utils.DpToPixels( 70 );
                imgEmptyChat.LayoutParameters = emptyParams;
                
                TextView txtEmptyTitle = FindViewById<TextView>( Resource.Id.txtEmptyTitle );
                TextView txtEmptyDesc = FindViewById<TextView>( Resource.Id.txtEmptyDesc );
                txtEmptyTitle.Text = Resources.GetString( Resource.String.no_item_found );
                txtEmptyDesc.Text = Resources.GetString( Resource.String.no_item_found );
                txtEmptyTitle.SetTypeface( FontFactory.GetRobotoMedium( this ), TypefaceStyle.Normal );
                txtEmptyDesc.Visibility = ViewStates.Gone;
                #endregion
                
                #region No Internet View
                rltNoInternet = FindViewById<RelativeLayout>( Resource.Id.rltNoInternet );
                lnrTapToRetry = FindViewById<LinearLayout>( Resource.Id.lnrTapToRetry );
                progress_bar = FindViewById<ProgressBar>( Resource.Id.progress_bar );
                progress_bar.IndeterminateDrawable.SetColorFilter( Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply );
                
                ProgressBar progressLoader = FindViewById<ProgressBar>( Resource.Id.progressLoader );
                progressLoader.IndeterminateDrawable.SetColorFilter( Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply );
                #endregion

                searchText.Hint = Resources.GetString( Resource.String.search_or_add_tag );
                searchText.SetTypeface( FontFactory.GetRobotoBold( this ), TypefaceStyle.Normal );
                txtEmptyDesc.Visibility = ViewStates.Gone;

                lstEmployeeTags = new List<EmployeeTagModel>();
                lstEmployeeSearchTags = new List<EmployeeTagModel>();
                lstEmployeeSelectedTags = new List<EmployeeTagModel>();
                imgSearchAdd.Visibility = ViewStates.Visible;
                imgSearchAdd.SetColorFilter( Utils.TopNavBackgroundColor );
                lnrEmptyView.Visibility = ViewStates.Gone;
                imgDone.Visibility = ViewStates.Visible;
                imgDone.SetImageResource( Resource.Drawable.ic_tick );

                IsDetails = Intent.GetBooleanExtra( "isDetail", false );
                if (IsDetails) {
                    _employeeId = Intent.GetIntExtra( "EmployeeId", 0 );
                    // FirstOrDefault gives null when no stored employee has this id.
                    employeeModel = DataManager<EmployeeModel>.Instance.GetAll().FirstOrDefault( x => x.Id == _employeeId );
                    imgDone.Visibility = ViewStates.Visible;
                    imgDone.SetImageResource( Resource.Drawable.ic_tick );
                }
                _employeeTagViewModel = new EmployeeTagViewModel();
                _employeeTagViewModel.RefId = _employeeId;
                // Filtering with an empty string before any load shows whether the view model
                // already holds tags. With none, the loader stays up and the API load is awaited.
                // Otherwise those items are bound at once and LoadApi refreshes them without being
                // awaited.
                _employeeTagViewModel.FilterData( "" );
                if (_employeeTagViewModel.FilterItems.Count == 0) {
                    lnrLoaderView.Visibility = ViewStates.Visible;
                    await LoadApi();
                }else {
                    lstEmployeeTags.Clear();
                    lstEmployeeSearchTags.Clear();
                    lstEmployeeTags.AddRange( _employeeTagViewModel.FilterItems );
                    lstEmployeeSearchTags.AddRange( _employeeTagViewModel.FilterItems );
                    BindData();
                    LoadApi();
                }

            }catch (Exception ex) {
                
                // Hides the loader so a failure here does not leave the spinner running.
                lnrLoaderView.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// Attached here and detached in OnPause, so each handler is subscribed exactly once per
        /// resume, however many times the screen is paused and resumed.
        /// </summary>
        protected override void OnResume() {
            try {
                base.OnResume();
                imgCloseSearch.Click += ImgCloseSearch_Click;
                imgSearchAdd.Click += ImgSearchAdd_Click;
                searchText.TextChanged += SearchText_TextChanged;
                imgDone.Click += ImgDone_Click;
            }catch (Exception ex) {
                ex.LogException();
            }
        }

        protected override void OnPause() {
            try {
                base.OnPause();
                imgCloseSearch.Click -= ImgCloseSearch_Click;
                imgSearchAdd.Click -= ImgSearchAdd_Click;
                searchText.TextChanged -= SearchText_TextChanged;
                imgDone.Click -= ImgDone_Click;
            }catch (Exception ex) {
                ex.LogException();
            }
        }

        /// <summary>
        /// In detail mode an offline device makes the tap do nothing. The screen closes only when
        /// UpdateEmployee reports success, so a failed save keeps the user here with the selection
        /// intact.
        /// </summary>
        private async void ImgDone_Click(object sender, EventArgs e) {
            try {
                if (IsDetails) {
                    if (!Utils.IsNetworkAvailable) { return; }

                    // Assigns the selection list itself, not a copy, so the view model sees later
                    // changes to it.
                    _employeeTagViewModel.SelectedTagItems = lstEmployeeSelectedTags;
                    if (await _employeeTagViewModel.UpdateEmployee()) {
                        IsNotBack = true;
                        OnBackPressed();
                    }
                }else {
                    IsNotBack = true;
                    OnBackPressed();
                }

            }catch (Exception e2) {
                // Dismisses the shared loading indicator in case it is still shown when the save
                // fails.
                LoadingIndicator.Instance.Dismiss();
                e2.LogException();
            }
        }

        /// <summary>
        /// A result is set only after Done. Otherwise the caller receives Android's default
        /// cancelled result and no tag data. The exit animation runs after Finish.
        /// </summary>
        public override void OnBackPressed() {
            try {
                if (IsNotBack) {
                    Intent data = new Intent();
                    data.PutExtra( "tagList", JsonConvert.SerializeObject( lstEmployeeSelectedTags ) );
                    SetResult( Result.Ok, data );
                }
                Finish();
                Utils.ExitBottomAnim( this );
            }catch (Exception exception) {
                exception.LogException();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item) {
            try {
                switch (item.ItemId) {
                    case Android.Resource.Id.Home:
                        // Closing through the toolbar arrow discards the selection, even if Done
                        // set the flag earlier.
                        IsNotBack = false;
                        OnBackPressed();
                        return true;
                    default:
                        return base.OnOptionsItemSelected( item );
                }
            }catch (Exception exception) {
                exception.LogException();
                return base.OnOptionsItemSelected( item );
            }
        }
        
        /// <summary>
        /// Offline, it shows the no-internet panel and returns; a tap on retry calls this method
        /// again. Online, it hides that panel, awaits LoadTagAsync and copies FilterItems into both
        /// the full and the filtered list before rebinding. Any exception hides the loader and
        /// shows the empty view.
        /// </summary>
        private async Task LoadApi() {
            try {
                if (!Utils.IsNetworkAvailable) {
                    lnrLoaderView.Visibility = ViewStates.Gone;
                    rltNoInternet.Visibility = ViewStates.Visible;

                    // The click handler is added on the first offline pass only, so a single tap
                    // starts LoadApi once.
                    if (IsRetryHooked) { return; }
                    IsRetryHooked = true;
                    lnrTapToRetry.Click += (sender1, e1) => {
                        // The retry spinner is hidden after a fixed 2000 ms, whatever the outcome
                        // of the LoadApi call started below.
                        progress_bar.Visibility = ViewStates.Visible;
                        
                        Action action = () => {
                            progress_bar.Visibility = ViewStates.Gone;
                        };
                        Handler handler = new Handler();
                        handler.PostDelayed( action, 2000 );
                        
                        // This call is not awaited; LoadApi catches its own exceptions.
                        LoadApi();
                    };
                    return;
                }

                rltNoInternet.Visibility = ViewStates.Gone;
                await _employeeTagViewModel.LoadTagAsync();
                lnrLoaderView.Visibility = ViewStates.Gone;
                lstEmployeeTags.Clear();
                lstEmployeeSearchTags.Clear();
                lstEmployeeTags.AddRange( _employeeTagViewModel.FilterItems );
                lstEmployeeSearchTags.AddRange( _employeeTagViewModel.FilterItems );
                BindData();
            }catch (Exception ex) {
                lnrLoaderView.Visibility = ViewStates.Gone;
                lnrEmptyView.Visibility = ViewStates.Visible;
                ex.LogException();
            }
        }
        
        /// <summary>
        /// Handler for the add dialog's CloseData event; it reloads the tags from the server so a
        /// tag added there shows up as a chip.
        /// </summary>
        private async void AddNewTags(string obj) {
            try {
                await LoadApi();
            }catch (Exception exception) {
                exception.LogException();
            }
        }

        /// <summary>
        /// Removes every chip and rebuilds one per filtered tag, so it runs after each load and
        /// after every search keystroke. The selection is applied after each chip is added by
        /// comparing ids.
        /// </summary>
        private void BindData() {
            try {
                flexboxLayout.RemoveAllViews();
                if (lstEmployeeSearchTags.Count > 0) {
                    lnrEmptyView.Visibility = ViewStates.Gone;
                    // The incoming "selectedTags" extra seeds the selection on the first rebind
                    // only, whenever it holds at least one tag.
                    var tagListData = Intent.GetStringExtra( "selectedTags" );
                    if (tagListData != null && !IsSelectionSeeded) {
                        IsSelectionSeeded = true;
                        // If deserialization gives null or an empty list, the selection is left as
                        // it is, but the seed flag is already set, so the extra is not read again.
                        var tags = JsonExtension.Deserialize<List<EmployeeTagModel>>( tagListData );
                        if (tags != null && tags.Any()) {
                            lstEmployeeSelectedTags.Clear();
                            lstEmployeeSelectedTags.AddRange( tags );
                        }
                    }

                    if (lstEmployeeSearchTags.Count > 0) {
                        foreach (var item in lstEmployeeSearchTags) {
                            // Each chip sits in its own wrapper with 5 dp padding on all sides,
                            // which gives the gaps between chips in the flex layout.
                            RelativeLayout rltParent = new RelativeLayout( this );
                            RelativeLayout.LayoutParams rltLayoutParam = new RelativeLayout.LayoutParams( ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent );
                            rltParent.LayoutParameters = rltLayoutParam;
                            rltParent.SetPadding( Utils.DpToPixels( 5 ), Utils.DpToPixels( 5 ), Utils.DpToPixels( 5 ), Utils.DpToPixels( 5 ) );

                            Chip chip = new Chip( this );
                            RelativeLayout.LayoutParams RltLayoutParams = new RelativeLayout.LayoutParams( ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent );
                            chip.LayoutParameters = RltLayoutParams;
                            chip.ChipText = item.Name;
                            chip.TextColor = ( int ) Color.Black;
                            chip.BackgroundColor = ( int ) Color.Transparent;
                            chip.StrokeSize = 1;
                            chip.StrokeColor = ( int ) Utils.TopNavBackgroundColor;
                            // The tag id stored on the chip is the key that Chip_Select and the
                            // selection check below compare as strings.
                            chip.Tag = item.Id;
                            chip.Selectable = true;
                            chip.SelectedTextColor = ( int ) Color.White;
                            // A selected chip has white text, so a tag whose colour is white gets
                            // the border colour as its selected background to keep the text
                            // readable. If item.Color can't be parsed, the exception ends the loop
                            // in the catch below, and no chips are built for the remaining tags.
                            if (Color.ParseColor( item.Color ) == Color.White) {
                                chip.SelectedBackgroundColor = ( int ) new Color( ContextCompat.GetColor( this, Resource.Color.colorBorder ) );
                            }else {
                                chip.SelectedBackgroundColor = ( int ) Color.ParseColor( item.Color );
                            }
                            chip.SelectedStrokeColor = ( int ) Color.ParseColor( item.Color );

                            chip.ChipSelected += Chip_Select;
                            rltParent.AddView( chip );
                            flexboxLayout.AddView( rltParent );

                            // The inner loop compares ids as strings. For example, a chip tagged 7
                            // is selected when any selected model has Id 7, even if the search
                            // text has changed since that tag was picked.
                            if (lstEmployeeSelectedTags != null && lstEmployeeSelectedTags.Count > 0) {
                                foreach (var model in lstEmployeeSelectedTags) {
                                    if (chip.Tag.ToString() == model.Id.ToString()) {
                                        chip.SetSelectedChip( true );
                                    }
                                }
                            }
                        }
                    }
                }else {
                    lnrEmptyView.Visibility = ViewStates.Visible;
                }
            }catch (Exception e) {
                e.LogException();
            }
        }
        
        /// <summary>
        /// Finds the tapped chip's tag in the full list by id string. If the chip is now selected,
        /// the tag is appended to the selection. If not, the first selection entry with the same Id
        /// is removed. For example, tapping tag 7 on adds it, and tapping it again finds and
        /// removes that entry; when no entry is found, FindIndex returns -1 and nothing is removed.
        /// </summary>
        private void Chip_Select(object sender, EventArgs e) {
            try {
                var chip = sender as Chip;
                foreach (var item in lstEmployeeTags){
                    if (chip.Tag.ToString() == item.Id.ToString()) {
                        if (chip.IsSelected) {
                            lstEmployeeSelectedTags.Add( item );
                        }else {
                            var index = lstEmployeeSelectedTags.FindIndex( x => x.Id == item.Id );
                            if (index > -1) { lstEmployeeSelectedTags.RemoveAt( index ); }
                        }
                    }
                }
            }catch (Exception exception) {
                exception.LogException();
            }
        }

        /// <summary>
        /// Works in two steps: with text present, a tap clears it, which fires TextChanged and
        /// rebinds the full list; with the box already empty, a tap hides the keyboard and the
        /// close icon.
        /// </summary>
        private void ImgCloseSearch_Click(object sender, EventArgs e) {
            try {
                if (string.IsNullOrEmpty( searchText.Text )) {
                    Utils.HideKeyboard( searchText );
                    imgCloseSearch.Visibility = ViewStates.Gone;
                }else {
                    searchText.Text = string.Empty;
                }
            }catch (Exception exception) {
                exception.LogException();
            }
        }

        /// <summary>
        /// Each change, including clearing the text from code, shows the close icon, refilters
        /// through the view model and rebuilds all chips.
        /// </summary>
        private void SearchText_TextChanged(object sender, TextChangedEventArgs e) {
            try {
                imgCloseSearch.Visibility = ViewStates.Visible;
                lstEmployeeSearchTags.Clear();
                _employeeTagViewModel.FilterData( e.Text.ToString() );
                lstEmployeeSearchTags.AddRange( _employeeTagViewModel.FilterItems );
                BindData();
            }catch (Exception exception) {
                exception.LogException();
            }
        }

        /// <summary>
        /// With text in the box, the text becomes a new tag. Whitespace-only text or no network
        /// makes the tap do nothing, and after a successful create the box is cleared and the tags
        /// are reloaded. With an empty box, the add dialog opens instead.
        /// </summary>
        private async void ImgSearchAdd_Click(object sender, EventArgs e) {
            try {
                if (!string.IsNullOrEmpty( searchText.Text )) {
                    
                    if (string.IsNullOrWhiteSpace( searchText.Text )) { return; }
                    if (!Utils.IsNetworkAvailable) { return; }
                    
                    if (await _employeeTagViewModel.CreateTagAsync( searchText.Text )) {
                        // Clearing the text fires TextChanged, which rebinds the full list before
                        // the awaited reload replaces it.
                        searchText.Text = string.Empty;
                        await LoadApi();
                    }
                }else {
                    Android.Support.V4.App.FragmentTransaction ft = SupportFragmentManager.BeginTransaction();
                    // Any dialog already shown under the "dialog" tag is removed in the same
                    // transaction, so only one add dialog is open at a time. Adding the
                    // transaction to the back stack lets the back key dismiss the dialog.
                    Android.Support.V4.App.Fragment prev = SupportFragmentManager.FindFragmentByTag( "dialog" );
                    if (prev != null) {
                        ft.Remove( prev );
                    }
                    ft.AddToBackStack( null );

                    // Create and show the dialog.
                    EmployeeAddDialogFragment newFragment = EmployeeAddDialogFragment.NewInstace();
                    newFragment.Show( ft, "dialog" );
                    // The handler is added on each opening, and each new fragment instance gets
                    // its own subscription.
                    newFragment.CloseData += AddNewTags;
                }

            }catch (Exception ex) {
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }

        }
    }
  }
