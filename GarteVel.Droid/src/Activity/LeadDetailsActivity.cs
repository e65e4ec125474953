/*
 * Shows one CRM lead: its details, messages and schedules in a list, a follower badge, and a
 * bottom sheet of actions opened from a floating button. OnCreate wires the views and points a
 * LeadDetailViewModel at the lead id from the intent. OnResume attaches click handlers, which
 * OnPause removes again, and runs ApiCall. ApiCall shows cached data and refreshes it through
 * LoadLead and LoadApi when the network is up. Those loads copy the view model's item and lists
 * into this activity's fields before SetFollowerView and BindData render them. AddTag,
 * AddScheduleActivity, ConvertToOpportunity and FollowerLead are public entry points that each
 * close the bottom sheet, and nearly every method catches and logs its own exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using GarteVel.Droid.Adapter;
using GarteVel.Droid.Fragments.CRM;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.ViewModels;
using Newtonsoft.Json;
using GarteVel.LocalizeStrings;
using GarteVel.Droid.Helper;
using Android;
using GarteVel.Droid.Activity.CRM;

namespace GarteVel.Droid.Activity
{
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class LeadDetailsActivity : BaseActivity, View.IOnClickListener
    {
        private readonly string[] PermissionsStorage = { Manifest.Permission.Camera, Manifest.Permission.ReadExternalStorage, Manifest.Permission.WriteExternalStorage };

        /// <summary>
        /// Loader panel shown while LoadLead runs when cached lists are incomplete; hidden by
        /// LoadApi, by the offline early returns and by the catch blocks.
        /// </summary>
        LinearLayout lnrLoader;
        ImageView imgFollowProfile, imgPlus;
        RelativeLayout rltFollow;
        TextView txtFollowCount, txtWriteComment;
        RecyclerView recyclerViewLeadDetails, recyclerBottomSheet;
        /// <summary>
        /// Follower badge views: rltFollow stays hidden from OnCreate until SetFollowerView first
        /// runs after follower data is available.
        /// </summary>
        string _filename = string.Empty;

        const int RequestCameraId = 0;
        const int RequestGalleryId = 1;
        const int RequestAttachmentId = 2;
        /// <summary>
        /// Working copy of the lead passed to the adapter and used for ids in outgoing intents;
        /// reassigned from the view model after each load, and from the local store after a tag
        /// edit.
        /// </summary>
        private LeadModel objLeaddetail;

        /// <summary>
        /// These lists are replaced by reference from the view model after each load, so between
        /// loads they may point at the same instances the view model holds.
        /// </summary>
        List<LeadFollowerModel> _lstLeadFollower = new List<LeadFollowerModel>();
        List<LeadTagModel> _lstUpdatedTag = new List<LeadTagModel>();
        List<LeadMessageModel> _lstLeadMessage = new List<LeadMessageModel>();

        #region private variable

        private SwipeRefreshLayout swipeRefreshLayout;
        /// <summary>
        /// Guards SwipeRefreshLayout_Refresh so a second pull does not start another load while one
        /// is still awaited.
        /// </summary>
        private bool refreshInProgress;

        /// <summary>
        /// IsUserFollowing is set by SetBottomSheet and read by FollowerLead to choose between
        /// follow and unfollow; isSchedule comes from the intent on each resume and is handed to
        /// the adapter.
        /// </summary>
        bool IsUserFollowing = false, isSchedule = false, isFromAttachment = false;
        private bool isFromOpportunity = false;

        private LeadDetailsAdapter leadDetailsAdapter;

        /// <summary>
        /// Lead id read from the "LeadDetail" intent extra, 0 when absent; it sets the view model's
        /// RefId and is sent to the schedule screen.
        /// </summary>
        int LeadId;



        /// <summary>
        /// Shorthand for the view model's current lead, so reads always see the latest loaded value
        /// rather than the objLeaddetail copy.
        /// </summary>
        private LeadModel Item
        {
            get { return _leadDetailViewModel.Item; }
        }
        #endregion
        List<LeadScheduleModel> _lstleadSchedule;

        public LeadDetailViewModel _leadDetailViewModel;
        public FloatingActionButton fabLeadMore;
        Button ConvertToOpertunity;
        /// <summary>
        /// The bottom sheet is driven by sheetBehavior; overlayView is the dimming layer shown
        /// while it is expanded, and a tap on it closes the sheet.
        /// </summary>
        private BottomSheetBehavior sheetBehavior;
        private BottomSheetAdapter bottomSheetAdapter;
        View overlayView;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.LeadDetails);

                Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                TextView textViewTitle = FindViewById<TextView>(Resource.Id.textViewTitle);
                // The toolbar title comes from a string resource, not from the lead, so it stays
                // the same for every lead.
                SetUpActionBar(toolbar, textViewTitle, Resources.GetString(Resource.String.str_lead_message));
                textViewTitle.SetTypeface(FontFactory.GetRobotoBold(this), Android.Graphics.TypefaceStyle.Normal);

                RelativeLayout rltBarCode = FindViewById<RelativeLayout>(Resource.Id.rltBarCode);
                SetToolRelative(rltBarCode);

                ImageView imageViewBack = FindViewById<ImageView>(Resource.Id.imageViewBack);

                recyclerViewLeadDetails = FindViewById<RecyclerView>(Resource.Id.recyclerViewLeadDetails);


                swipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayout);
                swipeRefreshLayout.SetColorSchemeColors(Utils.colorSchemes);

                fabLeadMore = FindViewById<FloatingActionButton>(Resource.Id.fabLeadMore);
                fabLeadMore.BackgroundTintList = ColorStateList.ValueOf(Utils.TopNavBackgroundColor);
                fabLeadMore.SetRippleColor(ColorStateList.ValueOf(Utils.TopNavBackgroundColor));
                fabLeadMore.SetImageResource(Resource.Mipmap.plus_inactive);
                txtWriteComment = FindViewById<TextView>(Resource.Id.txtWriteComment);
                ConvertToOpertunity = FindViewById<Button>(Resource.Id.ConvertToOpertunity);


                #region Lead Follower


                imgPlus = FindViewById<ImageView>(Resource.Id.imgPlus);
                imgFollowProfile = FindViewById<ImageView>(Resource.Id.imgFollowProfile);
                txtFollowCount = FindViewById<TextView>(Resource.Id.txtFollowCount);
                rltFollow = FindViewById<RelativeLayout>(Resource.Id.rltFollow);
                lnrLoader = FindViewById<LinearLayout>(Resource.Id.lnrLoader);

                #endregion

                #region Loader
                ProgressBar progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
                // Tints the indeterminate spinner with the navigation bar colour, using Multiply
                // so the drawable's shape keeps its shading.
                progressBar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                #endregion



                rltFollow.Visibility = ViewStates.Gone;
                ConvertToOpertunity.Background = DrawableUtils.CustomDrawable(Utils.TopNavBackgroundColor, 5);
                ConvertToOpertunity.Text = GarteVel.LocalizeStrings.LocalizationResources.ConvertToOpportunity;
                ConvertToOpertunity.SetTypeface(FontFactory.GetRobotoBold(this), Android.Graphics.TypefaceStyle.Normal);
                ConvertToOpertunity.Visibility = ViewStates.Visible;
                txtWriteComment.SetTypeface(FontFactory.GetRobotoRegular(this), Android.Graphics.TypefaceStyle.Normal);

                recyclerViewLeadDetails.SetLayoutManager(new Android.Support.V7.Widget.LinearLayoutManager(this));
                // Installs a VM policy built with no detections enabled, replacing whatever VM
                // policy was active for the process.
                StrictMode.VmPolicy.Builder builder = new StrictMode.VmPolicy.Builder();
                StrictMode.SetVmPolicy(builder.Build());

                LeadId = Intent.GetIntExtra("LeadDetail", 0);
                isFromOpportunity = Intent.GetBooleanExtra("IsOpportunity", false);

                // The view model is bound to the lead before its Item, tags and lists are read, so
                // those reads refer to this lead; if Item is null here, Item.Tags throws and the
                // catch below skips the bottom sheet setup that follows.
                _leadDetailViewModel = new LeadDetailViewModel();
                _leadDetailViewModel.RefId = LeadId;

                objLeaddetail = _leadDetailViewModel.Item;
                _lstUpdatedTag = _leadDetailViewModel.Item.Tags;

                _lstLeadMessage = _leadDetailViewModel.LeadMessageItems;
                _lstLeadFollower = _leadDetailViewModel.LeadFollowerItems;
                _lstleadSchedule = _leadDetailViewModel.LeadScheduleItems;

                fabLeadMore.SetOnClickListener(this);


                #region Bottom Sheet

                overlayView = FindViewById<View>(Resource.Id.overlayView);
                LinearLayout layoutBottomSheet = FindViewById<LinearLayout>(Resource.Id.bottom_sheet);
                recyclerBottomSheet = FindViewById<RecyclerView>(Resource.Id.recyclerBottomSheet);
                recyclerBottomSheet.SetLayoutManager(new LinearLayoutManager(this));

                // The callback receives the floating button and overlay so sheet state changes
                // made by dragging can be reflected on them; peek height 0 makes the collapsed
                // sheet fully hidden.
                sheetBehavior = BottomSheetBehavior.From(layoutBottomSheet);
                sheetBehavior.SetBottomSheetCallback(new BottomSheetStateChange(this, fabLeadMore, overlayView));
                sheetBehavior.State = BottomSheetBehavior.StateCollapsed;
                sheetBehavior.PeekHeight = 0;
                #endregion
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
                // Read on every resume, so a new intent delivered to this activity can change
                // whether schedules are emphasised.
                isSchedule = Intent.GetBooleanExtra("isSchedule", false);
                // Handlers are attached here and detached in OnPause; keeping the two lists
                // matched prevents each resume from adding a duplicate subscription.
                swipeRefreshLayout.Refresh += SwipeRefreshLayout_Refresh;
                rltFollow.Click += RltFollow_Click;
                txtWriteComment.Click += TxtWriteComment_Click;
                overlayView.Click += OverlayView_Click;
                ConvertToOpertunity.Click += ConvertToOpertunity_Click;
                // Data loads on every resume, so returning from the message, schedule or
                // conversion screens shows fresh data.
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
                swipeRefreshLayout.Refresh -= SwipeRefreshLayout_Refresh;
                rltFollow.Click -= RltFollow_Click;
                txtWriteComment.Click -= TxtWriteComment_Click;
                overlayView.Click -= OverlayView_Click;
                ConvertToOpertunity.Click -= ConvertToOpertunity_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Closes the bottom sheet: swaps the button icon according to IsFabExpanded, collapses the
        /// sheet to its zero peek height and hides the overlay. Also called with null arguments by
        /// the public actions and by OnBackPressed.
        /// </summary>
        private void OverlayView_Click(object sender, EventArgs e)
        {
            try
            {
                if (IsFabExpanded)
                {
                    fabLeadMore.SetImageResource(Resource.Mipmap.plus_inactive);
                }
                else
                {
                    fabLeadMore.SetImageResource(Resource.Mipmap.close);
                }

                sheetBehavior.State = BottomSheetBehavior.StateCollapsed;
                overlayView.Visibility = ViewStates.Gone;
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
                // Back first closes an open bottom sheet; only a second press leaves the screen.
                if (IsFabExpanded)
                {
                    OverlayView_Click(null, null);
                }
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

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // The edit menu is inflated only for users with write permission on CRM leads, so
            // read-only users see no edit action.
            if (ModulePermission.CRMLead.CanWrite)
            {
                MenuInflater.Inflate(Resource.Menu.leadDetailmenu, menu);
                try
                {
                    // Enlarges the edit item's title by 10% with a span that covers the whole
                    // text, from index 0 to its length.
                    for (int i = 0; i < menu.Size(); i++)
                    {
                        IMenuItem item = menu.GetItem(i);

                        if (item.ItemId == Resource.Id.action_edit)
                        {
                            var menuText = new SpannableString(Resources.GetString(Resource.String.action_edit));
                            int menuTextLength = menuText.Length();
                            menuText.SetSpan(new RelativeSizeSpan(1.1f), 0, menuTextLength, SpanTypes.ExclusiveExclusive);
                            item.SetTitle(menuText);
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

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                switch (item.ItemId)
                {
                    #region customDesign

                    case Android.Resource.Id.Home:
                        OnBackPressed();
                        return true;


                    // Request code 1 marks the edit screen; OnActivityResult closes this screen
                    // when that edit returns OK.
                    case Resource.Id.action_edit:
                        Intent editIntent = new Intent(this, typeof(CreateLeadActivity));
                        editIntent.AddFlags(ActivityFlags.ClearTop);
                        editIntent.PutExtra("lead", objLeaddetail.Id);
                        StartActivityForResult(editIntent, 1);
                        Utils.EnterAnim(this);

                        return true;
                    default:
                        return base.OnOptionsItemSelected(item);
                        #endregion
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
                return base.OnOptionsItemSelected(item);
            }
        }





        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);

                // Request code 5 is the tag picker started by AddTag. Its JSON "tagList" replaces
                // the tags in place through Clear and AddRange, so any other holder of the same
                // list object, such as the loaded Item, sees the new tags too. The lead is re-read
                // from the local store by id before the adapter's tag row is redrawn.
                if (requestCode == 5 && resultCode == Result.Ok)
                {
                    List<LeadTagModel> _lstTags = data.GetStringExtra("tagList").Deserialize<List<LeadTagModel>>();
                    objLeaddetail = (from x in DataManager<LeadModel>.Instance.GetAll() where x.Id == objLeaddetail.Id select x).FirstOrDefault();
                    _lstUpdatedTag.Clear();
                    _lstUpdatedTag.AddRange(_lstTags);
                    leadDetailsAdapter.UpdateTagView(_lstUpdatedTag);
                }
                // After a successful edit the screen is left through OnBackPressed, which closes
                // the bottom sheet instead if it is open.
                if (requestCode == 1 && resultCode == Result.Ok)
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
        /// Pull-to-refresh: online it runs the full LoadLead, offline it only re-renders the cached
        /// lists with BindData. The flag and spinner are reset after either path completes.
        /// </summary>
        private async void SwipeRefreshLayout_Refresh(object sender, EventArgs e)
        {
            try
            {
                if (!refreshInProgress)
                {
                    refreshInProgress = true;
                    swipeRefreshLayout.Refreshing = true;

                    try
                    {
                        if (Utils.IsNetworkAvailable)
                        {
                            await LoadLead();
                        }
                        else
                            BindData();
                        refreshInProgress = false;
                        if (swipeRefreshLayout != null)
                            swipeRefreshLayout.Refreshing = false;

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
        /// Opens the message composer for this lead; the "DetailsModel" extra tells that screen it
        /// was started from lead details.
        /// </summary>
        private void TxtWriteComment_Click(object sender, EventArgs e)
        {
            try
            {
                Intent SendMessageIntent = new Intent(this, typeof(GarteVel.Droid.Activity.CRM.SendMessageActivity));
                SendMessageIntent.AddFlags(ActivityFlags.SingleTop);
                SendMessageIntent.PutExtra("LeadId", objLeaddetail.Id);
                SendMessageIntent.PutExtra("DetailsModel", "LeadDetails");
                StartActivity(SendMessageIntent);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }


        private void RltFollow_Click(object sender, EventArgs e)
        {
            try
            {
                // Any dialog already shown under the "dialog" tag is removed first, so at most one
                // follower dialog is shown at a time.
                Android.Support.V4.App.FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();
                var prev = SupportFragmentManager.FindFragmentByTag("dialog");
                if (prev != null)
                    transaction.Remove(prev);
                transaction.AddToBackStack(null);
                Bundle args = new Bundle();
                // Followers go to the dialog as JSON under "TaskFollower", with the lead id as
                // "TaskId"; when the dialog raises ReloadData, ReloadAPI reloads the lead so the
                // badge reflects its changes.
                args.PutString("TaskFollower", Newtonsoft.Json.JsonConvert.SerializeObject(_lstLeadFollower));
                args.PutInt("TaskId", objLeaddetail.Id);
                LeadFollowerDialogFragment myFragment = LeadFollowerDialogFragment.NewInstace(args);

                myFragment.Show(transaction, "dialog");
                myFragment.ReloadData += ReloadAPI;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void ConvertToOpertunity_Click(object sender, EventArgs e)
        {
            try
            {
                // Conversion needs a company (PartnerName) and a close date that is either unset
                // (DateTime.MinValue) or not yet past. Example: company set with a close date of
                // yesterday fails and shows the close-date alert; company empty with any close
                // date fails; company set with no close date passes.
                if (!string.IsNullOrEmpty(_leadDetailViewModel.Item.PartnerName) && (!(_leadDetailViewModel.Item.CloseDate < DateTime.Now) || _leadDetailViewModel.Item.CloseDate == DateTime.MinValue))
                {
                    Intent ConvertToLeadIntent = new Intent(this, typeof(ConvertToOpertunityActivity));
                    ConvertToLeadIntent.AddFlags(ActivityFlags.SingleTop);
                    ConvertToLeadIntent.PutExtra("LeadId", objLeaddetail.Id);
                    ConvertToLeadIntent.PutExtra("LeadDetailId", _leadDetailViewModel.Item.Id);
                    StartActivity(ConvertToLeadIntent);
                    Utils.EnterAnim(this);
                }
                else
                {
                    // The alert message is chosen in order: an unset close date means the company
                    // check failed, so ask for the company; a past date gets the close-date
                    // message; otherwise the company is the problem. A past date with no company
                    // thus reports the date first.
                    Utils.ShowAlert(this, string.Empty, LocalizationResources.Ok, string.Empty, OkClicked,
                                              _leadDetailViewModel.Item.CloseDate == DateTime.MinValue ?
                                              LocalizationResources.PleaseEditCompanyName :
                                                 _leadDetailViewModel.Item.CloseDate < DateTime.Now ?
                                                 LocalizationResources.ConvertToopportunitiesCloseDate :
                                                 LocalizationResources.PleaseEditCompanyName);
                }

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Alert callback; it does nothing, so dismissing the alert only closes it.
        /// </summary>
        private void OkClicked(bool okClick)
        {
            try
            {

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #region ApiCall

        /// <summary>
        /// GetItem fills Item from cached data; if nothing is cached, the lead is fetched first.
        /// When any of followers, schedules or messages is empty, the loader is shown and the full
        /// load is awaited. Otherwise cached data is rendered at once and LoadLead runs without
        /// being awaited, so the screen refreshes a second time when it finishes.
        /// </summary>
        async Task ApiCall()
        {
            try
            {
                _leadDetailViewModel.GetItem();
                // If the lead is still missing after this, for example offline, Item.Tags below
                // throws and the catch hides the loader.
                if (_leadDetailViewModel.Item == null)
                {
                    await LoadLead();
                }
                if (!isFromAttachment)
                {
                    {

                        _lstUpdatedTag = Item.Tags;
                        objLeaddetail = Item;
                        if (_leadDetailViewModel.LeadFollowerItems.Count == 0 || _leadDetailViewModel.LeadScheduleItems.Count == 0 || _leadDetailViewModel.LeadMessageItems.Count == 0)
                        {
                            lnrLoader.Visibility = ViewStates.Visible;
                            await LoadLead();
                        }
                        else
                        {
                            objLeaddetail = _leadDetailViewModel.Item;
                            _lstUpdatedTag = _leadDetailViewModel.Item.Tags;
                            _lstLeadMessage = _leadDetailViewModel.LeadMessageItems;
                            _lstLeadFollower = _leadDetailViewModel.LeadFollowerItems;
                            _lstleadSchedule = _leadDetailViewModel.LeadScheduleItems;
                            SetFollowerView();
                            BindData();
                            LoadLead();
                        }
                    }

                    // Activity types are awaited only when none are cached; otherwise the bottom
                    // sheet reloads them in the background.
                    if (_leadDetailViewModel.ActivityItems == null || _leadDetailViewModel.ActivityItems.Count == 0)
                    {
                        await LoadActvityType();
                    }
                    else
                    {
                        LoadActvityType();
                    }
                }


                // isFromAttachment is reset on every pass, so any skip of the reload above lasts
                // for a single resume.
                isFromAttachment = false;
            }
            catch (Exception ex)
            {
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// async void so it can subscribe to the follower dialog's ReloadData event; failures are
        /// logged here because nothing awaits it.
        /// </summary>
        async void ReloadAPI()
        {
            try
            {
                await LoadLead();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private async Task LoadActvityType()
        {
            try
            {
                // Finds the local record whose Model is "crm.lead" and passes its Id to load the
                // lead's activity types. If none matches, FirstOrDefault returns null, the Id
                // access throws, and the bottom sheet is not rebuilt.
                List<ResIdModel> LeadResIDS = DataManager<ResIdModel>.Instance.GetAll();

                await _leadDetailViewModel.LoadActivityApiAsync(LeadResIDS.FirstOrDefault(x => x.Model.Equals("crm.lead")).Id);

                SetBottomSheet();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void SetBottomSheet()
        {
            try
            {
                // IsUserFollowing is recomputed from the followers, also when the list is empty.
                IsUserFollowing = _leadDetailViewModel.LeadFollowerItems.FindIndex(x => x.UserId == Settings.User.PartnerId) > -1;

                List<BottomSheet> lst = new List<BottomSheet>();

                foreach (var activity in _leadDetailViewModel.ActivityItems)
                {
                    int Actid = 0;
                    int Image = 0;
                    string ActName = activity.Name.Replace(" ", "").Replace("-", "");
                    Color NameColor = new Color();

                    if (ActName.Contains("Task", StringComparison.OrdinalIgnoreCase))
                    {
                        Actid = (int)ActivityTypeId.Task;
                        Image = (int)ActivityIcon.Task;
                        NameColor = new Color(ContextCompat.GetColor(this, Resource.Color.PendingDark));
                    }

                    else if (ActName.EqualsIgnoreCase(ActivtyType.Call.ToString()))
                    {
                        Actid = (int)ActivityTypeId.Call;
                        Image = (int)ActivityIcon.Call;
                        NameColor = new Color(ContextCompat.GetColor(this, Resource.Color.InvoicedDark));
                    }

                    else if (ActName.Contains(ActivtyType.Email.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        Actid = (int)ActivityTypeId.Email;
                        Image = (int)ActivityIcon.Email;
                        NameColor = new Color(ContextCompat.GetColor(this, Resource.Color.NewDark));
                    }

                    else if (ActName.Contains("Lunch", StringComparison.OrdinalIgnoreCase))
                    {
                        Actid = (int)ActivityTypeId.Lunch;
                        Image = (int)ActivityIcon.Lunch;
                        NameColor = new Color(ContextCompat.GetColor(this, Resource.Color.PendingDark));
                    }
                    else if (ActName.Contains(ActivtyType.Meeting.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        Actid = (int)ActivityTypeId.Meeting;
                        Image = (int)ActivityIcon.Meeting;
                        NameColor = new Color(ContextCompat.GetColor(this, Resource.Color.ToInvoiceDark));
                    }
                    else if (ActName.Contains(ActivtyType.Todo.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        Actid = (int)ActivityTypeId.ToDo;
                        Image = (int)ActivityIcon.ToDo;
                        NameColor = new Color(ContextCompat.GetColor(this, Resource.Color.BlueDark));
                    }
                    else if (ActName.Contains("UploadDocument", StringComparison.OrdinalIgnoreCase))
                    {
                        Actid = (int)ActivityTypeId.UploadDocument;
                        Image = (int)ActivityIcon.DownloadDocument;
                        NameColor = new Color(ContextCompat.GetColor(this, Resource.Color.ShippingDark));
                    }

                    // The reminder text uses the original activity name with its spaces and
                    // hyphens, not the stripped one.
                    string d = string.Format(LocalizationResources.AddReminder, activity.Name);

                    lst.Add(new BottomSheet
                    {
                        Id = Actid,
                        ActivityId = activity.Id,
                        Name = activity.Name,
                        Image = Image,
                        NameColor = NameColor,
                        Description = d
                    });
                }
                // The adapter is created once and later refreshed with UpdateItem, so repeated
                // calls from FollowerLead and LoadActvityType reuse it.
                if (bottomSheetAdapter == null)
                {
                    bottomSheetAdapter = new BottomSheetAdapter(this, lst);
                    recyclerBottomSheet.SetAdapter(bottomSheetAdapter);
                }
                else
                {
                    bottomSheetAdapter.UpdateItem(lst);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens the tag picker with the lead and its current tags as JSON; request code 5 routes
        /// the chosen tags back through OnActivityResult.
        /// </summary>
        public void AddTag()
        {
            try
            {
                Intent inviteCollIntent = new Intent(this, typeof(LeadTagListActivity));
                inviteCollIntent.AddFlags(ActivityFlags.ClearTop);
                inviteCollIntent.PutExtra("isDetail", true);
                inviteCollIntent.PutExtra("TaskModelObject", Newtonsoft.Json.JsonConvert.SerializeObject(objLeaddetail));
                inviteCollIntent.PutExtra("selectedTags", Newtonsoft.Json.JsonConvert.SerializeObject(_lstUpdatedTag));
                StartActivityForResult(inviteCollIntent, 5);
                Utils.EnterBottomAnim(this);
                OverlayView_Click(null, null);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The selected bottom-sheet entry travels to the schedule screen as JSON together with the
        /// intent's LeadId.
        /// </summary>
        public void AddScheduleActivity(BottomSheet SelectedActivity)
        {
            try
            {
                Intent scheduleIntent = new Intent(this, typeof(ScheduleActivity));
                scheduleIntent.AddFlags(ActivityFlags.SingleTop);
                scheduleIntent.PutExtra("leadId", LeadId);
                scheduleIntent.PutExtra("IsLeadDetails", true);
                scheduleIntent.PutExtra("SelectedSchedule", Newtonsoft.Json.JsonConvert.SerializeObject(SelectedActivity));
                StartActivity(scheduleIntent);
                Utils.EnterAnim(this);
                OverlayView_Click(null, null);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Unlike ConvertToOpertunity_Click, this opens the conversion screen without the company
        /// and close-date checks and without the "LeadDetailId" extra.
        /// </summary>
        public void ConvertToOpportunity()
        {
            try
            {
                Intent ConvertToLeadIntent = new Intent(this, typeof(ConvertToOpertunityActivity));
                ConvertToLeadIntent.AddFlags(ActivityFlags.SingleTop);
                ConvertToLeadIntent.PutExtra("LeadId", objLeaddetail.Id);
                StartActivity(ConvertToLeadIntent);
                Utils.EnterAnim(this);
                OverlayView_Click(null, null);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Fetches the lead, then its messages, followers and schedules through LoadApi. Offline it
        /// only hides the loader and leaves every field untouched.
        /// </summary>
        public async Task LoadLead(bool showLoader = true)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    lnrLoader.Visibility = ViewStates.Gone;
                    return;
                }
                await _leadDetailViewModel.LoadLeadAsync();
                objLeaddetail = _leadDetailViewModel.Item;
                _lstUpdatedTag = _leadDetailViewModel.Item.Tags;
                await LoadApi();
            }
            catch (Exception ex)
            {
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// The three loads run one after another, not in parallel. The fields are refreshed only
        /// after all three succeed, so a failure in any of them leaves the previous data on screen
        /// and just hides the loader.
        /// </summary>
        private async Task LoadApi()
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    lnrLoader.Visibility = ViewStates.Gone;
                    return;
                }
                await _leadDetailViewModel.LoadMessageAsync();
                await _leadDetailViewModel.LoadFollowerAsync();
                await _leadDetailViewModel.LoadScheduleAsync();
                lnrLoader.Visibility = ViewStates.Gone;
                objLeaddetail = _leadDetailViewModel.Item;
                _lstUpdatedTag = _leadDetailViewModel.Item.Tags;
                _lstLeadMessage = _leadDetailViewModel.LeadMessageItems;
                _lstLeadFollower = _leadDetailViewModel.LeadFollowerItems;
                _lstleadSchedule = _leadDetailViewModel.LeadScheduleItems;
                SetFollowerView();
                BindData();
            }
            catch (Exception ex)
            {
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        private void SetFollowerView()
        {
            try
            {
                // The badge is made visible here, as the first follower data arrives.
                rltFollow.Visibility = ViewStates.Visible;
                // With no follower neither picture nor count is shown. Otherwise the first
                // follower's picture is shown, and the count shows how many others there are. For
                // example, 4 followers display "3", and the picture's right margin grows from 22dp
                // to 43dp to make room for the count.
                if (_lstLeadFollower.Count > 1)
                {
                    txtFollowCount.Visibility = ViewStates.Visible;
                    txtFollowCount.Text = (_lstLeadFollower.Count - 1).ToString();
                    imgPlus.Visibility = ViewStates.Visible;
                    imgFollowProfile.Visibility = ViewStates.Visible;
                    var layoutparam = (RelativeLayout.LayoutParams)imgFollowProfile.LayoutParameters;
                    layoutparam.RightMargin = Utils.DpToPixels(43);
                    imgFollowProfile.LayoutParameters = layoutparam;
                    Utils.SetRemoteImage(imgFollowProfile, _lstLeadFollower[0].ImageUrl, true, false, ContextCompat.GetDrawable(this, Resource.Mipmap.single_user), 0, 0, 3);

                }
                else if (_lstLeadFollower.Count == 0)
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
                    var layoutparam = (RelativeLayout.LayoutParams)imgFollowProfile.LayoutParameters;
                    layoutparam.RightMargin = Utils.DpToPixels(22);
                    imgFollowProfile.LayoutParameters = layoutparam;
                    Utils.SetRemoteImage(imgFollowProfile, _lstLeadFollower[0].ImageUrl, true, false, ContextCompat.GetDrawable(this, Resource.Mipmap.single_user), 0, 0, 3);
                }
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
                // The adapter is created or updated also when there is no message, so the lead
                // and its schedules show.
                if (leadDetailsAdapter == null)
                {
                    leadDetailsAdapter = new LeadDetailsAdapter(this, _lstLeadMessage, objLeaddetail, _lstleadSchedule, isSchedule);
                    recyclerViewLeadDetails.SetAdapter(leadDetailsAdapter);
                }
                else
                {
                    leadDetailsAdapter.UpdateItems(_lstLeadMessage, objLeaddetail, _lstleadSchedule, isSchedule);
                }
                // Removing before adding keeps MarkDone subscribed exactly once, however often
                // BindData runs on the same adapter.
                leadDetailsAdapter.MarkDoneLoad -= MarkDone;
                leadDetailsAdapter.MarkDoneLoad += MarkDone;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Raised by the adapter when an item is marked done; the reload runs without being
        /// awaited, and LoadLead logs its own errors.
        /// </summary>
        private void MarkDone()
        {
            try
            {
                objLeaddetail = _leadDetailViewModel.Item;
                LoadLead();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The sheet is closed before the network check, so the tap always dismisses it even when
        /// offline. Follow or unfollow is chosen from IsUserFollowing as last computed by
        /// SetBottomSheet. Only a true result refreshes the badge and the sheet, and that also
        /// recomputes IsUserFollowing so the next tap does the opposite.
        /// </summary>
        public async void FollowerLead()
        {
            try
            {
                OverlayView_Click(null, null);
                if (!Utils.IsNetworkAvailable)
                    return;

                if (IsUserFollowing)
                {
                    if (await _leadDetailViewModel.UnFollowLeadAsync(Settings.User.PartnerId))
                    {
                        _lstLeadFollower = _leadDetailViewModel.LeadFollowerItems;
                        SetFollowerView();
                        SetBottomSheet();
                    }
                }
                else
                {
                    if (await _leadDetailViewModel.FollowLeadAsync(Settings.User.PartnerId))
                    {
                        _lstLeadFollower = _leadDetailViewModel.LeadFollowerItems;
                        SetFollowerView();
                        SetBottomSheet();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion

        /// <summary>
        /// Floating button toggle: from collapsed it sets the close icon, expands the sheet and
        /// shows the overlay; from expanded it does the reverse, choosing each step from
        /// IsFabExpanded.
        /// </summary>
        public void OnClick(View v)
        {
            try
            {
                if (IsFabExpanded)
                {
                    fabLeadMore.SetImageResource(Resource.Mipmap.plus_inactive);
                }
                else
                {
                    fabLeadMore.SetImageResource(Resource.Mipmap.close);
                }
                sheetBehavior.State = IsFabExpanded ? BottomSheetBehavior.StateCollapsed : BottomSheetBehavior.StateExpanded;
                overlayView.Visibility = IsFabExpanded ? ViewStates.Gone : ViewStates.Visible;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }



    }
}
