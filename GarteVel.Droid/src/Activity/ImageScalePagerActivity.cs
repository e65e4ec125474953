/*
 * Shows a list of image URLs full screen in a swipeable pager with an "n of m" header, and lets
 * the current image be downloaded. The URLs arrive as a serialized string list in the "photo"
 * intent extra and the starting page in "position"; BindData, called from OnCreate, sets up the
 * pager and header. Page, close and download handlers are attached in OnResume and detached in
 * OnPause, so each is subscribed once while the screen is visible. A download tap checks the
 * storage permission on API 23 and later, asking for it when needed, and downloadFile then
 * enqueues the current page's URL with the system DownloadManager.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter;
using Environment = Android.OS.Environment;

namespace GarteVel.Droid.Activity
{
    [Android.App.Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class ImageScalePagerActivity : BaseActivity
    {
        #region Declarations

        ViewPager viewPager;
        private ImageView imgClose;
        private TextView txtHeader;
        private TextView txtDownload;
        /// <summary>
        /// Index into _lstString of the page the download button acts on; BindData and
        /// ViewPager_PageSelected keep it in step with the pager.
        /// </summary>
        int _downloadposition;
        /// <summary>
        /// Image URLs from the "photo" extra, one per pager page in the same order.
        /// </summary>
        private List<string> _lstString;

        private ScalePagerAdapter scalePagerAdapter;
        /// <summary>
        /// Array form of the storage permission, for RequestPermissions; writeExtPermission holds
        /// the same permission for CheckSelfPermission.
        /// </summary>
        string[] PermissionsStorage = { Android.Manifest.Permission.WriteExternalStorage };
        /// <summary>
        /// Code sent with the permission request and matched in OnRequestPermissionsResult to pick
        /// out its answer.
        /// </summary>
        const int requestId = 1;
        string writeExtPermission = Android.Manifest.Permission.WriteExternalStorage;

        #endregion

        #region Override
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.ImageScalePagerActivity);
                viewPager = FindViewById<ViewPager>(Resource.Id.scalepagerview);
                var lnrHeader = FindViewById<LinearLayout>(Resource.Id.lnrHeader);
                imgClose = FindViewById<ImageView>(Resource.Id.imgClose);
                txtHeader = FindViewById<TextView>(Resource.Id.txtHeader);
                txtHeader.SetTypeface(FontFactory.GetRobotoRegular(this), Android.Graphics.TypefaceStyle.Normal);
                txtHeader.SetTextColor(Color.ParseColor(Resources.GetString(Resource.String.white)));
                txtDownload = FindViewById<TextView>(Resource.Id.txtDownload);
                txtDownload.SetTypeface(FontFactory.GetFontAwesome(this), Android.Graphics.TypefaceStyle.Normal);
                txtDownload.SetTextColor(Color.ParseColor(Resources.GetString(Resource.String.white)));
                txtDownload.Text = Helpers.Strings.GetString("Download");
                lnrHeader.Visibility = ViewStates.Visible;
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        protected override void OnResume()
        {
            try
            {
                base.OnResume();
                // Attached here and removed in OnPause as pairs, so a pause/resume cycle never
                // leaves a handler subscribed twice.
                viewPager.PageSelected += ViewPager_PageSelected;
                imgClose.Click += Image_Close_Click;
                txtDownload.Click += TxtDownload_Click;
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
                viewPager.PageSelected -= ViewPager_PageSelected;
                imgClose.Click -= Image_Close_Click;
                txtDownload.Click -= TxtDownload_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region Events
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            try
            {
                if (requestCode == requestId)
                {
                    // Only one permission is requested, so the first result is its answer; when it
                    // is granted, the download that the tap started goes ahead.
                    if (grantResults[0] == Permission.Granted)
                    {
                        //performing action
                        downloadFile();
                    }
                    else
                    {
                        //not able to get permission
                        Utils.ToastMessage(this, Resources.GetString(Resource.String.StrPermission));
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Keeps the download target on the visible page and rewrites the header 1-based, e.g. page
        /// index 2 of 5 images reads 3, then the StrOf resource text, then 5.
        /// </summary>
        private void ViewPager_PageSelected(object sender, ViewPager.PageSelectedEventArgs e)
        {
            try
            {
                _downloadposition = e.Position;
                if (_lstString != null && _lstString.Count > 0)
                {
                    txtHeader.Text = String.Format("{0} " + Resources.GetString(Resource.String.StrOf) + " {1}", (e.Position + 1), _lstString.Count);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        private void Image_Close_Click(object sender, EventArgs e)
        {
            try
            {
                OnBackPressed();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void TxtDownload_Click(object sender, EventArgs e)
        {
            try
            {
                // Before API 23 the storage permission is granted at install time, so the download
                // starts at once.
                if ((int)Android.OS.Build.VERSION.SdkInt < 23)
                {
                    downloadFile();
                }
                else
                {
                    // Without the permission, the system request is shown and the download waits
                    // for OnRequestPermissionsResult.
                    if (CheckSelfPermission(writeExtPermission) == Android.Content.PM.Permission.Granted)
                    {
                        downloadFile();
                    }
                    else
                    {
                        //request for permission
                        RequestPermissions(PermissionsStorage, requestId);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Downloads the image at _downloadposition; it returns without doing anything when there
        /// is no network connection.
        /// </summary>
        public void downloadFile()
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }
                // Creates a "GarteVel" folder in external storage; Mkdir's result is not checked,
                // so an existing folder is left as it is.
                Java.IO.File storagePath = new Java.IO.File(Environment.ExternalStorageDirectory, "GarteVel");
                storagePath.Mkdir();
                string photoId = _lstString[_downloadposition];
                var request = new Android.App.DownloadManager.Request(Android.Net.Uri.Parse(photoId));
                request.SetDescription(this.Resources.GetString(Resource.String.downloadImage));
                // The name is the downloadFile resource text plus the current millisecond (0–999)
                // and ".png", e.g. millisecond 437 gives a name ending in 437.png. Title and
                // destination each read the clock separately, so their numbers can differ.
                request.SetTitle(this.Resources.GetString(Resource.String.downloadFile) + DateTime.Now.Millisecond + ".png");


                if ((int)Android.OS.Build.VERSION.SdkInt >= 11)
                {
                    request.AllowScanningByMediaScanner();
                    request.SetNotificationVisibility(Android.App.DownloadVisibility.VisibleNotifyCompleted);
                    // The folder's name is passed as the public directory, so the file lands in
                    // that folder under external storage; the notification stays visible after
                    // completion.
                    request.SetDestinationInExternalPublicDir(storagePath.Name, this.Resources.GetString(Resource.String.downloadFile) + DateTime.Now.Millisecond + ".png");
                    var manager = (Android.App.DownloadManager)GetSystemService(DownloadService);
                    // Enqueue hands the download to the system service, which runs it after this
                    // method returns.
                    manager.Enqueue(request);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Reads the start page and the URL list from the intent, and binds the pager only when the
        /// list has items.
        /// </summary>
        private void BindData()
        {
            try
            {

                var position = Intent.GetIntExtra("position", 0);
                _lstString = Intent.GetStringExtra("photo").Deserialize<List<string>>();
                if (_lstString != null && _lstString.Count > 0)
                {
                    scalePagerAdapter = new ScalePagerAdapter(this, _lstString);
                    viewPager.Adapter = scalePagerAdapter;
                    // Smooth-scrolls to the start page. _downloadposition is also set directly
                    // because the PageSelected handler is attached only in OnResume, after this
                    // runs from OnCreate.
                    viewPager.SetCurrentItem(position, true);
                    _downloadposition = position;
                }

                // Uses the same 1-based "n StrOf m" form as ViewPager_PageSelected.
                txtHeader.Text = String.Format("{0} " + Resources.GetString(Resource.String.StrOf) + " {1}", (position + 1), _lstString.Count);

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
        #region Events
        public override void OnBackPressed()
        {
            try
            {
                // The close icon, the toolbar Home item and the back key all leave the screen
                // through here.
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
                switch (item.ItemId)
                {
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

    }
}
