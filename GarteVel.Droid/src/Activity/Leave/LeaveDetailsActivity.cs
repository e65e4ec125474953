/*
 * Shows one leave request with its message thread, a follower summary and a bottom sheet of
 * actions, and lets the user post a message with gallery, camera and document attachments.
 * OnCreate binds the views and creates the view model from the "LeaveDetail" intent extra.
 * OnResume first shows whatever the view model holds locally, then refreshes through LoadTask,
 * which loads the leave and then LoadApi for messages and followers before rebinding the list,
 * follower view, bottom sheet and options menu. Picked items wait in three pending lists filled by
 * OnActivityResult and edited through GalleryDialogFragment, and the badge updates and the text
 * handler keep the send button's enabled state in step with them. PostAttachments encodes those
 * lists into the view model's MessageAttachments, sends, and clears everything on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Provider;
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
using GarteVel.Droid.Adapter;
using GarteVel.Droid.Adapter.Leave;
using Square.Picasso;
using AV = Android.Views;
using Java.IO;
using Newtonsoft.Json;
using GarteVel.Droid.Activity.Leave;
using GarteVel.Droid.Fragments;
using GarteVel.Droid.Fragments.Leave;
using GarteVel.Models;
using GarteVel.Interfaces;
using GarteVel.ViewModels;
using GarteVel.Helpers;
using System.IO;
using static Android.Support.V7.Widget.RecyclerView;
using GarteVel.Droid.Helper;
using static GarteVel.Droid.Fragments.GalleryDialogFragment;
using Android.Graphics.Drawables;
using Environment = Android.OS.Environment;

namespace GarteVel.Droid.Activity.Leave
{
    /// <summary>
    /// The portrait lock means turning the device does not recreate the activity, so the pending
    /// lists, the photo field and the picker flag are not lost to a rotation.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class LeaveDetailsActivity : BaseActivity, Android.Widget.PopupMenu.IOnMenuItemClickListener, View.IOnClickListener
    {
        /// <summary>
        /// The first recycler holds the message thread, the second a horizontal gallery strip that
        /// every gallery or camera click hides, and the third the bottom sheet's action list.
        /// </summary>
        RecyclerView recyclerViewLeaveDetails, recyclerViewGallery, recyclerBottomSheet;
        /// <summary>
        /// The loader is shown only while OnResume waits for the server with incomplete local data.
        /// LoadTask and LoadApi hide it when offline, on failure, or after both loads finish.
        /// </summary>
        LinearLayout lnrLoader;
        RelativeLayout rltFollow;
        SwipeRefreshLayout swipeRefreshLayout;
        /// <summary>
        /// This flag is set and cleared only by the swipe refresh handler, so overlapping pull
        /// gestures run one load at a time.
        /// </summary>
        bool refreshInProgress = false;
        /// <summary>
        /// A click that only opens a review dialog also sets this flag. It then stays true until
        /// the next OnResume, which skips its reload and clears it.
        /// </summary>
        bool isFromAttachment = false;
        /// <summary>
        /// SetBottomSheet recomputes this from the follower list, and LeaveFollowUnfollow reads it
        /// to choose between the unfollow and the follow call.
        /// </summary>
        private bool IsUserFollowing = false;
        EditText edtWrite;
        ImageView imgGallery, imgAttachment, imgCamera, imgSend, imgPlus, imgFollowProfile, imgTaskDone, imgFilter;
        /// <summary>
        /// After each load this field refers to the view model's own LeaveMessageItems list rather
        /// than a copy, because List is a reference type.
        /// </summary>
        List<LeaveMessageModel> _lstLeaveMessage = new List<LeaveMessageModel>();
        /// <summary>
        /// These are requested all together when the camera button is tapped without Camera
        /// granted. Only Camera's result decides whether the camera opens.
        /// </summary>
        readonly string[] PermissionsCamera = {
            Manifest.Permission.Camera,Manifest.Permission.ReadExternalStorage,Manifest.Permission.WriteExternalStorage
        };
        /// <summary>
        /// The gallery and attachment buttons both request this set. Their request codes tell
        /// OnRequestPermissionsResult which picker to open after a grant.
        /// </summary>
        readonly string[] PermissionsStorage = {
           Manifest.Permission.ReadExternalStorage, Manifest.Permission.WriteExternalStorage
        };
        /// <summary>
        /// Each gallery result replaces this list. For a video, Image holds the thumbnail path and
        /// ImageUrl the video file path.
        /// </summary>
        List<GalleryImageModel> _lstGallery = new List<GalleryImageModel>();
        /// <summary>
        /// Each successful capture appends one photo to this list. It is emptied only after a
        /// successful send or through the review dialog.
        /// </summary>
        List<GalleryImageModel> _lstCamera = new List<GalleryImageModel>();
        /// <summary>
        /// Attachment results append to this list, so picking twice keeps the documents from both
        /// picks.
        /// </summary>
        List<GalleryImageModel> _lstAttach = new List<GalleryImageModel>();
        /// <summary>
        /// BindData creates this adapter the first time and only updates it afterwards.
        /// </summary>
        LeaveDetailsAdapter leaveDetailsAdapter;
        /// <summary>
        /// The edit, duplicate and follower dialog paths serialize or read this leave. It is
        /// assigned from the view model's Item after loads, and from the local DataManager store on
        /// result code 5.
        /// </summary>
        LeaveModel objLeave;

        /// <summary>
        /// This reads the view model on every access, so OnResume sees the value GetItem has just
        /// loaded.
        /// </summary>
        private LeaveModel Item
        {
            get { return _leaveDetailViewModel.Item; }
        }

       
        /// <summary>
        /// These three constants serve as permission request codes. The camera and document pickers
        /// are started with the literals 2 and 3, and OnActivityResult matches those literals.
        /// </summary>
        const int RequestCameraId = 0;
        /// <summary>
        /// Besides the permission request, this value is also the gallery picker's activity request
        /// code.
        /// </summary>
        const int RequestGalleryId = 1;
        const int RequestAttachmentId = 2;
        TextView txtBadgeGallery, txtBadgeCamera, txtFollowCount,txtBadgeAttachment;
        /// <summary>
        /// OpenCamera stores the full target path here. The camera result then overwrites it with
        /// only the file name.
        /// </summary>
        string _filename = string.Empty;
        /// <summary>
        /// This list is serialized into the follower dialog, and its first entry supplies the
        /// avatar image.
        /// </summary>
        List<LeaveFollowerModel> _lstLeaveFollower = new List<LeaveFollowerModel>();
        /// <summary>
        /// This field must survive until the camera returns, because the result intent carries no
        /// image and OnActivityResult builds the URI from it.
        /// </summary>
        Java.IO.File photo;
        /// <summary>
        /// This id is sent to the view model as RefId, and the tag result branch uses it again to
        /// look up the leave.
        /// </summary>
        int taskId;
        public LeaveDetailViewModel _leaveDetailViewModel;
        /// <summary>
        /// Tapping this floating button toggles the bottom sheet through OnClick.
        /// </summary>
        FloatingActionButton fabLeadMore;
        /// <summary>
        /// With PeekHeight 0, the collapsed state hides the sheet completely.
        /// </summary>
        private BottomSheetBehavior sheetBehavior;
        /// <summary>
        /// The adapter is created on the first SetBottomSheet call and refreshed with UpdateItem
        /// afterwards.
        /// </summary>
        private BottomSheetAdapter bottomSheetAdapter;
       
        /// <summary>
        /// The overlay is visible only while the sheet is expanded, and tapping it collapses the
        /// sheet.
        /// </summary>
        private View overlayView;

        /// <summary>
        /// These two fields are shared by every method that opens a dialog fragment under the
        /// "dialog" tag.
        /// </summary>
        Android.Support.V4.App.FragmentTransaction fragmentTransaction;
        Android.Support.V4.App.Fragment fragmentPrev;


        /// <summary>
        /// OnCreate sets up views, colors, fonts and the bottom sheet, and creates the view model.
        /// Event handlers and data loading are left to OnResume.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Any exception during setup skips the remaining steps and is only logged.
            try
            {
                base.OnCreate(savedInstanceState);
                // The layout must be inflated before the FindViewById calls below can find their
                // views.
                SetContentView(Resource.Layout.Activity_LeaveDetails);
                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                var txtTitle = FindViewById<TextView>(Resource.Id.txtTitle);
                SetUpActionBar(toolbar, txtTitle, Resources.GetString(Resource.String.LeaveDetail));
                var toolRelative = FindViewById<RelativeLayout>(Resource.Id.relToolbar);
                SetToolRelative(toolRelative);
               

                recyclerViewLeaveDetails = FindViewById<RecyclerView>(Resource.Id.recyclerviewLeaveDetails);
                lnrLoader = FindViewById<LinearLayout>(Resource.Id.lnrLoader);
                var rltID = FindViewById<RelativeLayout>(Resource.Id.main_content);
                swipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.swiperefresh);
                swipeRefreshLayout.SetColorSchemeColors(GarteVel.Droid.Utils.colorSchemes);

                txtBadgeGallery = FindViewById<TextView>(Resource.Id.txtBadgeGallery);
                txtBadgeCamera = FindViewById<TextView>(Resource.Id.txtBadgeCamera);
                txtBadgeAttachment = FindViewById<TextView>(Resource.Id.txtBadgeAttachemnt);
                imgPlus = FindViewById<ImageView>(Resource.Id.plusIconFollowUnfollow);
                imgFollowProfile = FindViewById<ImageView>(Resource.Id.imgFollowerProfile);
                txtFollowCount = FindViewById<TextView>(Resource.Id.txtFollowCount);
                rltFollow = FindViewById<RelativeLayout>(Resource.Id.rltFollower);
                // The follower area stays hidden until SetFollowerView runs after followers are
                // known.
                rltFollow.Visibility = ViewStates.Gone;

                fabLeadMore = FindViewById<FloatingActionButton>(Resource.Id.fabLeadMore);
                // The floating button and its ripple use the same top bar color as the toolbar.
                fabLeadMore.BackgroundTintList = ColorStateList.ValueOf(GarteVel.Droid.Utils.TopNavBackgroundColor);
                fabLeadMore.SetRippleColor(ColorStateList.ValueOf(GarteVel.Droid.Utils.TopNavBackgroundColor));

                txtTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
               
                txtBadgeGallery.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtBadgeCamera.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtBadgeAttachment.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                edtWrite = FindViewById<EditText>(Resource.Id.edtWrite);

                recyclerViewGallery = FindViewById<RecyclerView>(Resource.Id.recyclreview_gallery);
                imgGallery = FindViewById<ImageView>(Resource.Id.imgGallery);
                imgAttachment = FindViewById<ImageView>(Resource.Id.imgAttachment);
                imgCamera = FindViewById<ImageView>(Resource.Id.imgCamera);
                imgSend = FindViewById<ImageView>(Resource.Id.imgSend);
                imgTaskDone = FindViewById<ImageView>(Resource.Id.imgTaskDone);
                imgFilter = FindViewById<ImageView>(Resource.Id.imgFilter);

                var progressBar = (ProgressBar)FindViewById(Resource.Id.progressbar);
                // Multiply blends the spinner's drawable with the top bar color.
                progressBar.IndeterminateDrawable.SetColorFilter(GarteVel.Droid.Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);

                recyclerViewLeaveDetails.SetLayoutManager(new LinearLayoutManager(this));
                // The gallery strip scrolls horizontally without reversing item order.
                recyclerViewGallery.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false));
                edtWrite.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                // The leave id comes from the "LeaveDetail" extra and defaults to 0 when it is
                // absent.
                taskId = Intent.GetIntExtra("LeaveDetail", 0);
                // A new view model is created for each activity instance and gets the leave id
                // through RefId before OnResume calls GetItem.
                _leaveDetailViewModel = new LeaveDetailViewModel();
                _leaveDetailViewModel.RefId = taskId;

                var builder = new StrictMode.VmPolicy.Builder();
                StrictMode.SetVmPolicy(builder.Build());

                // Send starts disabled and dimmed to alpha 80 until text or a picked item enables
                // it.
                imgSend.Enabled = false;
                imgSend.SetColorFilter(GarteVel.Droid.Utils.SetBackgroundColorAlpha(80), Android.Graphics.PorterDuff.Mode.SrcAtop);
                // The filter icon gets the "more" image but stays hidden on this screen.
                imgFilter.SetImageResource(Resource.Drawable.more);
                imgFilter.Visibility = ViewStates.Gone;

                // The activity itself is the listener, so a tap on the floating button arrives in
                // OnClick.
                fabLeadMore.SetOnClickListener(this);
                overlayView = FindViewById(Resource.Id.overlay);
                var lytBottomSheet = FindViewById<LinearLayout>(Resource.Id.lyt_bottom_sheet);
                recyclerBottomSheet = FindViewById<RecyclerView>(Resource.Id.recyclerBottomSheet);
                recyclerBottomSheet.SetLayoutManager(new LinearLayoutManager(this));
                // BottomSheetBehavior.From needs the sheet layout to be a child of a
                // CoordinatorLayout, and the callback receives the button and the overlay.
                sheetBehavior = BottomSheetBehavior.From(lytBottomSheet);
                sheetBehavior.SetBottomSheetCallback(new BottomSheetStateChange(this, fabLeadMore, overlayView));
                sheetBehavior.State = (BottomSheetBehavior.StateCollapsed);
                // A peek height of 0 hides the sheet entirely while collapsed, so it shows only
                // when the button expands it.
                sheetBehavior.PeekHeight = 0;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// This async void override runs base.OnResume and the event subscriptions synchronously.
        /// Everything after the first await finishes after Android has regained control, and the
        /// catch below covers those later steps too.
        /// </summary>
        protected override async void OnResume()
        {
            try
            {
                base.OnResume();
                // Handlers are attached here and detached in OnPause, so each pause and resume
                // cycle leaves exactly one subscription per event.
                swipeRefreshLayout.Refresh += SwipeRefreshLayout_Refresh;
                imgGallery.Click += ImgGallery_Click;
                edtWrite.TextChanged += EdtWrite_TextChanged;
                rltFollow.Click += RltFollow_Click;
                imgCamera.Click += ImgCamera_Click;
                imgSend.Click += ImgSend_Click;
                imgAttachment.Click += ImgAttachment_Click;
                overlayView.Click += OverlayView_Click;
                // The picker and camera clicks set isFromAttachment to true before leaving this
                // screen. Coming back from a picker therefore skips the reload and keeps the
                // pending gallery, camera and attachment lists. The flag is cleared again at the
                // end of this method.
                if (!isFromAttachment)
                {
                    // GetItem fills the view model's Item and lists before the null test on Item.
                    _leaveDetailViewModel.GetItem();
                    // A null Item means nothing is held locally, so the loader stays up until the
                    // full server load completes.
                    if (Item == null)
                    {
                        lnrLoader.Visibility = ViewStates.Visible;
                        await LoadTask();
                    }
                    else
                    {

                        // If there is a cached item but no followers or no messages, the screen
                        // shows the loader and waits for the server. If all three are cached, they
                        // are shown at once and both loads below run without await to refresh them
                        // in the background.
                        if (_leaveDetailViewModel.LeaveFollowerItems.Count == 0 || _leaveDetailViewModel.LeaveMessageItems.Count == 0)
                        {
                            lnrLoader.Visibility = ViewStates.Visible;
                            await LoadApi();
                        }
                        else
                        {
                            objLeave = _leaveDetailViewModel.Item;
                            _lstLeaveMessage = _leaveDetailViewModel.LeaveMessageItems;
                            _lstLeaveFollower = _leaveDetailViewModel.LeaveFollowerItems;
                            SetFollowerView();
                            BindData(_lstLeaveMessage);
                            SetBottomSheet();
                            // Reload List


                            LoadApi();
                        }



                        // Load Data From Server
                        LoadTask();
                    }

                }
                // imgTaskDone and isFromAttachment are reset even when the reload was skipped.
                imgTaskDone.Visibility = ViewStates.Gone;
                isFromAttachment = false;
            }
            catch (Exception ex)
            {
                // The loader is hidden here so an exception never leaves the screen stuck behind
                // it.
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// OnPause removes exactly the handlers OnResume added, so no handler runs while the screen
        /// is paused.
        /// </summary>
        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                swipeRefreshLayout.Refresh -= SwipeRefreshLayout_Refresh;
                imgGallery.Click -= ImgGallery_Click;
                edtWrite.TextChanged -= EdtWrite_TextChanged;
                rltFollow.Click -= RltFollow_Click;
                imgCamera.Click -= ImgCamera_Click;
                imgSend.Click -= ImgSend_Click;
                imgAttachment.Click -= ImgAttachment_Click;
                overlayView.Click -= OverlayView_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Every branch requires Result.Ok, so a cancelled picker or camera leaves the pending
        /// lists and badges unchanged.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);
                //GALLERY
                if (requestCode == RequestGalleryId && resultCode == Result.Ok)
                {
                    // A new gallery pick replaces earlier gallery picks, while camera and
                    // attachment results append to their lists.
                    _lstGallery.Clear();
                    // A multi-select pick arrives in ClipData, and a single pick arrives in Data.
                    if (data.ClipData != null)
                    {
                        for (int i = 0; i < data.ClipData.ItemCount; i++)
                        {
                            // A video among several picked items keeps a thumbnail and its file, as a single pick does.
                            var itemUri = data.ClipData.GetItemAt(i).Uri;
                            if (GarteVel.Droid.Utils.IsIntentTypeVideo(GarteVel.Droid.Utils.GetMimeType(this, itemUri)))
                            {
                                var videoPath = GarteVel.Droid.Utils.GetPathToImage(this, itemUri.ToString()).Replace("file://", "");
                                _lstGallery.Add(new GalleryImageModel { Image = GarteVel.Droid.Utils.getThumnailPath(videoPath), ImageUrl = videoPath, IsVideo = true });
                            }
                            else
                                _lstGallery.Add(new GalleryImageModel { Image = GarteVel.Droid.Utils.GetPathToImage(this, itemUri.ToString().Replace("file://", "")) });
                        }
                    }
                    else
                    {
                        var uri = data.Data;
                        // The path and the MIME type of the one picked item decide between the
                        // video and the image entry.
                        var docPath = GarteVel.Droid.Utils.GetPathToImage(this, uri.ToString());
                        var type = GarteVel.Droid.Utils.GetMimeType(this, uri);

                        // A video is stored with a thumbnail path as Image and the file path as
                        // ImageUrl. PostAttachments later uploads ImageUrl for entries with
                        // IsVideo set.
                        if (GarteVel.Droid.Utils.IsIntentTypeVideo(type))
                        {
                            var _paths = new string[] { docPath };
                            var file = new FileStream(_paths[0], FileMode.Open, FileAccess.Read);
                            var fileContent = new byte[file.Length];
                            file.Read(fileContent, 0, Convert.ToInt32(file.Length));
                            file.Close();

                            _lstGallery.Add(new GalleryImageModel
                            {
                                Image = GarteVel.Droid.Utils.getThumnailPath(docPath.Replace("file://", "")),
                                ImageUrl = docPath.Replace("file://", ""),
                                IsVideo = true
                            });
                        }
                        else
                        {
                            // An image entry has only Image set. ImageUrl stays empty and IsVideo
                            // false, so PostAttachments resizes it as a picture.
                            _lstGallery.Add(new GalleryImageModel { Image = GarteVel.Droid.Utils.GetPathToImage(this, uri.ToString().Replace("file://", "")) });
                        }
                    }
                    UpdateGalleryBadgeCount();
                }
                // Camera
                if (requestCode == 2 && resultCode == Result.Ok)
                {
                    // The URI is rebuilt from the file chosen in OpenCamera, because the camera
                    // wrote the image there.
                    Android.Net.Uri contentUri = Android.Net.Uri.FromFile(photo);

                    _filename = System.IO.Path.GetFileName(contentUri.Path);

                    // Each capture adds one entry. For example, three photos taken before sending
                    // show a camera badge of 3.
                    _lstCamera.Add(new GalleryImageModel { Image = GarteVel.Droid.Utils.GetPathToImage(this, contentUri.ToString().Replace("file://", "")) });
                    UpdateCameraBadgeCount();
                }
                // Attachment
                if (requestCode == 3 && resultCode == Result.Ok)
                {
                    // Several picked documents come in ClipData, a single one in Data.
                    var uris = new List<Android.Net.Uri>();
                    // Without braces, the for loop is the whole body of the if, so the else pairs
                    // with the if.
                    if (data.ClipData != null)
                        for (int i = 0; i < data.ClipData.ItemCount; i++)
                            uris.Add(data.ClipData.GetItemAt(i).Uri);
                    else
                        uris.Add(data.Data);
                    foreach (var uri in uris)
                        _lstAttach.Add(new GalleryImageModel { Image = GarteVel.Droid.Utils.getPDFPath(this, uri) });
                    UpdateAttachBadgeCount();

                }

                //CREATE OR EDIT TAG
                if (requestCode == 5 && resultCode == Result.Ok)
                {
                    var tagList = data.GetStringExtra("tagList").Deserialize<List<TaskTagModel>>();
                    // FirstOrDefault returns null when the shared store holds no leave with this
                    // id, and objLeave is then null.
                    objLeave = GarteVel.Helpers.DataManager<LeaveModel>.Instance.GetAll().FirstOrDefault(x => x.Id == taskId);

                }
                // This request code belongs to the edit screen started from the options menu.
                if (requestCode == 6 && resultCode == Result.Ok)
                {
                    // A successful edit closes this screen through the normal back path with its
                    // exit animation.
                    OnBackPressed();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

        }

        /// <summary>
        /// This refreshes the attachment badge from the list count and recomputes send. With any
        /// attachments, send is enabled outright. With none, send stays enabled only if there is
        /// trimmed text or a gallery or camera item. For example, with empty text, one gallery
        /// photo and the attachments removed, send stays enabled.
        /// </summary>
        private void UpdateAttachBadgeCount()
        {
            try
            {
                // An empty list hides the badge instead of showing "0".
                if (_lstAttach.Count > 0)
                {
                    txtBadgeAttachment.Visibility = ViewStates.Visible;
                    txtBadgeAttachment.Text = _lstAttach.Count.ToString();
                    txtBadgeAttachment.Background = DrawableUtils.CustomDrawable(Color.Transparent, 0, 0, GarteVel.Droid.Utils.TopNavBackgroundColor.ToArgb(), true);
                    imgSend.Enabled = true;
                    imgSend.SetColorFilter(GarteVel.Droid.Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.SrcAtop);
                }
                else
                {
                    txtBadgeAttachment.Visibility = ViewStates.Gone;
                    // The other two lists are summed, so either one being non-empty is enough to
                    // keep send enabled.
                    imgSend.Enabled = edtWrite.Text.Trim().Length > 0 || _lstGallery.Count + _lstCamera.Count > 0;
                    imgSend.SetColorFilter(imgSend.Enabled ? GarteVel.Droid.Utils.TopNavBackgroundColor : GarteVel.Droid.Utils.SetBackgroundColorAlpha(80), Android.Graphics.PorterDuff.Mode.SrcAtop);

                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// This follows the same rules as the attachment badge, but for the camera list, and checks
        /// the gallery and attachment lists in its fallback.
        /// </summary>
        private void UpdateCameraBadgeCount()
        {
            try
            {
                if (_lstCamera.Count > 0)
                {
                    txtBadgeCamera.Visibility = ViewStates.Visible;
                    txtBadgeCamera.Text = _lstCamera.Count.ToString();
                    txtBadgeCamera.Background = DrawableUtils.CustomDrawable(Color.Transparent, 0, 0, GarteVel.Droid.Utils.TopNavBackgroundColor.ToArgb(), true);
                    imgSend.Enabled = true;
                    imgSend.SetColorFilter(GarteVel.Droid.Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.SrcAtop);
                }
                else
                {
                    txtBadgeCamera.Visibility = ViewStates.Gone;
                    imgSend.Enabled = edtWrite.Text.Trim().Length > 0 || _lstGallery.Count + _lstAttach.Count > 0;
                    imgSend.SetColorFilter(imgSend.Enabled ? GarteVel.Droid.Utils.TopNavBackgroundColor : GarteVel.Droid.Utils.SetBackgroundColorAlpha(80), Android.Graphics.PorterDuff.Mode.SrcAtop);

                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// This follows the same rules for the gallery list, and checks the camera and attachment
        /// lists in its fallback.
        /// </summary>
        private void UpdateGalleryBadgeCount()
        {
            try
            {
                if (_lstGallery.Count > 0)
                {
                    txtBadgeGallery.Visibility = ViewStates.Visible;
                    txtBadgeGallery.Text = _lstGallery.Count.ToString();
                    txtBadgeGallery.Background = DrawableUtils.CustomDrawable(Color.Transparent, 0, 0, GarteVel.Droid.Utils.TopNavBackgroundColor.ToArgb(), true);
                    imgSend.Enabled = true;
                    imgSend.SetColorFilter(GarteVel.Droid.Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.SrcAtop);
                }
                else
                {
                    txtBadgeGallery.Visibility = ViewStates.Gone;
                    imgSend.Enabled = edtWrite.Text.Trim().Length > 0 || _lstCamera.Count + _lstAttach.Count > 0;
                    imgSend.SetColorFilter(imgSend.Enabled ? GarteVel.Droid.Utils.TopNavBackgroundColor : GarteVel.Droid.Utils.SetBackgroundColorAlpha(80), Android.Graphics.PorterDuff.Mode.SrcAtop);

                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Each request code maps to one picker. A grant opens that picker at once, and a denial
        /// shows a toast without asking again.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            try
            {
                // If the request is interrupted, Android delivers an empty grantResults array,
                // indexing it throws, and the catch below only logs.
                switch (requestCode)
                {
                    // Camera Permission
                    case RequestCameraId:
                        {
                            // Only the first permission's result decides. For the camera request
                            // that is Camera, and for the storage requests it is
                            // ReadExternalStorage.
                            if (grantResults[0] == Android.Content.PM.Permission.Granted)
                            {
                                OpenCamera();
                            }
                            else
                            {
                                GarteVel.Droid.Utils.ToastMessage(this, Resources.GetString(Resource.String.ErrorPermissionCamera));
                            }
                            break;
                        }
                    // Gallery Permissions
                    case RequestGalleryId:
                        {
                            if (grantResults[0] == Android.Content.PM.Permission.Granted)
                            {
                                // The picker is started with RequestGalleryId so that its result
                                // reaches the gallery branch of OnActivityResult.
                                OpenGallery(this, RequestGalleryId);
                            }
                            else
                            {
                                GarteVel.Droid.Utils.ToastMessage(this, Resources.GetString(Resource.String.ErrorPermissionGallery));
                            }
                            break;
                        }
                    // Attachment File Manager ACCESS
                    case RequestAttachmentId:
                        {
                            if (grantResults[0] == Android.Content.PM.Permission.Granted)
                            {
                                // OpenAttachments starts the document picker with request code 3,
                                // which the attachment branch of OnActivityResult matches.
                                OpenAttachments();
                            }
                            else
                            {
                                GarteVel.Droid.Utils.ToastMessage(this, Resources.GetString(Resource.String.ErrorAccessFile));

                            }
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Back is handled in two stages: the first press collapses an open action sheet, and the
        /// next press leaves the screen.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                // While the bottom sheet is expanded, Back only collapses it and hides the
                // overlay.
                if (IsFabExpanded)
                {
                    // OverlayView_Click ignores both arguments, so passing nulls is enough.
                    OverlayView_Click(null, null);
                }
                else
                {
                    // Finish and the exit animation follow the base call, so every close path
                    // shares the same transition.
                    base.OnBackPressed();
                    this.Finish();
                    GarteVel.Droid.Utils.ExitAnim(this);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The Edit item is styled and shown only for a leave still awaiting approval, and only to
        /// users with write permission.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // The menu is inflated only when the status equals "To Approved", compared
            // case-insensitively. In any other status, or while the leave is still loading, no
            // edit item exists; LoadApi rebuilds the menu once the leave is there.
            if (_leaveDetailViewModel.Item?.LeaveStatus.ToLower() == "To Approved".ToLower())
            {
                MenuInflater.Inflate(Resource.Menu.EditTask, menu);
                try
                {
                    // Every pass looks up the same Edit item and sets its visibility, and only the
                    // pass that reaches menu_edit restyles its title.
                    for (int i = 0; i < menu.Size(); i++)
                    {
                        var mi = menu.GetItem(i);
                        var editMenuItem =  menu.FindItem(Resource.Id.menu_edit);
                        // Edit is hidden, not removed, when the user lacks write permission.
                        editMenuItem.SetVisible(ModulePermission.Leave.CanWrite);
                        // Edit menu item style
                        if (mi.ItemId == Resource.Id.menu_edit)
                        {
                            SpannableString spanString = new SpannableString(Resources.GetString(Resource.String.MenuEdit));
                            int end = spanString.Length();
                            // RelativeSizeSpan 1.1 scales the whole title to 110 percent. For
                            // example, a 16sp menu font becomes 17.6sp.
                            spanString.SetSpan(new RelativeSizeSpan(1.1f), 0, end, 0); //seta o tamanho
                            mi.SetTitle(spanString);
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
        /// Home is the toolbar's up arrow and is handled like the Back key. Edit opens the create
        /// screen in edit mode.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                switch (item.ItemId)
                {
                    case Android.Resource.Id.Home:
                        {
                            OnBackPressed();
                            return true;
                        }
                    case Resource.Id.menu_edit:
                        {
                            // SingleTop reuses the edit screen if it is already on top of the back
                            // stack instead of stacking a second copy.
                            var nextActivity = new Intent(this, typeof(CreateLeaveActivity));
                            nextActivity.AddFlags(ActivityFlags.SingleTop);
                            nextActivity.PutExtra("IsEdit", true);
                            // The leave is passed both as JSON and by id. objLeave must be loaded,
                            // or the Id access throws into the catch.
                            nextActivity.PutExtra("Leave", JsonConvert.SerializeObject(objLeave));
                            nextActivity.PutExtra("LeaveId", objLeave.Id);

                            // The result code 6 is handled in OnActivityResult, where a successful
                            // edit closes this screen.
                            StartActivityForResult(nextActivity, 6);
                            GarteVel.Droid.Utils.EnterAnim(this);
                            return true;
                        }

                    default:
                        {
                            return base.OnOptionsItemSelected(item);
                        }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
                // After a logged exception, the selection falls back to the base handling.
                return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// The action list is rebuilt from permissions and view model flags in a fixed order:
        /// follow or unfollow, duplicate, reset, then confirm. For example, a user with write and
        /// create rights who follows the leave, with only ShowResetButton set, sees Unfollow (41),
        /// Duplicate (38) and Reset (39).
        /// </summary>
        private void SetBottomSheet()
        {
            try
            {
                // Set Options in Bottom Sheet
                List<BottomSheet> BottomSheetFollowUnfollow = new List<BottomSheet>();
                // IsUserFollowing is recomputed from the list, also when it is empty.
                {

                    // Find User From List
                    if (_leaveDetailViewModel.LeaveFollowerItems.FindIndex(x => x.UserId == GarteVel.Helpers.Settings.User.PartnerId) > -1)
                    {
                        IsUserFollowing = true;
                    }
                    else
                    {
                        IsUserFollowing = false;
                    }


                }


                // Without write permission there is no follow entry at all, whatever
                // IsUserFollowing holds.
                if (ModulePermission.Leave.CanWrite)
                {
                    if (IsUserFollowing)
                    {
                        // Ids 38 to 41 tell the bottom sheet adapter which action an entry
                        // triggers. The follow and unfollow entries share 41, and the title,
                        // colour and icon show which one applies.
                        BottomSheetFollowUnfollow.Add(new BottomSheet
                        {
                            Id = 41,
                            Name = Resources.GetString(Resource.String.UnFollowLeave),
                            NameColor = new Color(ContextCompat.GetColor(this, Resource.Color.unfollow)),
                            Description = LocalizeStrings.LocalizationResources.UnFollowLeaveDescription,
                            Image = Resource.Drawable.un_follow
                        });
                    }
                    else
                    {
                        BottomSheetFollowUnfollow.Add(new BottomSheet
                        {
                            Id = 41,
                            Name = Resources.GetString(Resource.String.FollowLeave),
                            NameColor = new Color(ContextCompat.GetColor(this, Resource.Color.emp_image_bg_color)),
                            Description = LocalizeStrings.LocalizationResources.FollowLeaveDescription,
                            Image = Resource.Drawable.follow
                        });
                    }
                }
                // Duplicate depends only on create permission, not on the leave's status.
                if (ModulePermission.Leave.CanCreate)
                {
                    BottomSheetFollowUnfollow.Add(new BottomSheet
                    {
                        Id = 38,
                        Name = Resources.GetString(Resource.String.Duplicate),
                        NameColor = new Color(ContextCompat.GetColor(this, Resource.Color.gallery_image_bg_color)),
                        Description = LocalizeStrings.LocalizationResources.DuplicateLeave,
                        Image = Resource.Drawable.duplicate
                    });
                }
                // Reset and confirm appear only when the view model's flags allow them and the
                // user has write permission. The list is rebuilt after each status change.
                if (ModulePermission.Leave.CanWrite && _leaveDetailViewModel.ShowResetButton)
                {
                    BottomSheetFollowUnfollow.Add(new BottomSheet
                    {
                        Id = 39,
                        Name = Resources.GetString(Resource.String.LeaveResetDraft),
                        NameColor = new Color(ContextCompat.GetColor(this, Resource.Color.status_orange)),
                        Description = LocalizeStrings.LocalizationResources.LeaveResetToDraft,
                        Image = Resource.Drawable.Reset
                    });
                }

                if(ModulePermission.Leave.CanWrite && _leaveDetailViewModel.ShowConfirmButton)
                {
                    BottomSheetFollowUnfollow.Add(new BottomSheet
                    {
                        Id = 40,
                        Name = Resources.GetString(Resource.String.OpportunityConvert),
                        NameColor = new Color(ContextCompat.GetColor(this, Resource.Color.description_text)),
                        Description = LocalizeStrings.LocalizationResources.ConvertToOpportunityDescription,
                        Image = Resource.Drawable.CRM
                    });
                }
                // The adapter is created once and later updated in place, so the recycler keeps
                // the same adapter instance.
                if (bottomSheetAdapter == null)
                {
                    // The first build attaches a new adapter to the bottom sheet recycler, and
                    // later builds pass the new list to UpdateItem.
                    bottomSheetAdapter = new BottomSheetAdapter(this, BottomSheetFollowUnfollow);
                    recyclerBottomSheet.SetAdapter(bottomSheetAdapter);
                }
                else
                {
                    bottomSheetAdapter.UpdateItem(BottomSheetFollowUnfollow);
                }

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Duplicate opens the same create screen as Edit with IsDuplicate added. It uses
        /// StartActivity rather than a request code, so this screen stays open when the copy is
        /// saved.
        /// </summary>
        public void DuplicateLeave()
        {
            try
            {
                var nextActivity = new Intent(this, typeof(CreateLeaveActivity));
                nextActivity.PutExtra("IsEdit", true);
                nextActivity.PutExtra("IsDuplicate", true);
                nextActivity.PutExtra("Leave", JsonConvert.SerializeObject(objLeave));
                nextActivity.PutExtra("LeaveId", objLeave.Id);
                StartActivity(nextActivity);
                Utils.EnterAnim(this);
                // The sheet is collapsed right after the create screen is launched.
                OverlayView_Click(null, null);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// UpdateLeaveStatus receives false for the reset and true for the confirm. The reset and
        /// confirm entries change only when ReloadAPI's background LoadTask reaches LoadApi, which
        /// rebuilds the bottom sheet. Offline, LoadTask returns early and the sheet keeps its old
        /// entries.
        /// </summary>
        public async void ResetLeave()
        {
            try
            {
                // The status update is awaited so that ReloadAPI reads the local data only after
                // it has finished.
                await _leaveDetailViewModel.UpdateLeaveStatus(false);
                ReloadAPI();
                OverlayView_Click(null, null);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// This is identical to ResetLeave except that it passes true to UpdateLeaveStatus.
        /// </summary>
        public async void ConfirmLeave()
        {
            try
            {
                await _leaveDetailViewModel.UpdateLeaveStatus(true);
                ReloadAPI();
                OverlayView_Click(null, null);

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The spinner starts at once. LoadTask and BindData catch their own exceptions, so the
        /// flag reset and the spinner stop below are normally reached.
        /// </summary>
        async void SwipeRefreshLayout_Refresh(object sender, EventArgs e)
        {
            try
            {
                // This guard ignores refresh gestures while a previous refresh is still running.
                if (refreshInProgress == false)
                {
                    refreshInProgress = true;

                    swipeRefreshLayout.Refreshing = true;

                    try
                    {
                        if (GarteVel.Droid.Utils.IsNetworkAvailable)
                        {
                            await LoadTask();
                        }
                        else
                        {
                            // Offline, the list is redrawn from the messages already held.
                            BindData(_lstLeaveMessage);
                        }
                        refreshInProgress = false;


                        // The flag is cleared before the spinner stops, so the next pull can start
                        // another refresh.
                        if (swipeRefreshLayout != null)
                        {
                            swipeRefreshLayout.Refreshing = false;
                        }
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
        /// e.Text is the field's whole current text. Text that is only spaces, such as "   ", trims
        /// to length 0 and disables send unless some pending list has items.
        /// </summary>
        private void EdtWrite_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                if (e.Text.ToString().Trim().Count() > 0 || _lstGallery.Count + _lstCamera.Count + _lstAttach.Count > 0)
                {
                    imgSend.Enabled = true;
                    imgSend.SetColorFilter(GarteVel.Droid.Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.SrcAtop);
                }
                else
                {
                    imgSend.Enabled = false;
                    imgSend.SetColorFilter(GarteVel.Droid.Utils.SetBackgroundColorAlpha(80), Android.Graphics.PorterDuff.Mode.SrcAtop);

                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        
        /// <summary>
        /// The follower dialog gets the current followers as JSON and the leave id. objLeave must
        /// be loaded, or the Id access throws into the catch and no dialog opens.
        /// </summary>
        private void RltFollow_Click(object sender, EventArgs e)
        {
            try
            {
                fragmentTransaction = SupportFragmentManager.BeginTransaction();

                // Any dialog already shown under the "dialog" tag is removed before the new one is
                // added, so only one is ever open.
                fragmentPrev = SupportFragmentManager.FindFragmentByTag("dialog");
                if (fragmentPrev != null)
                    fragmentTransaction.Remove(fragmentPrev);


                // With the transaction on the back stack, Back closes the dialog before it reaches
                // this activity.
                fragmentTransaction.AddToBackStack(null);

                Bundle bundle = new Bundle();
                bundle.PutString("LeaveFollower", JsonConvert.SerializeObject(_lstLeaveFollower));
                bundle.PutInt("LeaveId", objLeave.Id);
                var newFragment = LeaveDetailsFollowerDialogFragment.NewInstace(bundle);
                newFragment.Show(fragmentTransaction, "dialog");
                // The fragment raises ReloadData after followers change, and the screen then
                // reloads its data.
                newFragment.ReloadData += ReloadAPI;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// ReloadAPI runs after a follow change in the dialog and after a status change. The loader
        /// is not shown here, so the current content stays visible during the refresh.
        /// </summary>
        private void ReloadAPI()
        {
            try
            {
                // Data is read from the view model's local store first, and then LoadTask
                // refreshes it from the server without await.
                _leaveDetailViewModel.GetItem();
                _leaveDetailViewModel.GetFollowers();

                objLeave = _leaveDetailViewModel.Item;
                _lstLeaveMessage = _leaveDetailViewModel.LeaveMessageItems;
                _lstLeaveFollower = _leaveDetailViewModel.LeaveFollowerItems;
                SetFollowerView();
                // Without await, ReloadAPI returns before the server data arrives, and LoadTask
                // updates the view when it does.
                LoadTask();

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Overlays the view click.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void OverlayView_Click(object sender, EventArgs e)
        {
            try
            {
                // Collapsing with PeekHeight 0 hides the sheet completely. Back, duplicate, reset,
                // confirm and the follow toggle all call this with null arguments.
                sheetBehavior.State = BottomSheetBehavior.StateCollapsed;
                overlayView.Visibility = ViewStates.Gone;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The gallery button opens the gallery picker when nothing is pending, and a review dialog
        /// of the pending picks otherwise.
        /// </summary>
        private void ImgGallery_Click(object sender, EventArgs e)
        {
            try
            {
                isFromAttachment = true;
                // A visible badge means items are already picked. The click then opens the review
                // dialog instead of the picker.
                if (txtBadgeGallery.Visibility == ViewStates.Visible)
                {
                    fragmentTransaction = SupportFragmentManager.BeginTransaction();

                    fragmentPrev = SupportFragmentManager.FindFragmentByTag("dialog");
                    if (fragmentPrev != null)
                        fragmentTransaction.Remove(fragmentPrev);


                    fragmentTransaction.AddToBackStack(null);

                    Bundle bundle = new Bundle();
                    // The dialog receives the list as JSON, so it works on its own copies and
                    // returns changes only through GalleryUpdatedData.
                    bundle.PutString("Gallery", JsonConvert.SerializeObject(_lstGallery));
                    // IsGallery 0 marks gallery items and 2 marks camera items. GalleryUpdateItem
                    // branches on the same values when the dialog returns the edited list.
                    bundle.PutInt("IsGallery", 0);
                    var newFragment = GalleryDialogFragment.NewInstace(bundle);
                    newFragment.Show(fragmentTransaction, "dialog");
                    newFragment.GalleryUpdatedData += GalleryUpdateItem;
                }
                else
                {
                    // Runtime permission checks are needed only on API 23 and later. Older
                    // versions grant permissions at install time.
                    if ((int)Build.VERSION.SdkInt >= 23)
                    {
                        try
                        {
                            // Only read access is checked, while the request asks for both read
                            // and write storage access.
                            if (CheckSelfPermission(Manifest.Permission.ReadExternalStorage) == (int)Android.Content.PM.Permission.Granted)
                            {
                                OpenGallery(this, RequestGalleryId);
                            }
                            else
                            {
                                RequestPermissions(PermissionsStorage, RequestGalleryId);

                            }
                        }
                        catch (Exception ex)
                        {
                            ex.LogException();
                        }
                    }
                    else
                    {
                        OpenGallery(this, RequestGalleryId);
                    }
                }
                // The strip is hidden on every click, whichever branch ran.
                recyclerViewGallery.Visibility = ViewStates.Gone;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Galleries the update item.
        /// </summary>
        /// <param name="arg1">Arg1.</param>
        /// <param name="arg2">Arg2.</param>
        private void GalleryUpdateItem(int arg1, List<GalleryImageModel> arg2)
        {
            try
            {
                // The dialog's edited list replaces the matching local list, so removals in the
                // dialog carry through to sending.
                if (arg1 == 0)
                {
                    if (arg2.Count > 0)
                    {
                        txtBadgeGallery.Visibility = ViewStates.Visible;
                        txtBadgeGallery.Text = arg2.Count.ToString();
                        txtBadgeGallery.Background = DrawableUtils.CustomDrawable(Color.Transparent, 0, 0, GarteVel.Droid.Utils.TopNavBackgroundColor.ToArgb(), true);
                        imgSend.Enabled = true;
                        imgSend.SetColorFilter(GarteVel.Droid.Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.SrcAtop);
                    }
                    else
                    {
                        txtBadgeGallery.Visibility = ViewStates.Gone;
                        imgSend.Enabled = edtWrite.Text.Trim().Length > 0 || _lstCamera.Count + _lstAttach.Count > 0;
                        imgSend.SetColorFilter(imgSend.Enabled ? GarteVel.Droid.Utils.TopNavBackgroundColor : GarteVel.Droid.Utils.SetBackgroundColorAlpha(80), Android.Graphics.PorterDuff.Mode.SrcAtop);

                    }
                    // The list is replaced by the dialog's list object, so later clears and sends
                    // use the dialog's edit.
                    _lstGallery = arg2;
                }
                else if (arg1 == 2)
                {
                    if (arg2.Count > 0)
                    {
                        txtBadgeCamera.Visibility = ViewStates.Visible;
                        txtBadgeCamera.Text = arg2.Count.ToString();
                        txtBadgeCamera.Background = DrawableUtils.CustomDrawable(Color.Transparent, 0, 0, GarteVel.Droid.Utils.TopNavBackgroundColor.ToArgb(), true);
                        imgSend.Enabled = true;
                        imgSend.SetColorFilter(GarteVel.Droid.Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.SrcAtop);
                    }
                    else
                    {
                        txtBadgeCamera.Visibility = ViewStates.Gone;
                        imgSend.Enabled = edtWrite.Text.Trim().Length > 0 || _lstGallery.Count + _lstAttach.Count > 0;
                        imgSend.SetColorFilter(imgSend.Enabled ? GarteVel.Droid.Utils.TopNavBackgroundColor : GarteVel.Droid.Utils.SetBackgroundColorAlpha(80), Android.Graphics.PorterDuff.Mode.SrcAtop);

                    }
                    // The camera list is replaced the same way, after the badge and send state
                    // have been recomputed.
                    _lstCamera = arg2;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// This follows the gallery click, with the camera list, IsGallery 2 and the camera
        /// permission in place of storage.
        /// </summary>
        private void ImgCamera_Click(object sender, EventArgs e)
        {
            try
            {
                isFromAttachment = true;
                if (txtBadgeCamera.Visibility == ViewStates.Visible)
                {
                    fragmentTransaction = SupportFragmentManager.BeginTransaction();

                    fragmentPrev = SupportFragmentManager.FindFragmentByTag("dialog");
                    if (fragmentPrev != null)
                        fragmentTransaction.Remove(fragmentPrev);


                    fragmentTransaction.AddToBackStack(null);

                    Bundle bundle = new Bundle();
                    bundle.PutString("Gallery", JsonConvert.SerializeObject(_lstCamera));
                    // IsGallery 2 makes GalleryUpdateItem write the edited list back to the camera
                    // list.
                    bundle.PutInt("IsGallery", 2);
                    var newFragment = GalleryDialogFragment.NewInstace(bundle);
                    newFragment.Show(fragmentTransaction, "dialog");
                    newFragment.GalleryUpdatedData += GalleryUpdateItem;
                }
                else
                {
                    if ((int)Build.VERSION.SdkInt >= 23)
                    {
                        try
                        {
                            // Only the Camera permission is checked, but the request asks for
                            // camera and storage access together.
                            if (CheckSelfPermission(Manifest.Permission.Camera) == (int)Android.Content.PM.Permission.Granted)
                            {
                                OpenCamera();
                            }
                            else
                            {
                                RequestPermissions(PermissionsCamera, RequestCameraId);

                            }
                        }
                        catch (Exception ex)
                        {
                            ex.LogException();
                        }
                    }
                    else
                    {
                        OpenCamera();
                    }
                }
                recyclerViewGallery.Visibility = ViewStates.Gone;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The attachment button opens the review dialog when documents are pending and the
        /// document picker otherwise. The gallery strip is left as it is.
        /// </summary>
        private void ImgAttachment_Click(object sender, EventArgs e)
        {
            try
            {
                isFromAttachment = true;
                if (txtBadgeAttachment.Visibility == ViewStates.Visible)
                {
                    fragmentTransaction = SupportFragmentManager.BeginTransaction();

                    fragmentPrev = SupportFragmentManager.FindFragmentByTag("dialog");
                    if (fragmentPrev != null)
                        fragmentTransaction.Remove(fragmentPrev);


                    fragmentTransaction.AddToBackStack(null);

                    Bundle bundle = new Bundle();
                    bundle.PutString("Gallery", JsonConvert.SerializeObject(_lstAttach));
                    // IsGallery 3 marks file attachments. Their result goes to AttachUpdateItem,
                    // which ignores arg1.
                    bundle.PutInt("IsGallery", 3);
                    var newFragment = GalleryDialogFragment.NewInstace(bundle);
                    newFragment.Show(fragmentTransaction, "dialog");
                    // Attachments go to a separate handler, so the edited list never reaches
                    // GalleryUpdateItem.
                    newFragment.GalleryUpdatedData += AttachUpdateItem;
                }
                else
                {
                    if ((int)Build.VERSION.SdkInt >= 23)
                    {
                        try
                        {
                            if (CheckSelfPermission(Manifest.Permission.ReadExternalStorage) == (int)Android.Content.PM.Permission.Granted)
                            {
                                OpenAttachments();
                            }
                            else
                            {
                                RequestPermissions(PermissionsStorage, RequestAttachmentId);

                            }
                        }
                        catch (Exception ex)
                        {
                            ex.LogException();
                        }
                    }
                    else
                    {
                        OpenAttachments();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Whatever arg1 holds, this always updates the attachment badge and replaces the
        /// attachment list.
        /// </summary>
        private void AttachUpdateItem(int arg1, List<GalleryImageModel> arg2)
        {
            try
            {
                if (arg2.Count > 0)
                {
                    txtBadgeAttachment.Visibility = ViewStates.Visible;
                    txtBadgeAttachment.Text = arg2.Count.ToString();
                    txtBadgeAttachment.Background = DrawableUtils.CustomDrawable(Color.Transparent, 0, 0, GarteVel.Droid.Utils.TopNavBackgroundColor.ToArgb(), true);
                    imgSend.Enabled = true;
                    imgSend.SetColorFilter(GarteVel.Droid.Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.SrcAtop);
                }
                else
                {
                    txtBadgeAttachment.Visibility = ViewStates.Gone;
                    imgSend.Enabled = edtWrite.Text.Trim().Length > 0 || _lstGallery.Count + _lstCamera.Count > 0;
                    imgSend.SetColorFilter(imgSend.Enabled ? GarteVel.Droid.Utils.TopNavBackgroundColor : GarteVel.Droid.Utils.SetBackgroundColorAlpha(80), Android.Graphics.PorterDuff.Mode.SrcAtop);

                }
                // The list is assigned after the badge update, and the fallback check there reads
                // only the gallery and camera lists.
                _lstAttach = arg2;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Documents are picked with ACTION_OPEN_DOCUMENT, so results arrive as content URIs that
        /// getPDFPath resolves.
        /// </summary>
        void OpenAttachments()
        {
            try
            {
                Intent intent = new Intent(Intent.ActionOpenDocument);
                intent.AddCategory(Intent.CategoryOpenable);
                // Setting the type to any type and listing the MIME types in the extra limits the
                // picker to plain text and application types such as application/pdf.
                string[] mimetypes = { "text/plain", "application/*" };
                intent.SetType("*/*");
                intent.PutExtra(Intent.ExtraMimeTypes, mimetypes);
                // Multiple selection makes the result arrive in ClipData, which OnActivityResult
                // reads.
                intent.PutExtra(Intent.ExtraAllowMultiple, true);
                StartActivityForResult(intent, 3);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Taps on a disabled send button are ignored here.
        /// </summary>
        private void ImgSend_Click(object sender, EventArgs e)
        {
            try
            {
                // The Enabled check follows the latest text or badge update. Each of those updates
                // disables the send button only when the text and every list are empty.
                if (imgSend.Enabled)
                {
                    PostAttachments();

                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// PostAttachments does nothing when offline, leaving the text and pending items in place.
        /// Online, the attachments are appended in a fixed order: camera photos, then gallery
        /// items, then documents.
        /// </summary>
        private async void PostAttachments()
        {
            try
            {
                if (GarteVel.Droid.Utils.IsNetworkAvailable)
                {
                    // Clearing first drops leftovers from a failed earlier send, so nothing is
                    // sent twice.
                    _leaveDetailViewModel.MessageAttachments.Clear();
                    // Camera and gallery images are resized to 400 by 400 before base64 encoding.
                    // Videos and file attachments are encoded at full size.
                    if (_lstCamera.Count > 0)
                    {
                        foreach (var item in _lstCamera)
                        {
                            // Each photo is read from its saved path, and its file name becomes
                            // the attachment name.
                            byte[] image = Utils.GetByteFromImagePath(item.Image);
                            _leaveDetailViewModel.MessageAttachments.Add(new GarteVel.Models.MessageAttachmentModel
                            {
                                FileName = System.IO.Path.GetFileName(item.Image),
                                ImageData = Convert.ToBase64String(GarteVel.Droid.Utils.ResizeImage(image, 400, 400))
                            });
                        }
                    }
                    if (_lstGallery.Count > 0)
                    {
                        foreach (var item in _lstGallery)
                        {
                            if (item.IsVideo)
                            {
                                // For a video, the bytes are read from ImageUrl, the video file,
                                // not from Image, which is its thumbnail.
                                byte[] videoData = Utils.GetByteFromImagePath(item.ImageUrl);
                                _leaveDetailViewModel.MessageAttachments.Add(new GarteVel.Models.MessageAttachmentModel
                                {
                                    FileName = System.IO.Path.GetFileName(item.ImageUrl),
                                    ImageData = Convert.ToBase64String(videoData)
                                });
                            }
                            else
                            {
                                byte[] image = Utils.GetByteFromImagePath(item.Image);
                                _leaveDetailViewModel.MessageAttachments.Add(new GarteVel.Models.MessageAttachmentModel
                                {
                                    FileName = System.IO.Path.GetFileName(item.Image),
                                    ImageData = Convert.ToBase64String(GarteVel.Droid.Utils.ResizeImage(image, 400, 400))
                                });
                            }
                        }
                    }
                    if (_lstAttach.Count > 0)
                    {
                        foreach (var item in _lstAttach)
                        {
                            // Documents are encoded without resizing, whatever their type.
                            byte[] image = Utils.GetByteFromImagePath(item.Image);
                            _leaveDetailViewModel.MessageAttachments.Add(new GarteVel.Models.MessageAttachmentModel
                            {
                                FileName = System.IO.Path.GetFileName(item.Image),
                                ImageData = Convert.ToBase64String(image.ToArray())
                            });
                        }
                    }

                    // The view model's list is rebuilt on each send and cleared after a successful
                    // one. After a failure the local lists and badges are left as they were.
                    var complete = await _leaveDetailViewModel.SendMessage(edtWrite.Text);
                    if (complete)
                    {
                        edtWrite.Text = string.Empty;
                        // The message list is taken again from the view model so that the thread
                        // shows the new message.
                        _lstLeaveMessage = _leaveDetailViewModel.LeaveMessageItems;
                        BindData(_lstLeaveMessage);
                        _leaveDetailViewModel.MessageAttachments.Clear();
                        _lstCamera.Clear();
                        _lstGallery.Clear();
                        _lstAttach.Clear();
                        // With all lists cleared and the text empty, each badge update hides its
                        // badge and leaves send disabled and dimmed.
                        UpdateCameraBadgeCount();
                        UpdateGalleryBadgeCount();
                        UpdateAttachBadgeCount();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Each capture goes to a new .jpg file under a "GarteVel" folder in external storage, and
        /// the result arrives with request code 2.
        /// </summary>
        private void OpenCamera()
        {
            try
            {
                // Each photo is written to a new file under external storage.
                var dirPath = global::Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + "/GarteVel/";

                Java.IO.File directory = new Java.IO.File(dirPath);
                if (!directory.Exists())
                {
                    // Mkdirs creates the folder together with any missing parent folders.
                    directory.Mkdirs();
                }
                Intent intent = new Intent(MediaStore.ActionImageCapture);
                // DateTime.Now.Ticks counts 100-nanosecond intervals, so separate captures get
                // separate file names.
                _filename = dirPath + "GarteVel_" + DateTime.Now.Ticks + ".jpg";
                photo = new Java.IO.File(_filename);
                if (photo != null)
                {
                    // The camera app writes the full image to this file URI, and OnActivityResult
                    // reads it from the photo field.
                    intent.PutExtra(MediaStore.ExtraOutput, Android.Net.Uri.FromFile(photo));
                    // Request code 2 is the value the camera branch of OnActivityResult matches.
                    StartActivityForResult(intent, 2);
                    Utils.EnterAnim(this);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

        }

        /// <summary>
        /// The gallery picker accepts images and videos, with multiple selection, through the
        /// system document picker.
        /// </summary>
        private void OpenGallery(Android.App.Activity activity, int GalleryrequestCode)
        {

            try
            {
                Intent intent = new Intent(Intent.ActionOpenDocument);
                intent.AddCategory(Intent.CategoryOpenable);
                
                // Listing both image and video types lets OnActivityResult receive videos, which
                // it detects by MIME type.
                string[] mimetypes = { "image/*", "video/*" };
                intent.SetType("*/*");
                intent.PutExtra(Intent.ExtraMimeTypes, mimetypes);
                intent.PutExtra(Intent.ExtraAllowMultiple, true);
                // A chooser wraps the document intent. The request code is passed through, so the
                // result is still matched by OnActivityResult.
                StartActivityForResult(Intent.CreateChooser(intent, "Select Image"), GalleryrequestCode);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
          
        }

        /// <summary>
        /// LoadTask is the full refresh path: the leave itself, then messages and followers.
        /// Offline, it does nothing.
        /// </summary>
        private async Task LoadTask()
        {
            try
            {
                // When offline, the loader is hidden and the cached view is left as is.
                if (!GarteVel.Droid.Utils.IsNetworkAvailable)
                {
                    lnrLoader.Visibility = ViewStates.Gone;
                    return;
                }
                // The leave is loaded first so that LoadApi can take Item from the view model
                // after messages and followers arrive.
                await _leaveDetailViewModel.LoadLeaveAsync();
                await LoadApi();
            }
            catch (Exception ex)
            {
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// Messages and followers are fetched one after the other, and the view is rebuilt after
        /// both.
        /// </summary>
        private async Task LoadApi()
        {
            try
            {
                if (!GarteVel.Droid.Utils.IsNetworkAvailable)
                {
                    lnrLoader.Visibility = ViewStates.Gone;
                    return;
                }
                await _leaveDetailViewModel.LoadMessageAsync();

                await _leaveDetailViewModel.LoadFollowerAsync();
                // The view is updated only after both messages and followers have loaded. A
                // failure in either skips all UI updates except hiding the loader.
                lnrLoader.Visibility = ViewStates.Gone;
                objLeave = _leaveDetailViewModel.Item;
                // InvalidateOptionsMenu reruns OnCreateOptionsMenu, so the Edit item follows the
                // freshly loaded status.
                InvalidateOptionsMenu();
                _lstLeaveMessage = _leaveDetailViewModel.LeaveMessageItems;
                _lstLeaveFollower = _leaveDetailViewModel.LeaveFollowerItems;
                SetFollowerView();
                BindData(_lstLeaveMessage);
                // The bottom sheet is rebuilt last, because it reads the view model's follower
                // list and status flags.
                SetBottomSheet();

            }
            catch (Exception ex)
            {
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// SetFollowerView has three cases: no followers shows only the plus icon, one follower
        /// shows an avatar without a count, and more show an avatar and a count.
        /// </summary>
        private void SetFollowerView()
        {
            try
            {
                rltFollow.Visibility = ViewStates.Visible;

                // The first follower is shown as the avatar, and the count covers only the others.
                // For example, 4 followers show one avatar and "3". The right margin is 55dp when
                // the count is visible and 33dp when only the avatar is shown.
                if (_lstLeaveFollower.Count > 1)
                {
                    txtFollowCount.Visibility = ViewStates.Visible;
                    txtFollowCount.Text = (_lstLeaveFollower.Count - 1).ToString();
                    imgPlus.Visibility = ViewStates.Visible;
                    imgFollowProfile.Visibility = ViewStates.Visible;
                    RelativeLayout.LayoutParams layoutParams = (RelativeLayout.LayoutParams)imgFollowProfile.LayoutParameters;
                    layoutParams.RightMargin = GarteVel.Droid.Utils.DpToPixels(55);
                    imgFollowProfile.LayoutParameters = layoutParams;
                    // The follower's image is loaded from its URL, with the user_profile drawable
                    // as the fallback image.
                    imgFollowProfile.SetRemoteImage(_lstLeaveFollower[0].ImageUrl, true, false, ContextCompat.GetDrawable(this, Resource.Drawable.user_profile));
                }
                else if (_lstLeaveFollower.Count == 0)
                {
                    // With no followers, the avatar and the count are hidden and only the plus
                    // icon remains.
                    txtFollowCount.Visibility = ViewStates.Gone;
                    imgFollowProfile.Visibility = ViewStates.Gone;
                    imgPlus.Visibility = ViewStates.Visible;
                }
                else
                {
                    txtFollowCount.Visibility = ViewStates.Gone;
                    imgPlus.Visibility = ViewStates.Visible;
                    imgFollowProfile.Visibility = ViewStates.Visible;
                    RelativeLayout.LayoutParams layoutParams = (RelativeLayout.LayoutParams)imgFollowProfile.LayoutParameters;
                    layoutParams.RightMargin = GarteVel.Droid.Utils.DpToPixels(33);
                    imgFollowProfile.LayoutParameters = layoutParams;
                    imgFollowProfile.SetRemoteImage(_lstLeaveFollower[0].ImageUrl, true, false, ContextCompat.GetDrawable(this, Resource.Drawable.user_profile));
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The adapter is created once and then updated with the new list and leave, so the scroll
        /// position survives reloads.
        /// </summary>
        private void BindData(List<LeaveMessageModel> lstTaskMessage)
        {
            try
            {
                if (leaveDetailsAdapter == null)
                {
                    leaveDetailsAdapter = new LeaveDetailsAdapter(this, lstTaskMessage, objLeave);
                    recyclerViewLeaveDetails.SetAdapter(leaveDetailsAdapter);
                }
                else
                {
                    // The current objLeave goes to the adapter on every rebind along with the
                    // messages.
                    leaveDetailsAdapter.UpdateItems(lstTaskMessage, objLeave);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Only the follow or unfollow item is handled here. Returning false lets other popup items
        /// fall through to their default handling.
        /// </summary>
        public bool OnMenuItemClick(IMenuItem item)
        {
            var id = item.ItemId;

            if (id == Resource.Id.menu_follow_unfollow)
            {
                LeaveFollowUnfollow();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Offline, nothing happens and the sheet stays open. Online, the user is unfollowed or
        /// followed by their PartnerId, depending on IsUserFollowing.
        /// </summary>
        public async void LeaveFollowUnfollow()
        {
            try
            {
                if (GarteVel.Droid.Utils.IsNetworkAvailable)
                {
                    if (IsUserFollowing)
                    {
                        // The follower list is refreshed only when the call reports success. The
                        // bottom sheet is rebuilt either way, so its label follows
                        // IsUserFollowing.
                        bool complete = await _leaveDetailViewModel.UnFollowLeaveAsync(GarteVel.Helpers.Settings.User.PartnerId);
                        if (complete)
                        {
                            _lstLeaveFollower = _leaveDetailViewModel.LeaveFollowerItems;
                            SetFollowerView();
                        }

                    }
                    else
                    {
                        var complete = await _leaveDetailViewModel.FollowLeaveAsync(GarteVel.Helpers.Settings.User.PartnerId);
                        if (complete)
                        {
                            _lstLeaveFollower = _leaveDetailViewModel.LeaveFollowerItems;
                            SetFollowerView();
                        }
                    }
                    // Rebuilding the sheet recomputes IsUserFollowing from the view model's
                    // followers, so after a successful call the next tap reverses it.
                    SetBottomSheet();
                    OverlayView_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                // The loading indicator is dismissed here in case the follow call failed while it
                // was showing.
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }

        /// <summary>
        /// Offline, the delete returns silently. Otherwise it waits for the server's answer before
        /// closing anything.
        /// </summary>
        async void DeleteLeave()
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                    return;

                // On a successful delete the screen closes through the normal back path.
                var taskDeleteComplete = await _leaveDetailViewModel.DeleteLeaveAsync();

                // A failed delete leaves the screen open without a message.
                if (taskDeleteComplete)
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
        /// Only the floating button is registered with this listener. For example, a tap while
        /// collapsed expands the sheet and shows the overlay, and a second tap collapses and hides
        /// both.
        /// </summary>
        public void OnClick(View v)
        {
            try
            {
                // IsFabExpanded is read before the state changes, so the bottom sheet and overlay
                // switch together between expanded and collapsed.
                sheetBehavior.State = IsFabExpanded ? (BottomSheetBehavior.StateCollapsed) : BottomSheetBehavior.StateExpanded;
                overlayView.Visibility = IsFabExpanded ? ViewStates.Gone : ViewStates.Visible;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

        }


    }
}
