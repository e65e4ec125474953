/*
 * Plays one video, whose path comes from the "VideoUri" intent extra, in a UniversalVideoView
 * linked to a UniversalMediaController, and starts playback as soon as the views are set up. The
 * playback position is kept in mSeekPosition: OnPause records it while the video is playing,
 * OnSaveInstanceState writes it to the bundle, and OnCreate reads it back and seeks there before
 * starting. The close image's click handler exists only between OnResume and OnPause, and both it
 * and the Up button go through OnBackPressed, which finishes the activity with a bottom exit
 * animation. The view's scale-change callback tracks fullscreen mode and hides the action bar
 * while it is on.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Com.UniversalVideoViewLib;

namespace GarteVel.Droid.Activity
{
    /// <summary>
    /// Declaring orientation, screen size and keyboard changes as handled means Android does not
    /// recreate the activity for them, so the saved-position path only matters when the activity is
    /// rebuilt for other reasons.
    /// </summary>
    [global::Android.App.Activity(ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize | global::Android.Content.PM.ConfigChanges.KeyboardHidden)]
    public class PostVideoPlayerActivity : BaseActivity, UniversalVideoView.IVideoViewCallback
    {
        ImageView imgClose;
        private UniversalVideoView mVideoView;
        private FrameLayout mVideoLayout;
        /// <summary>
        /// Position as reported by CurrentPosition; zero means play from the start, because
        /// OnCreate only seeks when the value is positive.
        /// </summary>
        private int mSeekPosition;
        /// <summary>
        /// Written only by OnScaleChange and read by OnBackPressed.
        /// </summary>
        private bool _isFullscreen;
        /// <summary>
        /// The same key is used for saving and restoring, so the two must stay in step.
        /// </summary>
        static string SEEK_POSITION_KEY = "SEEK_POSITION_KEY";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.activity_post_video_player);
                // Null if the caller did not supply the extra; it goes straight to SetVideoPath.
                var VideoUri = Intent.GetStringExtra("VideoUri");
                imgClose = FindViewById<ImageView>(Resource.Id.imgClose);
                mVideoView = (UniversalVideoView)FindViewById(Resource.Id.videoView);
                var mMediaController = (UniversalMediaController)FindViewById(Resource.Id.media_controller);
                mVideoLayout = (FrameLayout)FindViewById(Resource.Id.video_layout);
                // The view and the controller are linked in both directions, so the controller's
                // buttons drive the view and the view can show the controller.
                mMediaController.SetMediaPlayer(mVideoView);
                var video = VideoUri;
                mVideoView.SetMediaController(mMediaController);
                mVideoView.SetVideoPath(video);
                mVideoView.RequestFocus();
                // Registers this activity for the view's buffering, start, pause and scale
                // callbacks; only OnScaleChange has a body.
                mVideoView.SetVideoViewCallback(this);
                // On a first launch there is no bundle, so mSeekPosition keeps its default of
                // zero.
                if (savedInstanceState != null)
                {
                    mSeekPosition = savedInstanceState.GetInt(SEEK_POSITION_KEY);
                }
                if (mSeekPosition > 0)
                {
                    mVideoView.SeekTo(mSeekPosition);
                }
                // Playback starts here in OnCreate; OnResume only re-attaches the close handler
                // and does not resume the video.
                mVideoView.Start();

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
                // Pairs with the removal in OnPause, so repeated resumes do not stack duplicate
                // handlers.
                imgClose.Click += ImgClose_Click;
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
                // The position is taken only while playing; if the video was already paused, the
                // earlier value is kept.
                if (mVideoView != null && mVideoView.IsPlaying)
                {
                    mSeekPosition = mVideoView.CurrentPosition;
                    mVideoView.Pause();
                }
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
                // Takes the view out of fullscreen first; after that, both branches do the same
                // finish and animation steps.
                if (_isFullscreen)
                {
                    mVideoView.SetFullscreen(false);
                    base.OnBackPressed();
                    this.Finish();
                    Utils.ExitBottomAnim(this);
                }
                else
                {
                    base.OnBackPressed();
                    this.Finish();
                    Utils.ExitBottomAnim(this);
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
                int id = item.ItemId;
                // Treats the action bar's Up button as Back.
                if (id == Android.Resource.Id.Home)
                {
                    OnBackPressed();
                    return true;
                }

                return base.OnOptionsItemSelected(item);
            }
            catch (Exception ex)
            {
                ex.LogException();
                // After an error, falls back to the default menu handling.
                return base.OnOptionsItemSelected(item);
            }
        }


        protected override void OnSaveInstanceState(Bundle outState)
        {
            try
            {
                base.OnSaveInstanceState(outState);
                // Saves the value last recorded by OnPause, not a fresh reading from the view.
                outState.PutInt(SEEK_POSITION_KEY, mSeekPosition);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            try
            {
                base.OnRestoreInstanceState(savedInstanceState);
                // Runs after OnCreate, which has already read and sought to the same restored
                // position.
                mSeekPosition = savedInstanceState.GetInt(SEEK_POSITION_KEY);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }


        //Event Handlers
        private void ImgClose_Click(object sender, EventArgs e)
        {
            try
            {
                // Sends the close icon through the same path as the Back key.
                OnBackPressed();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }



        /// <summary>
        /// The buffering, pause and start callbacks are required by the interface and do nothing
        /// here.
        /// </summary>
        public void OnBufferingEnd(Android.Media.MediaPlayer mediaPlayer)
        {
        }

        public void OnBufferingStart(Android.Media.MediaPlayer mediaPlayer)
        {
        }

        public void OnPause(Android.Media.MediaPlayer mediaPlayer)
        {
        }

        /// <summary>
        /// Stores the mode for OnBackPressed, makes the video container fill its parent, and shows
        /// the action bar only when not fullscreen.
        /// </summary>
        public void OnScaleChange(bool isFullscreen)
        {
            try
            {
                _isFullscreen = isFullscreen;
                if (isFullscreen)
                {
                    ViewGroup.LayoutParams layoutParams = mVideoLayout.LayoutParameters;
                    layoutParams.Width = ViewGroup.LayoutParams.MatchParent;
                    layoutParams.Height = ViewGroup.LayoutParams.MatchParent;
                    mVideoLayout.LayoutParameters = layoutParams;
                }
                else
                {
                    ViewGroup.LayoutParams layoutParams = mVideoLayout.LayoutParameters;
                    layoutParams.Width = ViewGroup.LayoutParams.MatchParent;
                    layoutParams.Height = ViewGroup.LayoutParams.MatchParent;
                    mVideoLayout.LayoutParameters = layoutParams;
                }
                switchTitleBar(!isFullscreen);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Checks for null because the activity may have no support action bar; in that case
        /// nothing is toggled.
        /// </summary>
        private void switchTitleBar(bool show)
        {
            ActionBar supportActionBar = SupportActionBar;
            if (supportActionBar != null)
            {
                if (show)
                {
                    supportActionBar.Show();
                }
                else
                {
                    supportActionBar.Hide();
                }
            }
        }

        public void OnStart(Android.Media.MediaPlayer mediaPlayer)
        {
        }
    }
}
