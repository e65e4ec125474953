/*
 * Shows one quotation, or a sales order when the "IsSalesOrder" extra is set, as a refreshable
 * list of details, messages and schedules, with a followers badge and a bottom sheet of actions.
 * OnCreate wires the views and creates a QuotationDetailViewModel keyed by the "QuotationId"
 * extra; OnResume attaches the event handlers that OnPause detaches, then starts ApiCall. Loading
 * runs through LoadQuotation, which fetches the quotation, and then LoadApi, which fetches
 * messages, followers and schedules and redraws through SetFollowerView, BindData and
 * SetBottomSheet. The view model holds the data: each load copies its Item and lists into the
 * activity's fields, which the adapters and action methods then read. Sheet actions either call
 * view-model APIs and rebuild the sheet, or start other activities whose results return through
 * OnActivityResult.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter;
using GarteVel.Droid.Adapter.CRM;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.ViewModels;
using Java.IO;
using Newtonsoft.Json;

namespace GarteVel.Droid.Activity.CRM
{
    /// <summary>
    /// Locked to portrait. The click listener interface serves only the floating action button,
    /// which is the one view given this activity through SetOnClickListener; OnClick toggles the
    /// action sheet.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class QuotationDetailsActivity : BaseActivity, View.IOnClickListener
    {
        /// <summary>
        /// Progress layout shown for a first load and hidden when LoadQuotation or LoadApi finish,
        /// fail or find no network.
        /// </summary>
        LinearLayout lnrLoader;
        ImageView imgFollowProfile, imgPlus;
        /// <summary>
        /// Followers badge, hidden in OnCreate and made visible by the first SetFollowerView call,
        /// so it appears only once follower data has been bound.
        /// </summary>
        RelativeLayout rltFollow;
        TextView txtFollowCount, txtWriteComment;
        RecyclerView recyclerViewLeadDetails, recyclerBottomSheet;
        SwipeRefreshLayout swipeRefreshQuotationDetails;
        /// <summary>
        /// Behaviour of the action sheet; with a PeekHeight of 0 the collapsed state leaves nothing
        /// of the sheet on screen.
        /// </summary>
        BottomSheetBehavior _bottomSheetBehavior;
        FloatingActionButton fabLeadMore;

        /// <summary>
        /// Dimming view shown while the action sheet is expanded; a tap on it collapses the sheet
        /// again.
        /// </summary>
        View overlayView;
        /// <summary>
        /// Guards SwipeRefreshQuotationDetails_Refresh so that a pull made while a refresh is still
        /// awaiting does nothing.
        /// </summary>
        bool refreshInProgress;
        /// <summary>
        /// Read from the "isSchedule" extra on each ApiCall and handed to the details adapter.
        /// </summary>
        bool isSchedule;
        /// <summary>
        /// Both storage permissions, requested together by PermissionDialog before printing on API
        /// 23 and later.
        /// </summary>
        private readonly string[] PermissionsStorage =
        {
            Android.Manifest.Permission.ReadExternalStorage,
            Android.Manifest.Permission.WriteExternalStorage
        };

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.activity_leads_details);

                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.general_toolbar);
                var txtToolbarTitle = FindViewById<TextView>(Resource.Id.general_toolbar_title);
                // The title is passed empty here and set a few lines below, once IsSalesOrder is
                // known.
                SetUpActionBar(toolbar, txtToolbarTitle, "");
                txtToolbarTitle.SetTypeface(FontFactory.GetRobotoBold(this), Android.Graphics.TypefaceStyle.Normal);
                IsSalesOrder = Intent.GetBooleanExtra("IsSalesOrder", false);
                txtToolbarTitle.Text = IsSalesOrder ? Resources.GetString(Resource.String.str_sales_order_details) : Resources.GetString(Resource.String.str_quotation_details);

                var PDetailsMain = FindViewById<RelativeLayout>(Resource.Id.PDetailsMain);
                SetToolRelative(PDetailsMain);
                var imgBack = FindViewById<ImageView>(Resource.Id.imgBack);

                recyclerViewLeadDetails = FindViewById<RecyclerView>(Resource.Id.recyclerViewLeadDetails);
                swipeRefreshQuotationDetails = FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshQuotationDetails);
                swipeRefreshQuotationDetails.SetColorSchemeColors(Utils.colorSchemes);
                LinearLayout lnrFabBottomSheet = FindViewById<LinearLayout>(Resource.Id.lnrFabBottomSheet);

                recyclerViewLeadDetails.SetLayoutManager(new LinearLayoutManager(this));

                txtWriteComment = FindViewById<TextView>(Resource.Id.txtWriteComment);
                // Invisible rather than Gone keeps the space of the comment entry in the layout
                // while hiding it.
                txtWriteComment.Visibility = ViewStates.Invisible;

                imgPlus = FindViewById<ImageView>(Resource.Id.imgPlus);
                imgFollowProfile = FindViewById<ImageView>(Resource.Id.imgFollowProfile);
                txtFollowCount = FindViewById<TextView>(Resource.Id.txtFollowCount);
                RelativeLayout _rltLoader = FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                rltFollow = FindViewById<RelativeLayout>(Resource.Id.rltFollow);
                lnrLoader = FindViewById<LinearLayout>(Resource.Id.lnrLoader);
                // The loader, the followers badge and the FAB area start hidden; lnrLoader and
                // rltFollow are shown later by ApiCall and SetFollowerView.
                _rltLoader.Visibility = ViewStates.Gone;
                rltFollow.Visibility = ViewStates.Gone;
                lnrFabBottomSheet.Visibility = ViewStates.Gone;

                var progressBar = FindViewById<ProgressBar>(Resource.Id.lnrProgress);
                progressBar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);

                fabLeadMore = FindViewById<FloatingActionButton>(Resource.Id.fabLeadMore);
                fabLeadMore.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(Utils.TopNavBackgroundColor);
                fabLeadMore.SetRippleColor(Android.Content.Res.ColorStateList.ValueOf(Utils.TopNavBackgroundColor));
                fabLeadMore.SetOnClickListener(this);
                // The layout params are read, changed and assigned back so the view applies the 10
                // dp bottom margin; the cast requires the FAB's parent to be a CoordinatorLayout.
                var layoutParams = (CoordinatorLayout.LayoutParams)fabLeadMore.LayoutParameters;
                layoutParams.BottomMargin = Utils.DpToPixels(10);
                fabLeadMore.LayoutParameters = layoutParams;
                overlayView = FindViewById<View>(Resource.Id.overlayView);

                LinearLayout bottomSheet = FindViewById<LinearLayout>(Resource.Id.design_bottom_sheet);
                recyclerBottomSheet = FindViewById<RecyclerView>(Resource.Id.recyclerBottomSheet);
                recyclerBottomSheet.SetLayoutManager(new LinearLayoutManager(this));
                // The state callback is given this activity, the FAB and the overlay view.
                _bottomSheetBehavior = BottomSheetBehavior.From(bottomSheet);
                _bottomSheetBehavior.SetBottomSheetCallback(new BottomSheetStateChange(this, fabLeadMore, overlayView));
                // Collapsed with a peek height of 0, the sheet starts fully off screen until
                // OnClick expands it.
                _bottomSheetBehavior.State = BottomSheetBehavior.StateCollapsed;
                _bottomSheetBehavior.PeekHeight = 0;

                // The view model is created once per activity instance; its RefId comes from the
                // "QuotationId" extra, which falls back to 0 when absent. The same id is kept in
                // _quotationid for OpenCreateInvoice.
                _quotationViewModel = new QuotationDetailViewModel();
                _quotationid = Intent.GetIntExtra("QuotationId", 0);
                _quotationViewModel.RefId = _quotationid;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Handlers are attached here and removed in OnPause, so each subscription exists only
        /// while the screen is in front. Without the removals, every resume would add another copy
        /// and a single tap or pull would run its handler several times. As an async void method,
        /// exceptions from ApiCall must be caught here.
        /// </summary>
        protected override async void OnResume()
        {
            try
            {
                base.OnResume();
                swipeRefreshQuotationDetails.Refresh += SwipeRefreshQuotationDetails_Refresh;
                rltFollow.Click += RltFollow_Click;
                txtWriteComment.Click += TxtWriteComment_Click;
                overlayView.Click += OverlayView_Click;
                // The data is reloaded on every resume, which picks up changes made in the edit,
                // message, schedule and invoice screens that start from here, unless this screen
                // is closing.
                if (!IsFinishing)
                    await ApiCall();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Detaching here stops taps on the badge, the comment box and the overlay from running
        /// while another screen started from here is in front.
        /// </summary>
        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                swipeRefreshQuotationDetails.Refresh -= SwipeRefreshQuotationDetails_Refresh;
                rltFollow.Click -= RltFollow_Click;
                txtWriteComment.Click -= TxtWriteComment_Click;
                overlayView.Click -= OverlayView_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Collapses the action sheet and hides the dimming view. OnBackPressed and every sheet
        /// action also call it with null arguments, so it must not read sender or e.
        /// </summary>
        void OverlayView_Click(object sender, EventArgs e)
        {
            try
            {
                _bottomSheetBehavior.State = BottomSheetBehavior.StateCollapsed;
                overlayView.Visibility = ViewStates.Gone;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The edit request and PermissionDialog's storage request both use code 1
        /// (RequestGalleryId and REQUEST_STORAGE), so this branch receives the storage result. Only
        /// grantResults[0], the read permission listed first in PermissionsStorage, is tested.
        /// Android delivers empty arrays for a cancelled request; indexing one throws
        /// IndexOutOfRangeException, which the catch logs.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            try
            {
                if (requestCode == RequestGalleryId)
                {
                    if (grantResults[0] == Permission.Granted)
                    {
                        PrintQuotation();
                    }
                    else
                    {
                        Utils.ToastMessage(this, Resources.GetString(Resource.String.alert_print_permission_denied));
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens the message composer for this record, passing its id, the "QuotationDetails"
        /// marker and the whole model as JSON. SingleTop reuses the composer if it is already at
        /// the top of the task instead of starting a second copy.
        /// </summary>
        void TxtWriteComment_Click(object sender, EventArgs e)
        {
            try
            {
                var intent = new Intent(this, typeof(SendMessageActivity));
                intent.AddFlags(ActivityFlags.SingleTop);
                intent.PutExtra("LeadId", _objQuotationdetails.Id);
                intent.PutExtra("DetailsModel", "QuotationDetails");
                intent.PutExtra("ObjQuotation", JsonConvert.SerializeObject(_objQuotationdetails));
                StartActivity(intent);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Shows the followers dialog under the tag "dialog", removing an earlier one first so only
        /// one is attached. The transaction goes on the back stack so Back dismisses the dialog.
        /// The follower list is passed as JSON, and the dialog's ReloadData event runs ReloadAPI.
        /// </summary>
        void RltFollow_Click(object sender, EventArgs e)
        {
            try
            {
                var transaction = SupportFragmentManager.BeginTransaction();
                var prev = SupportFragmentManager.FindFragmentByTag("dialog");
                if (prev != null)
                {
                    transaction.Remove(prev);
                }
                transaction.AddToBackStack(null);
                var bundle = new Bundle();
                bundle.PutString("QuotationFollower", JsonConvert.SerializeObject(_lstQuotationFollower));
                bundle.PutInt("QuotationId", _objQuotationdetails.Id);
                var quotationFollowerDialogFragment = Fragments.CRM.QuotationFollowerDialogFragment.NewInstace(bundle);
                quotationFollowerDialogFragment.Show(transaction, "dialog");
                quotationFollowerDialogFragment.ReloadData += ReloadAPI;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }



        /// <summary>
        /// Chooses between a full first load and a cached-then-fresh display. The loader appears
        /// only when the view model has no Item, or when its message or follower list exists but is
        /// empty; ?.Count == 0 is false for a null list, so a null list does not take this branch.
        /// Otherwise the cached data is drawn at once and LoadQuotation then replaces it.
        /// </summary>
        async System.Threading.Tasks.Task ApiCall()
        {
            try
            {
                // Re-read on each call from the "isSchedule" extra of the starting intent.
                isSchedule = Intent.GetBooleanExtra("isSchedule", false);
                if (_quotationViewModel.Item == null || _quotationViewModel.QuotationMessageItems?.Count == 0 || _quotationViewModel.quotationFollowerItems?.Count == 0)
                {
                    lnrLoader.Visibility = ViewStates.Visible;
                    await LoadQuotation(true);
                }
                else
                {
                    // The fields are set before SetFollowerView, BindData and SetBottomSheet run,
                    // because each of those reads them. This is the same order LoadApi uses.
                    _objQuotationdetails = _quotationViewModel.Item;
                    _lstUpdatedTag = _quotationViewModel.Item.Tags;
                    _lstQuotationMessage = _quotationViewModel.QuotationMessageItems;
                    _lstQuotationFollower = _quotationViewModel.quotationFollowerItems;
                    _lstQuotationSchedule = _quotationViewModel.QuotationScheduleItems;
                    SetFollowerView();
                    BindData();
                    SetBottomSheet();
                    await LoadQuotation(true);
                }
            }
            catch (Exception ex)
            {
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// Runs when the followers dialog raises ReloadData. The badge is redrawn at once from the
        /// view model's current lists. LoadQuotation is started without await, so this method
        /// returns before the reload finishes, and LoadApi redraws the badge, list and sheet when
        /// fresh data arrives.
        /// </summary>
        void ReloadAPI()
        {
            try
            {
                _quotationViewModel.GetFollowers();
                _objQuotationdetails = _quotationViewModel.Item;
                _lstUpdatedTag = _quotationViewModel.Item.Tags;
                _lstQuotationMessage = _quotationViewModel.QuotationMessageItems;
                _lstQuotationFollower = _quotationViewModel.quotationFollowerItems;
                _lstQuotationSchedule = _quotationViewModel.QuotationScheduleItems;
                SetFollowerView();
                LoadQuotation();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// With network a full LoadQuotation runs; without it the badge and list are redrawn from
        /// the fields already held. The flag is set before the spinner starts and cleared after
        /// that step, so pulls made during the await are ignored.
        /// </summary>
        async void SwipeRefreshQuotationDetails_Refresh(object sender, EventArgs e)
        {
            try
            {
                if (!refreshInProgress)
                {
                    refreshInProgress = true;
                    swipeRefreshQuotationDetails.Refreshing = true;
                    try
                    {
                        if (Utils.IsNetworkAvailable)
                            await LoadQuotation(true);
                        else
                        {
                            SetFollowerView();
                            BindData();
                        }

                        refreshInProgress = false;
                        if (swipeRefreshQuotationDetails != null)
                            swipeRefreshQuotationDetails.Refreshing = false;
                    }
                    catch (Exception ex)
                    {
                        ex.LogException();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The menu is inflated only for users with write permission on quotations; otherwise no
        /// edit item exists. The edit title gets a RelativeSizeSpan of 1.1 across its full length,
        /// drawing it 10% larger than normal.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            if (ModulePermission.CRMQuotation.CanWrite)
            {
                MenuInflater.Inflate(Resource.Menu.menu_editlead, menu);
                try
                {
                    for (int i = 0; i < menu.Size(); i++)
                    {
                        IMenuItem item = menu.GetItem(i);
                        if (item.ItemId == Resource.Id.menu_edit)
                        {
                            var titleColorSpan = new SpannableString(Resources.GetString(Resource.String.action_edit));
                            int titleLength = titleColorSpan.Length();
                            titleColorSpan.SetSpan(new RelativeSizeSpan(1.1f), 0, titleLength, SpanTypes.ExclusiveExclusive);
                            item.SetTitle(titleColorSpan);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }
            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// While IsFabExpanded is true, Back only collapses the sheet. Otherwise the base call and
        /// Finish close the screen and ExitAnim plays the exit transition.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                if (IsFabExpanded)
                    OverlayView_Click(null, null);
                else
                {
                    base.OnBackPressed();
                    Finish();
                    Utils.ExitAnim(this);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Home, the action-bar up arrow, behaves like Back. Edit opens CreateQuotationActivity for
        /// a result with code RequestGalleryId, and OnActivityResult closes this screen when that
        /// returns Ok. ClearTop closes activities above an existing CreateQuotationActivity in the
        /// task instead of stacking a new one.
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

                    case Resource.Id.menu_edit:
                        var intent = new Intent(this, typeof(CreateQuotationActivity));
                        intent.AddFlags(ActivityFlags.ClearTop);
                        intent.PutExtra("QuotationId", _objQuotationdetails.Id);
                        // Item, the view model's current model, is sent as JSON alongside the id.
                        intent.PutExtra("Quotation", JsonConvert.SerializeObject(Item));
                        intent.PutExtra("IsEditQuotation", true);
                        intent.PutExtra("IsSalesOrder", IsSalesOrder);
                        StartActivityForResult(intent, RequestGalleryId);
                        Utils.EnterAnim(this);

                        return true;

                    default:
                        return base.OnOptionsItemSelected(item);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            // Reached only when the switch above threw and the exception was logged.
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Fetches the quotation through LoadApiAsync, then the related lists through LoadApi.
        /// Without network it only hides the loader and leaves the current view as it is.
        /// </summary>
        public async System.Threading.Tasks.Task LoadQuotation(bool showLoader = true)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    lnrLoader.Visibility = ViewStates.Gone;
                    return;
                }
                await _quotationViewModel.LoadApiAsync();
                _objQuotationdetails = _quotationViewModel.Item;
                // _lstUpdatedTag now refers to the model's own Tags list, so the in-place edits in
                // OnActivityResult change the model too.
                _lstUpdatedTag = _objQuotationdetails.Tags;
                await LoadApi();
            }

            catch (Exception ex)
            {
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// Loads messages, followers and schedules one after another, awaiting each before starting
        /// the next. It then copies them into the fields and redraws the badge, the list and the
        /// action sheet. If the network has gone, it redraws from the current fields instead. A
        /// failure hides the loader and is logged, leaving the previous view in place.
        /// </summary>
        async System.Threading.Tasks.Task LoadApi()
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    lnrLoader.Visibility = ViewStates.Gone;
                    SetFollowerView();
                    BindData();
                    return;
                }

                await _quotationViewModel.LoadMessageAsync();
                await _quotationViewModel.LoadFollowerAsync();
                await _quotationViewModel.LoadScheduleAsync();
                lnrLoader.Visibility = ViewStates.Gone;

                _lstUpdatedTag = _objQuotationdetails.Tags;
                _lstQuotationMessage = _quotationViewModel.QuotationMessageItems;
                _lstQuotationFollower = _quotationViewModel.quotationFollowerItems;
                _lstQuotationSchedule = _quotationViewModel.QuotationScheduleItems;

                SetFollowerView();
                BindData();
                SetBottomSheet();
            }
            catch (Exception ex)
            {
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// Creates the details adapter on the first call and attaches it to the list; later calls
        /// push new data into that same adapter through UpdateItem. A null quotation leaves the
        /// screen through OnBackPressed.
        /// </summary>
        void BindData()
        {
            try
            {
                if (_objQuotationdetails != null)
                {
                    if (_quotationDetailsAdapter == null)
                    {
                        _quotationDetailsAdapter = new QuotationDetailsAdapter(this, _objQuotationdetails, _lstQuotationMessage, _lstQuotationSchedule, isSchedule);
                        recyclerViewLeadDetails.SetAdapter(_quotationDetailsAdapter);
                    }
                    else
                        _quotationDetailsAdapter.UpdateItem(_objQuotationdetails, _lstQuotationMessage, _lstQuotationSchedule, isSchedule);

                    // BindData runs on every load, so a plain += would add one more MarkDone
                    // subscription each time. Removing first keeps exactly one.
                    _quotationDetailsAdapter.MarkDoneLoad -= MarkDone;
                    _quotationDetailsAdapter.MarkDoneLoad += MarkDone;
                }
                else
                {
                    OnBackPressed();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Rebuilds the action list from scratch on each call, in this order: add tag, print,
        /// confirm sale, create invoice, cancel, set to quotation, schedule. Each entry carries a
        /// fixed Id and is included only when the user's module permission allows it. The five
        /// middle entries also need their view-model flag, so calling this after a load or action
        /// shows only the actions that now apply. For example, with quotation write access but no
        /// tag write access, and only ShowPrint true, the sheet holds print and schedule.
        /// </summary>
        private void SetBottomSheet()
        {
            try
            {
                var lstbalanceSheet = new List<BottomSheet>();
                var tag = new BottomSheet
                {
                    Id = 25,
                    Name = LocalizationResources.AddTag,
                    NameColor = new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(this, Resource.Color.blue_textcolor)),
                    Description = LocalizationResources.AddTagDescription,
                    Image = Resource.Drawable.ic_tag
                };
                if (ModulePermission.CRMLeadTag.CanWrite)
                    lstbalanceSheet.Add(tag);

                var printQuotationItem = new BottomSheet
                {
                    Id = 22,
                    Name = Resources.GetString(Resource.String.action_print_quotation),
                    NameColor = new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(this, Resource.Color.purple_textcolor)),
                    Description = LocalizationResources.PrintDescription,
                    Image = Resource.Drawable.ic_print_quotation,
                };

                if (ModulePermission.CRMQuotation.CanWrite && _quotationViewModel.ShowPrint)
                    lstbalanceSheet.Add(printQuotationItem);

                var ConfirmSaleitem = new BottomSheet
                {
                    Id = 21,
                    Name = Resources.GetString(Resource.String.action_confirm_sale_order),
                    NameColor = new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(this, Resource.Color.green_textcolor)),
                    Description = LocalizationResources.confirmsaledescription,
                    Image = Resource.Drawable.ic_confirm_sale,
                };
                if (ModulePermission.CRMQuotation.CanWrite && _quotationViewModel.ShowConfirmSale)
                    lstbalanceSheet.Add(ConfirmSaleitem);

                var CreateInvoiceitem = new BottomSheet
                {
                    Id = 42,
                    Name = Resources.GetString(Resource.String.action_create_invoice),
                    NameColor = new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(this, Resource.Color.green_textcolor)),
                    Description = LocalizationResources.CreateInvoice,
                    Image = Resource.Drawable.ic_create_invoice,
                };
                if (ModulePermission.CRMQuotation.CanWrite && _quotationViewModel.CreateInvoice)
                    lstbalanceSheet.Add(CreateInvoiceitem);

                var Cancelitem = new BottomSheet
                {
                    Id = 23,
                    Name = Resources.GetString(Resource.String.action_cancel),
                    NameColor = new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(this, Resource.Color.red_textcolor)),
                    Description = LocalizationResources.cancelorder,
                    Image = Resource.Drawable.ic_cancel_quotation,
                };
                if (ModulePermission.CRMQuotation.CanWrite && _quotationViewModel.ShowCancel)
                    lstbalanceSheet.Add(Cancelitem);

                var SetToQuotationitem = new BottomSheet
                {
                    Id = 24,
                    Name = Resources.GetString(Resource.String.action_set_to_quotation),
                    NameColor = new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(this, Resource.Color.progress_textcolor)),
                    Description = LocalizationResources.cancelorder,
                    Image = Resource.Drawable.ic_set_to_quotation,
                };
                if (ModulePermission.CRMQuotation.CanWrite && _quotationViewModel.ShowSetToQuotation)
                    lstbalanceSheet.Add(SetToQuotationitem);

                var ScheduleActivity = new BottomSheet
                {
                    Id = 26,
                    Name = Resources.GetString(Resource.String.textShedule),
                    NameColor = new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(this, Resource.Color.material_deep_teal_500)),
                    Description = LocalizationResources.scheduleActivitydescription,
                    Image = Resource.Drawable.scheduleActivity,
                };
                if (ModulePermission.CRMQuotation.CanWrite)
                    lstbalanceSheet.Add(ScheduleActivity);

                // The adapter is created once; later calls swap its items through UpdateItem, so
                // the RecyclerView keeps the same adapter.
                if (_bottomSheetAdapter == null)
                {
                    _bottomSheetAdapter = new BottomSheetAdapter(this, lstbalanceSheet);
                    recyclerBottomSheet.SetAdapter(_bottomSheetAdapter);
                }
                else
                {
                    _bottomSheetAdapter.UpdateItem(lstbalanceSheet);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens the tag picker for a result with tagListCode (5), passing the model and the
        /// selected tags as JSON; OnActivityResult applies the list it returns. The sheet is
        /// collapsed after the picker starts.
        /// </summary>
        public void AddTag()
        {
            try
            {
                var intent = new Intent(this, typeof(LeadTagListActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("isDetail", true);
                intent.PutExtra("isQuotation", true);
                intent.PutExtra("QuotationModelObject", JsonConvert.SerializeObject(_quotationViewModel.Item));
                intent.PutExtra("selectedTags", JsonConvert.SerializeObject(_lstUpdatedTag));
                StartActivityForResult(intent, tagListCode);
                Utils.EnterBottomAnim(this);
                OverlayView_Click(null, null);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Runtime permissions exist from API 23, so older devices print at once and newer ones go
        /// through PermissionDialog first. The sheet is collapsed before either path.
        /// </summary>
        public void PrintQuotationDetails()
        {
            try
            {
                OverlayView_Click(null, null);
                if ((int)Build.VERSION.SdkInt < 23)
                    PrintQuotation();
                else
                    PermissionDialog();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Handler for the details adapter's MarkDoneLoad event. It takes the view model's current
        /// Item and, when the network is available, reloads the quotation and all its lists.
        /// </summary>
        async void MarkDone()
        {
            try
            {
                _objQuotationdetails = _quotationViewModel.Item;
                if (!Utils.IsNetworkAvailable)
                    return;
                await LoadQuotation(true);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Starts the schedule screen for this record, passing its id under "leadId" with
        /// IsQuotation set, then collapses the sheet.
        /// </summary>
        public void ScheduleActivity()
        {
            try
            {
                var intent = new Intent(this, typeof(ScheduleActivity));
                intent.AddFlags(ActivityFlags.SingleTop);
                intent.PutExtra("leadId", _objQuotationdetails.Id);
                intent.PutExtra("IsQuotation", true);
                StartActivity(intent);
                Utils.EnterAnim(this);
                OverlayView_Click(null, null);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// With no follower neither the image nor the count is shown. The count shown excludes the
        /// first follower, whose image is used. For example, 3 followers show the image of [0] and
        /// the number "2".
        /// </summary>
        private void SetFollowerView()
        {
            try
            {
                // The badge is shown on every call, including when there are no followers, where
                // only the plus icon remains.
                rltFollow.Visibility = ViewStates.Visible;
                if (_lstQuotationFollower.Count > 1)
                {
                    txtFollowCount.Visibility = ViewStates.Visible;
                    txtFollowCount.Text = (_lstQuotationFollower.Count - 1).ToString();
                    imgPlus.Visibility = ViewStates.Visible;
                    imgFollowProfile.Visibility = ViewStates.Visible;
                    var layoutParams = (RelativeLayout.LayoutParams)imgFollowProfile.LayoutParameters;
                    // With a count to show, the profile image sits 43 dp from the right to leave
                    // room for the number; with a single follower it sits 22 dp from the right.
                    layoutParams.RightMargin = Utils.DpToPixels(43);
                    imgFollowProfile.LayoutParameters = layoutParams;
                    // The first follower's picture is loaded, with ic_account_login as the
                    // drawable passed for use until or instead of it.
                    Utils.SetRemoteImage(imgFollowProfile, _lstQuotationFollower[0].ImageUrl, true, false, Android.Support.V4.Content.ContextCompat.GetDrawable(this, Resource.Drawable.ic_account_login));

                }
                else if (_lstQuotationFollower.Count == 0)
                {
                    txtFollowCount.Visibility = ViewStates.Gone;
                    imgFollowProfile.Visibility = ViewStates.Gone;
                    imgPlus.Visibility = ViewStates.Visible;
                }
                else
                {
                    txtFollowCount.Visibility = ViewStates.Gone;
                    imgPlus.Visibility = ViewStates.Visible;
                    imgFollowProfile.Visibility = ViewStates.Visible;
                    var layoutParams = (RelativeLayout.LayoutParams)imgFollowProfile.LayoutParameters;
                    layoutParams.RightMargin = Utils.DpToPixels(22);
                    imgFollowProfile.LayoutParameters = layoutParams;
                    Utils.SetRemoteImage(imgFollowProfile, _lstQuotationFollower[0].ImageUrl, true, false, Android.Support.V4.Content.ContextCompat.GetDrawable(this, Resource.Drawable.ic_account_login));
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Collapses the sheet, calls the cancel API when online, and rebuilds the sheet so the
        /// flags after the call decide which actions remain. Offline it returns right after
        /// collapsing, with nothing sent.
        /// </summary>
        public async void CancelApi()
        {
            try
            {
                OverlayView_Click(null, null);
                if (!Utils.IsNetworkAvailable)
                    return;
                await _quotationViewModel.CancelApi();
                SetBottomSheet();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Writes the PDF through the view model into GarteVel/PDFFolder under external storage.
        /// When that succeeds, it opens the file in a PDF viewer and posts a notification that
        /// opens it again.
        /// </summary>
        public async void PrintQuotation()
        {
            try
            {
                // Directory.CreateDirectory also creates the GarteVel parent, and does nothing
                // when the folder already exists.
                var path = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + "/GarteVel/";
                var path1 = System.IO.Path.Combine(path, "PDFFolder");

                System.IO.Directory.CreateDirectory((path1));
                // A "/" in the name would be read as a folder separator, so it becomes "_": a
                // record named "SO/12" is saved as "Quotation-SO_12.pdf".
                var file = System.IO.Path.Combine(path1, string.Format("Quotation-{0}.pdf", Item.Name.Replace("/", "_")));
                File FileNotifypath = new File(file);
                if (await _quotationViewModel.PrintQuotation(file))
                {
                    Intent target = new Intent();
                    target.SetAction(Intent.ActionView);
                    // Another app can only open the file through a content URI from FileProvider.
                    // The authority, the package name plus ".provider", must match the provider
                    // declared for the app, and GrantReadUriPermission lets the viewer read it.
                    Android.Net.Uri apkURI21 = Android.Support.V4.Content.FileProvider.GetUriForFile(this,
        this.ApplicationContext.PackageName + ".provider",
        FileNotifypath);
                    target.SetDataAndType(apkURI21, "application/pdf");
                    target.AddFlags(ActivityFlags.GrantReadUriPermission);
                    this.StartActivity(target);

                    // The notification reuses the same view intent, so tapping it opens the PDF
                    // again; its text shows the raw name, with any "/" kept.
                    var pendingIntent = PendingIntent.GetActivity(this, 0, target, 0);
                    Android.Support.V4.App.NotificationCompat.Builder builder = new Android.Support.V4.App.NotificationCompat.Builder(this, channelId);
                    var Notification_display = builder.SetContentTitle("Download completed")
                     .SetContentText(string.Format("Quotation-{0}.pdf", Item.Name))
                     .SetSmallIcon(Resource.Drawable.app_ic)
                     .SetContentIntent(pendingIntent).Build();
                    Notification_display.Flags |= NotificationFlags.AutoCancel;
                    NotificationManager notificationManager = (NotificationManager)this.GetSystemService(Context.NotificationService);

                    // Notification channels exist from API 26, and there the channel has to be
                    // registered before Notify for the notification to appear.
                    if ((int)Build.VERSION.SdkInt >= 26)
                    {

                        NotificationChannel channel = new NotificationChannel(channelId,
                        (channelName),
                        NotificationImportance.High);
                        channel.SetShowBadge(true);
                        notificationManager.CreateNotificationChannel(channel);
                    }
                    // The fixed id 1337 means a later print replaces the earlier notification
                    // instead of adding another one.
                    notificationManager.Notify(1337, Notification_display);
                }
                // The sheet is collapsed whether or not the PDF was produced.
                OverlayView_Click(null, null);
            }

            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Same flow as CancelApi, calling the set-to-quotation API instead; the rebuilt sheet
        /// reflects the flags after the call.
        /// </summary>
        public async void SetQuotation()
        {
            try
            {
                OverlayView_Click(null, null);
                if (!Utils.IsNetworkAvailable)
                    return;
                await _quotationViewModel.SetToQuotationApi();
                SetBottomSheet();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Same flow as CancelApi for confirming the sale. A confirmation toast appears only when
        /// the API returns true, and the sheet is rebuilt either way.
        /// </summary>
        public async void ConfirmSaleApi()
        {
            try
            {
                OverlayView_Click(null, null);
                if (!Utils.IsNetworkAvailable)
                    return;
                if (await _quotationViewModel.ConfirmSaleApi())
                    Toast.MakeText(this, Resources.GetString(Resource.String.str_sale_order_confirm), ToastLength.Short).Show();
                SetBottomSheet();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The invoice screen gets _quotationid from the starting intent, not the Id of the loaded
        /// model.
        /// </summary>
        public void OpenCreateInvoice()
        {
            try
            {
                OverlayView_Click(null, null);
                var intent = new Intent(this, typeof(CreateInvoiceFromQuotationActivity));
                intent.AddFlags(ActivityFlags.SingleTop);
                intent.PutExtra("QuotationId", _quotationid);
                StartActivity(intent);
                Utils.EnterAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Collapses the sheet and, when online, deletes through the view model. After a successful
        /// delete the screen closes through OnBackPressed, since nothing is left to show.
        /// </summary>
        async void DeleteQuotation()
        {
            try
            {
                OverlayView_Click(null, null);
                if (!Utils.IsNetworkAvailable)
                    return;

                if (await _quotationViewModel.DeleteQuotationAsync())
                {
                    OnBackPressed();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Handles two results. A tag list returned with Ok replaces the contents of _lstUpdatedTag
        /// in place and refreshes the tag view; after a load that list is the model's Tags list, so
        /// the model sees the change too. An Ok from the edit screen, code RequestGalleryId, closes
        /// this screen.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);
                if (requestCode == tagListCode && resultCode == Result.Ok)
                {
                    // The data intent is read only on Ok, where the picker returns the chosen tags
                    // as JSON under "tagList".
                    var ObjLeadsDetails = JsonExtension.Deserialize<List<LeadTagModel>>(data.GetStringExtra("tagList"));
                    _lstUpdatedTag.Clear();
                    _lstUpdatedTag.AddRange(ObjLeadsDetails);
                    _quotationDetailsAdapter.UpdateTagView(_lstUpdatedTag);
                }

                if (requestCode == RequestGalleryId && resultCode == Result.Ok)
                {
                    OnBackPressed();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Only the read permission is checked. When it is missing, both storage permissions are
        /// requested, and OnRequestPermissionsResult continues the print. REQUEST_STORAGE is 1, the
        /// same value as RequestGalleryId, which is the code that method tests.
        /// </summary>
        void PermissionDialog()
        {
            try
            {
                int REQUEST_STORAGE = 1;
                if (CheckSelfPermission(Android.Manifest.Permission.ReadExternalStorage) == Permission.Granted)
                {
                    PrintQuotation();
                }
                else
                {
                    RequestPermissions(PermissionsStorage, REQUEST_STORAGE);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Only the FAB uses this listener. It flips the sheet: when IsFabExpanded is true the
        /// sheet collapses and the overlay hides, otherwise the sheet expands and the overlay
        /// shows.
        /// </summary>
        public void OnClick(View v)
        {
            try
            {
                _bottomSheetBehavior.State = IsFabExpanded ? BottomSheetBehavior.StateCollapsed : BottomSheetBehavior.StateExpanded;
                overlayView.Visibility = IsFabExpanded ? ViewStates.Gone : ViewStates.Visible;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Id and visible name of the notification channel PrintQuotation registers on API 26 and
        /// later.
        /// </summary>
        private string channelId = "channel-01";
        private string channelName = "Channel Name";
        /// <summary>
        /// Tags currently selected; after a load it is the same list object as the model's Tags.
        /// </summary>
        private List<LeadTagModel> _lstUpdatedTag = new List<LeadTagModel>();
        /// <summary>
        /// Shortcut to the view model's current model, read by the edit item and by PrintQuotation
        /// for the file name.
        /// </summary>
        private QuotationModel Item { get { return _quotationViewModel.Item; } }
        /// <summary>
        /// Holds the quotation and its lists; the fields below take copies of its references on
        /// each load.
        /// </summary>
        public QuotationDetailViewModel _quotationViewModel;
        QuotationModel _objQuotationdetails;
        List<QuotationMessageModel> _lstQuotationMessage;
        List<QuotationFollowerModel> _lstQuotationFollower;
        List<LeadScheduleModel> _lstQuotationSchedule;
        QuotationDetailsAdapter _quotationDetailsAdapter;
        /// <summary>
        /// Request code for the edit screen. It equals the storage request code in
        /// PermissionDialog, so OnRequestPermissionsResult uses it to recognise that result.
        /// </summary>
        const int RequestGalleryId = 1;
        /// <summary>
        /// Request code for the tag picker, matched in OnActivityResult.
        /// </summary>
        const int tagListCode = 5;
        BottomSheetAdapter _bottomSheetAdapter;
        /// <summary>
        /// Id from the "QuotationId" extra, used for the view model's RefId and for the invoice
        /// screen.
        /// </summary>
        int _quotationid;
        /// <summary>
        /// Set from the "IsSalesOrder" extra; it chooses the toolbar title and is passed on to the
        /// edit screen.
        /// </summary>
        bool IsSalesOrder;
    }
}
