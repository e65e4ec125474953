/*
 * Shows a searchable, filterable contact list with an A–Z jump index, pull-to-refresh and a
 * floating menu for creating company or individual contacts. OnCreate finds and styles the views
 * once. OnResume subscribes the event handlers and starts a load through ApiCall, and OnPause
 * removes those same handlers, so each resume leaves one subscription per event. LoadApi or
 * LoadFilterApi fills ContactViewModel from the network, and BindData narrows its FilterItems by
 * the search text and hands the result to ContactsAdapter or shows the empty view. Filters chosen
 * on ContactFilterActivity arrive in OnActivityResult, which Android runs before OnResume, so the
 * next ApiCall already uses them.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using GarteVel.ViewModels;
using Android.Support.V7.Widget;
using GarteVel.Models;
using Android.Widget;
using System;
using Android.Support.V4.Widget;
using GarteVel.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Content.Res;
using Newtonsoft.Json;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Clans.Fab;

namespace GarteVel.Droid
{

    /// <summary>
    /// The screen is locked to portrait, and AdjustResize shrinks the layout when the keyboard
    /// opens so the search box and the list stay reachable.
    /// </summary>
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class ContactActivity :BaseActivity, View.IOnClickListener
    {
        EditText searchText;

        ImageView imgCloseSearch, imgFilter;
        LinearLayout lnrEmptyView, lnrLoader;
        RelativeLayout rltRecyclerView;
        SwipeRefreshLayout swipeRefreshLayoutContact;
        /// <summary>
        /// Lets SwipeRefreshLayout_Refresh ignore further pulls while a refresh is still awaiting
        /// its load.
        /// </summary>
        bool refreshInProgress = false;
        /// <summary>
        /// Holds the FilterItems snapshot from the last BindData. The adapter is handed this same
        /// list, so a position that TextView_Click finds here matches the row on screen.
        /// </summary>
        List<ContactModel> _lstContacts = new List<ContactModel>();
        RecyclerView contactsRecyclerView;
        ListView contactsListView;
        ContactsAdapter _contactsAdapter;
        FloatingActionMenu FabAdd;
        FloatingActionButton fabAddCompany, fabAddIndividual;
        RelativeLayout rltNoInternet;
        LinearLayout lnrTapToRetry;
        ProgressBar progress_bar;
        ContactViewModel _contactViewModel;
        /// <summary>
        /// IsFromActivity comes from the launching intent and is passed, together with
        /// _lstContactFilter, to every LoadAPIAsync call. IsRetryHooked keeps the tap-to-retry
        /// handler from being attached more than once.
        /// </summary>
        bool IsFromActivity, IsRetryHooked;
        Handler mUiHandler = new Handler();
        /// <summary>
        /// Holds the number of FilterItems after the last successful LoadApi and is passed back to
        /// the view model on the next load.
        /// </summary>
        int previousCount = 0;
        /// <summary>
        /// Set by BindData to the item count after the search-text filter is applied.
        /// </summary>
        int _currentCount = 0;
        /// <summary>
        /// Request code for the filter screen; OnActivityResult reads only results that carry this
        /// code.
        /// </summary>
        private const int FilterViewCode = 1;
        /// <summary>
        /// Holds the filters picked on the filter screen. While this list is empty, ApiCall and
        /// refresh take the plain load path; when it has items, they go through LoadFilterApi.
        /// </summary>
        private List<ContactFilterType> _contactFilters;
        /// <summary>
        /// Holds the filter list sent as JSON by the launching activity when "isFromActivity" is
        /// true; otherwise it stays empty.
        /// </summary>
        public List<InvoiceFilterType> _lstContactFilter = new List<InvoiceFilterType>();
        /// <summary>
        /// Holds the letters of the side index; displayIndex adds one TextView per entry in this
        /// order.
        /// </summary>
        string[] mIndexer = new string[]{
                    "A", "B", "C", "D", "E", "F", "G",
                    "H", "I", "J", "K", "L", "M", "N",
                    "O", "P", "Q", "R", "S", "T", "U",
                    "V", "W", "X", "Y", "Z"
                };
        /// <summary>
        /// Finds and styles the views, sets up the recycler and its scroll listeners, applies the
        /// create permission to the floating menu and reads the launch extras. Event handlers are
        /// attached in OnResume, not here. Any exception is logged and leaves the screen only
        /// partly set up.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.Contact_Layout);



                Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                TextView tvTitle = FindViewById<TextView>(Resource.Id.tvTitle);
                // The "ContactTitle" extra becomes the toolbar title.
                string tiileName = Intent.GetStringExtra("ContactTitle");
                SetUpActionBar(toolbar, tvTitle, tiileName);
                tvTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                imgFilter = FindViewById<ImageView>(Resource.Id.imgFilter);
                lnrEmptyView = FindViewById<LinearLayout>(Resource.Id.lnrEmptyView);
                lnrLoader = FindViewById<LinearLayout>(Resource.Id.lnrLoader);

                RelativeLayout rltTopnav = FindViewById<RelativeLayout>(Resource.Id.rltTopnav);
                searchText = FindViewById<EditText>(Resource.Id.searchText);
                imgCloseSearch = FindViewById<ImageView>(Resource.Id.imgCloseSearch);

                FabAdd = FindViewById<FloatingActionMenu>(Resource.Id.fab_menu);
                fabAddCompany = FindViewById<FloatingActionButton>(Resource.Id.fab_menu_item3);
                fabAddIndividual = FindViewById<FloatingActionButton>(Resource.Id.fab_menu_item4);

                rltTopnav.SetBackgroundColor(Utils.TopNavBackgroundColor);
                rltRecyclerView = FindViewById<RelativeLayout>(Resource.Id.rltRecyclerView);
                swipeRefreshLayoutContact = FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayoutContact);
                swipeRefreshLayoutContact.SetColorSchemeColors(Utils.colorSchemes);
                TextView emptyTitle = FindViewById<TextView>(Resource.Id.empty_text_title);
                emptyTitle.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                emptyTitle.Text = Resources.GetString(Resource.String.lbl_no_contact);
                TextView emptytesub = FindViewById<TextView>(Resource.Id.empty_text_des);
                emptytesub.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                emptytesub.Text = Resources.GetString(Resource.String.lbl_no_add_another_one);
                ImageView loadMore = FindViewById<ImageView>(Resource.Id.footer_img);
                loadMore.SetColorFilter(Utils.TopNavBackgroundColor);
                ProgressBar pgrLoadMore = FindViewById<ProgressBar>(Resource.Id.footer_progress);
                pgrLoadMore.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                contactsRecyclerView = FindViewById<RecyclerView>(Resource.Id.rltLstRecyContact);
                // This layout manager snaps smooth scrolls to the top, so a letter jump puts the
                // matching contact at the top of the list.
                contactsRecyclerView.SetLayoutManager(new LinearLayoutManagerWithSmoothScroller(this));
                var layoutManager = new LinearLayoutManagerWithSmoothScroller(this);
                var listener = new RecyclerEndlessScrollListener(layoutManager, swipeRefreshLayoutContact, this);
                contactsRecyclerView.AddOnScrollListener(listener);

                // Every branch of BindData hides this list view, so contacts are shown in the
                // recycler only.
                contactsListView = FindViewById<ListView>(Resource.Id.rltLstListcontact);
                contactsListView.TextFilterEnabled = true;
                contactsListView.FastScrollEnabled = true;
                contactsListView.FastScrollAlwaysVisible = true;

                FabAdd.SetOnMenuButtonClickListener(this);
                FabAdd.SetClosedOnTouchOutside(true);
                // The menu button is hidden here, and OnResume brings it back 400 ms after each
                // resume.
                FabAdd.HideMenuButton(false);
                lnrEmptyView.Visibility = ViewStates.Gone;
                imgFilter.Visibility = ViewStates.Visible;
                imgFilter.SetImageResource(Resource.Drawable.ic_filter);
                rltNoInternet = FindViewById<RelativeLayout>(Resource.Id.rltNoInternet);
                lnrTapToRetry = FindViewById<LinearLayout>(Resource.Id.lnrTapToRetry);
                progress_bar = FindViewById<ProgressBar>(Resource.Id.progress_bar);
                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                _contactViewModel = new ContactViewModel();
                // Without create permission the whole menu is gone, and the ScrollFabMenu listener
                // further down is not added either.
                FabAdd.Visibility = (ModulePermission.Contact.CanCreate == true) ? ViewStates.Visible : ViewStates.Gone;

                FabAdd.MenuButtonColorNormal = Utils.TopNavBackgroundColor.ToArgb();
                FabAdd.MenuButtonColorPressed = Utils.TopNavBackgroundColor.ToArgb();

                fabAddCompany.ColorNormal = Utils.TopNavBackgroundColor.ToArgb();
                fabAddCompany.ColorPressed = Utils.TopNavBackgroundColor.ToArgb();

                fabAddIndividual.ColorNormal = Utils.TopNavBackgroundColor.ToArgb();
                fabAddIndividual.ColorPressed = Utils.TopNavBackgroundColor.ToArgb();

                IsFromActivity = Intent.GetBooleanExtra("isFromActivity", false);
                // When the screen is opened from another activity, the caller passes its selected
                // filters as JSON under "SlectedList"; LoadApi forwards them to LoadAPIAsync.
                if (IsFromActivity)
                {
                    string _selectedFilter = Intent.GetStringExtra("SlectedList");
                    List<InvoiceFilterType> listFilter = JsonExtension.Deserialize<List<InvoiceFilterType>>(_selectedFilter);

                    _lstContactFilter = listFilter;
                }
                // The picked filters start empty on every create, so the icon shows the outline
                // version and the first ApiCall takes the unfiltered path.
                _contactFilters = new List<ContactFilterType>();
                imgFilter.SetImageResource((_contactFilters.Count > 0) ? Resource.Drawable.ic_filled_filter : Resource.Drawable.ic_filter);
                if (ModulePermission.Contact.CanCreate)
                {
                    contactsRecyclerView.AddOnScrollListener(new ScrollFabMenu(FabAdd));
                }

            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// This override is async void, so it awaits ApiCall only after the handlers are
        /// subscribed, and any exception that escapes the load is caught and logged here.
        /// </summary>
        protected override async void OnResume()
        {
            try
            {
                base.OnResume();
                int delay = 400;
                // Brings back the menu button hidden in OnCreate after 400 ms; the argument passed
                // is the create-permission flag.
                mUiHandler.PostDelayed(new Action(() =>
                {
                    FabAdd.ShowMenuButton((ModulePermission.Contact.CanCreate == true) ? true : false);
                }), delay);
                delay += 150;

                // These handlers are added here and removed in OnPause; subscribing them anywhere
                // else as well would make each event run its handler twice.
                swipeRefreshLayoutContact.Refresh += SwipeRefreshLayout_Refresh;
                imgCloseSearch.Click += ImgCloseSearch_Click;
                searchText.TextChanged += SearchText_TextChanged;
                fabAddCompany.Click += FabAddCompany_Click;
                fabAddIndividual.Click += FabAddIndividual_Click;
                imgFilter.Click += ImgFilter_Click;

                await ApiCall();

            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }

        }

        /// <summary>
        /// Removes exactly the handlers OnResume added, so the paused screen reacts to none of
        /// these events.
        /// </summary>
        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                swipeRefreshLayoutContact.Refresh -= SwipeRefreshLayout_Refresh;
                imgCloseSearch.Click -= ImgCloseSearch_Click;
                searchText.TextChanged -= SearchText_TextChanged;
                fabAddCompany.Click -= FabAddCompany_Click;
                fabAddIndividual.Click -= FabAddIndividual_Click;
                imgFilter.Click -= ImgFilter_Click;
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The toolbar's Home button acts as back, so it gets the same finish and exit animation as
        /// OnBackPressed.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {

                switch (item.ItemId)
                {
                    case Android.Resource.Id.Home:
                        OnBackPressed();
                        return true;
                    default:
                        return base.OnOptionsItemSelected(item);
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
                return base.OnOptionsItemSelected(item);
            }
        }






        /// <summary>
        /// With filters set, the refresh reloads through LoadFilterApi without the loading
        /// indicator; otherwise it reloads through LoadApi. Offline, it only rebinds the cached
        /// FilterItems, so the list still follows the current search text. Afterwards it clears the
        /// guard and stops the spinner.
        /// </summary>
        private async void SwipeRefreshLayout_Refresh(object sender, EventArgs e)
        {
            try
            {
                if (!refreshInProgress)
                {
                    refreshInProgress = true;
                    swipeRefreshLayoutContact.Refreshing = true;
                    try
                    {


                        if (Utils.IsNetworkAvailable)
                        {
                            if (_contactFilters.Any())
                            {
                                await LoadFilterApi(false, APIGetType.PullToRefresh);
                            }
                            else
                            {
                                await LoadApi(APIGetType.PullToRefresh);
                            }


                        }
                        else
                        {
                            BindData(APIGetType.LoadMore);
                        }

                        // The flag is reset only after the awaited load returns, so pulls made
                        // during a load are ignored.
                        refreshInProgress = false;

                        if (swipeRefreshLayoutContact != null)
                        {
                            swipeRefreshLayoutContact.Refreshing = false;
                        }

                    }

                    catch (System.Exception ex)
                    {
                        ex.LogException();
                    }
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();

            }
        }

        /// <summary>
        /// Sends the current filters as JSON so the filter screen can preselect them. The choice
        /// comes back through OnActivityResult under FilterViewCode.
        /// </summary>
        private void ImgFilter_Click(object sender, EventArgs e)
        {
            try
            {
                Intent intent = new Intent(this, typeof(GarteVel.Droid.Activity.Contacts.ContactFilterActivity));
                intent.PutExtra("IsContact", true);
                intent.PutExtra("ContactFilter", JsonConvert.SerializeObject(_contactFilters));
                intent.AddFlags(ActivityFlags.ClearTop);
                StartActivityForResult(intent, FilterViewCode);
                Utils.EnterBottomAnim(this);
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Both add buttons open CreateContactActivity and differ only in the "IsComapny" extra:
        /// true here, false in FabAddIndividual_Click. The menu closes with animation after the new
        /// screen starts.
        /// </summary>
        private void FabAddCompany_Click(object sender, EventArgs e)
        {
            try
            {
                Intent intent = new Intent(this, typeof(CreateContactActivity));
                intent.PutExtra("IsComapny", true);
                intent.AddFlags(ActivityFlags.ClearTop);
                StartActivity(intent);
                Utils.EnterAnim(this);
                FabAdd.Close(true);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void FabAddIndividual_Click(object sender, EventArgs e)
        {
            try
            {
                Intent intent = new Intent(this, typeof(CreateContactActivity));
                intent.PutExtra("IsComapny", false);
                intent.AddFlags(ActivityFlags.ClearTop);
                StartActivity(intent);
                Utils.EnterAnim(this);
                FabAdd.Close(true);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }



        /// <summary>
        /// Closing takes two steps. If the box has text, it is cleared, which raises TextChanged
        /// and rebinds the unsearched list. If the box is already empty, the keyboard and the close
        /// icon are hidden.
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
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Each text change rebinds from the view model's cached items with the new text and makes
        /// no network request. It also brings back the menu button and shows the close icon, even
        /// when the text was just cleared.
        /// </summary>
        private void SearchText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                if (ModulePermission.Contact.CanCreate)
                {
                    FabAdd.ShowMenuButton(true);
                }
                imgCloseSearch.Visibility = ViewStates.Visible;
                BindData(APIGetType.LoadMore);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Runs on every resume. With filters set, it does only the filtered load, with the loading
        /// indicator. Without filters, BindData first shows the cached items at once, then LoadApi
        /// fetches from the network and rebinds.
        /// </summary>
        private async Task ApiCall()
        {
            try
            {

                if (_contactFilters.Any())
                {
                    await LoadFilterApi(true, APIGetType.LoadMore);
                    return;
                }
                else
                {
                    BindData(APIGetType.LoadMore);
                    // LoadApi is started without awaiting; it catches and logs its own exceptions
                    // and hides the loader itself.
                    LoadApi(APIGetType.LoadMore);
                }
                 
            }
            catch (Exception ex)
            {

                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// Offline, this binds the cached data and returns. Online, it sends _contactFilters to
        /// FilterAPIAsync, optionally behind a "Loading..." indicator, and then binds. The catch
        /// dismisses the indicator so a failed request does not leave it on screen.
        /// </summary>
        public async Task LoadFilterApi(bool showLoader = true, APIGetType getType = APIGetType.LoadMore)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    BindData();
                    return;
                }

                if (showLoader)
                {
                    LoadingIndicator.Instance.Show("Loading...");
                }

                await _contactViewModel.FilterAPIAsync(_contactFilters);

                if (showLoader)
                {
                    LoadingIndicator.Instance.Dismiss();
                }

                BindData(APIGetType.PullToRefresh);
            }
            catch (Exception ex)
            {
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }





        /// <summary>
        /// Loads contacts without the picked filters. Offline, it hides the loader, shows the
        /// no-internet panel and hooks the retry handler. Online, it hides the panel, loads through
        /// the view model with the launch filters and previousCount, and records the new count.
        /// </summary>
        private async Task LoadApi(APIGetType getType)
        {
            try
            {

                if (!Utils.IsNetworkAvailable)
                {
                    lnrLoader.Visibility = ViewStates.Gone;
                    rltNoInternet.Visibility = ViewStates.Visible;
                    // The retry handler is attached on the first offline pass only, so one tap
                    // starts one load.
                    if (IsRetryHooked) return;
                    IsRetryHooked = true;
                    // Each tap shows the progress bar for 2 seconds and calls LoadApi again with
                    // the same getType. If the device is still offline, the panel stays and no
                    // second handler is added, because IsRetryHooked is already set.
                    lnrTapToRetry.Click += (sender1, e1) =>
                    {
                        progress_bar.Visibility = ViewStates.Visible;
                        Action myAction = () =>
                        {
                            progress_bar.Visibility = ViewStates.Gone;
                        };
                        Handler hand = new Handler();
                        hand.PostDelayed(myAction, 2000);

                        LoadApi(getType);

                    };
                    return;
                }

                rltNoInternet.Visibility = ViewStates.Gone;
                await _contactViewModel.LoadAPIAsync(IsFromActivity, _lstContactFilter, previousCount, APIGetType.LoadMore);
                lnrLoader.Visibility = ViewStates.Gone;
                // For example, if the load leaves 25 items in FilterItems, the next LoadAPIAsync
                // call receives 25.
                previousCount = _contactViewModel.FilterItems.Count;
                // With filters set, this method does not rebind; the filtered binding is done by
                // LoadFilterApi.
                if (_contactFilters.Count == 0)
                {
                    BindData();
                }
            }
            catch (System.Exception ex)
            {
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// Applies the search text in the view model and copies FilterItems. A non-empty result
        /// shows the recycler; an empty result shows the empty view and hides the loader. In both
        /// cases the list view stays hidden.
        /// </summary>
        private void BindData(APIGetType getType = APIGetType.LoadMore)
        {
            try
            {
                _contactViewModel.FilterData(searchText.Text);
                _lstContacts = _contactViewModel.FilterItems.ToList();
                if (_lstContacts.Count > 0)
                {
                    lnrEmptyView.Visibility = ViewStates.Gone;
                    contactsRecyclerView.Visibility = ViewStates.Visible;
                    rltRecyclerView.Visibility = ViewStates.Visible;
                    contactsListView.Visibility = ViewStates.Gone;

                    // The adapter is created on the first non-empty bind, and later binds swap in
                    // the new list through UpdateItem. displayIndex runs only at creation, so the
                    // letters are inflated once; running it on every bind would append another 26
                    // views each time.
                    if (_contactsAdapter == null)
                    {
                        _contactsAdapter = new ContactsAdapter(this, _lstContacts);
                        contactsRecyclerView.SetAdapter(_contactsAdapter);
                        displayIndex();
                    }
                    else
                    {
                        _contactsAdapter.UpdateItem(_lstContacts);
                    }

                }
                else
                {
                    lnrEmptyView.Visibility = ViewStates.Visible;
                    lnrLoader.Visibility = ViewStates.Gone;
                    contactsRecyclerView.Visibility = ViewStates.Gone;
                    rltRecyclerView.Visibility = ViewStates.Gone;
                    contactsListView.Visibility = ViewStates.Gone;
                }

                _currentCount = _contactViewModel.FilterItems.Count;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Inflates one row per letter of mIndexer into the side index, styles it with the nav
        /// color and bold font, and hooks TextView_Click to it.
        /// </summary>
        void displayIndex()
        {
            try
            {

                LinearLayout indexLayout = FindViewById<LinearLayout>(Resource.Id.side_index);
                TextView textView;

                foreach (String index in mIndexer)
                {
                    textView = (TextView)this.LayoutInflater.Inflate(Resource.Layout.Alphabet_RowLayout, null);
                    textView.Text = index;
                    textView.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Bold);
                    textView.SetTextColor(Utils.TopNavBackgroundColor);
                    textView.Click += TextView_Click;
                    indexLayout.AddView(textView);
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Scrolls to the first contact whose DisplayName starts with the tapped letter, ignoring
        /// case. For example, with [Adam, carla, Chris], tapping "C" finds carla at index 1 and
        /// scrolls there, snapped to the top. If no name matches, firstContact is null, IndexOf
        /// returns -1 and nothing scrolls.
        /// </summary>
        private void TextView_Click(object sender, EventArgs e)
        {
            try
            {
                TextView selectedIndex = (TextView)sender;

                // Every index label was created from mIndexer, so this returns the tapped text
                // itself.
                string letter = mIndexer.FirstOrDefault(x => x == selectedIndex.Text);

                ContactModel firstContact = _lstContacts.FirstOrDefault(x => x.DisplayName.StartsWith(letter, StringComparison.OrdinalIgnoreCase));
                int position = _lstContacts.IndexOf(firstContact);
                if (position != -1)
                {
                    contactsRecyclerView.SmoothScrollToPosition(position);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// After the base back handling, the activity finishes and plays the exit animation.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                base.OnBackPressed();
                this.Finish();
                Utils.ExitAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Registered in OnCreate as the menu button's click listener; it toggles the button's
        /// parent FloatingActionMenu open or closed with animation.
        /// </summary>
        public void OnClick(View v)
        {
            try
            {
                var fam = (FloatingActionMenu)v.Parent;
                if (fam.Id == Resource.Id.fab_menu)
                {
                    var isOpened = fam.IsOpened;
                }
                fam.Toggle(true);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// A cancelled filter screen leaves the current filters in place. On OK, the filters are
        /// replaced from the "ContactFilter" JSON, and the icon is filled when any filter is set.
        /// Nothing reloads here; the OnResume that follows calls ApiCall with the new filters.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);
                if (requestCode == FilterViewCode)
                {
                    // Result.Ok means the filter screen confirmed a choice.
                    if (resultCode == Result.Ok)
                    {
                        _contactFilters = (data != null) ? JsonExtension.Deserialize<List<ContactFilterType>>(data.GetStringExtra("ContactFilter")) : null;
                        imgFilter.SetImageResource((_contactFilters?.Count > 0) ? Resource.Drawable.ic_filled_filter : Resource.Drawable.ic_filter);
                        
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
