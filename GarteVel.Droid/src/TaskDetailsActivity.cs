/*
 * Shows one task's conversation and lets the user post text with pictures, videos and files,
 * follow or unfollow the task, mark it done, and edit, tag or delete it. OnResume subscribes every
 * handler and runs ApiCall, which either shows the view model's cached data or fetches it through
 * LoadTask and LoadApi. Both copy the view model's item, tags, messages and followers into fields,
 * then redraw the message list and follower strip. Pending uploads collect in three lists, filled
 * by OnActivityResult and the review dialogs, and each change recomputes whether send is enabled.
 * PostAttachments turns those lists into base64 attachments and sends them with the typed text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter;
using GarteVel.Droid.Fragments;
using GarteVel.Droid.Helper;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.ViewModels;
using Newtonsoft.Json;
using Square.Picasso;
using DrawableUtils = GarteVel.Droid.Helper.DrawableUtils;

namespace GarteVel.Droid
{
    /// <summary>
    /// Locked to portrait, so turning the device does not recreate the activity. No field here is
    /// written to a Bundle, so a recreation would start again from OnCreate with empty pending
    /// lists.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class TaskDetailsActivity : BaseActivity, Android.Widget.PopupMenu.IOnMenuItemClickListener
    {
        RecyclerView recyclerViewTaskDetails;
        RecyclerView recyclerViewGallery;
        LinearLayout lnrLoader;
        /// <summary>
        /// Messages bound to the adapter. Reassigned from the view model's TaskMessageItems after
        /// each load and each successful send; an offline swipe refresh rebinds it unchanged.
        /// </summary>
        List<TaskMessageModel> _lstTaskMessage = new List<TaskMessageModel>();
        /// <summary>
        /// The follower strip stays hidden until SetFollowerView runs, and that only happens after
        /// objTask and _lstTaskFollower have been assigned, so RltFollow_Click can read both.
        /// </summary>
        RelativeLayout rltFollow;
        SwipeRefreshLayout swipeRefreshLayout;
        /// <summary>
        /// True while a swipe refresh is loading, so a second Refresh event arriving before it ends
        /// is ignored instead of starting another load.
        /// </summary>
        bool refreshInProgress;
        /// <summary>
        /// Whether the signed-in user's PartnerId is among the followers. Set on each menu open and
        /// read by TaskFollowUnfollow to choose between following and unfollowing.
        /// </summary>
        bool IsUserFollowing;
        /// <summary>
        /// Set by the gallery, camera and attachment buttons before they open a picker or dialog.
        /// The next ApiCall then skips reloading the task, so coming back from a picker does not
        /// refetch everything, and ApiCall clears the flag again.
        /// </summary>
        bool isFromAttachment;

        EditText edtWrite;
        ImageView imgGallery, imgAttachment, imgCamera, imgSend, imgPlus, imgFollowProfile, imgTaskDone, imgFilter;
        TaskDetailsAdapter taskDetailsAdapter;
        /// <summary>
        /// Requested together when the camera button finds the Camera permission missing.
        /// OnRequestPermissionsResult looks only at the first result, which belongs to Camera.
        /// </summary>
        readonly string[] PermissionsCamera =
           {
            Manifest.Permission.Camera,
            Manifest.Permission.ReadExternalStorage,
            Manifest.Permission.WriteExternalStorage
        };
        /// <summary>
        /// Requested for the gallery and for attachments. Only the first result,
        /// ReadExternalStorage, is checked when the answer comes back.
        /// </summary>
        readonly string[] PermissionsStorage =
           {
            Manifest.Permission.ReadExternalStorage,
            Manifest.Permission.WriteExternalStorage
        };

        TaskModel objTask;
        /// <summary>
        /// These codes are used for permission requests only. Activity results use 1 from
        /// OpenGallery, 2 from OpenCamera, 3 from OpenAttachments and 5 from the Tags menu item, so
        /// a camera result also arrives with the value 2 that RequestAttachmentId holds.
        /// </summary>
        const int RequestCameraId = 0;
        const int RequestGalleryId = 1;
        const int RequestAttachmentId = 2;

        TextView txtBadgeGallery;
        TextView txtBadgeCamera;
        TextView txtFollowCount;
        TextView txtBadgeAttachment;

        /// <summary>
        /// Followers copied from the view model after each load or follow change. Null until the
        /// first load; its first entry supplies the avatar in SetFollowerView.
        /// </summary>
        List<TasksFollowerModel> _lstTaskFollower;

        /// <summary>
        /// Items picked but not yet sent, one list per source. Image holds a file path (a thumbnail
        /// path for videos) and ImageUrl holds the video path. Send stays enabled while any list
        /// has items or the text is not blank.
        /// </summary>
        public List<GalleryImageModel> _lstGallery = new List<GalleryImageModel>();
        public List<GalleryImageModel> _lstCamera = new List<GalleryImageModel>();
        public List<GalleryImageModel> _lstAttach = new List<GalleryImageModel>();

        /// <summary>
        /// Target file that OpenCamera hands to the camera app; OnActivityResult reads it back when
        /// the result with code 2 arrives.
        /// </summary>
        Java.IO.File photo;
        /// <summary>
        /// Full path of the photo being taken, set in OpenCamera and replaced by the bare file name
        /// when the photo comes back.
        /// </summary>
        string _filename = string.Empty;

        Android.Widget.PopupMenu menu;
        /// <summary>
        /// Task id from the "Task" intent extra, 0 when the extra is missing. Also the key used to
        /// look the task up in DataManager after a tag change.
        /// </summary>
        int taskId;
        /// <summary>
        /// Tags currently shown. Taken from the item's Tags after each load, replaced in place by a
        /// tag result, and passed to TagListActivity as the preselection.
        /// </summary>
        List<TaskTagModel> _lstUpdatedTag = new List<TaskTagModel>();

        /// <summary>
        /// Holds the task, its messages, followers and the attachments being built, and performs
        /// every server call. The list fields above are copies of its lists, refreshed after each
        /// load.
        /// </summary>
        public TaskDetailViewModel _taskDetailViewModel;

        /// <summary>
        /// Shared by the three review dialogs and the follower dialog. Every dialog is shown with
        /// the tag "dialog", so opening one first removes any earlier one still registered under
        /// that tag.
        /// </summary>
        Android.Support.V4.App.FragmentTransaction fragmentTransaction;
        Android.Support.V4.App.Fragment fragmentPrev;

        /// <summary>
        /// Reads the view model's current item on each access, so it reflects the latest GetItem or
        /// load; ApiCall, LoadApi and ImgTaskDone_Click decide the done icon from its KanbanState.
        /// </summary>
        TaskModel Item
        {
            get { return _taskDetailViewModel.Item; }
        }

        /// <summary>
        /// Only finds and styles views and creates the view model; no data is loaded here, because
        /// onResume always follows onCreate and runs ApiCall.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.TaskDetailsLayout);
                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                var txtTitle = FindViewById<TextView>(Resource.Id.txtTitle);
                SetUpActionBar(toolbar, txtTitle, Resources.GetString(Resource.String.txtTasks));

                recyclerViewTaskDetails = FindViewById<RecyclerView>(Resource.Id.recyclerview_Task_details);
                var lnrTitle = FindViewById<LinearLayout>(Resource.Id.lnrTitle);
                var txtConversation = FindViewById<TextView>(Resource.Id.txtConversation);

                lnrLoader = FindViewById<LinearLayout>(Resource.Id.lnrLoader);
                rltFollow = FindViewById<RelativeLayout>(Resource.Id.rltFollow);
                swipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayout);
                swipeRefreshLayout.SetColorSchemeColors(Utils.colorSchemes);
                txtBadgeGallery = FindViewById<TextView>(Resource.Id.txtBadgeGallery);
                txtBadgeCamera = FindViewById<TextView>(Resource.Id.txtBadgeCamera);
                txtBadgeAttachment = FindViewById<TextView>(Resource.Id.txtBadgeAttachment);
                imgPlus = FindViewById<ImageView>(Resource.Id.imgPlus);
                imgFollowProfile = FindViewById<ImageView>(Resource.Id.imgFollowProfile);
                txtFollowCount = FindViewById<TextView>(Resource.Id.txtFollowCount);

                // Hidden until followers are known; SetFollowerView makes it visible.
                rltFollow.Visibility = ViewStates.Gone;
                txtConversation.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtConversation.Text = Resources.GetString(Resource.String.txtConversation);

                txtTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                txtBadgeGallery.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtBadgeCamera.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtBadgeAttachment.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                edtWrite = FindViewById<EditText>(Resource.Id.edtWrite);
                recyclerViewGallery = FindViewById<RecyclerView>(Resource.Id.recyclerViewGallery);
                imgGallery = FindViewById<ImageView>(Resource.Id.imgGallery);
                imgAttachment = FindViewById<ImageView>(Resource.Id.imgAttachment);
                imgCamera = FindViewById<ImageView>(Resource.Id.imgCamera);
                imgSend = FindViewById<ImageView>(Resource.Id.imgSend);
                imgTaskDone = FindViewById<ImageView>(Resource.Id.imgTaskDone);
                imgFilter = FindViewById<ImageView>(Resource.Id.imgFilter);
                ProgressBar progressbar2 = FindViewById<ProgressBar>(Resource.Id.progressbar2);
                progressbar2.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                // Messages scroll vertically, while the gallery strip is a horizontal list.
                recyclerViewTaskDetails.SetLayoutManager(new LinearLayoutManager(this));
                recyclerViewGallery.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false));
                edtWrite.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                // GetIntExtra returns 0 when the caller passed no "Task" extra.
                taskId = Intent.GetIntExtra("Task", 0);
               
                // The view model is created per activity, and RefId gets the task id before
                // OnResume makes any view-model call.
                _taskDetailViewModel = new TaskDetailViewModel();
                _taskDetailViewModel.RefId = taskId;

                // Resizes the done icon to a 26 dp square converted to pixels; the params are
                // assigned back so the view applies the new size.
                var layoutParams = imgTaskDone.LayoutParameters as RelativeLayout.LayoutParams;
                layoutParams.Width = Utils.DpToPixels(26);
                layoutParams.Height = Utils.DpToPixels(26);
                imgTaskDone.LayoutParameters = layoutParams;

                // imgFilter serves as the overflow button here, showing the "more" drawable; its
                // click opens the popup in ImgFilter_Click.
                imgFilter.Visibility = ViewStates.Visible;
                imgFilter.SetImageResource(Resource.Drawable.more);

                StrictMode.VmPolicy.Builder builder = new StrictMode.VmPolicy.Builder();
                StrictMode.SetVmPolicy(builder.Build());

                // Send starts disabled and dimmed because the text and every pending list are
                // empty; EdtWrite_TextChanged and the badge updaters enable it later.
                imgSend.Enabled = false;
                imgSend.SetColorFilter(Utils.SetBackgroundColorAlpha(80), PorterDuff.Mode.SrcAtop);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Handlers are subscribed here and removed in OnPause, so each resume and pause pair
        /// leaves exactly one subscription. ApiCall runs on every resume, including the return from
        /// the picker, camera, tag and edit screens.
        /// </summary>
        protected override async void OnResume()
        {
            try
            {
                base.OnResume();
                swipeRefreshLayout.Refresh += SwipeRefreshLayout_Refresh;
                imgGallery.Click += ImgGallery_Click;
                edtWrite.TextChanged += EdtWrite_TextChanged;
                rltFollow.Click += RltFollow_Click;
                imgCamera.Click += ImgCamera_Click;
                imgSend.Click += ImgSend_Click;
                imgAttachment.Click += ImgAttachment_Click;
                imgTaskDone.Click += ImgTaskDone_Click;
                imgFilter.Click += ImgFilter_Click;
                // All handlers are attached before this await, so the screen already responds
                // while ApiCall is still loading.
                await ApiCall();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Mirrors OnResume. Without these removals each resume would add another subscription and
        /// one click would run its handler several times.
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
                imgTaskDone.Click -= ImgTaskDone_Click;
                imgFilter.Click -= ImgFilter_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Chooses how much to load. No cached item means a full load with the loader shown. An
        /// item with no followers or no messages loads only those. An item with both is shown at
        /// once while LoadApi refreshes it. After any of these, when online, the task and
        /// attachments are fetched again.
        /// </summary>
        async Task ApiCall()
        {
            try
            {
                // Returning from a picker, camera or review dialog sets this flag, so the whole
                // load is skipped and only the done icon is set below.
                if (!isFromAttachment)
                {
                    // GetItem runs first so that Item, read just below, is current.
                    _taskDetailViewModel.GetItem();

                    // Nothing cached yet: the loader covers the screen while LoadTask fetches the
                    // task, then messages, followers and attachments.
                    if (Item == null)
                    {
                        lnrLoader.Visibility = ViewStates.Visible;
                        await LoadTask();
                    }
                    else if (_taskDetailViewModel.TasksFollowerItems.Count == 0 || _taskDetailViewModel.TaskMessageItems.Count == 0)
                    {
                        lnrLoader.Visibility = ViewStates.Visible;
                        await LoadApi();
                    }
                    else
                    {
                        // Cached data is shown immediately, and LoadApi is started to refresh it
                        // from the server.
                        objTask = _taskDetailViewModel.Item;
                        _lstUpdatedTag = _taskDetailViewModel.Item.Tags;
                        _lstTaskMessage = _taskDetailViewModel.TaskMessageItems;
                        _lstTaskFollower = _taskDetailViewModel.TasksFollowerItems;
                        SetFollowerView();
                        BindData(_lstTaskMessage);
                        LoadApi();
                    }

                    // Offline the method stops here with the loader hidden; the done icon keeps
                    // whatever state it had.
                    if (!Utils.IsNetworkAvailable)
                    {
                        lnrLoader.Visibility = ViewStates.Gone;
                        return;
                    }

                    // Online, the task and its attachments are fetched again and the current
                    // message list is rebound.
                    await _taskDetailViewModel.LoadTaskAsync();
                    await _taskDetailViewModel.LoadAttachments();
                    BindData(_lstTaskMessage);
                }

                // Shown for Normal and Done, and hidden for any other state: Normal uses
                // right_normal, Done uses right_clear.
                imgTaskDone.Visibility = ViewStates.Visible;

                if (Item.KanbanState == KanbanState.Normal)
                {
                    imgTaskDone.SetImageResource(Resource.Drawable.right_normal);
                }
                else if (Item.KanbanState == KanbanState.Done)
                {
                    imgTaskDone.SetImageResource(Resource.Drawable.right_clear);
                }
                else
                {
                    imgTaskDone.Visibility = ViewStates.Gone;
                }

                // Cleared so the next resume loads normally again.
                isFromAttachment = false;
            }
            catch (Exception ex)
            {
                // A failed load hides the loader so the screen is not left covered.
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// IsUserFollowing is worked out again on each menu open, from the current followers, also
        /// when the follower list is empty.
        /// </summary>
        void ImgFilter_Click(object sender, EventArgs e)
        {
            try
            {
                if (_taskDetailViewModel.TasksFollowerItems.FindIndex(x => x.UserId == Helpers.Settings.User.PartnerId) > -1)
                    IsUserFollowing = true;
                else
                    IsUserFollowing = false;

                // ContextThemeWrapper applies DialogPopupMenuStyle to the popup, which is anchored
                // to imgFilter and aligned to the right.
                var context = new ContextThemeWrapper(this, Resource.Style.DialogPopupMenuStyle);

                menu = new Android.Widget.PopupMenu(context, imgFilter, GravityFlags.Right);
                menu.Inflate(Resource.Menu.PopUpMenu);

                // for TAG
                var menuTag = menu.Menu.FindItem(Resource.Id.Tags);
                // Tags needs write permission on project tags, separate from the task permissions
                // used below.
                menuTag.SetVisible(ModulePermission.ProjectTag.CanWrite);

                // for follower

                var menuUnFollow = menu.Menu.FindItem(Resource.Id.Follow);


                // With task write permission the item reads unfollow when the user is already a
                // follower and follow otherwise; without it the item is hidden.
                if (ModulePermission.ProjectTask.CanWrite)
                {
                    menuUnFollow.SetTitle(IsUserFollowing ? Resource.String.txtUnFollow : Resource.String.txtFollow);
                    menuUnFollow.SetVisible(true);
                }
                else
                {
                    menuUnFollow.SetVisible(false);
                }

                //for edit
                var menuEdit = menu.Menu.FindItem(Resource.Id.Edit);
                menuEdit.SetVisible(ModulePermission.ProjectTask.CanWrite);

                //for delete
                var menuDelete = menu.Menu.FindItem(Resource.Id.Delete);
                // Delete depends on CanUnlink, so a user may edit a task without being able to
                // delete it.
                menuDelete.SetVisible(ModulePermission.ProjectTask.CanUnlink);

                // The listener is attached in the same UI-thread call as Show, so it is in place
                // before any tap on the popup can be handled.
                menu.Show();
                menu.SetOnMenuItemClickListener(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Routes each permission answer to its opener or to a toast. Only grantResults[0] is
        /// checked, so the camera opens once Camera is granted even if the storage permissions
        /// requested alongside it were denied.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            try
            {
                switch (requestCode)
                {
                    case RequestCameraId:
                        if (grantResults[0] == Permission.Granted)
                        {
                            OpenCamera();
                        }
                        else
                        {
                            Utils.ToastMessage(this, Resources.GetString(Resource.String.validateCamera));
                        }
                        break;
                    case RequestGalleryId:
                        if (grantResults[0] == Permission.Granted)
                        {
                            OpenGallery(this, RequestGalleryId);
                        }
                        else
                        {
                            Utils.ToastMessage(this, Resources.GetString(Resource.String.validateGallery));
                        }
                        break;
                    case RequestAttachmentId:
                        if (grantResults[0] == Permission.Granted)
                        {
                            OpenAttachments();
                        }
                        else
                        {
                            Utils.ToastMessage(this, Resources.GetString(Resource.String.validateAttachments));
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
        /// Pull-to-refresh handler. Online it reloads everything through LoadTask; offline it just
        /// rebinds the cached messages, so the gesture still ends.
        /// </summary>
        async void SwipeRefreshLayout_Refresh(object sender, EventArgs e)
        {
            try
            {
                // Ignores Refresh events that arrive while a refresh is already running.
                if (!refreshInProgress)
                {
                    refreshInProgress = true;
                    swipeRefreshLayout.Refreshing = true;

                    try
                    {
                        if (Utils.IsNetworkAvailable)
                        {
                            await LoadTask();
                        }
                        else
                        {
                            BindData(_lstTaskMessage);
                        }

                        // Clears the guard and stops the spinner once the load or rebind has
                        // finished.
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
        /// Send is enabled for text that is not blank once trimmed, or while files are pending, so
        /// whitespace alone cannot be sent.
        /// </summary>
        void EdtWrite_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            // e.Text is the new content. For example "   " trims to nothing, so with all three
            // lists empty send is disabled; the same text with one pending gallery item enables
            // it.
            try
            {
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
        /// Opens FollowerDialogFragment with the followers as JSON and the task id. When the dialog
        /// raises ReloadData, ReloadAPI redraws the strip and reloads the task.
        /// </summary>
        void RltFollow_Click(object sender, EventArgs e)
        {
            try
            {
                fragmentTransaction = SupportFragmentManager.BeginTransaction();
                // Any earlier "dialog" fragment is removed in the same transaction, and
                // AddToBackStack lets back dismiss the new dialog by popping the stack.
                fragmentPrev = SupportFragmentManager.FindFragmentByTag("dialog");
                if (fragmentPrev != null)
                    fragmentTransaction.Remove(fragmentPrev);

                fragmentTransaction.AddToBackStack(null);

                Bundle args = new Bundle();
                args.PutString("TaskFollower", JsonConvert.SerializeObject(_lstTaskFollower));
                args.PutInt("TaskId", objTask.Id);

                var fragment = FollowerDialogFragment.NewInstace(args);
                fragment.Show(fragmentTransaction, "dialog");
                // Each click creates a new fragment, so every dialog carries its own subscription.
                fragment.ReloadData += ReloadAPI;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

        }

        /// <summary>
        /// Called after the follower dialog changes something. Rereads the item and followers from
        /// the view model and redraws the strip at once, then LoadTask refetches task, messages,
        /// followers and attachments from the server.
        /// </summary>
        void ReloadAPI()
        {
            try
            {
                _taskDetailViewModel.GetItem();
                _taskDetailViewModel.GetFollowers();
                objTask = _taskDetailViewModel.Item;
                _lstUpdatedTag = _taskDetailViewModel.Item.Tags;
                _lstTaskMessage = _taskDetailViewModel.TaskMessageItems;
                _lstTaskFollower = _taskDetailViewModel.TasksFollowerItems;
                SetFollowerView();
                LoadTask();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Finishes the activity and plays the exit animation. The toolbar Home button and a
        /// successful delete also end up here.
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
                    // The toolbar's up arrow behaves exactly like the back button.
                    case Android.Resource.Id.Home:
                        {
                            OnBackPressed();
                            return true;
                        }
                }

                return base.OnOptionsItemSelected(item);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// Dispatches picker, camera and tag results by request code. Every branch also requires
        /// Result.Ok, so a cancelled picker or camera leaves the pending lists as they were.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);

                // The gallery selection replaces any earlier one instead of adding to it.
                if (requestCode == RequestGalleryId && resultCode == Result.Ok)
                {
                    _lstGallery.Clear();
                    // With multiple selection, the picker returns ClipData and data.Data is not
                    // used. A single pick returns only data.Data. Both paths check for video.
                    if (data.ClipData != null)
                    {
                        // A null MIME type falls back to an empty string, so an item whose type
                        // cannot be read is treated as an image.
                        for (int i = 0; i < data.ClipData.ItemCount; i++)
                        {
                            var itemUri = data.ClipData.GetItemAt(i).Uri;
                            if (Utils.IsIntentTypeVideo(Utils.GetMimeType(this, itemUri) ?? string.Empty))
                            {
                                // For a video, Image gets a thumbnail path for display and
                                // ImageUrl the video path; PostAttachments later sends the
                                // ImageUrl file unresized.
                                var videoPath = Utils.GetPathToImage(this, itemUri.ToString()).Replace("file://", "");
                                _lstGallery.Add(new GalleryImageModel() { Image = Utils.getThumnailPath(videoPath), ImageUrl = videoPath, IsVideo = true });
                                continue;
                            }
                            _lstGallery.Add(new GalleryImageModel()
                            {
                                Image = Utils.GetPathToImage(this, itemUri.ToString().Replace("file://", ""))
                            });

                        }
                    }
                    else
                    {
                        // A single pick returns no ClipData, so the item comes from data.Data.
                        Android.Net.Uri selectedImage = data.Data;
                        var Imagepath = Utils.GetPathToImage(this, selectedImage.ToString());
                        string mimetype = Utils.GetMimeType(this, selectedImage);
                        if (Utils.IsIntentTypeVideo(mimetype))
                        {
                            string[] filePath = new string[] { Imagepath };
                            FileStream fs = new FileStream(filePath[0], FileMode.Open, FileAccess.Read);
                            byte[] data2 = new byte[fs.Length];
                            fs.Read(data2, 0, Convert.ToInt32(fs.Length));
                            fs.Close();

                            _lstGallery.Add(new GalleryImageModel()
                            {
                                Image = Utils.getThumnailPath(Imagepath.Replace("file://", "")),
                                ImageUrl = Imagepath.Replace("file://", ""),
                                IsVideo = true
                            });
                        }
                        else
                        {
                            // An image needs only its path; ImageUrl stays unset and IsVideo
                            // false.
                            _lstGallery.Add(new GalleryImageModel()
                            {
                                Image = Imagepath.Replace("file://", "")
                            });
                        }
                    }
                    // Also recomputes the send button from the new list.
                    UpdateGalleryBadgeCount();
                }
                // Camera result (code 2, from OpenCamera). Each capture is appended, so several
                // photos can be pending at once, unlike the gallery, whose selection replaces the
                // earlier one.
                if (requestCode == 2 && resultCode == Result.Ok)
                {
                    // The photo is read from the file chosen in OpenCamera, not from data, since
                    // the camera app wrote it to that file.
                    Android.Net.Uri selectedImage = Android.Net.Uri.FromFile(photo);
                    _filename = System.IO.Path.GetFileName(selectedImage.Path);
                    string path = selectedImage.Path;
                    _lstCamera.Add(new GalleryImageModel() { Image = Utils.GetPathToImage(this, selectedImage.ToString().Replace("file://", "")) });
                    UpdateCameraBadgeCount();
                }
                // Attachment result (code 3, from OpenAttachments). Picked files are appended to
                // the pending ones, each resolved to a path by getPDFPath.
                if (requestCode == 3 && resultCode == Result.Ok)
                {
                    if (data.ClipData != null)
                    {
                        for (int i = 0; i < data.ClipData.ItemCount; i++)
                        {
                            _lstAttach.Add(new GalleryImageModel() { Image = Utils.getPDFPath(this, data.ClipData.GetItemAt(i).Uri) });
                        }
                    }
                    else
                    {
                        Android.Net.Uri selectedImage = data.Data;
                        var ImagePath = Utils.getPDFPath(this, selectedImage);
                        _lstAttach.Add(new GalleryImageModel() { Image = ImagePath });
                        var fname = System.IO.Path.GetFileName(selectedImage.Path) + System.IO.Path.GetExtension(ImagePath);
                    }
                    UpdateAttachBadgeCount();
                }

                // Tag result (code 5, from the Tags menu item). TagListActivity returns the chosen
                // tags as JSON in "tagList"; objTask is reread from DataManager by taskId, or
                // becomes null if no stored task has that id.
                if (requestCode == 5 && resultCode == Result.Ok)
                {
                    //filter result
                    var lst = data.GetStringExtra("tagList").Deserialize<List<TaskTagModel>>();
                    objTask = DataManager<TaskModel>.Instance.GetAll().FirstOrDefault(x => x.Id == taskId);
                    // Clear and AddRange change the list in place, so any other holder of the same
                    // list object sees the new tags too.
                    _lstUpdatedTag.Clear();
                    _lstUpdatedTag.AddRange(lst);
                    // Only the adapter's tag view is updated; the messages are not rebound.
                    taskDetailsAdapter.UpdateTagView(_lstUpdatedTag);

                }

                BindGalleryImage();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Shows the number of pending photos on the camera badge and recomputes send. For example
        /// two photos show "2" and enable send; no photos, blank text and one attachment hide the
        /// badge but keep send enabled.
        /// </summary>
        private void UpdateCameraBadgeCount()
        {
            try
            {
                if (_lstCamera.Count > 0)
                {
                    txtBadgeCamera.Visibility = ViewStates.Visible;
                    txtBadgeCamera.Text = _lstCamera.Count.ToString();
                    txtBadgeCamera.Background = DrawableUtils.CustomDrawable(Color.Transparent, 0, 0, Utils.TopNavBackgroundColor.ToArgb());
                    imgSend.Enabled = true;
                    imgSend.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.SrcAtop);
                }
                else
                {
                    txtBadgeCamera.Visibility = ViewStates.Gone;
                    // With no photos the button depends only on the text and the two other lists.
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
        /// Same rule as UpdateCameraBadgeCount, applied to the attachment badge and _lstAttach.
        /// </summary>
        private void UpdateAttachBadgeCount()
        {
            try
            {

                if (_lstAttach.Count > 0)
                {
                    txtBadgeAttachment.Visibility = ViewStates.Visible;
                    txtBadgeAttachment.Text = _lstAttach.Count.ToString();
                    txtBadgeAttachment.Background = DrawableUtils.CustomDrawable(Color.Transparent, 0, 0, Utils.TopNavBackgroundColor.ToArgb());
                    imgSend.Enabled = true;
                    imgSend.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.SrcAtop);
                }
                else
                {
                    txtBadgeAttachment.Visibility = ViewStates.Gone;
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
        /// Same rule again, for the gallery badge and _lstGallery.
        /// </summary>
        private void UpdateGalleryBadgeCount()
        {
            try
            {
                if (_lstGallery.Count > 0)
                {
                    txtBadgeGallery.Visibility = ViewStates.Visible;
                    txtBadgeGallery.Text = _lstGallery.Count.ToString();
                    txtBadgeGallery.Background = DrawableUtils.CustomDrawable(Color.Transparent, 0, 0, Utils.TopNavBackgroundColor.ToArgb());
                    imgSend.Enabled = true;
                    imgSend.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.SrcAtop);
                }
                else
                {
                    txtBadgeGallery.Visibility = ViewStates.Gone;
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
        /// Requires task write permission and a network and returns silently otherwise. After a
        /// successful UpdateTaskAsync the icon follows the new KanbanState: right_normal for
        /// Normal, right_clear for any other state.
        /// </summary>
        async void ImgTaskDone_Click(object sender, EventArgs e)
        {
            try
            {
                if (!ModulePermission.ProjectTask.CanWrite)
                {
                    return;
                }

                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }

                bool isDone = await _taskDetailViewModel.UpdateTaskAsync();
                if (isDone)
                {
                    imgTaskDone.SetImageResource(Item.KanbanState == KanbanState.Normal ? Resource.Drawable.right_normal : Resource.Drawable.right_clear);
                }

            }
            catch (Exception ex)
            {
                // Dismisses LoadingIndicator so an error does not leave it on screen.
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }

        void BindGalleryImage()
        {
        }

        public void DeleteGalleryList(int position)
        {
        }

        /// <summary>
        /// The badge decides the mode. With pending gallery items the review dialog opens with
        /// IsGallery 0; with none, the picker opens, after a permission request on Android 6 and
        /// later if needed.
        /// </summary>
        void ImgGallery_Click(object sender, EventArgs e)
        {
            try
            {
                // Set before either path, so the resume that follows does not reload the task.
                isFromAttachment = true;
                if (txtBadgeGallery.Visibility == ViewStates.Visible)
                {
                    fragmentTransaction = SupportFragmentManager.BeginTransaction();
                    fragmentPrev = SupportFragmentManager.FindFragmentByTag("dialog");
                    if (fragmentPrev != null)
                        fragmentTransaction.Remove(fragmentPrev);

                    fragmentTransaction.AddToBackStack(null);

                    Bundle args = new Bundle();
                    args.PutString("Gallery", JsonConvert.SerializeObject(_lstGallery));
                    args.PutInt("IsGallery", 0);

                    var fragment = GalleryDialogFragment.NewInstace(args);
                    fragment.Show(fragmentTransaction, "dialog");

                    fragment.GalleryUpdatedData += GalleryUpdateItem;

                }
                else
                {
                    // Android 6 (API 23) and later grant storage access at run time; older
                    // versions grant it at install, so the picker opens directly.
                    if ((int)Build.VERSION.SdkInt >= 23)
                    {
                        try
                        {
                            // Only read access is checked, but both storage permissions are
                            // requested under RequestGalleryId, so a grant reopens the gallery
                            // from OnRequestPermissionsResult.
                            if (CheckSelfPermission(Manifest.Permission.ReadExternalStorage) == Permission.Granted)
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
                // The gallery strip is hidden whichever path was taken.
                recyclerViewGallery.Visibility = ViewStates.Gone;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Callback from the review dialog. arg1 echoes the IsGallery value it was opened with: 0
        /// for the gallery list and 2 for the camera list; any other value is ignored. The returned
        /// list replaces the pending one, and the badge and send button are recomputed.
        /// </summary>
        private void GalleryUpdateItem(int arg1, List<GalleryImageModel> arg2)
        {
            try
            {
                if (arg1 == 0)
                {
                    if (arg2.Count > 0)
                    {
                        txtBadgeGallery.Visibility = ViewStates.Visible;
                        txtBadgeGallery.Text = arg2.Count.ToString();
                        txtBadgeGallery.Background = DrawableUtils.CustomDrawable(Color.Transparent, 0, 0, Utils.TopNavBackgroundColor.ToArgb());
                        imgSend.Enabled = true;
                        imgSend.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.SrcAtop);
                    }
                    else
                    {
                        txtBadgeGallery.Visibility = ViewStates.Gone;
                        // Example: the dialog returns an empty gallery list while one attachment
                        // is pending, so the badge hides but send stays enabled.
                        imgSend.Enabled = edtWrite.Text.Trim().Length > 0 || _lstCamera.Count + _lstAttach.Count > 0;
                        imgSend.SetColorFilter(imgSend.Enabled ? Utils.TopNavBackgroundColor : Utils.SetBackgroundColorAlpha(80), PorterDuff.Mode.SrcAtop);
                    }
                    _lstGallery = arg2;
                }
                else if (arg1 == 2)
                {
                    if (arg2.Count > 0)
                    {
                        txtBadgeCamera.Visibility = ViewStates.Visible;
                        txtBadgeCamera.Text = arg2.Count.ToString();
                        txtBadgeCamera.Background = DrawableUtils.CustomDrawable(Color.Transparent, 0, 0, Utils.TopNavBackgroundColor.ToArgb());
                        imgSend.Enabled = true;
                        imgSend.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.SrcAtop);
                    }
                    else
                    {
                        txtBadgeCamera.Visibility = ViewStates.Gone;
                        imgSend.Enabled = edtWrite.Text.Trim().Length > 0 || _lstGallery.Count + _lstAttach.Count > 0;
                        imgSend.SetColorFilter(imgSend.Enabled ? Utils.TopNavBackgroundColor : Utils.SetBackgroundColorAlpha(80), PorterDuff.Mode.SrcAtop);
                    }
                    _lstCamera = arg2;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Same two modes as ImgGallery_Click for photos: pending photos open the review dialog
        /// with IsGallery 2; otherwise the camera opens.
        /// </summary>
        void ImgCamera_Click(object sender, EventArgs e)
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

                    Bundle args = new Bundle();
                    args.PutString("Gallery", JsonConvert.SerializeObject(_lstCamera));
                    args.PutInt("IsGallery", 2);

                    var fragment = GalleryDialogFragment.NewInstace(args);
                    fragment.Show(fragmentTransaction, "dialog");

                    fragment.GalleryUpdatedData += GalleryUpdateItem;

                }
                else
                {
                    if ((int)Build.VERSION.SdkInt >= 23)
                    {
                        try
                        {
                            // Only Camera is checked, but Camera and both storage permissions are
                            // requested together under RequestCameraId.
                            if (CheckSelfPermission(Manifest.Permission.Camera) == Permission.Granted)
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
        /// Same two modes for files: pending files open the review dialog with IsGallery 3 and
        /// AttachUpdateItem as its callback; otherwise the document picker opens.
        /// </summary>
        void ImgAttachment_Click(object sender, EventArgs e)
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

                    Bundle args = new Bundle();
                    args.PutString("Gallery", JsonConvert.SerializeObject(_lstAttach));
                    args.PutInt("IsGallery", 3);

                    var fragment = GalleryDialogFragment.NewInstace(args);
                    fragment.Show(fragmentTransaction, "dialog");

                    fragment.GalleryUpdatedData += AttachUpdateItem;

                }
                else
                {
                    if ((int)Build.VERSION.SdkInt >= 23)
                    {
                        try
                        {
                            if (CheckSelfPermission(Manifest.Permission.ReadExternalStorage) == Permission.Granted)
                            {
                                OpenAttachments();
                            }
                            else
                            {
                                // A grant arrives in OnRequestPermissionsResult under
                                // RequestAttachmentId and opens the document picker.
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
        /// The same rule applies to the attachment dialog. The returned list replaces _lstAttach,
        /// and an empty list hides the badge and disables send unless text or other files are
        /// pending.
        /// </summary>
        private void AttachUpdateItem(int arg1, List<GalleryImageModel> arg2)
        {
            // arg1 is not read; only ImgAttachment_Click subscribes this handler.
            try
            {
                if (arg2.Count > 0)
                {
                    txtBadgeAttachment.Visibility = ViewStates.Visible;
                    txtBadgeAttachment.Text = arg2.Count.ToString();
                    txtBadgeAttachment.Background = DrawableUtils.CustomDrawable(Color.Transparent, 0, 0, Utils.TopNavBackgroundColor.ToArgb());
                    imgSend.Enabled = true;
                    imgSend.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.SrcAtop);
                }
                else
                {
                    txtBadgeAttachment.Visibility = ViewStates.Gone;
                    imgSend.Enabled = edtWrite.Text.Trim().Length > 0 || _lstGallery.Count + _lstCamera.Count > 0;
                    imgSend.SetColorFilter(imgSend.Enabled ? Utils.TopNavBackgroundColor : Utils.SetBackgroundColorAlpha(80), PorterDuff.Mode.SrcAtop);
                }
                _lstAttach = arg2;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens the system document picker for openable files, allowing several at once; the
        /// result returns with code 3.
        /// </summary>
        private void OpenAttachments()
        {
            try
            {
                Intent intent = new Intent(Intent.ActionOpenDocument);
                intent.AddCategory(Intent.CategoryOpenable);
                string[] mimetypes = { "text/plain", "application/*" };
                intent.SetType("*/*");
                intent.PutExtra(Intent.ExtraMimeTypes, mimetypes);
                intent.PutExtra(Intent.ExtraAllowMultiple, true);
                StartActivityForResult(intent, 3);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Sends only while the button is enabled; PostAttachments runs asynchronously, so the
        /// click returns at once.
        /// </summary>
        void ImgSend_Click(object sender, EventArgs e)
        {
            try
            {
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
        /// Builds one attachment per pending item, in the order camera, gallery, then files, and
        /// sends them with the typed text. Photos and gallery images pass through Utils.ResizeImage
        /// with 400, 400; videos and picked files are sent as their raw bytes. FileName is the last
        /// segment of each path.
        /// </summary>
        async void PostAttachments()
        {
            try
            {
                // Offline the send is dropped silently and the text and pending lists stay as they
                // are.
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }

                // The message's attachments are built anew from the pending lists on each send.
                _taskDetailViewModel.MessageAttachments.Clear();
                if (_lstCamera.Count > 0)
                {
                    foreach (var items in _lstCamera)
                    {
                        byte[] bmpdata = Utils.GetByteFromImagePath(items.Image);

                        _taskDetailViewModel.MessageAttachments.Add(new MessageAttachmentModel()
                        {
                            FileName = System.IO.Path.GetFileName(items.Image),
                            ImageData = System.Convert.ToBase64String(Utils.ResizeImage(bmpdata, 400, 400))
                        });
                    }
                }

                if (_lstGallery.Count > 0)
                {
                    foreach (var items in _lstGallery)
                    {
                        // For a video the file at ImageUrl is sent; the thumbnail in Image is not.
                        if (items.IsVideo)
                        {
                            byte[] bmpdata = Utils.GetByteFromImagePath(items.ImageUrl);

                            _taskDetailViewModel.MessageAttachments.Add(new MessageAttachmentModel()
                            {
                                FileName = System.IO.Path.GetFileName(items.ImageUrl),
                                ImageData = System.Convert.ToBase64String(bmpdata),
                            });
                        }
                        else
                        {
                            byte[] bmpdata = Utils.GetByteFromImagePath(items.Image);

                            _taskDetailViewModel.MessageAttachments.Add(new MessageAttachmentModel()
                            {
                                FileName = System.IO.Path.GetFileName(items.Image),
                                ImageData = System.Convert.ToBase64String(Utils.ResizeImage(bmpdata, 400, 400)),
                            });
                        }
                    }
                }

                if (_lstAttach.Count > 0)
                {
                    foreach (var items in _lstAttach)
                    {
                        byte[] bmpdata = Utils.GetByteFromImagePath(items.Image);

                        _taskDetailViewModel.MessageAttachments.Add(new MessageAttachmentModel()
                        {
                            FileName = System.IO.Path.GetFileName(items.Image),
                            ImageData = System.Convert.ToBase64String(bmpdata.ToArray()),
                        });
                    }
                }

                // The text is sent even when empty, for example for a message that consists only
                // of attachments.
                bool isDone = await _taskDetailViewModel.SendMessage(edtWrite.Text);

                // On failure nothing is cleared, so the user can retry; MessageAttachments is
                // rebuilt at the start of the next send.
                if (isDone)
                {
                    // Setting Text fires TextChanged while the lists are still full, so send stays
                    // enabled until the badge updates below run.
                    edtWrite.Text = string.Empty;
                    // The view model's message list is reread so the new message is bound.
                    _lstTaskMessage = _taskDetailViewModel.TaskMessageItems;
                    BindData(_lstTaskMessage);
                    _taskDetailViewModel.MessageAttachments.Clear();
                    _lstGallery.Clear();
                    _lstCamera.Clear();
                    _lstAttach.Clear();
                    // Each badge update also sets the send button's state. With the text and
                    // every list empty, the button ends up disabled here.
                    UpdateGalleryBadgeCount();
                    UpdateAttachBadgeCount();
                    UpdateCameraBadgeCount();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Each capture writes to its own file in external storage, so the file that an earlier
        /// _lstCamera entry points to stays intact.
        /// </summary>
        private void OpenCamera()
        {
            // Creates the app's folder under external storage when it does not exist; Mkdirs also
            // creates missing parent folders.
            try
            {
                var documentsPath = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + "/GarteVel/";
                Java.IO.File file = new Java.IO.File(documentsPath);
                if (!file.Exists())
                {
                    file.Mkdirs();
                }
                Intent intent = new Intent(MediaStore.ActionImageCapture);

                _filename = documentsPath + "GarteVel_" + DateTime.Now.Ticks + ".jpg";
                photo = new Java.IO.File(_filename);

                if (photo != null)
                {
                    // EXTRA_OUTPUT tells the camera app to write the full-size photo to this file;
                    // the result returns with code 2.
                    intent.PutExtra(MediaStore.ExtraOutput, Android.Net.Uri.FromFile(photo));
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
        /// Opens the document picker limited to images and videos, allowing several at once,
        /// wrapped in a chooser; the result returns with the given request code.
        /// </summary>
        private void OpenGallery(Android.App.Activity activity, int GalleryrequestCode)
        {
            try
            {
                Intent intent = new Intent(Intent.ActionOpenDocument);
                intent.AddCategory(Intent.CategoryOpenable);
                string[] mimetypes = { "image/*", "video/*" };
                intent.SetType("*/*");
                intent.PutExtra(Intent.ExtraMimeTypes, mimetypes);
                intent.PutExtra(Intent.ExtraAllowMultiple, true);
                StartActivityForResult(Intent.CreateChooser(intent, "Select Image"), GalleryrequestCode);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Fetches the task itself and then its messages, followers and attachments through
        /// LoadApi. Offline it only hides the loader.
        /// </summary>
        async Task LoadTask()
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    lnrLoader.Visibility = ViewStates.Gone;
                    return;
                }

                await _taskDetailViewModel.LoadTaskAsync();
                await LoadApi();
            }
            catch (Exception ex)
            {
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// Loads messages, followers and attachments one after another, then copies the view
        /// model's state into fields. The fields are assigned before SetFollowerView and BindData
        /// because both read them.
        /// </summary>
        async Task LoadApi()
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    lnrLoader.Visibility = ViewStates.Gone;
                    return;
                }
                await _taskDetailViewModel.LoadMessageAsync();
                await _taskDetailViewModel.LoadFollowerAsync();
                await _taskDetailViewModel.LoadAttachments();

                lnrLoader.Visibility = ViewStates.Gone;

                objTask = _taskDetailViewModel.Item;
                _lstUpdatedTag = _taskDetailViewModel.Item.Tags;
                _lstTaskMessage = _taskDetailViewModel.TaskMessageItems;
                _lstTaskFollower = _taskDetailViewModel.TasksFollowerItems;
                SetFollowerView();
                BindData(_lstTaskMessage);

                // Unlike ApiCall this never makes the done icon visible again, so an icon hidden
                // earlier stays hidden until ApiCall runs.
                if (Item.KanbanState == KanbanState.Normal)
                {
                    imgTaskDone.SetImageResource(Resource.Drawable.right_normal);
                    return;
                }
                if (Item.KanbanState == KanbanState.Done)
                {
                    imgTaskDone.SetImageResource(Resource.Drawable.right_clear);
                    return;
                }

                imgTaskDone.Visibility = ViewStates.Gone;
            }
            catch (Exception ex)
            {
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        void SetFollowerView()
        {
            try
            {
                // Shown once followers are known, which makes the strip clickable for
                // RltFollow_Click.
                rltFollow.Visibility = ViewStates.Visible;
                // With no follower neither the avatar nor the count is shown.
                if (_lstTaskFollower.Count > 1)
                {
                    txtFollowCount.Visibility = ViewStates.Visible;
                    txtFollowCount.Text = (_lstTaskFollower.Count - 1).ToString();

                    imgPlus.Visibility = ViewStates.Visible;
                    imgFollowProfile.Visibility = ViewStates.Visible;

                    var layoutParams = imgFollowProfile.LayoutParameters as RelativeLayout.LayoutParams;
                    // The right margin is 55 dp when the count is shown and 33 dp when a single
                    // avatar is shown alone.
                    layoutParams.RightMargin = Utils.DpToPixels(55);
                    imgFollowProfile.LayoutParameters = layoutParams;

                    // Loads the first follower's image, with ic_action_user as the drawable passed
                    // alongside it.
                    imgFollowProfile.SetRemoteImage(_lstTaskFollower[0].ImageUrl, true, false, Android.Support.V4.Content.ContextCompat.GetDrawable(this, Resource.Drawable.ic_action_user), 0, 0, 3);
                }
                else if (_lstTaskFollower.Count == 0)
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

                    var layoutParams = imgFollowProfile.LayoutParameters as RelativeLayout.LayoutParams;
                    layoutParams.RightMargin = Utils.DpToPixels(33);
                    imgFollowProfile.LayoutParameters = layoutParams;

                    imgFollowProfile.SetRemoteImage(_lstTaskFollower[0].ImageUrl, true, false, Android.Support.V4.Content.ContextCompat.GetDrawable(this, Resource.Drawable.ic_action_user), 0, 0, 3);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The first call creates the adapter and attaches it; later calls pass the new messages
        /// and the current objTask to the existing adapter.
        /// </summary>
        void BindData(List<TaskMessageModel> lstTaskMessage)
        {
            try
            {
                if (taskDetailsAdapter == null)
                {
                    taskDetailsAdapter = new TaskDetailsAdapter(this, lstTaskMessage, objTask);
                    recyclerViewTaskDetails.SetAdapter(taskDetailsAdapter);
                }
                else
                {
                    taskDetailsAdapter.UpdateItems(lstTaskMessage, objTask);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #region IOnMenuItemClickListener implementation

        /// <summary>
        /// Returns true for the four items handled here and false for anything else.
        /// </summary>
        public bool OnMenuItemClick(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.Tags:
                    // ClearTop brings back an existing TagListActivity instead of stacking
                    // another. The current task and tags are passed as JSON, and the choice
                    // returns to OnActivityResult with code 5.
                    Intent intent = new Intent(this, typeof(TagListActivity));
                    intent.AddFlags(ActivityFlags.ClearTop);
                    intent.PutExtra("isDetail", true);
                    intent.PutExtra("TaskModelObject", JsonConvert.SerializeObject(objTask));
                    intent.PutExtra("selectedTags", JsonConvert.SerializeObject(_lstUpdatedTag));
                    StartActivityForResult(intent, 5);
                    Utils.EnterBottomAnim(this);
                    return true;
                case Resource.Id.Follow:
                    // Follows or unfollows according to IsUserFollowing, which was set when this
                    // menu opened.
                    TaskFollowUnfollow();
                    return true;
                case Resource.Id.Delete:
                    DeleteTask();
                    return true;
                case Resource.Id.Edit:
                    // SingleTop reuses CreateTaskActivity if it is already on top. Returning here
                    // triggers OnResume, and ApiCall then shows the task again.
                    Intent iCreateTask = new Intent(this, typeof(CreateTaskActivity));
                    iCreateTask.AddFlags(ActivityFlags.SingleTop);
                    iCreateTask.PutExtra("task", JsonConvert.SerializeObject(objTask));
                    iCreateTask.PutExtra("taskId", objTask.Id);
                    StartActivity(iCreateTask);
                    Utils.EnterAnim(this);
                    return true;
                default:
                    return false;
            }
        }

        #endregion

        /// <summary>
        /// Needs a network and returns silently without one. A successful delete leaves the screen
        /// through OnBackPressed.
        /// </summary>
        async void DeleteTask()
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }
                bool isDone = await _taskDetailViewModel.DeleteTaskAsync();
                if (isDone)
                    OnBackPressed();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Calls unfollow when IsUserFollowing is true and follow otherwise, both with the
        /// signed-in user's PartnerId. On success the view model's follower list is copied again
        /// and the strip is redrawn.
        /// </summary>
        async void TaskFollowUnfollow()
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }

                if (IsUserFollowing)
                {
                    bool isDone = await _taskDetailViewModel.UnFollowTaskAsync(Helpers.Settings.User.PartnerId);
                    if (isDone)
                    {
                        _lstTaskFollower = _taskDetailViewModel.TasksFollowerItems;
                        SetFollowerView();
                    }
                }
                else
                {
                    bool isDone = await _taskDetailViewModel.FollowTaskAsync(Helpers.Settings.User.PartnerId);
                    if (isDone)
                    {
                        _lstTaskFollower = _taskDetailViewModel.TasksFollowerItems;
                        SetFollowerView();
                    }
                }
            }
            catch (Exception ex)
            {
                // Dismisses LoadingIndicator so an error does not leave it on screen.
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }
    }
}
