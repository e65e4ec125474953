/*
 * Lets the user write a text message, gather photos, videos and document files as attachments, and
 * send them through one of five detail view models chosen by the "DetailsModel" intent extra.
 * Click handlers open the camera or a picker, sometimes after a runtime permission request whose
 * callback reopens the same picker. Their results arrive in OnActivityResult, which appends file
 * paths to the shared _lstSendAttach list and calls BindImages to refresh the thumbnail grid and
 * the send button. The send button is enabled while the trimmed text is non-empty or the list has
 * entries. On send, PostAttachments turns each listed file into a Base64 attachment on the
 * matching view model, calls its SendMessage, and closes the screen when that reports success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter;
using GarteVel.Meetings;
using GarteVel.Models;
using GarteVel.ViewModels;
using Java.IO;

namespace GarteVel.Droid.Activity.CRM
{
    using Activity = Android.App.Activity;
    /// <summary>
    /// Locked to portrait. AdjustPan pans the window instead of resizing it when the soft keyboard
    /// opens, so the grid and text box keep their size.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan)]
    public class SendMessageActivity : BaseActivity
    {
        /// <summary>
        /// Requested together when the camera is chosen without permission. The RequestCameraId
        /// callback looks only at the first grant result, so the camera permission alone decides
        /// whether OpenCamera runs.
        /// </summary>
        private readonly string[] PermissionsCamera = { Manifest.Permission.Camera,Manifest.Permission.ReadExternalStorage,Manifest.Permission.WriteExternalStorage };
        /// <summary>
        /// Requested for the gallery, video and document pickers. ReadExternalStorage comes first,
        /// so its grant alone decides in OnRequestPermissionsResult.
        /// </summary>
        private readonly string[] PermissionsStorage = { Manifest.Permission.ReadExternalStorage, Manifest.Permission.WriteExternalStorage };

        private EditText edtWrite;
        /// <summary>
        /// Despite its name, this is the toolbar's done button that sends the message. Its Enabled
        /// flag and tint are kept in step with the text and the attachment list.
        /// </summary>
        private ImageView imgFilter;
        private RecyclerView recyclerViewGallery;
        private RelativeLayout rltAddPhoto, rltAttachment;

        /// <summary>
        /// Pending attachments in pick order. OnActivityResult appends, DeleteGalleryList removes
        /// by index, the gallery adapter is given this same list instance, and PostAttachments
        /// reads it on send.
        /// </summary>
        private List<GalleryImageModel> _lstSendAttach = new List<GalleryImageModel>();

        /// <summary>
        /// These codes serve two channels with different meanings. As permission request codes they
        /// are 0 camera, 1 gallery storage, 2 document storage and 3 video storage. As activity
        /// result codes they are 1 gallery, 2 camera capture and 3 document picker, while the video
        /// chooser uses the literal 100.
        /// </summary>
        private const int RequestCameraId = 0;
        private const int RequestGalleryId = 1;
        private const int RequestAttachmentId = 2;
        private const int RequestVideoId = 3;

        /// <summary>
        /// Created by the first BindImages call that finds attachments, and reused afterwards
        /// through UpdateItem.
        /// </summary>
        private TaskDetailsGalleryAdapter taskDetailsGalleryAdapter;
        /// <summary>
        /// Id of the record the message belongs to, read from the "LeadId" extra (0 when absent).
        /// OnCreate sets it as RefId on whichever view model it builds.
        /// </summary>
        int _leadId;
        /// <summary>
        /// Full path of the latest camera target. OnActivityResult overwrites it with only the file
        /// name after a capture.
        /// </summary>
        string _filename = string.Empty;
        /// <summary>
        /// Target file handed to the camera in OpenCamera. It is read back in OnActivityResult
        /// under RequestAttachmentId, because that branch takes nothing from the result intent.
        /// </summary>
        File photo;
        /// <summary>
        /// OnCreate creates only the view model that matches Detail and the others stay null.
        /// PostAttachments uses the same switch, so it touches only that one.
        /// </summary>
        private LeadDetailViewModel _leadDetailViewModel;
        private OpportunityDetailViewModel _opportunityDetailsModel;
        private QuotationDetailViewModel _quotationDetailsModel;
        private InvoiceDetailViewModel _invoiceDetailViewModel;
        private MeetingDetailviewModel _meetingDetailViewModel;
        /// <summary>
        /// The "DetailsModel" extra. OnCreate and PostAttachments both switch on it with the same
        /// five strings. Any other value creates no view model, and sending then does nothing and
        /// leaves the screen open.
        /// </summary>
        private string Detail;

        /// <summary>
        /// Binds the views, starts the send button disabled, and creates the view model for the
        /// record type named by the intent.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.activity_sendmessage);

                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                var txtToolbar = FindViewById<TextView>(Resource.Id.txt_toolbar);
                // The toolbar title comes from the Label_SendMessage string resource, and the home
                // indicator is replaced with the back icon below.
                SetUpActionBar(toolbar, txtToolbar, Resources.GetString(Resource.String.Label_SendMessage));

                txtToolbar.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_back);
                // img_ok in the toolbar is made visible and given the done icon so it can act as
                // the send button.
                imgFilter = FindViewById<ImageView>(Resource.Id.img_ok);
                imgFilter.Visibility = ViewStates.Visible;
                imgFilter.SetImageResource(Resource.Drawable.ic_done);
                edtWrite = FindViewById<EditText>(Resource.Id.edt_write);
                edtWrite.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                recyclerViewGallery = FindViewById<RecyclerView>(Resource.Id.recyclerViewGallery);
                rltAddPhoto = FindViewById<RelativeLayout>(Resource.Id.rlt_addphoto);
                rltAttachment = FindViewById<RelativeLayout>(Resource.Id.rlt_attachment);
                var txtAddphoto = FindViewById<TextView>(Resource.Id.txt_gallery);
                txtAddphoto.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                var txtAttachment = FindViewById<TextView>(Resource.Id.txt_attachment);
                txtAttachment.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                var imgAddphoto = FindViewById<ImageView>(Resource.Id.img_addphoto);
                // Both action icons are tinted with the app's top bar colour.
                imgAddphoto.SetColorFilter(Utils.TopNavBackgroundColor);
                var imgAttachments = FindViewById<ImageView>(Resource.Id.img_attachments);
                imgAttachments.SetColorFilter(Utils.TopNavBackgroundColor);

                // Thumbnails are laid out three per row and scroll vertically.
                var grdManager = new GridLayoutManager(this, 3) { Orientation = LinearLayoutManager.Vertical };
                recyclerViewGallery.SetLayoutManager(grdManager);
                recyclerViewGallery.SetItemAnimator(new DefaultItemAnimator());
                
                StrictMode.VmPolicy.Builder builder = new StrictMode.VmPolicy.Builder();
                StrictMode.SetVmPolicy(builder.Build());

                // Sending starts disabled, with the alpha-80 tint as the disabled look.
                // EdtWrite_TextChanged or BindImages later switch the button to white.
                imgFilter.Enabled = false;
                imgFilter.SetColorFilter(Utils.SetBackgroundColorAlpha(80), PorterDuff.Mode.SrcAtop);

                _leadId = Intent.GetIntExtra("LeadId", 0);
                Detail = Intent.GetStringExtra("DetailsModel");

                // Each case creates one view model with RefId set to the record id. Every case
                // except the lead case also deserializes the record's JSON from a type-specific
                // extra into Item.
                switch (Detail)
                {
                    case "LeadDetails":
                        _leadDetailViewModel = new LeadDetailViewModel
                        {
                            RefId = _leadId
                        };
                        break;
                    case "OpportunityDetails":
                        _opportunityDetailsModel = new OpportunityDetailViewModel()
                        {
                            RefId = _leadId
                        };
                        // The opportunity arrives as JSON text under "ObjOpportunity" and is
                        // restored into the view model's Item.
                        var OpportunityObj =
                        JsonExtension.Deserialize<OpportunityModel>(Intent.GetStringExtra("ObjOpportunity"));

                        _opportunityDetailsModel.Item = OpportunityObj;
                        break;
                    case "QuotationDetails":
                        _quotationDetailsModel = new QuotationDetailViewModel
                        {
                            RefId = _leadId
                        };
                        var QuotationObj =
                        JsonExtension.Deserialize<QuotationModel>(Intent.GetStringExtra("ObjQuotation"));

                        _quotationDetailsModel.Item = QuotationObj;
                        break;
                    case "InvoiceDetails":
                        _invoiceDetailViewModel = new InvoiceDetailViewModel
                        {
                            RefId = _leadId
                        };
                        var InvoiceObj =
                        JsonExtension.Deserialize<InvoiceModel>(Intent.GetStringExtra("ObjInvoice"));

                        _invoiceDetailViewModel.Item = InvoiceObj;
                        break;
                    case "MeetingDetails":
                        _meetingDetailViewModel = new MeetingDetailviewModel
                        {
                            RefId = _leadId
                        };
                        var MeetingObj =
                        JsonExtension.Deserialize<MeetingModel>(Intent.GetStringExtra("ObjMeeting"));

                        _meetingDetailViewModel.Item = MeetingObj;
                        break;
                }

            }
            catch (Exception ex)
            {
                // Any failure during setup is only logged. The activity stays open with whatever
                // views were bound before the exception.
                ex.LogException();
            }

        }
        /// <summary>
        /// Handlers are attached on every resume and detached on every pause. They are therefore
        /// subscribed once while the screen is in front and do not pile up across camera or picker
        /// round-trips.
        /// </summary>
        protected override void OnResume()
        {
            try
            {
                base.OnResume();

                edtWrite.TextChanged += EdtWrite_TextChanged;
                rltAddPhoto.Click += RltAddPhoto_Click;
                rltAttachment.Click += RltAttachment_Click;
                imgFilter.Click += ImgFilter_Click;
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

                edtWrite.TextChanged -= EdtWrite_TextChanged;
                rltAddPhoto.Click -= RltAddPhoto_Click;
                rltAttachment.Click -= RltAttachment_Click;
                imgFilter.Click -= ImgFilter_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Finishing and then applying the exit animation gives the same closing transition whether
        /// the user presses back, taps home, or a send succeeds.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                base.OnBackPressed();

                this.Finish();
                Utils.ExitBottomAnim(this);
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
                var id = item.ItemId;
                //Back button
                if (id == Android.Resource.Id.Home)
                {
                    // Routing home through OnBackPressed reuses its finish-and-animate steps.
                    OnBackPressed();
                    return true;
                }
                return base.OnOptionsItemSelected(item);
            }
            catch (Exception ex)
            {
                ex.LogException();
                // On error the framework default handles the item.
                return base.OnOptionsItemSelected(item);
            }
        }
        /// <summary>
        /// Results from the gallery, camera, video chooser and document picker all land here. Each
        /// matching branch appends to _lstSendAttach, and BindImages runs at the end for every
        /// result, including a cancelled one.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);
                // Every branch also requires Result.Ok, so a cancelled picker adds nothing.
                if (requestCode == RequestGalleryId && resultCode == Result.Ok)
                {
                    // When several images are selected the picker returns them in ClipData. A
                    // single pick may come only through Data, handled in the else branch.
                    if (data.ClipData != null)
                    {
                        // Entries from multi-select whose path resolves to null or empty are
                        // skipped, as in the single-pick branch below.
                        for (int i = 0; i < data.ClipData.ItemCount; i++)
                        {
                            var clipPath = Utils.GetPathToImage(this, data.ClipData.GetItemAt(i).Uri.ToString().Replace("file://",""));
                            if (!string.IsNullOrEmpty(clipPath))
                                _lstSendAttach.Add(new GalleryImageModel() { ImageUrl = clipPath });
                        }
                    }
                    else
                    {
                        Android.Net.Uri uri = data.Data;
                        var iPath = Utils.GetPathToImage(this, uri.ToString().Replace("file://", ""));
                        if (!string.IsNullOrEmpty(iPath))
                        {
                            _lstSendAttach.Add(new GalleryImageModel() { ImageUrl = iPath });
                        }
                    }
                }

                if (requestCode == RequestAttachmentId && resultCode == Result.Ok)
                {
                    // Each capture writes to its own file name, so earlier shots stay intact on
                    // disk.
                    var firstFileUri = Android.Net.Uri.FromFile(photo);
                    // The camera wrote to the photo file chosen in OpenCamera. Its Uri is rebuilt
                    // from that file, and its bare name is kept in _filename.
                    _filename = System.IO.Path.GetFileName(firstFileUri.Path);
                    _lstSendAttach.Add(new GalleryImageModel() { ImageUrl = Utils.GetPathToImage(this, firstFileUri.ToString().Replace("file://", "")) });
                }
                else if (requestCode == 100 && resultCode == Result.Ok)
                {
                    // Request code 100 is the video chooser opened by OpenVideo. The entry is
                    // flagged IsVideo, so PostAttachments later sends the file's bytes without
                    // resizing. Image holds the thumbnail path from Utils.getThumnailPath for the
                    // grid.
                    Android.Net.Uri uri = data.Data;
                    var iPath = Utils.GetPathToImage(this, uri.ToString());
                    var _MimeType = (Utils.GetMimeType(this,uri));
                    var iUris = new string[] { iPath };
                    // If the file cannot be opened, the exception skips the rest of this method,
                    // including BindImages, and is only logged.
                    System.IO.FileStream fs = new System.IO.FileStream(iUris[0], System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    byte[] imageBytes = new byte[fs.Length];
                    fs.Read(imageBytes, 0, Convert.ToInt32(fs.Length));
                    fs.Close();
                    _lstSendAttach.Add(new GalleryImageModel() { Image = Utils.getThumnailPath(iPath.Replace("file://","")), ImageUrl = iPath.Replace("file://", ""), IsVideo = true });
                }

                // Code 3 as an activity result means the document picker, not video. Several
                // documents arrive in ClipData; a single one may come only through Data.
                if ((requestCode == RequestVideoId && resultCode == Result.Ok))
                {
                    if (data.ClipData != null)
                    {
                        // Every picked document, whatever its type, is turned into a path by
                        // Utils.getPDFPath.
                        for (int i = 0; i < data.ClipData.ItemCount; i++)
                            _lstSendAttach.Add(new GalleryImageModel() { ImageUrl = Utils.getPDFPath(this, data.ClipData.GetItemAt(i).Uri) });
                    }
                    else
                    {
                        Android.Net.Uri uri = data.Data;
                        String realPath = Utils.getPDFPath(this, uri);
                        _lstSendAttach.Add(new GalleryImageModel() { ImageUrl = realPath });
                    }
                }

                // Runs after whichever branch matched, so the grid and the send button reflect the
                // updated list.
                BindImages();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Each code reopens the action that asked for the permission once the first permission in
        /// its request is granted. A denial shows a toast and nothing opens. Code 3 came from the
        /// video option, so it opens the video chooser with activity code 100.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode,
            string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            try
            {
                switch (requestCode)
                {
                    case RequestCameraId:
                        // Only index 0 is checked. Given the order of the permission arrays, that
                        // is Camera for code 0 and ReadExternalStorage for the other codes.
                        if (grantResults[0] == Permission.Granted)
                        {
                            OpenCamera();
                        }
                        else
                        {
                            Utils.ToastMessage(this, Resources.GetString(Resource.String.txt_Camera_Granted));
                        }
                        break;
                    case RequestGalleryId:
                        if (grantResults[0] == Permission.Granted)
                        {
                            OpenGallery(this, RequestGalleryId);
                        }
                        else
                        {
                            Utils.ToastMessage(this, Resources.GetString(Resource.String.txt_Storage_Granted));
                        }
                        break;
                    // Here code 2 is the document picker's storage request, not the camera capture
                    // that shares this value in OnActivityResult.
                    case RequestAttachmentId:
                        if (grantResults[0] == Permission.Granted)
                        {
                            OpenAttachments();
                        }
                        else
                        {
                            Utils.ToastMessage(this, Resources.GetString(Resource.String.txt_Attachment_Granted));
                        }
                        break;
                    case RequestVideoId:
                        if (grantResults[0] == Permission.Granted)
                        {
                            OpenVideo(this, 100);
                        }
                        else
                        {
                            Utils.ToastMessage(this, Resources.GetString(Resource.String.txt_Storage_Granted));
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
        /// e.Text is the whole current text. For example, "  hi " trims to "hi" and enables
        /// sending. "   " with no attachments disables it, but the same blank text with one
        /// attachment keeps it enabled.
        /// </summary>
        private void EdtWrite_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (e.Text.ToString().Trim().Count() > 0)
                {
                    imgFilter.Enabled = true;
                    imgFilter.SetColorFilter(Color.White, PorterDuff.Mode.SrcAtop);
                }
                else if (_lstSendAttach.Count > 0)
                {
                    imgFilter.Enabled = true;
                    imgFilter.SetColorFilter(Color.White, PorterDuff.Mode.SrcAtop);
                }
                else
                {
                    imgFilter.Enabled = false;
                    imgFilter.SetColorFilter(Utils.SetBackgroundColorAlpha(80), PorterDuff.Mode.SrcAtop);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// A fresh bottom sheet and view are inflated on every tap, so the lambdas below attach to
        /// new views and do not accumulate.
        /// </summary>
        private void RltAddPhoto_Click(object sender, EventArgs e)
        {
            BottomSheetDialog mBottomSheetDialog;
            try
            {
                View view = LayoutInflater.Inflate(Resource.Layout.fragment_profile, null);
                mBottomSheetDialog = new BottomSheetDialog(this, Resource.Style.Base_BottomSheetDialog_Custom);
                mBottomSheetDialog.SetContentView(view);
                mBottomSheetDialog.Show();
                // After SetContentView the inflated view's parent is the sheet's container. Its
                // behavior is taken from there and the sheet opens collapsed.
                BottomSheetBehavior mBehavior = BottomSheetBehavior.From((View)view.Parent);
                mBehavior.State = BottomSheetBehavior.StateCollapsed;

                var txtCameraPhoto = view.FindViewById<TextView>(Resource.Id.txt_camera_photo);
                var txtGallery = view.FindViewById<TextView>(Resource.Id.txt_gallery);
                var txtCancel = view.FindViewById<TextView>(Resource.Id.txt_cancel_photo);
                var txtVideo = view.FindViewById<TextView>(Resource.Id.txt_video);
                var viewVideo = view.FindViewById<View>(Resource.Id.viewVideo);

                txtCameraPhoto.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtGallery.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtCancel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtVideo.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                // The video row and its divider are made visible for this screen.
                txtVideo.Visibility = ViewStates.Visible;
                viewVideo.Visibility = ViewStates.Visible;

                txtCancel.Click += ((sender1, e1) =>
                {
                    mBottomSheetDialog.Dismiss();
                });

                txtVideo.Click += ((sender4, e4) =>
                {
                    // Below API 23 permissions are granted at install, so the chooser opens at
                    // once. Otherwise PermissionDialog checks storage and may request it.
                    if ((int)Build.VERSION.SdkInt < 23)
                    {
                        OpenVideo(this, 100);
                    }
                    else
                    {
                        PermissionDialog(false);
                    }
                    // The sheet is dismissed right after the choice, whether the picker opened or
                    // a permission prompt is pending.
                    mBottomSheetDialog.Dismiss();
                });
                txtGallery.Click += ((sender2, e2) =>
                {
                    if ((int)Build.VERSION.SdkInt < 23)
                    {
                        OpenGallery(this, RequestGalleryId);
                    }
                    else
                    {
                        PermissionDialog(true);
                    }
                    mBottomSheetDialog.Dismiss();
                });
                txtCameraPhoto.Click += ((sender3, e3) =>
                {
                    // Runtime permissions apply from API 23 on, matching the gallery and video
                    // checks.
                    if ((int)Build.VERSION.SdkInt >= 23)
                    {
                        try
                        {
                            // Only the camera permission is checked here, though the request also
                            // asks for both storage permissions.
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
                    mBottomSheetDialog.Dismiss();
                });
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Creates a GarteVel folder under the external storage root if it is missing. It then
        /// starts the camera with a new target named GarteVel_ followed by DateTime.Now.Ticks and
        /// .jpg. The result returns under RequestAttachmentId (2).
        /// </summary>
        private void OpenCamera()
        {
            try
            {
                var storagePath = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + "/GarteVel/";
                File file = new File(storagePath);
                if (!file.Exists())
                {
                    // Mkdirs also creates any missing parent directories.
                    file.Mkdirs();
                }
                var intent = new Intent(MediaStore.ActionImageCapture);
                _filename = storagePath + "GarteVel_" + DateTime.Now.Ticks + ".jpg";
                photo = new File(_filename);
                if (photo != null)
                {
                    intent.PutExtra(MediaStore.ExtraOutput, Android.Net.Uri.FromFile(photo));
                    StartActivityForResult(intent, RequestAttachmentId);
                    Utils.EnterAnim(this);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Checks only ReadExternalStorage but requests both storage permissions under code 2. The
        /// callback for code 2 opens OpenAttachments.
        /// </summary>
        private void RltAttachment_Click(object sender, EventArgs e)
        {
            try
            {
                // Like the camera path, runtime permissions are checked from API 23 on.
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
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The Enabled check follows the state set by EdtWrite_TextChanged and BindImages. A send
        /// therefore starts only with non-blank text or at least one attachment.
        /// </summary>
        private void ImgFilter_Click(object sender, EventArgs e)
        {
            try
            {
                if (imgFilter.Enabled)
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
        /// An async void method, so callers cannot await it and its failures are caught below. For
        /// the view model chosen by Detail, it clears MessageAttachments, rebuilds it from
        /// _lstSendAttach, and awaits SendMessage with the text as typed, untrimmed.
        /// </summary>
        private async void PostAttachments()
        {
            try
            {
                bool IsMessageSuccess = false;
                switch (Detail)
                {
                    case "LeadDetails":
                        _leadDetailViewModel.MessageAttachments.Clear();
                        if (_lstSendAttach.Count > 0)
                        {
                            // The view model's list is cleared above and rebuilt on each send, so
                            // sending again after a failure adds each file once.
                            foreach (var attachModel in _lstSendAttach)
                            {
                                var file = new File(attachModel.ImageUrl);
                                // GetExtension keeps the dot, so "/x/a.PDF" gives ".PDF", which
                                // IsDocumentExtension lowercases before comparing.
                                var Extentsion = System.IO.Path.GetExtension(file.Path);
                                // IsVideo is tested first, so a video goes out as read from disk
                                // even though its extension is not an image type. Base64 grows the
                                // data by a third; for example, 300 bytes become 400 characters.
                                if (attachModel.IsVideo)
                                {
                                    var bitmap = Utils.GetByteFromImagePath(attachModel.ImageUrl);
                                    _leadDetailViewModel.MessageAttachments.Add(new MessageAttachmentModel
                                    {
                                        ImageData = Convert.ToBase64String(bitmap),
                                        FileName = System.IO.Path.GetFileName(attachModel.ImageUrl),
                                    });
                                }
                                else if (IsDocumentExtension(Extentsion))
                                {
                                    // Despite the name fileName, this holds the document's raw
                                    // bytes, which are sent without resizing.
                                    byte[] fileName = Utils.GetByteFromImagePath(attachModel.ImageUrl);
                                    _leadDetailViewModel.MessageAttachments.Add(new MessageAttachmentModel
                                    {
                                        ImageData = Convert.ToBase64String(fileName.ToArray()),
                                        FileName = System.IO.Path.GetFileName(attachModel.ImageUrl),
                                    });
                                }
                                else
                                {
                                    var bitmap = Utils.GetByteFromImagePath(attachModel.ImageUrl);
                                    // Only files with an image extension reach this branch.
                                    // Utils.ResizeImage is given 400 by 400 before encoding, which
                                    // keeps photo payloads small.
                                    var bitmapRes = Utils.ResizeImage(bitmap, 400, 400);
                                    _leadDetailViewModel.MessageAttachments.Add(new MessageAttachmentModel
                                    {
                                        ImageData = Convert.ToBase64String(bitmapRes),
                                        FileName = System.IO.Path.GetFileName(attachModel.ImageUrl),
                                    });
                                }

                            }
                        }

                        // Returns true only when the view model reports success, and only then is
                        // the screen closed.
                        IsMessageSuccess = await _leadDetailViewModel.SendMessage(edtWrite.Text);
                        break;
                    case "OpportunityDetails":
                        // Same conversion as the lead case, into the opportunity view model's
                        // list.
                        _opportunityDetailsModel.MessageAttachments.Clear();
                        if (_lstSendAttach.Count > 0)
                        {
                            foreach (var attachModel in _lstSendAttach)
                            {
                                var file = new File(attachModel.ImageUrl);
                                var Extentsion = System.IO.Path.GetExtension(file.Path);
                                if (attachModel.IsVideo)
                                {
                                    var bitmap = Utils.GetByteFromImagePath(attachModel.ImageUrl);
                                    _opportunityDetailsModel.MessageAttachments.Add(new MessageAttachmentModel
                                    {
                                        ImageData = Convert.ToBase64String(bitmap),
                                        FileName = System.IO.Path.GetFileName(attachModel.ImageUrl),
                                    });
                                }
                                else if (IsDocumentExtension(Extentsion))
                                {
                                    byte[] fileName = Utils.GetByteFromImagePath(attachModel.ImageUrl);
                                    _opportunityDetailsModel.MessageAttachments.Add(new MessageAttachmentModel
                                    {
                                        ImageData = Convert.ToBase64String(fileName.ToArray()),
                                        FileName = System.IO.Path.GetFileName(attachModel.ImageUrl),
                                    });
                                }
                                else
                                {
                                    var bitmap = Utils.GetByteFromImagePath(attachModel.ImageUrl);
                                    var bitmapRes = Utils.ResizeImage(bitmap, 400, 400);
                                    _opportunityDetailsModel.MessageAttachments.Add(new MessageAttachmentModel
                                    {
                                        ImageData = Convert.ToBase64String(bitmapRes),
                                        FileName = System.IO.Path.GetFileName(attachModel.ImageUrl),
                                    });
                                }
                            }
                        }

                        IsMessageSuccess = await _opportunityDetailsModel.SendMessage(edtWrite.Text);
                        break;
                    case "QuotationDetails":
                        // Same conversion as the lead case, into the quotation view model's list.
                        _quotationDetailsModel.MessageAttachments.Clear();
                        if (_lstSendAttach.Count > 0)
                        {
                            foreach (var attachModel in _lstSendAttach)
                            {
                                var file = new File(attachModel.ImageUrl);
                                var Extentsion = System.IO.Path.GetExtension(file.Path);
                                if (attachModel.IsVideo)
                                {
                                    var bitmap = Utils.GetByteFromImagePath(attachModel.ImageUrl);
                                    _quotationDetailsModel.MessageAttachments.Add(new MessageAttachmentModel
                                    {
                                        ImageData = Convert.ToBase64String(bitmap),
                                        FileName = System.IO.Path.GetFileName(attachModel.ImageUrl),
                                    });
                                }
                                else if (IsDocumentExtension(Extentsion))
                                {
                                    byte[] fileName = Utils.GetByteFromImagePath(attachModel.ImageUrl);
                                    _quotationDetailsModel.MessageAttachments.Add(new MessageAttachmentModel
                                    {
                                        ImageData = Convert.ToBase64String(fileName.ToArray()),
                                        FileName = System.IO.Path.GetFileName(attachModel.ImageUrl),
                                    });
                                }
                                else
                                {
                                    var bitmap = Utils.GetByteFromImagePath(attachModel.ImageUrl);
                                    var bitmapRes = Utils.ResizeImage(bitmap, 400, 400);
                                    _quotationDetailsModel.MessageAttachments.Add(new MessageAttachmentModel
                                    {
                                        ImageData = Convert.ToBase64String(bitmapRes),
                                        FileName = System.IO.Path.GetFileName(attachModel.ImageUrl),
                                    });
                                }
                            }
                        }

                        IsMessageSuccess = await _quotationDetailsModel.SendMessage(edtWrite.Text);
                        break;
                    case "InvoiceDetails":
                        // Same conversion as the lead case, into the invoice view model's list.
                        _invoiceDetailViewModel.MessageAttachments.Clear();
                        if (_lstSendAttach.Count > 0)
                        {
                            foreach (var attachModel in _lstSendAttach)
                            {
                                var file = new File(attachModel.ImageUrl);
                                var Extentsion = System.IO.Path.GetExtension(file.Path);
                                if (attachModel.IsVideo)
                                {
                                    var bitmap = Utils.GetByteFromImagePath(attachModel.ImageUrl);
                                    _invoiceDetailViewModel.MessageAttachments.Add(new MessageAttachmentModel
                                    {
                                        ImageData = Convert.ToBase64String(bitmap),
                                        FileName = System.IO.Path.GetFileName(attachModel.ImageUrl),
                                    });
                                }
                                else if (IsDocumentExtension(Extentsion))
                                {
                                    byte[] fileName = Utils.GetByteFromImagePath(attachModel.ImageUrl);
                                    _invoiceDetailViewModel.MessageAttachments.Add(new MessageAttachmentModel
                                    {
                                        ImageData = Convert.ToBase64String(fileName.ToArray()),
                                        FileName = System.IO.Path.GetFileName(attachModel.ImageUrl),
                                    });
                                }
                                else
                                {
                                    var bitmap = Utils.GetByteFromImagePath(attachModel.ImageUrl);
                                    var bitmapRes = Utils.ResizeImage(bitmap, 400, 400);
                                    _invoiceDetailViewModel.MessageAttachments.Add(new MessageAttachmentModel
                                    {
                                        ImageData = Convert.ToBase64String(bitmapRes),
                                        FileName = System.IO.Path.GetFileName(attachModel.ImageUrl),
                                    });
                                }
                            }
                        }

                        IsMessageSuccess = await _invoiceDetailViewModel.SendMessage(edtWrite.Text);
                        break;
                    case "MeetingDetails":
                        // Same conversion as the lead case, into the meeting view model's list.
                        _meetingDetailViewModel.MessageAttachments.Clear();
                        if (_lstSendAttach.Count > 0)
                        {
                            foreach (var attachModel in _lstSendAttach)
                            {
                                var file = new File(attachModel.ImageUrl);
                                var Extentsion = System.IO.Path.GetExtension(file.Path);
                                if (attachModel.IsVideo)
                                {
                                    var bitmap = Utils.GetByteFromImagePath(attachModel.ImageUrl);
                                    _meetingDetailViewModel.MessageAttachments.Add(new MessageAttachmentModel
                                    {
                                        ImageData = Convert.ToBase64String(bitmap),
                                        FileName = System.IO.Path.GetFileName(attachModel.ImageUrl),
                                    });
                                }
                                else if (IsDocumentExtension(Extentsion))
                                {
                                    byte[] fileName = Utils.GetByteFromImagePath(attachModel.ImageUrl);
                                    _meetingDetailViewModel.MessageAttachments.Add(new MessageAttachmentModel
                                    {
                                        ImageData = Convert.ToBase64String(fileName.ToArray()),
                                        FileName = System.IO.Path.GetFileName(attachModel.ImageUrl),
                                    });
                                }
                                else
                                {
                                    var bitmap = Utils.GetByteFromImagePath(attachModel.ImageUrl);
                                    var bitmapRes = Utils.ResizeImage(bitmap, 400, 400);
                                    _meetingDetailViewModel.MessageAttachments.Add(new MessageAttachmentModel
                                    {
                                        ImageData = Convert.ToBase64String(bitmapRes),
                                        FileName = System.IO.Path.GetFileName(attachModel.ImageUrl),
                                    });
                                }
                            }
                        }
                        IsMessageSuccess = await _meetingDetailViewModel.SendMessage(edtWrite.Text);
                        break;
                }

                // On failure the text and the attachment list stay. Tapping send again clears and
                // rebuilds the attachments, then retries.
                if (IsMessageSuccess)
                {
                    // While the handler is attached, clearing the text raises
                    // EdtWrite_TextChanged, which recomputes the button before the screen closes.
                    edtWrite.Text = string.Empty;
                    OnBackPressed();
                }

            }
            catch (Exception ex)
            {
                // Dismissed here so a failure while converting or sending does not leave the
                // loading indicator on screen.
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }

        /// <summary>
        /// Shared by the gallery and video options. With storage granted it opens the matching
        /// chooser directly. Otherwise it requests both storage permissions under code 1 or 3, so
        /// OnRequestPermissionsResult can reopen the right one.
        /// </summary>
        private void PermissionDialog(bool IsGallery)
        {
            try
            {
                if (CheckSelfPermission(Manifest.Permission.ReadExternalStorage) == Permission.Granted)
                {
                    if (IsGallery)
                    {
                        OpenGallery(this, RequestGalleryId);
                    }
                    else
                    {
                        OpenVideo(this, 100);
                    }
                }
                else
                {
                    if (IsGallery)
                        RequestPermissions(PermissionsStorage, RequestGalleryId);
                    else
                        RequestPermissions(PermissionsStorage, RequestVideoId);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Uses ACTION_GET_CONTENT for any image type with multiple selection allowed, wrapped in a
        /// chooser. Every caller here passes RequestGalleryId (1), the code OnActivityResult reads
        /// as gallery.
        /// </summary>
        private void OpenGallery(Activity activity, int GalleryrequestCode)
        {
            try
            {
                Intent intent = new Intent();
                intent.SetType("image/*");
                intent.PutExtra(Intent.ExtraAllowMultiple, true);
                intent.SetAction(Intent.ActionGetContent);
                StartActivityForResult(Intent.CreateChooser(intent, "Select Image"), GalleryrequestCode);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// A single-select video chooser. Every caller passes 100, the code OnActivityResult treats
        /// as a video.
        /// </summary>
        private void OpenVideo(Activity activity, int GalleryrequestCode)
        {
            try
            {
                Intent intent = new Intent();
                intent.SetType("video/*");
                intent.SetAction(Intent.ActionGetContent);
                StartActivityForResult(Intent.CreateChooser(intent, "Select Video"), GalleryrequestCode);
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
                Intent ipickIntent = new Intent(Intent.ActionOpenDocument);
                ipickIntent.AddCategory(Intent.CategoryOpenable);
                String[] mimetypes = { "text/plain", "application/*" };
                ipickIntent.SetType("*/*");
                ipickIntent.PutExtra(Intent.ExtraMimeTypes, mimetypes);
                ipickIntent.PutExtra(Intent.ExtraAllowMultiple, true);
                StartActivityForResult(ipickIntent, RequestVideoId);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Recomputes the grid and the send button from _lstSendAttach after every activity result
        /// and deletion.
        /// </summary>
        private void BindImages()
        {
            try
            {
                if (_lstSendAttach.Count > 0)
                {
                    recyclerViewGallery.Visibility = ViewStates.Visible;
                    imgFilter.Enabled = true;
                    imgFilter.SetColorFilter(Color.White, PorterDuff.Mode.SrcAtop);
                    // The adapter is built once around the shared list. Later calls hand it the
                    // same list through UpdateItem so it can refresh.
                    if (taskDetailsGalleryAdapter == null)
                    {
                        taskDetailsGalleryAdapter = new TaskDetailsGalleryAdapter(this, _lstSendAttach);
                        recyclerViewGallery.SetAdapter(taskDetailsGalleryAdapter);
                    }
                    else
                    {
                        taskDetailsGalleryAdapter.UpdateItem(_lstSendAttach);
                    }
                }
                else
                {
                    // The grid is hidden when the list is empty.
                    recyclerViewGallery.Visibility = ViewStates.Gone;
                    // With no attachments, sending stays enabled only for non-blank text.
                    if (edtWrite.Text.Trim().Length > 0)
                    {
                        imgFilter.Enabled = true;
                        imgFilter.SetColorFilter(Color.White, PorterDuff.Mode.SrcAtop);
                    }
                    else
                    {
                        imgFilter.Enabled = false;
                        imgFilter.SetColorFilter(Utils.SetBackgroundColorAlpha(80), PorterDuff.Mode.SrcAtop);
                    }
                }

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        // Gallery and camera pictures are resized; any other picked file is sent unchanged.
        private static bool IsDocumentExtension(string extension)
        {
            // The comparison ignores case. ".PNG" counts as an image and is resized, ".pdf" or
            // ".txt" is a document, and a file with no extension (GetExtension gives "") is also
            // treated as a document.
            return !new[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp" }.Contains(extension.ToLowerInvariant());
        }

        /// <summary>
        /// Removes the attachment at position. An index outside the list throws, which is logged
        /// and leaves the list unchanged. BindImages then updates the grid and the send state; for
        /// example, removing the only attachment while the text is blank disables sending.
        /// </summary>
        public void DeleteGalleryList(int position)
        {
            try
            {
                _lstSendAttach.RemoveAt(position);
                BindImages();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

    }
}
