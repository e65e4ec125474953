/*
 * Shows one employee's detail screen, with the employee, its followers and its message thread, and
 * lets the user post a message with text, camera photos, gallery images or videos, and documents.
 * OnCreate binds the views and builds an EmployeeDetailViewModel from the "EmployeeId" intent
 * extra. OnResume attaches the handlers and runs ApiCall, which shows cached data and then
 * refreshes through LoadApi into SetFollowerView and BindData. Picker results arrive in
 * OnActivityResult and fill three pending lists, whose counts drive the badges and the Send
 * button. PostAttachments encodes and sends those lists and then empties them. isFromAttachment is
 * set by each picker tap so that the OnResume after a picker or dialog does not reload the data.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter.Employee;
using GarteVel.Droid.Fragments;
using GarteVel.Droid.Fragments.Employee;
using GarteVel.Droid.Helper;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.ViewModels;
using Java.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Square.Picasso;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using static Android.Content.PM.PackageManager;
using Path = System.IO.Path;

namespace GarteVel.Droid.Activity.Employee
{
    /// <summary>
    /// Pending picks and the camera target file live only in fields and are never saved to a
    /// Bundle. The portrait lock stops rotation from recreating the activity and losing them.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class EmployeeDetailsActivity : BaseActivity
    {
        /// <summary>
        /// View references found once in OnCreate; every handler and loader method below reads
        /// them.
        /// </summary>
        private EditText edtWrite;
        private LinearLayout lnrLoader;
        private ImageView imgGallery, imgAttachment, imgCamera, imgSend, imgFollowProfile, imgPlus;
        private RelativeLayout rltFollow;
        private TextView txtBadgeGallery, txtBadgeCamera, txtFollowCount, txtBadgeAttachment;
        /// <summary>
        /// OpenCamera sets this to the full path of the file it creates. The camera result branch
        /// then replaces it with the bare file name.
        /// </summary>
        private string _filename = string.Empty;
        private RecyclerView recyclerViewEmployeeDetails;
        private RecyclerView recyclerViewGallery;
        /// <summary>
        /// Tag list handed to the adapter. ApiCall and LoadApi point it at the view model's
        /// Item.Tags, and the code 5 result branch refills it from the local store.
        /// </summary>
        private List<EmployeeTagModel> _lstUpdatedTag = new List<EmployeeTagModel>();
        /// <summary>
        /// Permission request codes. They are passed to RequestPermissions and matched in
        /// OnRequestPermissionsResult. RequestGalleryId is also reused as the gallery
        /// activity-result code.
        /// </summary>
        private const int RequestCameraId = 0;
        private const int RequestGalleryId = 1;
        private const int RequestAttachmentId = 2;
        /// <summary>
        /// The camera request also asks for storage access, because OpenCamera writes the photo to
        /// a file on external storage.
        /// </summary>
        private readonly string[] PermissionsCamera = {
            Android.Manifest.Permission.Camera,
            Android.Manifest.Permission.ReadExternalStorage,
            Android.Manifest.Permission.WriteExternalStorage
        };

        /// <summary>
        /// Used by both the gallery picker and the document picker, which only read files.
        /// </summary>
        private readonly string[] PermissionsStorage = {
            Android.Manifest.Permission.ReadExternalStorage,
            Android.Manifest.Permission.WriteExternalStorage
        };

        /// <summary>
        /// Pending gallery picks. Each entry's Image is a local path. For a video, Image holds the
        /// thumbnail, ImageUrl holds the video file and IsVideo is true.
        /// </summary>
        private List<GalleryImageModel> _lstGallery = new List<GalleryImageModel>();
        /// <summary>
        /// Pending camera photos. Each result appends one entry whose Image is the saved photo
        /// path.
        /// </summary>
        private List<GalleryImageModel> _lstCamera = new List<GalleryImageModel>();
        /// <summary>
        /// Pending documents. Image holds the resolved local path that PostAttachments reads.
        /// </summary>
        private List<GalleryImageModel> _lstAttach = new List<GalleryImageModel>();
        /// <summary>
        /// Target file for the current capture. OpenCamera sets it, and the code 2 result branch
        /// reads it back, because the camera writes there instead of returning data.
        /// </summary>
        private Java.IO.File photo;

        /// <summary>
        /// Shortcut to the view model's current employee.
        /// </summary>
        private EmployeeModel Item => _employeeDetailViewModel.Item;

        /// <summary>
        /// Loaded employee. Its Id is used by the edit menu item, the follower dialog and the tag
        /// reload after code 5. It stays null until ApiCall has run GetItem.
        /// </summary>
        private EmployeeModel objEmployeedetail;
        /// <summary>
        /// Points at the view model's follower list. SetFollowerView and BindData read its Count,
        /// so it has to be assigned before either of them runs.
        /// </summary>
        public List<EmployeeFollowerModel> _lstEmployeeFollower;
        private List<EmployeeMessageModel> _lstEmployeeMessage;
        private SwipeRefreshLayout swipeRefreshEmployeeDetails;
        /// <summary>
        /// Set while a pull-to-refresh load is running, so that overlapping pulls are ignored.
        /// </summary>
        private bool refreshInProgress;
        /// <summary>
        /// Set to true by the gallery, camera and attachment taps. ApiCall reads it on the next
        /// resume and resets it to false.
        /// </summary>
        private bool isFromAttachment;
        /// <summary>
        /// Created lazily by BindData the first time the thread has messages, and updated in place
        /// after that.
        /// </summary>
        private EmployeeDetailsAdapter employeedetailsadapter;
        /// <summary>
        /// Read from the intent in OnCreate; it falls back to 0 when the extra is missing.
        /// </summary>
        private int _employeeId;
        /// <summary>
        /// True when the signed-in user's PartnerId appears among the followers. FollowerEmployee
        /// uses it to choose between unfollow and follow.
        /// </summary>
        public bool IsUserFollowing;
        public EmployeeDetailViewModel _employeeDetailViewModel;
        /// <summary>
        /// Shared by every dialog opener: each opener starts a new transaction here and first
        /// removes any fragment tagged "dialog".
        /// </summary>
        private Android.Support.V4.App.FragmentTransaction fragmentTransaction;
        private Android.Support.V4.App.Fragment fragmentPrev;

        /// <summary>
        /// The whole setup runs inside one try block. An exception is logged and OnCreate returns,
        /// which leaves any later view field unset.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);

                SetContentView(Resource.Layout.EmployeeDetailsLayout);
                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                var txtTitle = FindViewById<TextView>(Resource.Id.txtTitle);

                SetUpActionBar(toolbar, txtTitle, Resources.GetString(Resource.String.title_employees_details));

                txtTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                var toolRelative = FindViewById<RelativeLayout>(Resource.Id.toolRelative);
                SetToolRelative(toolRelative);
                var imgSearch = FindViewById<ImageView>(Resource.Id.imgSearch);
                recyclerViewEmployeeDetails = FindViewById<RecyclerView>(Resource.Id.recyclerViewEmployeeDetails);
                swipeRefreshEmployeeDetails = FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshEmployeeDetails);
                // Utils.colorSchemes supplies the spinner colors of the pull-to-refresh indicator.
                swipeRefreshEmployeeDetails.SetColorSchemeColors(Utils.colorSchemes);
                edtWrite = FindViewById<EditText>(Resource.Id.edtWrite);
                recyclerViewGallery = FindViewById<RecyclerView>(Resource.Id.recyclerViewGallery);
                imgGallery = FindViewById<ImageView>(Resource.Id.imgGallery);
                imgAttachment = FindViewById<ImageView>(Resource.Id.imgAttachment);
                imgCamera = FindViewById<ImageView>(Resource.Id.imgCamera);
                imgSend = FindViewById<ImageView>(Resource.Id.imgSend);
                txtBadgeGallery = FindViewById<TextView>(Resource.Id.txtBadgeGallery);
                txtBadgeCamera = FindViewById<TextView>(Resource.Id.txtBadgeCamera);
                txtBadgeAttachment = FindViewById<TextView>(Resource.Id.txtBadgeAttachment);
                imgPlus = FindViewById<ImageView>(Resource.Id.imgPlus);
                imgFollowProfile = FindViewById<ImageView>(Resource.Id.imgFollowProfile);
                txtFollowCount = FindViewById<TextView>(Resource.Id.txtFollowCount);
                rltFollow = FindViewById<RelativeLayout>(Resource.Id.rltFollow);
                lnrLoader = FindViewById<LinearLayout>(Resource.Id.lnrLoader);
                // The follower header stays hidden until SetFollowerView runs after data has been
                // loaded, so it cannot be tapped before objEmployeedetail exists.
                rltFollow.Visibility = ViewStates.Gone;

                txtBadgeGallery.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtBadgeCamera.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtBadgeAttachment.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                var progress = FindViewById<ProgressBar>(Resource.Id.progressLoadMore);
                // Tints the load-more spinner with the top navigation color by multiplying it into
                // the drawable.
                progress.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                edtWrite.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                // The message thread scrolls vertically, and the preview strip at 128 scrolls
                // horizontally.
                recyclerViewEmployeeDetails.SetLayoutManager(new LinearLayoutManager(this));
                recyclerViewGallery.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false));
                StrictMode.VmPolicy.Builder builder = new StrictMode.VmPolicy.Builder();
                StrictMode.SetVmPolicy(builder.Build());
                // Send starts disabled and dimmed to alpha 80. It turns on only once there is text
                // or a pending pick.
                imgSend.Enabled = false;
                imgSend.SetColorFilter(Utils.SetBackgroundColorAlpha(80), PorterDuff.Mode.SrcAtop);
                _employeeId = Intent.GetIntExtra("EmployeeId", 0);
                // RefId tells the view model which employee its load, send and follow calls work
                // on.
                _employeeDetailViewModel = new EmployeeDetailViewModel { RefId = _employeeId };
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Handlers are added here and removed in OnPause, so each handler is attached once per
        /// visible period and never stacks across repeated resumes.
        /// </summary>
        protected override async void OnResume()
        {
            try
            {
                base.OnResume();
                swipeRefreshEmployeeDetails.Refresh += SwipeRefreshEmployeeDetails_Refresh;
                this.imgGallery.Click += ImgGallery_Click;
                this.edtWrite.TextChanged += EdtWrite_TextChanged;
                rltFollow.Click += RltFollow_Click;
                this.imgCamera.Click += ImgCamera_Click;
                this.imgSend.Click += ImgSend_Click;
                this.imgAttachment.Click += ImgAttachment_Click;

                // Runs on every resume, including the return from a picker, camera or dialog. In
                // that case isFromAttachment makes ApiCall skip the reload.
                await ApiCall();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Must remove exactly the handlers OnResume adds. A handler left out here would fire twice
        /// after the next resume.
        /// </summary>
        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                swipeRefreshEmployeeDetails.Refresh -= SwipeRefreshEmployeeDetails_Refresh;
                this.imgGallery.Click -= ImgGallery_Click;
                this.edtWrite.TextChanged -= EdtWrite_TextChanged;
                rltFollow.Click -= RltFollow_Click;
                this.imgCamera.Click -= ImgCamera_Click;
                this.imgSend.Click -= ImgSend_Click;
                this.imgAttachment.Click -= ImgAttachment_Click;

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The toolbar Home button also comes here, so both ways out finish the screen with the
        /// same exit animation.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                base.OnBackPressed();
                Finish();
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
                    // Home is the toolbar's up arrow, which is treated the same as the system Back
                    // button.
                    case Android.Resource.Id.Home:
                        OnBackPressed();
                        return true;
                    // This item exists only when OnCreateOptionsMenu inflated the edit menu, which
                    // requires write permission on employees.
                    case Resource.Id.action_edit:
                        var intent = new Intent(this, typeof(CreateEmployeeActivity));
                        intent.AddFlags(ActivityFlags.SingleTop);
                        // The Id requires objEmployeedetail to be loaded. If it is still null, the
                        // exception is logged and the catch falls back to the base handler.
                        intent.PutExtra("employeeId", objEmployeedetail.Id);
                        // Request code 6 is matched in OnActivityResult, which closes this screen
                        // after a successful edit.
                        StartActivityForResult(intent, 6);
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

        /// <summary>
        /// Each branch checks its own request code together with Result.Ok. A cancelled picker or
        /// camera leaves all pending lists as they were.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);
                if (requestCode == RequestGalleryId && resultCode == Result.Ok)
                {
                    // A new gallery pick replaces the earlier gallery selection; camera and
                    // document picks append to their lists instead.
                    _lstGallery.Clear();
                    // ClipData is set when several items were picked; with one item only Data is
                    // set, so both paths are needed.
                    if (data.ClipData != null)
                    {
                        // Walks every selected item. For example, three picked images produce
                        // three entries and a gallery badge of "3".
                        for (int i = 0; i < data.ClipData.ItemCount; i++)
                        {
                            // Multi-select items are checked by type like a single pick, so a
                            // video gets a thumbnail and the IsVideo flag.
                            var itemUri = data.ClipData.GetItemAt(i).Uri;
                            if (Utils.IsIntentTypeVideo(Utils.GetMimeType(this, itemUri)))
                            {
                                var videopath = Utils.GetPathToImage(this, itemUri.ToString()).Replace("file://", "");
                                _lstGallery.Add(new GalleryImageModel { Image = Utils.getThumnailPath(videopath), ImageUrl = videopath, IsVideo = true });
                            }
                            else
                            {
                                _lstGallery.Add(new GalleryImageModel { Image = Utils.GetPathToImage(this, itemUri.ToString().Replace("file://", "")) });
                            }
                        }
                    }
                    else
                    {
                        // Single-selection path: data.Data holds the only picked Uri.
                        var uri = data.Data;
                        var gallerypath = Utils.GetPathToImage(this, uri.ToString());
                        var type = Utils.GetMimeType(this, uri);
                        // A single picked video keeps two paths: Image holds a thumbnail for the
                        // preview and ImageUrl holds the video file, which PostAttachments uploads
                        // unresized.
                        if (Utils.IsIntentTypeVideo(type))
                        {
                            var paths = new[] { gallerypath };
                            FileStream stream = new FileStream(paths[0], FileMode.Open, FileAccess.Read);
                            byte[] content = new byte[stream.Length];
                            stream.Read(content, 0, Convert.ToInt32(stream.Length));
                            stream.Close();
                            _lstGallery.Add(new GalleryImageModel { Image = Utils.getThumnailPath(gallerypath.Replace("file://", "")), ImageUrl = gallerypath.Replace("file://", ""), IsVideo = true });
                        }
                        else
                        {
                            _lstGallery.Add(new GalleryImageModel { Image = Utils.GetPathToImage(this, uri.ToString().Replace("file://", "")) });
                        }
                    }
                    // Recomputes the gallery badge and turns Send on from the new list.
                    UpdateGalleryBadgeCount();
                }
                // Code 2 is the camera request started in OpenCamera; it is not
                // RequestAttachmentId even though both equal 2, and the result comes from the file
                // saved at `photo`, not from `data`.
                if (requestCode == 2 && resultCode == Result.Ok)
                {
                    // OpenCamera writes each capture to a new file, whose path is added to
                    // _lstCamera.
                    var uri = Android.Net.Uri.FromFile(photo);
                    // The Uri is rebuilt from the photo field, because the camera returns no data
                    // when ExtraOutput is set.
                    _filename = Path.GetFileName(uri.Path);
                    var path = uri.Path;
                    // Image is the saved photo's path. PostAttachments later reads and resizes the
                    // file at that path.
                    _lstCamera.Add(new GalleryImageModel { Image = Utils.GetPathToImage(this, uri.ToString().Replace("file://", "")) });
                    UpdateCameraBadgeCount();
                }

                // Code 3 is the document picker started in OpenAttachments; ClipData holds the
                // documents of a multi-select and data.Data a single one.
                if (requestCode == 3 && resultCode == Result.Ok)
                {
                    var uris = new List<Android.Net.Uri>();
                    if (data.ClipData != null)
                    {
                        for (int i = 0; i < data.ClipData.ItemCount; i++)
                            uris.Add(data.ClipData.GetItemAt(i).Uri);
                    }
                    else
                    {
                        uris.Add(data.Data);
                    }
                    foreach (var uri in uris)
                    {
                        // Each document Uri is resolved to a local path. That path is the only
                        // thing stored, and PostAttachments reads it later.
                        var attachmentpath = Utils.getPDFPath(this, uri);
                        _lstAttach.Add(new GalleryImageModel { Image = attachmentpath });

                        var filename = Path.GetFileName(uri.Path);
                        filename += Path.GetExtension(attachmentpath);
                    }

                    // Updates the attachment badge count and turns Send on.
                    UpdateAttachBadgeCount();
                }
                // Code 5 reloads the tags from the local store after the tag editor returns;
                // objEmployeedetail must already be loaded, because its Id is used for the lookup.
                if (requestCode == 5 && resultCode == Result.Ok)
                {
                    // Looks the employee up again by Id in the local store, so the tags edited
                    // elsewhere are picked up.
                    objEmployeedetail = DataManager<EmployeeModel>.Instance.GetAll().FirstOrDefault(x=>x.Id == objEmployeedetail.Id);
                    var lstEmployeeTag = objEmployeedetail.Tags;
                    _lstUpdatedTag.Clear();
                    _lstUpdatedTag.AddRange(lstEmployeeTag);
                    // Pushes the refreshed tags into the thread adapter, which has to exist
                    // already.
                    employeedetailsadapter.UpdateTagView(_lstUpdatedTag);
                }

                // Code 6 is the edit screen started from the menu; after a successful edit this
                // screen closes instead of reloading.
                if (requestCode == 6 && resultCode == Result.Ok)
                {
                    // Goes through OnBackPressed, so the screen finishes with the normal exit
                    // animation.
                    OnBackPressed();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// The three badge updaters each set imgSend from their own list, and an emptied list
        /// disables Send only when the other lists and the text are empty too.
        /// </summary>
        private void UpdateAttachBadgeCount()
        {
            try
            {
                // With a non-empty list the badge shows the count, so two documents show "2", and
                // Send is always enabled.
                if (_lstAttach.Count > 0)
                {
                    txtBadgeAttachment.Visibility = ViewStates.Visible;
                    txtBadgeAttachment.Text = _lstAttach.Count.ToString();
                    // Badge background: a transparent drawable painted with the top navigation
                    // color.
                    txtBadgeAttachment.Background = DrawableUtils.CustomDrawable(Color.Transparent, 0, 0, Utils.TopNavBackgroundColor.ToArgb(), true);
                    imgSend.Enabled = true;
                    imgSend.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.SrcAtop);
                }
                else
                {
                    txtBadgeAttachment.Visibility = ViewStates.Gone;
                    // Example: no text and one gallery image leaves Send enabled. No text and
                    // nothing pending disables it and dims it to alpha 80.
                    imgSend.Enabled = edtWrite.Text.Trim().Length > 0 || _lstGallery.Count + _lstCamera.Count > 0;
                    imgSend.SetColorFilter(imgSend.Enabled ? Utils.TopNavBackgroundColor : Utils.SetBackgroundColorAlpha(80), PorterDuff.Mode.SrcAtop);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Same pattern as UpdateAttachBadgeCount, applied to the camera list and its badge.
        /// </summary>
        private void UpdateCameraBadgeCount()
        {
            try
            {
                if (_lstCamera.Count > 0)
                {
                    txtBadgeCamera.Visibility = ViewStates.Visible;
                    txtBadgeCamera.Text = _lstCamera.Count.ToString();
                    txtBadgeCamera.Background = DrawableUtils.CustomDrawable(Color.Transparent, 0, 0, Utils.TopNavBackgroundColor.ToArgb(), true);
                    imgSend.Enabled = true;
                    imgSend.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.SrcAtop);
                }
                else
                {
                    txtBadgeCamera.Visibility = ViewStates.Gone;
                    // Without camera photos, Send depends on trimmed text or on any gallery or
                    // document pick.
                    imgSend.Enabled = edtWrite.Text.Trim().Length > 0 || _lstGallery.Count + _lstAttach.Count > 0;
                    imgSend.SetColorFilter(imgSend.Enabled ? Utils.TopNavBackgroundColor : Utils.SetBackgroundColorAlpha(80), PorterDuff.Mode.SrcAtop);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Same pattern, applied to the gallery list and its badge.
        /// </summary>
        private void UpdateGalleryBadgeCount()
        {
            try
            {
                if (_lstGallery.Count > 0)
                {
                    txtBadgeGallery.Visibility = ViewStates.Visible;
                    txtBadgeGallery.Text = _lstGallery.Count.ToString();
                    txtBadgeGallery.Background = DrawableUtils.CustomDrawable(Color.Transparent, 0, 0, Utils.TopNavBackgroundColor.ToArgb(), true);
                    imgSend.Enabled = true;
                    imgSend.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.SrcAtop);
                }
                else
                {
                    txtBadgeGallery.Visibility = ViewStates.Gone;
                    // Without gallery picks, Send depends on trimmed text or on any camera photo
                    // or document.
                    imgSend.Enabled = edtWrite.Text.Trim().Length > 0 || _lstCamera.Count + _lstAttach.Count > 0;
                    imgSend.SetColorFilter(imgSend.Enabled ? Utils.TopNavBackgroundColor : Utils.SetBackgroundColorAlpha(80), PorterDuff.Mode.SrcAtop);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Request codes here are the permission codes (0, 1, 2), separate from the activity-result
        /// codes 1, 2, 3 used in OnActivityResult. Only the first permission in each request
        /// decides the outcome.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            try
            {
                switch (requestCode)
                {
                    case RequestCameraId:

                        // An empty grantResults array makes this index throw. The catch logs it
                        // and no picker opens.
                        if (grantResults[0] == Permission.Granted)
                            OpenCamera();
                        else
                        {
                            // On denial a toast explains why the camera cannot be opened; nothing
                            // else changes.
                            Utils.ToastMessage(this, Resources.GetString(Resource.String.str_permission_cam));
                        }
                        break;
                    case RequestGalleryId:
                        if (grantResults[0] == Permission.Granted)
                            OpenGallery(this, RequestGalleryId);
                        else
                        {
                            Utils.ToastMessage(this, Resources.GetString(Resource.String.str_permission_gallery));
                        }
                        break;
                    case RequestAttachmentId:

                        if (grantResults[0] == Permission.Granted)
                            OpenAttachments();
                        else
                        {
                            Utils.ToastMessage(this, Resources.GetString(Resource.String.str_permission_storage));
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// refreshInProgress stops a second pull from starting another load while one is still
        /// running. Offline, only the cached lists are rebound.
        /// </summary>
        private async void SwipeRefreshEmployeeDetails_Refresh(object sender, EventArgs e)
        {
            try
            {
                if (!refreshInProgress)
                {
                    refreshInProgress = true;
                   swipeRefreshEmployeeDetails.Refreshing = true;
                    try
                    {
                        // Online, LoadEmploye reloads the employee and then its messages and
                        // followers. Offline, only the lists already held are rebound.
                        if (Utils.IsNetworkAvailable)
                        {
                            await LoadEmploye();
                        }
                        else
                        {
                            BindData();
                        }

                        // Reached after either branch, because LoadEmploye and BindData catch
                        // their own errors. The flag and the spinner are therefore reset after
                        // each pull.
                        refreshInProgress = false;
                        if (swipeRefreshEmployeeDetails != null)
                            swipeRefreshEmployeeDetails.Refreshing = false;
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
        /// Send follows the trimmed text and the pending attachments, so whitespace-only input
        /// disables it only when no attachment is pending.
        /// </summary>
        private void EdtWrite_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                // e.Text is the full current text. For example, "  " with nothing pending disables
                // Send, while "  " with one camera photo keeps it enabled.
                if (e.Text.ToString().Trim().Count() > 0 || _lstGallery.Count + _lstCamera.Count + _lstAttach.Count > 0)
                {
                    imgSend.Enabled = true;
                    imgSend.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.SrcAtop);
                }
                else
                {
                    imgSend.Enabled = false;
                    imgSend.SetColorFilter(Utils.SetBackgroundColorAlpha(80), PorterDuff.Mode.SrcAtop);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// A visible badge means items are already picked, so the tap opens the review dialog
        /// instead of the picker; "IsGallery" 0 marks the gallery list for GalleryUpdateItem.
        /// </summary>
        private void ImgGallery_Click(object sender, EventArgs e)
        {
            try
            {
                // isFromAttachment stops the OnResume that follows the picker or dialog from
                // reloading the employee and the thread.
                isFromAttachment = true;
                // The badge is visible only while the gallery list is non-empty, which is what
                // UpdateGalleryBadgeCount and GalleryUpdateItem maintain.
                if (txtBadgeGallery.Visibility == ViewStates.Visible)
                {
                    // Any dialog still tagged "dialog" is removed first, so only one picker or
                    // follower dialog is shown at a time.
                    fragmentTransaction = SupportFragmentManager.BeginTransaction();
                    fragmentPrev = SupportFragmentManager.FindFragmentByTag("dialog");
                    if (fragmentPrev != null)
                    {
                        fragmentTransaction.Remove(fragmentPrev);
                    }
                    // The transaction is put on the back stack, so Back dismisses the dialog
                    // before it leaves the screen.
                    fragmentTransaction.AddToBackStack(null);
                    // Create and show the dialog.
                    var bundle = new Bundle();
                    // The pending list goes to the dialog as JSON, because a Bundle holds only
                    // simple values.
                    bundle.PutString("Gallery", JsonConvert.SerializeObject(_lstGallery));
                    bundle.PutInt("IsGallery", 0);
                    var dialog = GalleryDialogFragment.NewInstace(bundle);
                    // The dialog sends its edited list back through this event. GalleryUpdateItem
                    // then replaces _lstGallery.
                    dialog.GalleryUpdatedData += GalleryUpdateItem;
                    dialog.Show(fragmentTransaction, "dialog");
                }
                else
                {
                    // Runtime permission checks run from API 23; older devices rely on
                    // manifest permissions.
                    if ((int)Build.VERSION.SdkInt >= 23)
                    {
                        try
                        {
                            var requestCode = RequestGalleryId;
                            // Only read access is checked here. When it is missing, both storage
                            // permissions in PermissionsStorage are requested together.
                            if (CheckSelfPermission(Android.Manifest.Permission.ReadExternalStorage) == Permission.Granted)
                            {
                                OpenGallery(this, RequestGalleryId);
                            }
                            else
                            {
                                // The result arrives in OnRequestPermissionsResult under
                                // RequestGalleryId, which opens the picker once access is granted.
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
                // The preview strip is hidden after every gallery tap, whether the dialog or the
                // picker opened.
                recyclerViewGallery.Visibility = ViewStates.Gone;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void ImgCamera_Click(object sender, EventArgs e)
        {
            try
            {
                isFromAttachment = true;
                // Camera review uses "IsGallery" 2, which GalleryUpdateItem maps back to
                // _lstCamera.
                if (txtBadgeCamera.Visibility == ViewStates.Visible)
                {
                    fragmentTransaction = SupportFragmentManager.BeginTransaction();
                    fragmentPrev = SupportFragmentManager.FindFragmentByTag("dialog");
                    if (fragmentPrev != null)
                    {
                        fragmentTransaction.Remove(fragmentPrev);
                    }
                    fragmentTransaction.AddToBackStack(null);
                    // Create and show the dialog.
                    var bundle = new Bundle();
                    bundle.PutString("Gallery", JsonConvert.SerializeObject(_lstCamera));
                    bundle.PutInt("IsGallery", 2);
                    var dialog = GalleryDialogFragment.NewInstace(bundle);
                    dialog.GalleryUpdatedData += GalleryUpdateItem;
                    dialog.Show(fragmentTransaction, "dialog");
                }
                else
                {
                    if ((int)Build.VERSION.SdkInt >= 23)
                    {
                        try
                        {
                            var requestCode = RequestCameraId;
                           
                            // Only the camera permission is checked. If it is missing, the storage
                            // permissions are requested along with it.
                            if (CheckSelfPermission(Android.Manifest.Permission.Camera) == Permission.Granted)
                            {
                                OpenCamera();
                            }
                            else
                            {
                                // Handled under RequestCameraId in OnRequestPermissionsResult,
                                // which calls OpenCamera on a grant.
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
                // Hides the preview strip, as the gallery tap does.
                recyclerViewGallery.Visibility = ViewStates.Gone;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// arg1 tells which list the dialog edited: 0 is gallery and 2 is camera. The edited list
        /// replaces the stored one.
        /// </summary>
        private void GalleryUpdateItem(int arg1, List<GalleryImageModel> arg2)
        {
            try
            {
                if (arg1 == 0)
                {
                    // Updates the badge and the Send state from the edited list before storing it.
                    // An emptied list hides the badge.
                    if (arg2.Count > 0)
                    {
                        txtBadgeGallery.Visibility = ViewStates.Visible;
                        txtBadgeGallery.Text = arg2.Count.ToString();
                        txtBadgeGallery.Background = DrawableUtils.CustomDrawable(Color.Transparent, 0, 0, Utils.TopNavBackgroundColor.ToArgb(), true);
                        imgSend.Enabled = true;
                        imgSend.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.SrcAtop);
                    }
                    else
                    {
                        txtBadgeGallery.Visibility = ViewStates.Gone;
                        // With the gallery emptied in the dialog, Send stays enabled only if there
                        // is text or a camera photo or document.
                        imgSend.Enabled = edtWrite.Text.Trim().Length > 0 || _lstCamera.Count + _lstAttach.Count > 0;
                        imgSend.SetColorFilter(imgSend.Enabled ? Utils.TopNavBackgroundColor : Utils.SetBackgroundColorAlpha(80), PorterDuff.Mode.SrcAtop);
                    }
                    // The dialog's list object becomes the stored list. Later picks and
                    // PostAttachments use it.
                    _lstGallery = arg2;
                }
                else if (arg1 == 2)
                {
                    if (arg2.Count > 0)
                    {
                        txtBadgeCamera.Visibility = ViewStates.Visible;
                        txtBadgeCamera.Text = arg2.Count.ToString();
                        txtBadgeCamera.Background = DrawableUtils.CustomDrawable(Color.Transparent, 0, 0, Utils.TopNavBackgroundColor.ToArgb(), true);
                        imgSend.Enabled = true;
                        imgSend.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.SrcAtop);
                    }
                    else
                    {
                        txtBadgeCamera.Visibility = ViewStates.Gone;
                        // With the camera list emptied, Send depends on text, gallery picks or
                        // documents.
                        imgSend.Enabled = edtWrite.Text.Trim().Length > 0 || _lstGallery.Count + _lstAttach.Count > 0;
                        imgSend.SetColorFilter(imgSend.Enabled ? Utils.TopNavBackgroundColor : Utils.SetBackgroundColorAlpha(80), PorterDuff.Mode.SrcAtop);
                    }
                    // Any arg1 value other than 0 or 2 changes nothing here.
                    _lstCamera = arg2;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void ImgAttachment_Click(object sender, EventArgs e)
        {
            try
            {
                isFromAttachment = true;
                // A visible badge means documents are pending, so the tap opens the review dialog
                // instead of the picker.
                if (txtBadgeAttachment.Visibility == ViewStates.Visible)
                {
                    fragmentTransaction = SupportFragmentManager.BeginTransaction();
                    fragmentPrev = SupportFragmentManager.FindFragmentByTag("dialog");
                    if (fragmentPrev != null)
                    {
                        fragmentTransaction.Remove(fragmentPrev);
                    }
                    fragmentTransaction.AddToBackStack(null);
                    // Create and show the dialog.
                    var bundle = new Bundle();
                    bundle.PutString("Gallery", JsonConvert.SerializeObject(_lstAttach));
                    // Documents use "IsGallery" 3 and their own callback, AttachUpdateItem, which
                    // ignores arg1.
                    bundle.PutInt("IsGallery", 3);
                    var dialog = GalleryDialogFragment.NewInstace(bundle);
                    dialog.GalleryUpdatedData += AttachUpdateItem;
                    dialog.Show(fragmentTransaction, "dialog");
                }
                else
                {
                    if ((int)Build.VERSION.SdkInt >= 23)
                    {
                        try
                        {
                            var requestCode = RequestAttachmentId;
                            // The document picker needs only read access. Missing access triggers
                            // a request under RequestAttachmentId.
                            if (CheckSelfPermission(Android.Manifest.Permission.ReadExternalStorage) == Permission.Granted)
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
        /// Handles the review dialog for documents. An emptied list hides the badge and recomputes
        /// Send from the text and the other two lists.
        /// </summary>
        private void AttachUpdateItem(int arg1, List<GalleryImageModel> arg2)
        {
            try
            {
                if (arg2.Count > 0)
                {
                    txtBadgeAttachment.Visibility = ViewStates.Visible;
                    txtBadgeAttachment.Text = arg2.Count.ToString();
                    txtBadgeAttachment.Background = DrawableUtils.CustomDrawable(Color.Transparent, 0, 0, Utils.TopNavBackgroundColor.ToArgb(), true);
                    imgSend.Enabled = true;
                    imgSend.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.SrcAtop);
                }
                else
                {
                    txtBadgeAttachment.Visibility = ViewStates.Gone;
                    // With no documents left, Send stays enabled only if there is text or a
                    // gallery or camera pick.
                    imgSend.Enabled = edtWrite.Text.Trim().Length > 0 || _lstGallery.Count + _lstCamera.Count > 0;
                    imgSend.SetColorFilter(imgSend.Enabled ? Utils.TopNavBackgroundColor : Utils.SetBackgroundColorAlpha(80), PorterDuff.Mode.SrcAtop);
                }

                // The edited list replaces _lstAttach, so documents removed in the dialog are not
                // sent.
                _lstAttach = arg2;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens the follower dialog. Unlike the picker taps, it does not set isFromAttachment.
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
                // Create and show the dialog.
                var bundle = new Bundle();
                // The follower list is passed as JSON because a Bundle holds only simple values.
                // ReloadData reloads the employee after the dialog changes followers.
                bundle.PutString("EmployeeFollower", JsonConvert.SerializeObject(_lstEmployeeFollower));
                // objEmployeedetail is always loaded by now, because rltFollow becomes visible
                // only in SetFollowerView, which runs after ApiCall or LoadApi has loaded the
                // data.
                bundle.PutInt("EmployeeId", objEmployeedetail.Id);
                var dialog = EmployeeFollowerDialogFragment.NewInstace(bundle);
                // A new dialog is created on each tap, so each subscription belongs to its own
                // dialog instance.
                dialog.ReloadData += ReloadAPI;
                dialog.Show(fragmentTransaction, "dialog");
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// First load: when cached followers or messages are empty, the loader is shown and the API
        /// call is awaited; otherwise the cached data is shown at once and refreshed without
        /// awaiting.
        /// </summary>
        private async Task ApiCall()
        {
            try
            {
                if (!isFromAttachment)
                {
                    // GetItem fills the view model, and the fields below copy its employee, tags,
                    // followers and messages.
                    _employeeDetailViewModel.GetItem();
                    objEmployeedetail = _employeeDetailViewModel.Item;
                    _lstUpdatedTag = _employeeDetailViewModel.Item.Tags;
                    _lstEmployeeFollower = _employeeDetailViewModel.EmployeeFollowerItems;
                    _lstEmployeeMessage = _employeeDetailViewModel.EmployeeMessageItems;
                    // Either list being empty counts as no cache, so an employee with no messages
                    // always waits on the network.
                    if (_employeeDetailViewModel.EmployeeFollowerItems.Count == 0 || _employeeDetailViewModel.EmployeeMessageItems.Count == 0)
                    {
                        lnrLoader.Visibility = ViewStates.Visible;
                        // Awaited, so the loader stays visible until messages and followers arrive
                        // and LoadApi hides it.
                        await LoadApi();

                    }
                    else
                    {
                        SetFollowerView();
                        BindData();
                        // Not awaited, so the cached view stays usable while the refresh runs.
                        // LoadApi catches its own errors.
                        LoadApi();
                    }
                }
                // Reset on every path, so the next resume that does not follow a picker reloads
                // normally.
                isFromAttachment = false;
            }
            catch (Exception ex)
            {
                // Hides the loader if anything above throws, so it never stays stuck on screen.
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// Full reload: the employee first, then messages and followers through LoadApi.
        /// </summary>
        private async Task LoadEmploye(bool showLoader = true)
        {
            try
            {
                // Runs before LoadApi, so the Item.Tags that LoadApi copies reflects the reloaded
                // employee.
                await _employeeDetailViewModel.LoadEmployeeAsync();
                await LoadApi();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Called through the follower dialog's ReloadData event after followers change there.
        /// </summary>
        private void ReloadAPI()
        {
            try
            {
                // Not awaited: errors after the first await are caught inside LoadEmploye, not
                // here.
                LoadEmploye(true);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            try
            {
                // The edit item is inflated only for users with write access to employees. Other
                // users get no menu items from this screen.
                if (ModulePermission.Employee.CanWrite)
                {
                    MenuInflater.Inflate(Resource.Menu.menu_edit, menu);
                    for (int i = 0; i < menu.Size(); i++)
                    {
                        var item = menu.GetItem(i);
                        if (item.ItemId == Resource.Id.action_edit)
                        {
                            SpannableString spanString = new SpannableString(Resources.GetString(Resource.String.action_edit));
                            int end = spanString.Length();
                            // Enlarges the edit title by 10 percent through a span over the whole
                            // string.
                            spanString.SetSpan(new RelativeSizeSpan(1.1f), 0, end, SpanTypes.ExclusiveExclusive);
                            item.SetTitle(spanString);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Click handler for Send; it starts PostAttachments without awaiting it.
        /// </summary>
        private void ImgSend_Click(object sender, EventArgs e)
        {
            try
            {
                // Checked again before posting, so a click while Send is disabled does nothing.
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
        /// Every picked item is base64-encoded into MessageAttachments before SendMessage. Photos
        /// are resized to 400x400, while videos and documents are sent at full size.
        /// </summary>
        private async void PostAttachments()
        {
            try
            {
                // Offline, nothing is sent and the picks and text remain.
                if (!Utils.IsNetworkAvailable)
                    return;

                // Cleared before building, so each send carries only the current picks.
                _employeeDetailViewModel.MessageAttachments.Clear();

                if (_lstCamera.Count > 0)
                {
                    foreach (var item in _lstCamera)
                    {
                        var filebyte = Utils.GetByteFromImagePath(item.Image);
                        // Camera photos are resized to 400x400 before base64 encoding. FileName is
                        // the last part of the saved path.
                        _employeeDetailViewModel.MessageAttachments.Add(new MessageAttachmentModel { FileName = System.IO.Path.GetFileName(item.Image), ImageData = Convert.ToBase64String(Utils.ResizeImage(filebyte, 400, 400)) });
                    }
                }

                if (_lstGallery.Count > 0)
                {
                    foreach (var item in _lstGallery)
                    {
                        // A gallery video sends the ImageUrl file, not the thumbnail stored in
                        // Image, and skips resizing.
                        if (item.IsVideo)
                        {
                            var filebyte = Utils.GetByteFromImagePath(item.ImageUrl);
                            _employeeDetailViewModel.MessageAttachments.Add(new MessageAttachmentModel { FileName = System.IO.Path.GetFileName(item.ImageUrl), ImageData = Convert.ToBase64String(filebyte) });
                        }
                        else
                        {
                            var filebyte = Utils.GetByteFromImagePath(item.Image);
                            _employeeDetailViewModel.MessageAttachments.Add(new MessageAttachmentModel { FileName = System.IO.Path.GetFileName(item.Image), ImageData = Convert.ToBase64String(Utils.ResizeImage(filebyte, 400, 400)) });
                        }
                    }
                }

                if (_lstAttach.Count > 0)
                {
                    foreach (var item in _lstAttach)
                    {
                        var filebyte = Utils.GetByteFromImagePath(item.Image);
                        // Documents are read from their resolved path and base64-encoded at full
                        // size.
                        _employeeDetailViewModel.MessageAttachments.Add(new MessageAttachmentModel { FileName = System.IO.Path.GetFileName(item.Image), ImageData = Convert.ToBase64String(filebyte.ToArray()) });
                    }
                }
                // Sends the current text together with the attachments built above. resp is true
                // when the view model reports success.
                var resp = await _employeeDetailViewModel.SendMessage(edtWrite.Text);
                // The lists and badges are cleared only after a successful send; MessageAttachments
                // is rebuilt on each send, so a retry after a failure sends each file once.
                if (resp)
                {
                    // Clearing the text fires EdtWrite_TextChanged. Send stays enabled there
                    // because the lists are not yet cleared.
                    edtWrite.Text = string.Empty;
                    _lstEmployeeMessage = _employeeDetailViewModel.EmployeeMessageItems;
                    // Not awaited. The thread and followers reload in the background while the
                    // pending lists are cleared below.
                    LoadEmploye(true);
                    _employeeDetailViewModel.MessageAttachments.Clear();
                    _lstCamera.Clear();
                    _lstGallery.Clear();
                    _lstAttach.Clear();
                    // Each badge update recomputes Send from the others. Once text and all three
                    // lists are empty, the last call leaves Send disabled and dimmed.
                    UpdateCameraBadgeCount();
                    UpdateGalleryBadgeCount();
                    UpdateAttachBadgeCount();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void OpenCamera()
        {
            try
            {
                // Each capture goes to a new file in a folder on external storage,
                // created first if it is missing.
                var imagesDir = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + "/GarteVel/";
                var file = new Java.IO.File(imagesDir);
                if (!file.Exists())
                {
                    file.Mkdirs();
                }
                var imageIntent = new Intent(MediaStore.ActionImageCapture);
                // The tick count in the file name keeps captures apart, so a second photo never
                // overwrites the first.
                _filename = imagesDir + "GarteVel_" + DateTime.Now.Ticks + ".jpg";
                photo = new Java.IO.File(_filename);

                if (photo != null)
                {
                    // ExtraOutput makes the camera write the full image into photo. The result
                    // branch reads that file instead of the returned data.
                    imageIntent.PutExtra(MediaStore.ExtraOutput, Android.Net.Uri.FromFile(photo));
                    // Request code 2 is matched by the camera branch of OnActivityResult.
                    StartActivityForResult(imageIntent, 2);
                    Utils.EnterAnim(this);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void OpenGallery(Android.App.Activity activity, int GalleryrequestCode)
        {
            try
            {
                Intent intent = new Intent(Intent.ActionOpenDocument);
                intent.AddCategory(Intent.CategoryOpenable);
                string[] mimetypes = { "image/*", "video/*" };
                intent.SetType("*/*");
                intent.PutExtra(Intent.ExtraMimeTypes, mimetypes);
                // Allowing multiple selection is why OnActivityResult handles both ClipData and
                // the single data.Data.
                intent.PutExtra(Intent.ExtraAllowMultiple, true);
                // Wrapped in a chooser titled "Select Image". The result still arrives under
                // RequestGalleryId.
                StartActivityForResult(Intent.CreateChooser(intent, "Select Image"), GalleryrequestCode);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void OpenAttachments()
        {
            try
            {
                Intent intent = new Intent(Intent.ActionOpenDocument);
                intent.AddCategory(Intent.CategoryOpenable);
                // Accepts plain text and any application type, so PDFs and office files can be
                // picked, while images and videos are left to OpenGallery.
                string[] mimetypes = { "text/plain", "application/*" };

                intent.SetType("*/*");
                intent.PutExtra(Intent.ExtraMimeTypes, mimetypes);
                intent.PutExtra(Intent.ExtraAllowMultiple, true);
                // Started under request code 3, without a chooser. OnActivityResult appends the
                // selected documents to _lstAttach.
                StartActivityForResult(intent, 3);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Network refresh of messages and followers. Every caller relies on it to hide the loader,
        /// either here or in its catch.
        /// </summary>
        private async Task LoadApi()
        {
            try
            {
                // Offline, the loader is hidden and nothing is rebound, so the data already on
                // screen stays.
                if (!Utils.IsNetworkAvailable)
                {
                    lnrLoader.Visibility = ViewStates.Gone;
                    return;
                }
                // Messages are loaded before followers; the lists, follower header and thread are
                // refreshed only after both finish.
                await _employeeDetailViewModel.LoadMessageAsync();
                await _employeeDetailViewModel.LoadFollowerAsync();
                lnrLoader.Visibility = ViewStates.Gone;
                // Fields are re-pointed at the view model's fresh lists before the header and the
                // thread are rebuilt from them.
                _lstUpdatedTag = _employeeDetailViewModel.Item.Tags;
                _lstEmployeeFollower = _employeeDetailViewModel.EmployeeFollowerItems;
                _lstEmployeeMessage = _employeeDetailViewModel.EmployeeMessageItems;
                SetFollowerView();
                BindData();
            }
            catch (Exception ex)
            {
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// The header shows the first follower's photo plus a count of the other followers: 4
        /// followers shows "3". With no follower neither the photo nor the count is shown.
        /// </summary>
        private void SetFollowerView()
        {
            try
            {
                rltFollow.Visibility = ViewStates.Visible;
                // Example: 4 followers takes this branch. It shows the first follower's photo, the
                // plus icon and a count of 3.
                if (_lstEmployeeFollower.Count > 1)
                {
                    txtFollowCount.Visibility = ViewStates.Visible;
                    txtFollowCount.Text = (_lstEmployeeFollower.Count - 1).ToString();
                    imgPlus.Visibility = ViewStates.Visible;
                    imgFollowProfile.Visibility = ViewStates.Visible;
                    RelativeLayout.LayoutParams relativeParams = (RelativeLayout.LayoutParams)imgFollowProfile.LayoutParameters;
                    // The wider right margin makes room for the count text; 55dp is used with the
                    // count and 33dp without it.
                    relativeParams.RightMargin = Utils.DpToPixels(55);
                    imgFollowProfile.LayoutParameters = relativeParams;
                    // Loads the first follower's photo, with the default profile icon used as the
                    // placeholder.
                    Utils.SetRemoteImage(imgFollowProfile, _lstEmployeeFollower[0].ImageUrl, true, false, Android.Support.V4.Content.ContextCompat.GetDrawable(this, Resource.Drawable.icon_defaultprofile), 0, 0, 3);
                }
                else if (_lstEmployeeFollower.Count == 0)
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
                    RelativeLayout.LayoutParams relativeParams = (RelativeLayout.LayoutParams)imgFollowProfile.LayoutParameters;
                    relativeParams.RightMargin = Utils.DpToPixels(33);
                    imgFollowProfile.LayoutParameters = relativeParams;
                    Utils.SetRemoteImage(imgFollowProfile, _lstEmployeeFollower[0].ImageUrl, true, false, Android.Support.V4.Content.ContextCompat.GetDrawable(this, Resource.Drawable.icon_defaultprofile), 0, 0, 3);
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
                if (_lstEmployeeFollower.Count > 0)
                {
                    // IsUserFollowing stays unchanged when the list is empty, so it keeps whatever
                    // value it had before.
                    IsUserFollowing = _employeeDetailViewModel.EmployeeFollowerItems.Where(x =>x.UserId == GarteVel.Helpers.Settings.User.PartnerId).FirstOrDefault() != null;
                }

                // An empty thread creates no adapter, so FollowerEmployee and the tag refresh
                // after code 5 would then fail on a null adapter.
                if (_lstEmployeeMessage.Count > 0)
                {
                    // The first bind creates the adapter with the messages and the employee. Later
                    // binds pass fresh data to the same adapter.
                    if (employeedetailsadapter == null)
                    {
                        employeedetailsadapter = new EmployeeDetailsAdapter(this, _lstEmployeeMessage, objEmployeedetail);
                        recyclerViewEmployeeDetails.SetAdapter(employeedetailsadapter);
                    }
                    else
                    {
                        employeedetailsadapter.UpdateItems(_lstEmployeeMessage, objEmployeedetail);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Toggles the current user's follow state. The state is read again from the new follower
        /// list only after the server call succeeds.
        /// </summary>
        public async void FollowerEmployee()
        {
            try
            {
                // Offline, the tap does nothing and the follow state is left unchanged.
                if (!Utils.IsNetworkAvailable)
                    return;

                if (IsUserFollowing)
                {
                    // Removes the signed-in user as a follower. On success the view model's
                    // follower list is read again.
                    var resp = await _employeeDetailViewModel.UnFollowEmployeeAsync(GarteVel.Helpers.Settings.User.PartnerId);
                    if (resp)
                    {
                        _lstEmployeeFollower = _employeeDetailViewModel.EmployeeFollowerItems;
                        // The header is rebuilt before the flag is recomputed. Both read the view
                        // model's updated follower list.
                        SetFollowerView();
                        IsUserFollowing = _employeeDetailViewModel.EmployeeFollowerItems.Where(x => x.UserId == GarteVel.Helpers.Settings.User.PartnerId).FirstOrDefault() != null;
                        // Lets the adapter redraw its follow or unfollow control from the new
                        // IsUserFollowing value.
                        employeedetailsadapter.UpdateFollowUnFollow();
                    }
                }
                else
                {
                    // Adds the signed-in user as a follower; a false response leaves the header
                    // and the flag as they were.
                    var resp = await _employeeDetailViewModel.FollowEmployeeAsync(GarteVel.Helpers.Settings.User.PartnerId);
                    if (resp)
                    {
                        _lstEmployeeFollower = _employeeDetailViewModel.EmployeeFollowerItems;
                        SetFollowerView();
                        IsUserFollowing = _employeeDetailViewModel.EmployeeFollowerItems.Where(x => x.UserId == GarteVel.Helpers.Settings.User.PartnerId).FirstOrDefault() != null;
                        employeedetailsadapter.UpdateFollowUnFollow();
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
