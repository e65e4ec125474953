/*
 * Shows one CRM opportunity with its pipeline stages, followers, messages and scheduled
 * activities, and offers actions on it through a bottom sheet opened by a floating button.
 * OnCreate wires the views and creates the view model from the "OpportunityDetail" intent extra;
 * every OnResume calls ApiCall, which either shows cached view-model data or loads the
 * opportunity, then messages, followers and schedules in sequence. After each load the view-model
 * lists are copied into fields, and SetFollowerView, BindData and SetBottomSheet redraw the screen
 * from those fields. The public action methods close the sheet first, then start another screen,
 * open a dialog or call the view model. Tag edits and edits return through OnActivityResult with
 * request codes 5 and 1.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.Content;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity;
using GarteVel.Droid.Adapter;
using GarteVel.Droid.Adapter.CRM;
using GarteVel.Droid.Fragments.CRM;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.ViewModels;
using Java.IO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace GarteVel.Droid.Activity.CRM
{
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class LeadsOpportunityDetailActivity : BaseActivity, View.IOnClickListener
    {
        #region View
        private LinearLayout lnrLoader;
        private ImageView imgFollowProfile;
        private ImageView imgPlus;
        private RelativeLayout rltFollow;
        private TextView txtFollowCount;
        private TextView txtWriteComment;
        private RecyclerView recyclerStage;
        private RecyclerView recyclerViewLeadDetails;
        private RecyclerView recyclerBottomSheet;
        private SwipeRefreshLayout swipeRefreshLeadOpportunityDetails;
        private readonly string[] PermissionsStorage =
        {
            Manifest.Permission.Camera, Manifest.Permission.ReadExternalStorage, Manifest.Permission.WriteExternalStorage
        };
        #endregion

        #region Declaration
        /// <summary>
        /// Created by the first BindData call and updated in place afterwards; it also raises
        /// MarkDoneLoad, which triggers a reload.
        /// </summary>
        private LeadsOpportunityDetailAdapter _leadsOpportunityDetailAdapter;
        private LeadsOpportunityStageAdapter _leadsOpportunityStageAdapter;
        /// <summary>
        /// Controls the action sheet; its state, together with overlayView, decides whether back or
        /// an overlay tap closes the sheet.
        /// </summary>
        private BottomSheetBehavior _bottomSheetBehavior;
        private FloatingActionButton fabLeadMore;
        private View overlayView;
        /// <summary>
        /// Tags shown in and sent to the tag picker. After a load this field holds the same list
        /// object as Item.Tags, so clearing and refilling it in OnActivityResult also changes the
        /// view model's tags.
        /// </summary>
        private List<LeadTagModel> _lstUpdatedTag = new List<LeadTagModel>();
        private const int RequestCameraId = 0;
        private const int RequestGalleryId = 1;
        private const int RequestAttachmentId = 2;
        #endregion

        #region Public Fields
        /// <summary>
        /// Opportunity id from the launching intent (0 if absent); it becomes the view model's
        /// RefId and the PipelineId of a new quotation.
        /// </summary>
        public int _leadId;
        /// <summary>
        /// Keeps a second pull-to-refresh from starting a reload while one is still running.
        /// </summary>
        private bool refreshInProgress = false;
        /// <summary>
        /// Recomputed by SetBottomSheet from the follower list; FollowerLead reads it to choose
        /// between follow and unfollow.
        /// </summary>
        private bool isUserFollowing;
        /// <summary>
        /// Taken from the "isSchedule" intent extra on each ApiCall and handed to the detail
        /// adapter.
        /// </summary>
        private bool isSchedule;
        /// <summary>
        /// When true, ApiCall skips its reload once and then resets the flag.
        /// </summary>
        private bool isFromAttachment;
        /// <summary>
        /// Working reference to the loaded opportunity; its Id and PartnerId are used when starting
        /// other screens and dialogs, so those actions need a completed load.
        /// </summary>
        private OpportunityModel objOpportunityDetail;
        private List<OpportunityFollowerModel> _lstOpportunityFollower;
        private List<OpportunityMessageModel> _lstOpportunityMessage;
        private List<LeadScheduleModel> _lstleadschedule;
        /// <summary>
        /// Stage list bound to the stage strip; it is assigned only in SetStagesView, when a stage
        /// matching Item.StageId is found.
        /// </summary>
        private List<OpportunityStageModel> _lstopportunityStageModels;
        public OpportunityDetailViewModel _opportunityViewModel;
        private BottomSheetAdapter _bottomSheetAdapter;
        /// <summary>
        /// Shared by RltFollow_Click and MarkLostDialog. Both remove any fragment tagged "dialog"
        /// before showing a new one.
        /// </summary>
        private Android.Support.V4.App.FragmentTransaction fragmentTransaction;
        private Android.Support.V4.App.Fragment fragmentPrev;

        /// <summary>
        /// Shortcut to the view model's opportunity; it stays null until LoadOpportunityAsync has
        /// filled it.
        /// </summary>
        public OpportunityModel Item => _opportunityViewModel.Item;
        #endregion

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Any failure here is logged and the activity stays open. Views not yet looked up
            // remain null and make later handlers fail into their own catch blocks.
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.LeadDetailLayout);
                Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.cToolbar);
                TextView tvTbTitle = FindViewById<TextView>(Resource.Id.tbTitle);
                SetUpActionBar(toolbar, tvTbTitle, Resources.GetString(Resource.String.Opportunity));
                tvTbTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                RelativeLayout rltToolbar = FindViewById<RelativeLayout>(Resource.Id.rltToolbar);
                SetToolRelative(rltToolbar);
                ImageView imgSearch = FindViewById<ImageView>(Resource.Id.imgSearch);

                //RecyclerView
                recyclerStage = FindViewById<RecyclerView>(Resource.Id.recyclerStage);
                // The stage strip is shown from the start, although it remains empty until
                // BindData gets a non-empty stage list.
                recyclerStage.Visibility = ViewStates.Visible;
                recyclerViewLeadDetails = FindViewById<RecyclerView>(Resource.Id.recyclerViewLeadDetails);

                swipeRefreshLeadOpportunityDetails = FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLeadOpportunityDetails);
                swipeRefreshLeadOpportunityDetails.SetColorSchemeColors(Utils.colorSchemes);
                txtWriteComment = FindViewById<TextView>(Resource.Id.txtWriteComment);
                imgPlus = FindViewById<ImageView>(Resource.Id.imgPlus);
                imgFollowProfile = FindViewById<ImageView>(Resource.Id.imgFollowProfile);
                txtFollowCount = FindViewById<TextView>(Resource.Id.txtFollowCount);
                rltFollow = FindViewById<RelativeLayout>(Resource.Id.rltFollow);
                lnrLoader = FindViewById<LinearLayout>(Resource.Id.lnrLoader);
                // The follower area stays hidden until SetFollowerView runs after the first load.
                rltFollow.Visibility = ViewStates.Gone;

                RelativeLayout rltMessageSend = FindViewById<RelativeLayout>(Resource.Id.rltMessageSend);
                rltMessageSend.Visibility = ViewStates.Gone;

                LinearLayout lnrMessageList = FindViewById<LinearLayout>(Resource.Id.lnrMessageList);
                lnrMessageList.Visibility = ViewStates.Gone;

                txtWriteComment.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                // Invisible, unlike Gone, keeps the comment field's space in the layout.
                txtWriteComment.Visibility = ViewStates.Invisible;

                ProgressBar progress = FindViewById<ProgressBar>(Resource.Id.progress);
                // Multiply tints the spinner with the toolbar colour.
                progress.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                recyclerStage.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false));
                recyclerViewLeadDetails.SetLayoutManager(new LinearLayoutManager(this));

                StrictMode.VmPolicy.Builder builder = new StrictMode.VmPolicy.Builder();
                StrictMode.SetVmPolicy(builder.Build());

                fabLeadMore = FindViewById<FloatingActionButton>(Resource.Id.fabLeadMore);
                fabLeadMore.SetBackgroundResource(Resource.Drawable.BackgroundFAB);
                fabLeadMore.BackgroundTintList = ColorStateList.ValueOf(Utils.TopNavBackgroundColor);
                fabLeadMore.SetRippleColor(ColorStateList.ValueOf(Utils.TopNavBackgroundColor));
                // The activity is the click listener; OnClick toggles the action sheet.
                fabLeadMore.SetOnClickListener(this);
                CoordinatorLayout.LayoutParams fabLayoutParams = (CoordinatorLayout.LayoutParams)fabLeadMore.LayoutParameters;
                // Layout parameters are read, changed and assigned back so that the 10dp bottom
                // margin takes effect.
                fabLayoutParams.BottomMargin = Utils.DpToPixels(10);
                fabLeadMore.LayoutParameters = fabLayoutParams;

                overlayView = FindViewById<View>(Resource.Id.overlayView);

                LinearLayout llBehaviorMain = FindViewById<LinearLayout>(Resource.Id.llBehaviorMain);
                recyclerBottomSheet = FindViewById<RecyclerView>(Resource.Id.recyclerBottomSheet);
                recyclerBottomSheet.SetLayoutManager(new LinearLayoutManager(this));

                _bottomSheetBehavior = BottomSheetBehavior.From(llBehaviorMain);
                // The state callback is handed the fab and the overlay view as well as this
                // activity.
                _bottomSheetBehavior.SetBottomSheetCallback(new BottomSheetStateChange(this, fabLeadMore, overlayView));
                _bottomSheetBehavior.State = BottomSheetBehavior.StateCollapsed;
                // A peek height of 0 hides the collapsed sheet completely, so it can only be
                // reached through the fab.
                _bottomSheetBehavior.PeekHeight = 0;

                _leadId = Intent.GetIntExtra("OpportunityDetail", 0);
                _opportunityViewModel = new OpportunityDetailViewModel();
                // RefId is what the view model's load calls use to find this opportunity.
                _opportunityViewModel.RefId = _leadId;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #region Events
        /// <summary>
        /// Handlers are attached here and detached in OnPause, so each resume/pause cycle leaves
        /// exactly one subscription. ApiCall runs on every resume, so returning from any started
        /// screen shows current data.
        /// </summary>
        protected async override void OnResume()
        {
            try
            {
                base.OnResume();
                swipeRefreshLeadOpportunityDetails.Refresh += SwipeRefreshLeadOpportunityDetails_Refresh;
                rltFollow.Click += RltFollow_Click;
                txtWriteComment.Click += TxtWriteComment_Click;
                overlayView.Click += OverlayView_Click;
                await ApiCall();
            }
            catch (Exception ex)
            {
                // If the load throws past ApiCall's own handler, the loader is hidden so the
                // screen does not stay blocked.
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                swipeRefreshLeadOpportunityDetails.Refresh -= SwipeRefreshLeadOpportunityDetails_Refresh;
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
        /// Also used as a plain "close the sheet" helper, with null arguments, by OnBackPressed and
        /// by every sheet action.
        /// </summary>
        private void OverlayView_Click(object sender, EventArgs e)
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

        public override void OnBackPressed()
        {
            try
            {
                // While the action sheet is open, back only closes it. Otherwise the activity
                // finishes and plays the exit animation.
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

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                switch (item.ItemId)
                {
                    case Android.Resource.Id.Home:
                        OnBackPressed();
                        return true;
                    // Opens the edit screen with request code 1. OnActivityResult closes this
                    // screen when the edit returns Ok.
                    case Resource.Id.menuEdit:
                        Intent intent = new Intent(this, typeof(CreateOpportunityActivity));
                        intent.AddFlags(ActivityFlags.ClearTop);
                        intent.PutExtra("IsEdit", true);
                        intent.PutExtra("Opportunity", JsonConvert.SerializeObject(_opportunityViewModel.Item));
                        StartActivityForResult(intent, 1);
                        Utils.EnterAnim(this);
                        return true;
                    default:
                        return base.OnOptionsItemSelected(item);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
                // After a failure the item is still passed to the base class, so the menu event is
                // not silently swallowed.
                return base.OnOptionsItemSelected(item);
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);

                // Request code 5 is the tag picker started by AddTag. The extra "tagList" must be
                // present, or Deserialize runs on a null string.
                if (requestCode == 5 && resultCode == Result.Ok)
                {
                    List<LeadTagModel> lstUpdatedTag = data.GetStringExtra("tagList").Deserialize<List<LeadTagModel>>();

                    // Reloads the opportunity from the local DataManager store by Id. This needs
                    // objOpportunityDetail to be set by an earlier load; FirstOrDefault gives null
                    // when the record is no longer stored.
                    objOpportunityDetail = DataManager<OpportunityModel>.Instance.GetAll().FirstOrDefault(x => x.Id == objOpportunityDetail.Id);

                    _lstUpdatedTag.Clear();
                    _lstUpdatedTag.AddRange(lstUpdatedTag);

                    // Only the tag view is refreshed; messages and schedules are not rebound here.
                    _leadsOpportunityDetailAdapter.UpdateTagView(_lstUpdatedTag);
                }

                // A successful edit closes this detail screen instead of refreshing it.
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
        /// Swipe to refresh
        /// </summary>
        private async void SwipeRefreshLeadOpportunityDetails_Refresh(object sender, EventArgs e)
        {
            try
            {
                // A pull that arrives while refreshInProgress is true is ignored, and the spinner
                // of the running refresh stays on.
                if (!refreshInProgress)
                {
                    refreshInProgress = true;
                    swipeRefreshLeadOpportunityDetails.Refreshing = true;
                    if (Utils.IsNetworkAvailable)
                    {
                        // Online refresh reloads the opportunity and its lists but not the stages
                        // (isSetStagesView false).
                        await LoadOpportunity(true, false);
                    }
                    else
                    {
                        // Offline, the screen is only rebound from the lists already held in the
                        // fields.
                        BindData();
                    }
                    refreshInProgress = false;
                    if (swipeRefreshLeadOpportunityDetails != null)
                    {
                        swipeRefreshLeadOpportunityDetails.Refreshing = false;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region Click event of fabAddCompose
        /// <summary>
        /// Builds the action list from permissions and the current state each time, then hands it
        /// to the one adapter. It runs after every load, follow change and won/lost change, so
        /// entries appear and disappear as the state changes.
        /// </summary>
        private void SetBottomSheet()
        {
            try
            {
                // isUserFollowing is recomputed from the follower list, also when it is empty, and
                // decides between the Follow and Stop Following entries below.
                isUserFollowing = _opportunityViewModel.OpportunityFollowerItems.FindIndex(x => x.UserId == Settings.User.PartnerId) > -1;

                List<BottomSheet> lstBottomSheet = new List<BottomSheet>();

                // Each entry carries a fixed Id per action (11 to 20). The entries are added in
                // list order, not in Id order: for example Duplicate (19) comes before Mark Late
                // Done (18).
                if (ModulePermission.CRMLeadTag.CanWrite)
                {
                    lstBottomSheet.Add(
                        new BottomSheet
                        {
                            Id = 11,
                            Name = LocalizationResources.AddTag,
                            NameColor = new Color(ContextCompat.GetColor(this, Resource.Color.color_skype_blue)),
                            Description = LocalizationResources.AddTagDescription,
                            Image = Resource.Drawable.ic_tag
                        });
                }

                // Follow and Stop Following are exclusive: exactly one of them is added, and only
                // with CRMLead create permission.
                if (ModulePermission.CRMLead.CanCreate)
                {
                    if (isUserFollowing)
                    {
                        lstBottomSheet.Add(
                          new BottomSheet
                          {
                              Id = 13,
                              Name = Resources.GetString(Resource.String.StopFollowing),
                              NameColor = new Color(ContextCompat.GetColor(this, Resource.Color.toast_error)),
                              Description = Resources.GetString(Resource.String.OptOutOfReceivingNotification),
                              Image = Resource.Drawable.unsubscribe
                          });
                    }
                    else
                    {
                        lstBottomSheet.Add(
                          new BottomSheet
                          {
                              Id = 12,
                              Name = Resources.GetString(Resource.String.Follow),
                              NameColor = new Color(ContextCompat.GetColor(this, Resource.Color.color_logistics)),
                              Description = Resources.GetString(Resource.String.PinpointToStayNotifiedAbout),
                              Image = Resource.Drawable.ic_follow
                          });
                    }
                }

                if (ModulePermission.CRMLead.CanCreate)
                {
                    lstBottomSheet.Add(
                        new BottomSheet
                        {
                            Id = 14,
                            Name = Resources.GetString(Resource.String.NewQuotation),
                            NameColor = new Color(ContextCompat.GetColor(this, Resource.Color.color_other)),
                            Description = Resources.GetString(Resource.String.CreateQuoteFromLead),
                            Image = Resource.Drawable.ic_newquotation
                        });
                }

                // With CRMLead write permission, Mark Won and Mark Lost appear only while the view
                // model does not hide them. Duplicate, Mark Late Done, Mark All Done and Schedule
                // are always added. Example: write and create rights, not following, HideMarkWon
                // true gives Follow, New Quotation, Mark Lost, Duplicate, Mark Late Done, Mark All
                // Done, Schedule.
                if (ModulePermission.CRMLead.CanWrite)
                {
                    if (!_opportunityViewModel.HideMarkWon)
                    {
                        lstBottomSheet.Add(
                            new BottomSheet
                            {
                                Id = 15,
                                Name = Resources.GetString(Resource.String.MarkWon),
                                NameColor = new Color(ContextCompat.GetColor(this, Resource.Color.color_done)),
                                Description = Resources.GetString(Resource.String.GreatWorkYourDoneThis),
                                Image = Resource.Drawable.ic_done
                            });
                    }

                    if (!_opportunityViewModel.HideMarkLost)
                    {
                        lstBottomSheet.Add(
                            new BottomSheet
                            {
                                Id = 16,
                                Name = Resources.GetString(Resource.String.MarkLost),
                                NameColor = new Color(ContextCompat.GetColor(this, Resource.Color.color_alert)),
                                Description = Resources.GetString(Resource.String.ClickMarkLost),
                                Image = Resource.Drawable.ic_close
                            });
                    }

                    lstBottomSheet.Add(
                        new BottomSheet
                        {
                            Id = 19,
                            Name = Resources.GetString(Resource.String.Duplicate),
                            NameColor = new Color(ContextCompat.GetColor(this, Resource.Color.color_login)),
                            Description = Resources.GetString(Resource.String.DuplicateTheLeadRecord),
                            Image = Resource.Drawable.ic_newduplicate,
                        });

                    lstBottomSheet.Add(
                        new BottomSheet
                        {
                            Id = 18,
                            Name = Resources.GetString(Resource.String.MarkLateDone),
                            NameColor = new Color(ContextCompat.GetColor(this, Resource.Color.plum_purple)),
                            Description = Resources.GetString(Resource.String.MarkLateDoneDescription),
                            Image = Resource.Drawable.ic_done
                        });

                    lstBottomSheet.Add(
                        new BottomSheet
                        {
                            Id = 17,
                            Name = Resources.GetString(Resource.String.MarkAllDone),
                            NameColor = new Color(ContextCompat.GetColor(this, Resource.Color.color_duplicate)),
                            Description = Resources.GetString(Resource.String.MarkAllDoneDescription),
                            Image = Resource.Drawable.ic_done
                        });

                    lstBottomSheet.Add(
                        new BottomSheet
                        {
                            Id = 20,
                            Name = Resources.GetString(Resource.String.textShedule),
                            NameColor = new Color(ContextCompat.GetColor(this, Resource.Color.color_newmerge)),
                            Description = Resources.GetString(Resource.String.ScheduleActivityDescription),
                            Image = Resource.Drawable.scheduleActivity
                        });
                }

                // The adapter is created once and attached to the recycler; later calls only
                // replace its items.
                if (_bottomSheetAdapter == null)
                {
                    _bottomSheetAdapter = new BottomSheetAdapter(this, lstBottomSheet);
                    recyclerBottomSheet.SetAdapter(_bottomSheetAdapter);
                }
                else
                {
                    _bottomSheetAdapter.UpdateItem(lstBottomSheet);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region Public event

        public void ScheduleActivity()
        {
            try
            {
                Intent intent = new Intent(this, typeof(ScheduleActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                // Uses the loaded opportunity's Id. Before a load, objOpportunityDetail is null
                // and the exception is logged.
                intent.PutExtra("leadId", objOpportunityDetail.Id);
                StartActivity(intent);
                Utils.EnterAnim(this);
                OverlayView_Click(null, null);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void TxtWriteComment_Click(object sender, EventArgs e)
        {
            try
            {
                Intent intent = new Intent(this, typeof(SendMessageActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                // The message screen receives the id, a marker string naming this caller, and the
                // whole opportunity as JSON.
                intent.PutExtra("LeadId", objOpportunityDetail.Id);
                intent.PutExtra("DetailsModel", "OpportunityDetails");
                intent.PutExtra("ObjOpportunity", JsonConvert.SerializeObject(objOpportunityDetail));
                StartActivity(intent);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens the follower list dialog, replacing any dialog already shown under the "dialog"
        /// tag. The transaction is added to the back stack so that back dismisses the dialog.
        /// </summary>
        private void RltFollow_Click(object sender, EventArgs e)
        {
            try
            {
                fragmentTransaction = SupportFragmentManager.BeginTransaction();
                fragmentPrev = SupportFragmentManager.FindFragmentByTag("dialog");
                if (fragmentPrev != null)
                {
                    fragmentTransaction.Remove(fragmentPrev);
                }
                fragmentTransaction.AddToBackStack(null);
                Bundle args = new Bundle();
                args.PutString("OpportunityFollower", JsonConvert.SerializeObject(_lstOpportunityFollower));
                args.PutInt("OpportunityId", objOpportunityDetail.Id);
                OpportunityFollowerDialogFragment devicePickerDialog = OpportunityFollowerDialogFragment.NewInstace(args);
                devicePickerDialog.Show(fragmentTransaction, "dialog");
                // Each opening creates a new dialog instance and subscribes ReloadAPI to it, so
                // changes made in the dialog refresh this screen.
                devicePickerDialog.ReloadData += ReloadAPI;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Redraws the screen from the view model's current data first and then starts a full
        /// server reload, so the user sees changes at once and the server state a moment later.
        /// </summary>
        private async void ReloadAPI()
        {
            try
            {
                objOpportunityDetail = _opportunityViewModel.Item;
                _lstUpdatedTag = _opportunityViewModel.Item.Tags;
                // GetFollowers and GetMessages are called before the follower and message lists
                // are copied below.
                _opportunityViewModel.GetFollowers();
                _opportunityViewModel.GetMessages();
                _lstOpportunityMessage = _opportunityViewModel.OpportunityMessageItems;
                _lstOpportunityFollower = _opportunityViewModel.OpportunityFollowerItems;
                _lstleadschedule = _opportunityViewModel.OpportunityScheduleItems;
                SetFollowerView();
                BindData();
                await LoadOpportunity(true, false);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Used after a won or lost change: it closes the sheet and rebuilds the entries, so that
        /// HideMarkWon and HideMarkLost take effect.
        /// </summary>
        public void SetWonLostView()
        {
            try
            {
                OverlayView_Click(null, null);
                SetBottomSheet();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region Private Method
        /// <summary>
        /// Offline, it only hides the loader and keeps the current data. Online, it loads the
        /// opportunity, optionally refreshes the stages, copies the item and tags, then continues
        /// with LoadApi for messages, followers and schedules. showLoader is not read here.
        /// </summary>
        public async Task LoadOpportunity(bool showLoader = true, bool isSetStagesView = false)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    lnrLoader.Visibility = ViewStates.Gone;
                    return;
                }

                await _opportunityViewModel.LoadOpportunityAsync();

                if (isSetStagesView)
                {
                    // SetStagesView is async void, so this call does not wait for its stage load
                    // to finish before LoadApi starts.
                    SetStagesView();
                }

                objOpportunityDetail = _opportunityViewModel.Item;
                _lstUpdatedTag = _opportunityViewModel.Item.Tags;

                await LoadApi();
            }
            catch (Exception ex)
            {
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// isSchedule is reread from the intent on every resume. isFromAttachment, when set, skips
        /// this reload once and is cleared at the end.
        /// </summary>
        private async Task ApiCall()
        {
            try
            {
                isSchedule = Intent.GetBooleanExtra("isSchedule", false);

                if (!isFromAttachment)
                {
                    // A full load with loader and stages is started when there is no item yet, or
                    // when any of the three lists exists and is empty. A null list gives null from
                    // ?.Count, which is not equal to 0, so a null list alone does not force this
                    // path. Example: item present, followers null, schedules 2, messages 0 means
                    // messages is empty, so a full load runs.
                    if (_opportunityViewModel.Item == null || _opportunityViewModel.OpportunityFollowerItems?.Count == 0
                        || _opportunityViewModel.OpportunityScheduleItems?.Count == 0
                        || _opportunityViewModel.OpportunityMessageItems?.Count == 0)
                    {
                        lnrLoader.Visibility = ViewStates.Visible;
                        await LoadOpportunity(true, true);
                    }
                    else
                    {
                        // Cached path: the screen is drawn at once from the view-model data.
                        objOpportunityDetail = _opportunityViewModel.Item;
                        _lstUpdatedTag = _opportunityViewModel.Item.Tags;

                        _lstOpportunityMessage = _opportunityViewModel.OpportunityMessageItems;
                        _lstOpportunityFollower = _opportunityViewModel.OpportunityFollowerItems;
                        _lstleadschedule = _opportunityViewModel.OpportunityScheduleItems;
                        SetFollowerView();
                        SetStagesView();
                        BindData();
                        SetBottomSheet();
                        // The refresh is started without awaiting it, so ApiCall returns while it
                        // is still running and the screen is redrawn again when it completes.
                        LoadOpportunity(true, false);
                    }
                }

                isFromAttachment = false;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The three lists are loaded one after another. The loader is hidden only after all three,
        /// and the views are redrawn once from the new lists.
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

                await _opportunityViewModel.LoadMessageAsync();
                await _opportunityViewModel.LoadFollowerAsync();
                await _opportunityViewModel.LoadScheduleAsync();
                // Hidden before the views are rebound, so a rebinding error cannot leave the
                // loader visible.
                lnrLoader.Visibility = ViewStates.Gone;

                objOpportunityDetail = _opportunityViewModel.Item;
                _lstUpdatedTag = _opportunityViewModel.Item.Tags;

                _lstOpportunityMessage = _opportunityViewModel.OpportunityMessageItems;
                _lstOpportunityFollower = _opportunityViewModel.OpportunityFollowerItems;
                _lstleadschedule = _opportunityViewModel.OpportunityScheduleItems;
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

        private void SetFollowerView()
        {
            try
            {
                // Reads _lstOpportunityFollower, so every caller assigns that field before calling
                // here. A null list throws and is logged.
                rltFollow.Visibility = ViewStates.Visible;
                // The first follower is shown as the avatar. The count badge shows only the
                // others. For example, 4 followers show one picture and "3", with a 43dp right
                // margin that leaves room for the badge.
                if (_lstOpportunityFollower.Count > 1)
                {
                    txtFollowCount.Visibility = ViewStates.Visible;
                    txtFollowCount.Text = (_lstOpportunityFollower.Count - 1).ToString();
                    imgPlus.Visibility = ViewStates.Visible;
                    imgFollowProfile.Visibility = ViewStates.Visible;
                    RelativeLayout.LayoutParams lp = ((RelativeLayout.LayoutParams)imgFollowProfile.LayoutParameters);
                    lp.RightMargin = Utils.DpToPixels(43);
                    imgFollowProfile.LayoutParameters = lp;
                    Utils.SetRemoteImage(imgFollowProfile, _lstOpportunityFollower[0].ImageUrl, true, false, ContextCompat.GetDrawable(this, Resource.Drawable.placeholder));
                }
                else if (_lstOpportunityFollower.Count == 0)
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
                    RelativeLayout.LayoutParams lp = ((RelativeLayout.LayoutParams)imgFollowProfile.LayoutParameters);
                    lp.RightMargin = Utils.DpToPixels(22);
                    imgFollowProfile.LayoutParameters = lp;
                    // With one follower the badge is hidden and the margin drops to 22dp.
                    Utils.SetRemoteImage(imgFollowProfile, _lstOpportunityFollower[0].ImageUrl, true, false, ContextCompat.GetDrawable(this, Resource.Drawable.placeholder));
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// When stages are already cached, the reload is started without waiting and the loop below
        /// marks the current list. When none are cached, the load is awaited first.
        /// </summary>
        private async void SetStagesView()
        {
            try
            {
                if (_opportunityViewModel.OpportunityStageItems.Count > 0)
                {
                    _opportunityViewModel.LoadOpportunityStageAsync();
                }
                else
                {
                    await _opportunityViewModel.LoadOpportunityStageAsync();
                }

                // Every stage whose Id equals the opportunity's StageId is flagged. The strip list
                // is then a new list holding the same stage objects. When no stage matches,
                // _lstopportunityStageModels keeps its previous value.
                if (_opportunityViewModel.OpportunityStageItems.Count > 0
                    && _opportunityViewModel.OpportunityStageItems != null)
                {
                    for (int i = 0; i < _opportunityViewModel.OpportunityStageItems.Count; i++)
                    {
                        if (_opportunityViewModel.OpportunityStageItems[i].Id == Item.StageId)
                        {
                            _opportunityViewModel.OpportunityStageItems[i].IsSelected = true;
                            _lstopportunityStageModels = _opportunityViewModel.OpportunityStageItems.ToList();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Selects the tapped stage in the strip. The FindAll predicate assigns false to every
        /// stage's IsSelected (and returns false, so the found list is empty and discarded). The
        /// next line then flips the tapped stage to true. Example: stages A, B, C with B selected
        /// and position 2: all are cleared, then C is selected. A position outside the list throws
        /// and is logged.
        /// </summary>
        public void LeadStageValue(int id, int position)
        {
            try
            {
                _lstopportunityStageModels.FindAll(x => x.IsSelected = false);
                _lstopportunityStageModels[position].IsSelected = !_lstopportunityStageModels[position].IsSelected;
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Binds the stage strip and the detail list from the fields. The stage part is skipped for
        /// an empty stage list, and a null stage list throws before the detail list is bound.
        /// </summary>
        private void BindData()
        {
            try
            {
                if (_lstopportunityStageModels.Count > 0)
                {
                    if (_leadsOpportunityStageAdapter == null)
                    {
                        _leadsOpportunityStageAdapter = new LeadsOpportunityStageAdapter(this, _lstopportunityStageModels);
                        recyclerStage.SetAdapter(_leadsOpportunityStageAdapter);
                    }
                    else
                    {
                        _leadsOpportunityStageAdapter.UpdateItems(_lstopportunityStageModels);
                    }
                }

                // The detail adapter is created also when there is no message. Schedules and the
                // opportunity header appear only through it.
                if (_leadsOpportunityDetailAdapter == null)
                {
                    _leadsOpportunityDetailAdapter = new LeadsOpportunityDetailAdapter(this, _lstOpportunityMessage, objOpportunityDetail, _lstleadschedule, isSchedule);
                    recyclerViewLeadDetails.SetAdapter(_leadsOpportunityDetailAdapter);
                }
                else
                {
                    _leadsOpportunityDetailAdapter.UpdateItems(_lstOpportunityMessage, objOpportunityDetail, _lstleadschedule, isSchedule);
                }

                // Removing before adding keeps exactly one MarkDone subscription, however often
                // BindData runs.
                _leadsOpportunityDetailAdapter.MarkDoneLoad -= MarkDone;
                _leadsOpportunityDetailAdapter.MarkDoneLoad += MarkDone;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Raised by the detail adapter after an activity is marked done. It starts a reload
        /// without awaiting it, so this method returns at once.
        /// </summary>
        private void MarkDone()
        {
            try
            {
                objOpportunityDetail = _opportunityViewModel.Item;
                LoadOpportunity(true, false);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Only users with CRMLead write permission get the menu with the Edit item; other
            // users get no menu items from here.
            if (ModulePermission.CRMLead.CanWrite)
            {
                MenuInflater.Inflate(Resource.Menu.menu_send, menu);
                try
                {
                    for (int i = 0; i < menu.Size(); i++)
                    {
                        IMenuItem menuItem = menu.GetItem(i); if (menuItem.ItemId == Resource.Id.menuEdit)
                        {
                            SpannableString spanString = new SpannableString(this.Resources.GetString(Resource.String.Edit));

                            int end = spanString.Length();
                            // The Edit title is drawn 1.1 times the normal text size, over its
                            // whole length.
                            spanString.SetSpan(new Android.Text.Style.RelativeSizeSpan(1.1f), 0, end, SpanTypes.ExclusiveExclusive);
                            menuItem.SetTitle(spanString);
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

        public void AddTag()
        {
            try
            {
                Intent intent = new Intent(this, typeof(LeadTagListActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("isDetail", true);
                intent.PutExtra("isOpportunity", true);
                intent.PutExtra("OpportunityModelObject", JsonConvert.SerializeObject(_opportunityViewModel.Item));
                intent.PutExtra("selectedTags", JsonConvert.SerializeObject(_lstUpdatedTag));
                // Request code 5 is matched in OnActivityResult, which reads the returned
                // "tagList". The current tags are passed so the picker can preselect them.
                StartActivityForResult(intent, 5);
                Utils.EnterBottomAnim(this);
                OverlayView_Click(null, null);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void NewQuotation()
        {
            try
            {
                Intent quotation_intent = new Intent(this, typeof(CreateQuotationActivity));
                // The extra key is spelled "PatnerId"; the receiving screen reads it under that
                // key.
                quotation_intent.PutExtra("PatnerId", objOpportunityDetail.PartnerId);
                quotation_intent.PutExtra("PipelineId", _leadId);
                quotation_intent.AddFlags(ActivityFlags.ClearTop);
                StartActivity(quotation_intent);
                Utils.EnterAnim(this);
                OverlayView_Click(null, null);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens the same screen as Edit with IsDuplicate added. It is not started for a result, so
        /// this screen stays open afterwards.
        /// </summary>
        public void Duplicate()
        {
            try
            {
                Intent intent = new Intent(this, typeof(CreateOpportunityActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("IsEdit", true);
                intent.PutExtra("IsDuplicate", true);
                intent.PutExtra("Opportunity", JsonConvert.SerializeObject(_opportunityViewModel.Item));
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
        /// Marks as done only the scheduled activities whose deadline date is before today; the
        /// time of day is ignored. Example: deadlines two days ago, today and tomorrow mark only
        /// the first. Nothing is sent when none qualify. A deadline that cannot be converted
        /// throws, and the exception is logged.
        /// </summary>
        public async void MarkLateApi()
        {
            try
            {
                OverlayView_Click(null, null);
                if (_opportunityViewModel.OpportunityScheduleItems?.Count > 0)
                {
                    var activityIds = _opportunityViewModel.OpportunityScheduleItems.Where(x => Convert.ToDateTime(x.DateDeadline).Date < DateTime.Now.Date).Select(x => x.Id).ToList();
                    if (activityIds.Count > 0)
                    {
                        await _opportunityViewModel.MarkDoneAsync(activityIds);
                        // The lists are copied again after MarkDoneAsync, so BindData shows what
                        // the view model now holds.
                        _lstOpportunityMessage = _opportunityViewModel.OpportunityMessageItems;
                        _lstOpportunityFollower = _opportunityViewModel.OpportunityFollowerItems;
                        _lstleadschedule = _opportunityViewModel.OpportunityScheduleItems;
                        BindData();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Sends every id in Item.ActivityIds without filtering by date. When there is no item, or
        /// it has no id list, nothing is sent or redrawn.
        /// </summary>
        public async void MarkAllApi()
        {
            try
            {
                OverlayView_Click(null, null);
                if (_opportunityViewModel.Item?.ActivityIds != null)
                {
                    await _opportunityViewModel.MarkDoneAsync(_opportunityViewModel.Item.ActivityIds);
                    _lstOpportunityMessage = _opportunityViewModel.OpportunityMessageItems;
                    _lstOpportunityFollower = _opportunityViewModel.OpportunityFollowerItems;
                    _lstleadschedule = _opportunityViewModel.OpportunityScheduleItems;
                    BindData();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// After the won call the sheet is rebuilt through SetWonLostView, so Mark Won or Mark Lost
        /// can disappear when the view model now hides them.
        /// </summary>
        public async void MarlWonApi()
        {
            try
            {
                OverlayView_Click(null, null);
                await _opportunityViewModel.MarkWonAsync();
                SetWonLostView();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens the lost-reason dialog with the same tag replacement and back-stack steps as the
        /// follower dialog. No reload handler is attached to this dialog here.
        /// </summary>
        public void MarkLostDialog()
        {
            try
            {
                OverlayView_Click(null, null);
                fragmentTransaction = SupportFragmentManager.BeginTransaction();
                fragmentPrev = SupportFragmentManager.FindFragmentByTag("dialog");
                if (fragmentPrev != null)
                {
                    fragmentTransaction.Remove(fragmentPrev);
                }
                fragmentTransaction.AddToBackStack(null);
                Bundle args = new Bundle();
                args.PutString("ObjOpportunity", JsonConvert.SerializeObject(objOpportunityDetail));
                args.PutInt("OpportunityId", objOpportunityDetail.Id);
                MarkLostDialogFragment devicePickerDialog = MarkLostDialogFragment.NewInstace(args);
                devicePickerDialog.Show(fragmentTransaction, "dialog");
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Acts on isUserFollowing as computed by the last SetBottomSheet. Offline, it only closes
        /// the sheet. When the call succeeds, the follower view and the sheet are redrawn, and
        /// SetBottomSheet recomputes isUserFollowing from the new list.
        /// </summary>
        public async void FollowerLead()
        {
            try
            {
                OverlayView_Click(null, null);
                if (!Utils.IsNetworkAvailable)
                    return;

                if (isUserFollowing)
                {
                    bool Isres = await _opportunityViewModel.UnFollowOpportunityAsync(Settings.User.PartnerId);
                    if (Isres)
                    {
                        _lstOpportunityFollower = _opportunityViewModel.OpportunityFollowerItems;
                        SetFollowerView();
                        SetBottomSheet();
                    }
                }
                else
                {
                    bool Isres = await _opportunityViewModel.FollowOpportunityAsync(Settings.User.PartnerId);
                    if (Isres)
                    {
                        _lstOpportunityFollower = _opportunityViewModel.OpportunityFollowerItems;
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

        /// <summary>
        /// Offline, only the sheet closes. When the delete succeeds, the screen is left through
        /// OnBackPressed; a failed delete keeps it open.
        /// </summary>
        public async void DeleteLead()
        {
            try
            {
                OverlayView_Click(null, null);

                if (!Utils.IsNetworkAvailable)
                    return;

                bool Isres = await _opportunityViewModel.DeleteOpportunityAsync();

                if (Isres)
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
        /// Fab click: toggles the sheet and the overlay together, using IsFabExpanded to choose
        /// collapse or expand and to show or hide the overlay.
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
        #endregion

    }
}
