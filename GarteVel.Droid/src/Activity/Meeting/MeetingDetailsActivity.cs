/*
 * Shows the details of one meeting. It loads the meeting, its messages, its followers and its
 * attendees through a MeetingDetailviewModel, then draws them in a list, a follower bar and a
 * bottom sheet of actions opened by the floating button. OnCreate wires the views and creates the
 * view model with the meeting id from the intent. OnResume attaches handlers and calls ApiCall,
 * which either draws data the view model already holds and then refreshes it, or waits for
 * LoadMeeting and LoadApi. Each draw copies the view model's data into fields that
 * SetFollowerView, BindData and SetBottomSheet read. Edit and duplicate open CreateMeetingActivity
 * with request code 1, and an Ok result closes this screen.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.Content;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Android.Runtime;
using GarteVel.Droid.Adapter;
using GarteVel.Droid.Adapter.Meeting;
using GarteVel.Droid.Fragments.Meeting;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Meetings;
using GarteVel.Models;
using Newtonsoft.Json;
using Square.Picasso;
using System;
using System.Collections.Generic;
using Android.Text;
using Java.IO;
using static Android.Support.Design.Widget.BottomSheetBehavior;
using static Android.Views.View;

namespace GarteVel.Droid.Activity.Meeting
{
    /// <summary>
    /// Locked to portrait, so the activity is not rebuilt on rotation. State kept in fields, such
    /// as the adapters and refreshInProgress, lives only as long as this instance.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class MeetingDetailsActivity : BaseActivity
    {
        LinearLayout lnrLoader;
        ImageView imgFollowProfile, imgPlus;
        RelativeLayout rltFollow;
        TextView txtFollowCount, txtWriteComment;
        RecyclerView recyclerViewMeeting, recyclerBottomSheet;
        SwipeRefreshLayout swipeRefreshLayout;
        View overlayView;
        FloatingActionButton fabMeeting;

        const int RequestCameraId = 0;
        const int RequestGalleryId = 1;
        const int RequestAttachmentId = 2;
        readonly string[] PermissionsStorage =
                    {
                    Android.Manifest.Permission.Camera,
                    Android.Manifest.Permission.ReadExternalStorage,
                    Android.Manifest.Permission.WriteExternalStorage
                };
        /// <summary>
        /// The meeting, message, follower and attendee fields hold what was last copied from
        /// _viewModel. BindData, SetFollowerView and ReloadAPI read these fields rather than the
        /// view model.
        /// </summary>
        string _filename = string.Empty;
        List<GalleryImageModel> _lstGallery = new List<GalleryImageModel>(), _lstCamera = new List<GalleryImageModel>(), _lstAttach = new List<GalleryImageModel>();
        List<MeetingFollowerModel> _lstMeetingFollower;
        List<MeetingMessageModel> _lstMeetingMessage;
        List<BaseTitleModel> _lstMeetingAttendees;
        MeetingDetailsAdapter meetingDetailsAdapter;
        /// <summary>
        /// Null until a load has run. Handlers that read meeting.Id throw before then, and the
        /// exception is only logged by their catch blocks.
        /// </summary>
        MeetingModel meeting;
        public MeetingDetailviewModel _viewModel;
        /// <summary>
        /// refreshInProgress stops a second pull-to-refresh from starting while one is running.
        /// IsUserFollowing decides whether the sheet offers follow or unfollow.
        /// </summary>
        bool refreshInProgress, IsUserFollowing;
        BottomSheetBehavior sheetBehavior;
        BottomSheetAdapter bottomSheetAdapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);

                // Views are looked up once here and kept in fields, because the handlers attached
                // in OnResume and the draw methods use them on every load.
                SetContentView(Resource.Layout.MeetingDetailLayout);
                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                var txtTitle = FindViewById<TextView>(Resource.Id.txtTitle);
                SetUpActionBar(toolbar, txtTitle, Resources.GetString(Resource.String.meeting_details));
                txtTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                var rltAppBar = FindViewById<RelativeLayout>(Resource.Id.rltAppBar);
                SetToolRelative(rltAppBar);

                recyclerViewMeeting = FindViewById<RecyclerView>(Resource.Id.recyclerViewMeeting);
                swipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayout);
                swipeRefreshLayout.SetColorSchemeColors(Utils.colorSchemes);

                fabMeeting = FindViewById<FloatingActionButton>(Resource.Id.fabMeeting);
                fabMeeting.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(Utils.TopNavBackgroundColor);
                fabMeeting.SetRippleColor(Android.Content.Res.ColorStateList.ValueOf(Utils.TopNavBackgroundColor));

                txtWriteComment = FindViewById<TextView>(Resource.Id.txtWriteComment);
                imgPlus = FindViewById<ImageView>(Resource.Id.imgPlus);
                imgFollowProfile = FindViewById<ImageView>(Resource.Id.imgFollowProfile);
                txtFollowCount = FindViewById<TextView>(Resource.Id.txtFollowCount);
                rltFollow = FindViewById<RelativeLayout>(Resource.Id.rltFollow);
                lnrLoader = FindViewById<LinearLayout>(Resource.Id.lnrLoader);

                // The follower bar stays hidden until the first SetFollowerView call, which runs
                // only after follower data is available.
                rltFollow.Visibility = ViewStates.Gone;

                txtWriteComment.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtFollowCount.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                var progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
                progressBar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                recyclerViewMeeting.SetLayoutManager(new LinearLayoutManager(this));

                StrictMode.VmPolicy.Builder builder = new StrictMode.VmPolicy.Builder();
                StrictMode.SetVmPolicy(builder.Build());

                overlayView = FindViewById<View>(Resource.Id.fab_frame_view);
                var linearLayout = FindViewById<LinearLayout>(Resource.Id.bottom_sheet);
                recyclerBottomSheet = FindViewById<RecyclerView>(Resource.Id.recyclerBottomSheet);
                recyclerBottomSheet.SetLayoutManager(new LinearLayoutManager(this));

                // PeekHeight 0 means the collapsed sheet is fully off screen. The floating button
                // is the only visible way to open it. The callback receives the button and the
                // overlay so it can react to state changes.
                sheetBehavior = BottomSheetBehavior.From(linearLayout);
                sheetBehavior.SetBottomSheetCallback(new BottomSheetStateChange(this, fabMeeting, overlayView));
                sheetBehavior.State = BottomSheetBehavior.StateCollapsed;
                sheetBehavior.PeekHeight = 0;

                // The meeting id comes from the "MeetingId" extra and falls back to 0 when it is
                // missing. The loader shown here is hidden by LoadMeeting or LoadApi on success,
                // on failure, or when offline.
                _viewModel = new MeetingDetailviewModel() { RefId = Intent.GetIntExtra("MeetingId", 0) };
                lnrLoader.Visibility = ViewStates.Visible;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #region Set Events
        /// <summary>
        /// Handlers are attached here and detached in OnPause, so each one is subscribed exactly
        /// once while the screen is visible. The load runs on every resume unless the screen is
        /// closing, which picks up changes made on screens opened from here, such as a new comment.
        /// </summary>
        protected async override void OnResume()
        {
            try
            {
                base.OnResume();
                swipeRefreshLayout.Refresh += SwipeRefreshLayout_Refresh;
                rltFollow.Click += RltFollow_Click;
                txtWriteComment.Click += TxtWriteComment_Click;
                overlayView.Click += OverlayView_Click;
                fabMeeting.Click += FabMeeting_Click;
                if (!IsFinishing)
                    await ApiCall();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Each handler removed here must match one added in OnResume. If any pair is left
        /// unmatched, the next resume adds a second subscription and a single tap runs that handler
        /// twice.
        /// </summary>
        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                swipeRefreshLayout.Refresh -= SwipeRefreshLayout_Refresh;
                rltFollow.Click -= RltFollow_Click;
                txtWriteComment.Click -= TxtWriteComment_Click;
                overlayView.Click -= OverlayView_Click;
                fabMeeting.Click -= FabMeeting_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Closes the action sheet and hides the overlay together. Back, the sheet actions,
        /// DuplicateMeeting and DeleteMeeting call it with null arguments, which it ignores.
        /// </summary>
        private void OverlayView_Click(object sender, EventArgs e)
        {
            try
            {
                sheetBehavior.State = BottomSheetBehavior.StateCollapsed;
                overlayView.Visibility = ViewStates.Gone;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void FabMeeting_Click(object sender, EventArgs e)
        {
            try
            {
                // Both lines test IsFabExpanded before anything here changes it. When it is true,
                // the sheet collapses and the overlay is hidden. Otherwise the sheet expands and
                // the overlay appears, so a tap outside the sheet lands on OverlayView_Click.
                sheetBehavior.State = IsFabExpanded ? BottomSheetBehavior.StateCollapsed : BottomSheetBehavior.StateExpanded;
                overlayView.Visibility = IsFabExpanded ? ViewStates.Gone : ViewStates.Visible;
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
                // Opens the message composer for this meeting. The id goes under the "LeadId" key,
                // the "MeetingDetails" marker goes under "DetailsModel", and the whole meeting
                // goes as JSON. This requires meeting to be loaded.
                Intent intent = new Intent(this, typeof(Droid.Activity.CRM.SendMessageActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("LeadId", meeting.Id);
                intent.PutExtra("DetailsModel", "MeetingDetails");
                intent.PutExtra("ObjMeeting", JsonConvert.SerializeObject(meeting));
                StartActivity(intent);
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
                // Any dialog already tagged "dialog" is removed in the same transaction, so at
                // most one follower dialog is shown. AddToBackStack lets Back undo the transaction
                // and dismiss the dialog.
                var ft = SupportFragmentManager.BeginTransaction();
                var prev = SupportFragmentManager.FindFragmentByTag("dialog");
                if (prev != null)
                {
                    ft.Remove(prev);
                }
                ft.AddToBackStack(null);

                Bundle bundle = new Bundle();
                // The dialog receives the follower list as JSON and the meeting id under the
                // "TaskId" key. It receives the list as last copied into _lstMeetingFollower, not
                // freshly loaded.
                bundle.PutString("MeetingFollower", JsonConvert.SerializeObject(_lstMeetingFollower));
                bundle.PutInt("TaskId", meeting.Id);
                var meetingFollowerDialogFragment = MeetingFollowerDialogFragment.NewInstace(bundle);
                meetingFollowerDialogFragment.Show(ft, "dialog");
                // The dialog can ask for a refresh through ReloadData. Each time the follower bar
                // is tapped, a new dialog instance is created and subscribed.
                meetingFollowerDialogFragment.ReloadData += ReloadAPI;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Calls GetFollowers and discards its return value. It then copies the view model's
        /// current state into the fields and redraws the follower bar right away. LoadMeeting is
        /// started without being awaited, so the full reload finishes later and redraws again
        /// through LoadApi.
        /// </summary>
        private void ReloadAPI()
        {
            try
            {
                _viewModel.GetFollowers();
                meeting = _viewModel.Item;
                _lstMeetingMessage = _viewModel.MeetingMessageItems;
                _lstMeetingFollower = _viewModel.MeetingFollowerItems;
                _lstMeetingAttendees = _viewModel.MeetingAttendeesItems;

                SetFollowerView();
                LoadMeeting();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Online, a refresh runs the full LoadMeeting chain. Offline, it redraws only the follower
        /// bar and the list from the data already held, and the bottom sheet is left unchanged. The
        /// spinner is always turned off at the end, unless an exception skips past it.
        /// </summary>
        private async void SwipeRefreshLayout_Refresh(object sender, EventArgs e)
        {
            try
            {
                if (!refreshInProgress)
                {
                    refreshInProgress = true;
                    swipeRefreshLayout.Refreshing = true;
                    if (Utils.IsNetworkAvailable)
                    {
                        await LoadMeeting();
                    }
                    else
                    {
                        SetFollowerView();
                        BindData();
                    }
                    refreshInProgress = false;

                    if (swipeRefreshLayout != null)
                    {
                        swipeRefreshLayout.Refreshing = false;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Without write permission for meetings, no menu is inflated and the edit action never
            // appears.
            if (ModulePermission.Meeting.CanWrite)
            {
                MenuInflater.Inflate(Resource.Menu.ModuleMenu, menu);
                try
                {
                    for (int i = 0; i < menu.Size(); i++)
                    {
                        IMenuItem menuItem = menu.GetItem(i);
                        switch (menuItem.ItemId)
                        {
                            case Resource.Id.action_edit:
                                // The span covers the whole title, from 0 to its length, and
                                // enlarges it to 1.1 times the normal size. For example, a
                                // four-letter title gets a span from 0 to 4.
                                SpannableString s = new SpannableString(Resources.GetString(Resource.String.edit));
                                int spanLength = s.Length();
                                s.SetSpan(new RelativeSizeSpan(1.1f), 0, spanLength, SpanTypes.ExclusiveExclusive);
                                menuItem.SetTitle(s);
                                break;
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

        public override void OnBackPressed()
        {
            try
            {
                // Back first closes an open action sheet and stays on the screen. Only a second
                // Back, with the sheet closed, leaves the screen with the exit animation.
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
                        // The toolbar's up arrow follows the same path as the Back key, so it also
                        // closes an open sheet before leaving.
                        OnBackPressed();
                        return true;
                    case Resource.Id.action_edit:
                        // Edit and duplicate both use request code 1, so OnActivityResult handles
                        // their results the same way.
                        Intent intentProject = new Intent(this, typeof(CreateMeetingActivity));
                        intentProject.AddFlags(ActivityFlags.ClearTop);
                        intentProject.PutExtra("MeetingId", meeting.Id);
                        intentProject.PutExtra("IsEditMeeting", true);
                        StartActivityForResult(intentProject, 1);
                        Utils.EnterAnim(this);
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

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);
                // After an edit or duplicate returns Ok, OnBackPressed closes this screen rather
                // than reloading it. If the sheet happens to be open at that moment, it only
                // closes the sheet.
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
        #endregion

        #region Call API

        /// <summary>
        /// Data is considered cached only when the meeting and both the message and follower lists
        /// are non-empty. For example, a meeting with no followers always goes through the awaited
        /// full load. With a cache, the screen draws at once and LoadMeeting then refreshes it
        /// without being awaited.
        /// </summary>
        private async System.Threading.Tasks.Task ApiCall()
        {
            try
            {
                if (_viewModel.Item == null || _viewModel.MeetingMessageItems.Count == 0 || _viewModel.MeetingFollowerItems.Count == 0)
                {
                    await LoadMeeting();
                    return;
                }
                meeting = _viewModel.Item;
                _lstMeetingMessage = _viewModel.MeetingMessageItems;
                _lstMeetingFollower = _viewModel.MeetingFollowerItems;
                _lstMeetingAttendees = _viewModel.MeetingAttendeesItems;
                SetFollowerView();
                BindData();
                SetBottomSheet();
                LoadMeeting();
            }
            catch(Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Offline, this only hides the loader and draws nothing new. Online, it fetches the
        /// meeting first and then hands off to LoadApi, which loads the related lists and draws
        /// everything. The showLoader argument is not read here.
        /// </summary>
        public async System.Threading.Tasks.Task LoadMeeting(bool showLoader = true)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    lnrLoader.Visibility = ViewStates.Gone;
                    return;
                }
                await _viewModel.LoadApiAsync();
                meeting = _viewModel.Item;

                await LoadApi();
            }
            catch (Exception ex)
            {
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        private async System.Threading.Tasks.Task LoadApi()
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


                // The three loads run one after another, in this order. The fields are copied only
                // after all three finish, so a draw never mixes old and new lists.
                await _viewModel.LoadMessageAsync();
                await _viewModel.LoadFollowerAsync();
                await _viewModel.GetAttendeeNameDetailsApiAsync();
                lnrLoader.Visibility = ViewStates.Gone;
                _lstMeetingMessage = _viewModel.MeetingMessageItems;
                _lstMeetingFollower = _viewModel.MeetingFollowerItems;
                _lstMeetingAttendees = _viewModel.MeetingAttendeesItems;
                // The follower bar and the list are drawn from the fields. SetBottomSheet reads
                // the view model's follower list directly to decide between follow and unfollow.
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
        /// The adapter is created once and then updated in place, which keeps the RecyclerView
        /// attached to the same adapter. A null meeting, for example after a failed load, leaves
        /// the screen through OnBackPressed.
        /// </summary>
        private void BindData()
        {
            try
            {
                if (meeting != null)
                {
                    if (meetingDetailsAdapter == null)
                    {
                        meetingDetailsAdapter = new MeetingDetailsAdapter(this, _lstMeetingMessage, meeting, _lstMeetingAttendees);
                        recyclerViewMeeting.SetAdapter(meetingDetailsAdapter);
                    }
                    else
                    {
                        meetingDetailsAdapter.UpdateItem(_lstMeetingMessage, meeting, _lstMeetingAttendees);
                    }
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

        private void SetBottomSheet()
        {
            try
            {
                // IsUserFollowing is recomputed when followers were loaded, also when the list is
                // empty. With a null list it keeps its previous value.
                if (_viewModel.MeetingFollowerItems != null)
                {
                    if (_viewModel.MeetingFollowerItems.FindIndex(x => x.UserId == Settings.User.PartnerId) > -1)
                    {
                        IsUserFollowing = true;
                    }
                    else
                    {
                        IsUserFollowing = false;
                    }
                }

                // The sheet always has three rows in this order: cancel, then follow or unfollow,
                // then duplicate. If the current user's PartnerId is among the followers, the
                // middle row is unfollow with id 46; otherwise it is follow with id 47. The
                // adapter is created on the first call and updated afterwards.
                List<BottomSheet> bottomSheet = new List<BottomSheet>();
                bottomSheet.Add(new BottomSheet() { Id = 43, Name = Resources.GetString(Resource.String.cancel), NameColor = new Color(ContextCompat.GetColor(this, Resource.Color.bottomsheetcolor_cancel)), Description = LocalizationResources.MeetingCancel, Image = Resource.Drawable.cancelrelease22 });
                if (IsUserFollowing)
                    bottomSheet.Add(new BottomSheet() { Id = 46, Name = Resources.GetString(Resource.String.unfollow), NameColor = new Color(ContextCompat.GetColor(this, Resource.Color.bottomsheetcolor_unfollow)), Description = LocalizationResources.UnFollowMeetingDescription, Image = Resource.Drawable.unfolloww });
                else
                    bottomSheet.Add(new BottomSheet() { Id = 47, Name = Resources.GetString(Resource.String.follow), NameColor = new Color(ContextCompat.GetColor(this, Resource.Color.bottomsheetcolor_follow)), Description = LocalizationResources.FollowMeetingDescription, Image = Resource.Drawable.followw });
                bottomSheet.Add(new BottomSheet() { Id = 44, Name = Resources.GetString(Resource.String.duplicate), NameColor = new Color(ContextCompat.GetColor(this, Resource.Color.bottomsheetcolor_duplicate)), Description = LocalizationResources.DuplicateMeeting, Image = Resource.Drawable.bottom_duplicate });

                if (bottomSheetAdapter == null)
                {
                    bottomSheetAdapter = new BottomSheetAdapter(this, bottomSheet);
                    recyclerBottomSheet.SetAdapter(bottomSheetAdapter);
                }
                else
                {
                    bottomSheetAdapter.UpdateItem(bottomSheet);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion

        #region Action
        /// <summary>
        /// The screen closes only when the view model reports success. On a false result the screen
        /// and the open sheet stay as they are.
        /// </summary>
        public async void DeleteMeeting()
        {
            try
            {
                var result = await _viewModel.DeleteMeetingAsync();
                if (result)
                {
                    OverlayView_Click(null,null);
                    Finish();
                    Utils.ExitAnim(this);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void DuplicateMeeting()
        {
            try
            {
                // Sets both IsDuplicate and IsEditMeeting and uses request code 1, so an Ok result
                // from the copy also closes this screen. The sheet is closed after the new screen
                // has been started.
                Intent intentProject = new Intent(this, typeof(CreateMeetingActivity));
                intentProject.AddFlags(ActivityFlags.ClearTop);
                intentProject.PutExtra("MeetingId", meeting.Id);
                intentProject.PutExtra("IsDuplicate", true);
                intentProject.PutExtra("IsEditMeeting", true);
                StartActivityForResult(intentProject, 1);
                Utils.EnterAnim(this);
                OverlayView_Click(null,null);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public async void FollowMeeting()
        {
            try
            {
                // After the server call, the sheet is closed and rebuilt from the view model's
                // follower list. ReloadAPI then redraws the follower bar and starts a full reload.
                await _viewModel.FollowMeetingAsync(Settings.User.PartnerId);
                OverlayView_Click(null,null);
                SetBottomSheet();
                ReloadAPI();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public async void UnFollowMeeting()
        {
            try
            {
                // Same order as FollowMeeting: server call, close the sheet, rebuild it, then
                // ReloadAPI.
                await _viewModel.UnFollowMeetingAsync(Settings.User.PartnerId);
                OverlayView_Click(null,null);
                SetBottomSheet();
                ReloadAPI();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region Custom Methods

        private void SetFollowerView()
        {
            try
            {
                // The bar is made visible on every call, even with zero followers, so the plus
                // icon always gives access to the follower dialog.
                rltFollow.Visibility = ViewStates.Visible;
                // With no follower neither the avatar nor the count is shown.
                RelativeLayout.LayoutParams layoutParams = (RelativeLayout.LayoutParams)imgFollowProfile.LayoutParameters;

                // With more than one follower, the first follower's avatar is shown beside a count
                // of the others. For example, 5 followers show "4". The 43dp right margin leaves
                // room for that count. With exactly one follower, the count is hidden and a 22dp
                // margin is used.
                if (_lstMeetingFollower.Count > 1)
                {
                    txtFollowCount.Visibility = ViewStates.Visible;
                    txtFollowCount.Text = (_lstMeetingFollower.Count - 1).ToString();
                    imgPlus.Visibility = ViewStates.Visible;
                    imgFollowProfile.Visibility = ViewStates.Visible;
                    layoutParams.RightMargin = Utils.DpToPixels(43);
                    imgFollowProfile.LayoutParameters = layoutParams;
                    // The first follower's image is loaded remotely, and the default profile
                    // drawable is passed as the fallback.
                    Utils.SetRemoteImage(imgFollowProfile, _lstMeetingFollower[0].ImageUrl, true, false, ContextCompat.GetDrawable(this, Resource.Drawable.default_profile));
                }
                else if (_lstMeetingFollower.Count == 0)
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
                    layoutParams.RightMargin = Utils.DpToPixels(22);
                    imgFollowProfile.LayoutParameters = layoutParams;
                    Utils.SetRemoteImage(imgFollowProfile, _lstMeetingFollower[0].ImageUrl, true, false, ContextCompat.GetDrawable(this, Resource.Drawable.default_profile));

                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
    }
}
