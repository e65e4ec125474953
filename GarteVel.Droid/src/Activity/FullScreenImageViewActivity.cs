/*
 * Shows a remote photo full screen and lets the user save it to the device. The URL arrives in the
 * "photo" intent extra and is stored in strPhoto. OnCreate loads the image and styles the download
 * label. OnResume attaches the click handlers and OnPause detaches them, so they are live only
 * while the activity is in the foreground. A download tap checks the API level and the
 * write-external-storage permission, either immediately or through OnRequestPermissionsResult, and
 * then calls downloadFile, which hands the URL to the system DownloadManager. Each override
 * catches and logs its own exceptions instead of letting them crash the activity.
 */
using System;
using Android.OS;
using GarteVel.Droid.Helper;
using Square.Picasso;
using Java.IO;
using Android.Net;
using Android.Webkit;
using Android.Widget;
using Android.App;
using GarteVel.Helpers;
using Android.Content.PM;
using Android.Provider;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Support.V4.Content;

namespace GarteVel.Droid.Activity
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class FullScreenImageViewActivity : BaseActivity
    {
        ImageView imgClose;
        TextView txtDownload;
        /// <summary>
        /// Permission list passed to RequestPermissions; it holds the same permission as
        /// writeExtPermission, which is used for the check.
        /// </summary>
        readonly string[] PermissionsStorage = { Android.Manifest.Permission.WriteExternalStorage };
        /// <summary>
        /// Request code sent with the permission request; OnRequestPermissionsResult ignores
        /// results carrying any other code.
        /// </summary>
        const int requestId = 1;
        const string writeExtPermission = Android.Manifest.Permission.WriteExternalStorage;
        /// <summary>
        /// Set in OnCreate and read later by downloadFile, so both the display and the download use
        /// the same URL.
        /// </summary>
        string strPhoto;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                // Window features must be requested before content is set, so this comes before
                // base.OnCreate and SetContentView.
                RequestWindowFeature(WindowFeatures.NoTitle);
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.FullScreenImageLayout);
                
                var _imgFullScreen = FindViewById<TouchImageView>(Resource.Id.imgFullscreen);
                imgClose = FindViewById<ImageView>(Resource.Id.imgClose);

                strPhoto = Intent.GetStringExtra("photo");
				// The default user icon drawable is passed along with the photo URL from the
				// intent.
				Utils.SetRemoteImage(_imgFullScreen, strPhoto, false, false, ContextCompat.GetDrawable(this, Resource.Drawable.icon_user_default));

                txtDownload = FindViewById<TextView>(Resource.Id.txtDownload);
                txtDownload.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtDownload.SetTextColor(Color.ParseColor(Resources.GetString(Resource.Color.appColor)));
                txtDownload.Text= Strings.GetString("Download");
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
                // Subscribing here and unsubscribing in OnPause keeps exactly one handler per
                // resume; without the removal, each return to the screen would add another handler
                // and one tap would fire several times.
                imgClose.Click += ImgClose_Click;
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
                imgClose.Click -= ImgClose_Click;
                txtDownload.Click -= TxtDownload_Click;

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
                // Finish and the exit animation run after the base back handling.
                base.OnBackPressed();
                Finish();
                Utils.ExitBottomAnim(this);

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
		/// <summary>
		/// The toolbar Up button is treated exactly like the back key.
		/// </summary>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			try
			{
				var id = item.ItemId;
				if (id == Android.Resource.Id.Home)
				{
					OnBackPressed();
					return true;
				}

				return base.OnOptionsItemSelected(item);
			}
			catch (Exception e)
			{
				e.LogException();
				return base.OnOptionsItemSelected(item);
			}
		}

		private void ImgClose_Click(object sender, EventArgs e)
        {
            try
            {

                // The close icon follows the same exit path as the back key.
                OnBackPressed();

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        void TxtDownload_Click(object sender, EventArgs e)
        {
            try
            {
                    // Below API 23, permissions are granted at install time, so the download
                    // starts without a runtime check.
                    if ((int)Android.OS.Build.VERSION.SdkInt < 23)
                {
                    downloadFile();
                    }
                    else
                    {
                        if (CheckSelfPermission(writeExtPermission) == (int)Android.Content.PM.Permission.Granted)
                    {
                            // we have permission!
                            downloadFile();
                    }
                        else
                        {
                            // The answer comes back asynchronously in OnRequestPermissionsResult
                            // with requestId, and that method starts the download.
                            RequestPermissions(PermissionsStorage, requestId);
                        }
                    }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            try
            {
                if (requestCode == requestId)
                {
                    // Only the first result is read, since a single permission was requested. If
                    // the array comes back empty, the indexing exception is caught and logged and
                    // no toast appears.
                    if (grantResults[0] == Android.Content.PM.Permission.Granted)
                    {
                        downloadFile();
                    }
                    else
                    {
                        Utils.ToastMessage(this, Resources.GetString(Resource.String.Storage_permission_denied));
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        public void downloadFile()
        {
            try
            {
                // When offline, the method returns without any message to the user.
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }
                // Mkdir creates only this single folder and returns false if it already exists;
                // the result is not checked.
                File dir = new File(Android.OS.Environment.ExternalStorageDirectory, "GarteVel"); //to created folder in local directory
                dir.Mkdir();
                string str_ExternalStorageDirectoryPath = strPhoto;
                var uri = Android.Net.Uri.Parse(str_ExternalStorageDirectoryPath);
                var request = new DownloadManager.Request(uri);
                request.SetDescription(Resources.GetString(Resource.String.Saving_photo));
                request.SetTitle((Resource.String.app_name + DateTime.Now.Millisecond).ToString() + ".png");
                // Below API 11, nothing is enqueued.
                if ((int)Android.OS.Build.VERSION.SdkInt >= 11)
                {
                    // Lets the media scanner index the saved file, and keeps the notification
                    // visible during the download and after it completes.
                    request.AllowScanningByMediaScanner();
                    request.SetNotificationVisibility(DownloadVisibility.VisibleNotifyCompleted);
                    request.SetDestinationInExternalPublicDir(dir.Name, (Resource.String.app_name + DateTime.Now.Millisecond).ToString() + ".png");
                    DownloadManager managerremp = (DownloadManager)GetSystemService(
                        Context.DownloadService);
                    // The returned download id is discarded, and the system service carries on
                    // with the download even after this activity closes.
                    managerremp.Enqueue(request);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

    }
}
