/*
 * Shows a list of invoices, either all of them or those of one contact, with optional filters and
 * a live text search. OnCreate wires the views and reads the intent extras. OnResume attaches the
 * event handlers, which OnPause detaches again, and starts a load through ApiCall. Loads go
 * through InvoicesViewModel: LoadApi fetches everything, LoadFilterApi fetches by the current
 * filters, and BindData narrows the result by the search text before it feeds the adapter or shows
 * the empty view. The filter icon opens ContactFilterActivity for a result. OnActivityResult
 * stores the returned filters, and the OnResume that follows reloads the list with them.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity.Contacts;
using GarteVel.Droid.Adapter.Invoice;
using GarteVel.Helpers;
using GarteVel.Invoice;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Support.V4.Widget;
using static Android.Support.V4.Widget.SwipeRefreshLayout;
using static Android.Widget.TextView;

namespace GarteVel.Droid.Activity.Invoice
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan)]
    public class InvoicesActivity : BaseActivity
    {
        #region Variable

        private EditText searchText;
        private ImageView imgCloseSearch, imgFilter;
        private LinearLayout lnrEmptyView, lnrLoader, lnrTapToRetry;
        private RelativeLayout rltNoInternet;

        private SwipeRefreshLayout swipeRefreshLayoutInvoices;
        private RecyclerView recyclerView;

        private ProgressBar progress_bar;
        private Clans.Fab.FloatingActionButton fabInvoices;

        /// <summary>
        /// Guards the swipe handler so that a second pull cannot start another load while one is
        /// still running. It is set and cleared only in SwipeRefreshLayoutInvoices_Refresh.
        /// </summary>
        private bool refreshInProgress = false;
        /// <summary>
        /// Keeps the tap-to-retry lambda, so repeated offline calls to LoadApi attach it to
        /// lnrTapToRetry only once.
        /// </summary>
        private EventHandler retryClickHandler;
        /// <summary>
        /// IsFromActivity comes from the "isFromActivity" extra. When it is true, the starting
        /// filters are read from "SlectedList", and the flag is also passed to both view model
        /// fetches. IsContact comes from "IsContact".
        /// </summary>
        private bool IsFromActivity = false, IsContact = false;
        /// <summary>
        /// Falls back to 0 when the "ContactId" extra is absent. It is passed to both view model
        /// fetches whether or not IsContact is set.
        /// </summary>
        private int _contactId;

        /// <summary>
        /// Posts delayed UI work, here the animated FAB reveal, to the thread that created the
        /// activity.
        /// </summary>
        Handler mUiHandler = new Handler();
        InvoicesAdapter invoicesAdapter;
        InvoicesViewModel _invoicesViewModel;
        /// <summary>
        /// A non-empty list sends loads through the filter API instead of LoadApi, and it also
        /// picks the filter icon.
        /// </summary>
        List<InvoiceFilterType> _invoiceFilters;

        /// <summary>
        /// Request code used to match the filter screen's reply in OnActivityResult.
        /// </summary>
        private const int FilterViewCode = 1;

        #endregion

        /// <summary>
        /// Only builds the UI and reads state here; nothing is fetched until OnResume. An exception
        /// is logged and not rethrown, so any fields not yet assigned stay null.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.ActivityInvoiceList);

                Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                TextView txtAppName = FindViewById<TextView>(Resource.Id.txtAppName);

                SetUpActionBar(toolbar, txtAppName);
                var IsInvoice = Intent.GetBooleanExtra("IsInvoice", false);
                var title = Intent.GetStringExtra("InvoiceTitle");
                // When "IsInvoice" is set, the caller's "InvoiceTitle" text becomes the heading;
                // otherwise the heading is a string resource.
                txtAppName.Text = IsInvoice ? (title) : Resources.GetString(Resource.String.lbl_invoicenumber);
                txtAppName.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                imgFilter = FindViewById<ImageView>(Resource.Id.imgFilter);

                lnrEmptyView = FindViewById<LinearLayout>(Resource.Id.lnrEmptyView);
                lnrLoader = FindViewById<LinearLayout>(Resource.Id.lnrLoader);
                RelativeLayout rtlSearchBar = FindViewById<RelativeLayout>(Resource.Id.rlSearchBar);

                searchText = FindViewById<EditText>(Resource.Id.txtSearch);
                imgCloseSearch = FindViewById<ImageView>(Resource.Id.imgCloseSearch);

                fabInvoices = FindViewById<Clans.Fab.FloatingActionButton>(Resource.Id.fabInvoices);

                //Initial when no internet
                rltNoInternet = FindViewById<RelativeLayout>(Resource.Id.rltNoInternet);
                lnrTapToRetry = FindViewById<LinearLayout>(Resource.Id.lnrTapToRetry);
                progress_bar = FindViewById<ProgressBar>(Resource.Id.progress_bar);
                progress_bar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                searchText.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                rtlSearchBar.SetBackgroundColor(Utils.TopNavBackgroundColor);

                swipeRefreshLayoutInvoices = FindViewById<SwipeRefreshLayout>(Resource.Id.lnrSwipeRefreshInvoies);
                swipeRefreshLayoutInvoices.SetColorSchemeColors(Utils.colorSchemes);

                var noDataText = FindViewById<TextView>(Resource.Id.txtNoData);
                var noContact = FindViewById<TextView>(Resource.Id.txtNoInvoice);

                noDataText.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                noContact.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                noDataText.Text = Resources.GetString(Resource.String.lbl_no_invoices);
                noContact.Text = Resources.GetString(Resource.String.lbl_no_invoice_subTxt);

                #region Search 

                ImageView imgSearch = FindViewById<ImageView>(Resource.Id.imgSearch);
                imgSearch.SetColorFilter(Utils.TopNavBackgroundColor);

                #endregion 

                imgFilter.Visibility = ViewStates.Visible;
                // This icon is replaced at the end of OnCreate once the starting filters are
                // known.
                imgFilter.SetImageResource(Resource.Drawable.ic_filter_action_new);

                #region On Scroll css

                var prgbarOnScroll = FindViewById<ProgressBar>(Resource.Id.prgbarOnScroll);
                prgbarOnScroll.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                #endregion

                recyclerView = FindViewById<RecyclerView>(Resource.Id.invoiceRecyclerView);
                recyclerView.SetLayoutManager(new LinearLayoutManager(this));

                fabInvoices.ColorNormal = Utils.TopNavBackgroundColor.ToArgb();
                fabInvoices.ColorPressed = Utils.TopNavBackgroundColor.ToArgb();

                // Hidden without animation and set to Gone; OnResume reveals it with animation
                // after a delay.
                fabInvoices.Hide(false);
                fabInvoices.Visibility = ViewStates.Gone;

                _invoicesViewModel = new InvoicesViewModel();

                IsContact = Intent.GetBooleanExtra("IsContact", false);
                IsFromActivity = Intent.GetBooleanExtra("isFromActivity", false);
                _contactId = Intent.GetIntExtra("ContactId", 0);

                if (IsContact)
                {
                    // The view model's RefId is set only when the list is scoped to a contact.
                    _invoicesViewModel.RefId = _contactId;
                }

                _invoiceFilters = new List<InvoiceFilterType>();

                if (IsFromActivity)
                {
                    // The "SlectedList" extra holds the filter list as JSON and replaces the empty
                    // list created just above.
                    var filterList = Intent.GetStringExtra("SlectedList").Deserialize<List<InvoiceFilterType>>();
                    _invoiceFilters = filterList;
                }

                // The "done" icon signals that at least one filter is active.
                imgFilter.SetImageResource(_invoiceFilters.Count > 0 ? Resource.Drawable.ic_filter_action_done : Resource.Drawable.ic_filter_action_new);

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Runs on the first start and on every return, including after the filter screen closes,
        /// so the list reloads with whatever filters are stored by then.
        /// </summary>
        protected override async void OnResume()
        {
            try
            {
                base.OnResume();

                int mDelay = 400;
                // Reveals the FAB with animation 400 ms after resume.
                mUiHandler.PostDelayed(() =>
                {
                    fabInvoices.Show(true);
                }, mDelay); mDelay += 150;

                // Each handler attached here is removed in OnPause, so repeated resumes never
                // stack duplicate subscriptions.
                swipeRefreshLayoutInvoices.Refresh += SwipeRefreshLayoutInvoices_Refresh;
                imgCloseSearch.Click += ImgCloseSearch_Click;
                searchText.TextChanged += SearchText_TextChanged;
                fabInvoices.Click += FabInvoices_Click;
                imgFilter.Click += ImgFilter_Click;
                // Because the method is async void, ApiCall handles its own errors and OnResume's
                // catch only covers the synchronous part.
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
                swipeRefreshLayoutInvoices.Refresh -= SwipeRefreshLayoutInvoices_Refresh;
                imgCloseSearch.Click -= ImgCloseSearch_Click;
                searchText.TextChanged -= SearchText_TextChanged;
                fabInvoices.Click -= FabInvoices_Click;
                imgFilter.Click -= ImgFilter_Click;
            }
            catch (Exception ex)
            {

                ex.LogException();
            }
        }

        #region Top menu

        #region Button click

        //Tap on Filter Icon
        void ImgFilter_Click(object sender, EventArgs e)
        {
            try
            {
                // Sends the current filters as JSON so the filter screen opens with them
                // preselected. Its answer comes back through OnActivityResult under
                // FilterViewCode.
                var intent = new Intent(this, typeof(ContactFilterActivity));
                intent.AddFlags(ActivityFlags.SingleTop);
                intent.PutExtra("IsInvoice", true);
                intent.PutExtra("InvoiceFilter", Newtonsoft.Json.JsonConvert.SerializeObject(_invoiceFilters));
                StartActivityForResult(intent, FilterViewCode);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        //On Back pressed
        public override void OnBackPressed()
        {
            try
            {
                // Leaving the screen is followed by the exit transition from Utils.ExitAnim.
                base.OnBackPressed();
                this.Finish();
                Utils.ExitAnim(this);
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
                    // The toolbar's home/up button takes the same path as the hardware back
                    // button.
                    case Android.Resource.Id.Home:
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
        #endregion

        #region Swipe refersh
        private async void SwipeRefreshLayoutInvoices_Refresh(object sender, EventArgs e)
        {
            try
            {
                if (!refreshInProgress)
                {
                    refreshInProgress = true;
                    swipeRefreshLayoutInvoices.Refreshing = true;
                    try
                    {
                        if (Utils.IsNetworkAvailable)
                        {
                            // While filters are active, the refresh re-runs the filtered fetch
                            // without the modal loader, because the swipe spinner already shows
                            // progress.
                            if (_invoiceFilters.Any())
                            {
                                await LoadFilterApi(false);
                            }
                            else
                            {
                                await LoadApi();
                            }
                        }
                        else
                        {
                            // When offline, the refresh just rebinds whatever the view model
                            // already holds.
                            BindData();
                        }


                        // The flag and the spinner are reset only after the awaited load finishes.
                        refreshInProgress = false;

                        if (null != swipeRefreshLayoutInvoices)
                        {
                            swipeRefreshLayoutInvoices.Refreshing = false;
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
        #endregion

        /// <summary>
        /// Picks the first load. Active filters take the filtered path and skip the cached branch.
        /// An empty view model shows the inline loader and waits for the fetch. Otherwise cached
        /// items are shown at once.
        /// </summary>
        private async Task ApiCall()
        {
            try
            {
                if (_invoiceFilters.Any())
                {
                    await LoadFilterApi();
                    return;
                }

                // A count of 0 means there is nothing to show yet, so the inline loader stays up
                // until LoadApi hides it.
                if (_invoicesViewModel.Items.Count == 0)
                {
                    lnrLoader.Visibility = ViewStates.Visible;
                    await LoadApi();
                }
                else
                {
                    BindData();
                    // Not awaited; LoadApi catches its own exceptions and rebinds when it
                    // completes.
                    LoadApi(); //we are not showing any loader when bining DB data, meaning API is not comming from top and started, so to sync latest data we need to call the API afterthat
                }
            }
            catch (Exception ex)
            {
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// ApiCall passes showLoader as true and the swipe refresh passes false. Either way,
        /// BindData then applies the search text on top of the filtered result.
        /// </summary>
        public async Task LoadFilterApi(bool showLoader = true)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    // When offline, the filtered fetch is skipped and the screen rebinds the items
                    // the view model already holds.
                    BindData();
                    return;
                }

                if (showLoader)
                {
                    LoadingIndicator.Instance.Show("Loading...");
                }

                // Sends the filters, the source flag and the contact id to the view model; its
                // filtered result is what BindData reads next.
                await _invoicesViewModel.FilterAPIAsync(_invoiceFilters, IsFromActivity, _contactId);

                if (showLoader)
                {
                    LoadingIndicator.Instance.Dismiss();
                }

                BindData();
            }
            catch (Exception ex)
            {
                // Dismissed here whether or not showLoader was set, so a failed fetch never leaves
                // the modal loader open.
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }

        #region SearchBox

        void ImgCloseSearch_Click(object sender, EventArgs e)
        {
            try
            {
                // Works in two steps. A tap while text is present clears it, which fires
                // TextChanged and rebinds the full list. A tap on an empty box hides the keyboard
                // and the close icon.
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
        /// Runs on every text change and only re-filters data already in the view model; no network
        /// call is made. The FAB is hidden while searching.
        /// </summary>
        void SearchText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                fabInvoices.Visibility = ViewStates.Gone;
                imgCloseSearch.Visibility = ViewStates.Visible;
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        //Open add invoice view
        void FabInvoices_Click(object sender, EventArgs e)
        {
            try
            {
                // Passes the contact mode and id on to CreateInvoiceActivity.
                var intent = new Intent(this, typeof(CreateInvoiceActivity));
                intent.PutExtra("IsContact", IsContact);
                intent.PutExtra("ContactId", _contactId);
                StartActivity(intent);
                Utils.EnterAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #region Bind API

        private async Task LoadApi()
        {
            try
            {
                // When offline, the no-internet panel replaces the loader. No fetch happens until
                // a retry tap or a later load.
                if (!Utils.IsNetworkAvailable)
                {
                    lnrLoader.Visibility = ViewStates.Gone;
                    rltNoInternet.Visibility = ViewStates.Visible;
                    // Attached only on the first offline call. Each tap shows the progress bar for
                    // 2000 ms through a delayed post and calls LoadApi again without awaiting it.
                    // If the device is still offline, the panel simply stays.
                    if (retryClickHandler == null)
                        lnrTapToRetry.Click += retryClickHandler = (sender1, e1) =>
                    {
                        progress_bar.Visibility = ViewStates.Visible;
                        Action mAction = () =>
                        {
                            progress_bar.Visibility = ViewStates.Gone;
                        };
                        Handler mHandler = new Handler();
                        mHandler.PostDelayed(mAction, 2000);
                        LoadApi();
                    };
                    return;
                }

                rltNoInternet.Visibility = ViewStates.Gone;
                // The unfiltered fetch for the contact id (0 when there is none).
                await _invoicesViewModel.LoadAPIAsync(_contactId, IsFromActivity);
                lnrLoader.Visibility = ViewStates.Gone;

                // Binds only when no filters are active, since otherwise the filtered path owns
                // the list and this unfiltered result must not replace it.
                if (_invoiceFilters.Count == 0)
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
        /// Every path that shows data ends here.
        /// </summary>
        private void BindData()
        {
            try
            {
                // FilterData narrows the loaded items by the search box text into FilterItems,
                // which is the only list the adapter ever receives.
                _invoicesViewModel.FilterData(searchText.Text);
                if (_invoicesViewModel.FilterItems.Count > 0)
                {
                    lnrEmptyView.Visibility = ViewStates.Gone;

                    swipeRefreshLayoutInvoices.Visibility = ViewStates.Visible;
                    recyclerView.Visibility = ViewStates.Visible;

                    // The adapter is created on the first non-empty bind. Later binds hand it the
                    // new list through UpdateItem instead of resetting the RecyclerView.
                    if (null == invoicesAdapter)
                    {
                        invoicesAdapter = new InvoicesAdapter(this, _invoicesViewModel.FilterItems);
                        recyclerView.SetAdapter(invoicesAdapter);
                    }
                    else
                    {
                        invoicesAdapter.UpdateItem(_invoicesViewModel.FilterItems);
                    }
                }
                else
                {
                    // With no matching items, the empty view is shown and the loader is hidden.
                    // Because the swipe layout becomes Gone, pull-to-refresh is unavailable until
                    // a later bind finds items.
                    lnrEmptyView.Visibility = ViewStates.Visible;

                    lnrLoader.Visibility = ViewStates.Gone;

                    swipeRefreshLayoutInvoices.Visibility = ViewStates.Gone;
                    recyclerView.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);

                // Only an OK reply from the filter screen replaces the filters; a cancel keeps the
                // previous ones. The reload itself happens in the OnResume that follows.
                if (requestCode == FilterViewCode && resultCode == Result.Ok)
                {
                    // The reply carries the chosen filters as JSON under "InvoiceFilter", the same
                    // key the filter screen was started with.
                    _invoiceFilters = data.GetStringExtra("InvoiceFilter").Deserialize<List<InvoiceFilterType>>();
                    imgFilter.SetImageResource(_invoiceFilters.Count > 0 ? Resource.Drawable.ic_filter_action_done : Resource.Drawable.ic_filter_action_new);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
