/*
 * Application subclass that Android creates before any activity. It wires up process-wide
 * services: lifecycle tracking, shared app initialization, ServiceLocator registrations, a
 * connectivity-change receiver, the app version, and Firebase push notifications. Topic
 * subscription follows Settings.IsNotificationOn, and a refreshed device token is re-registered
 * for a logged-in user. The lifecycle callbacks keep CrossCurrentActivity pointed at the latest
 * activity to be created, started or resumed, which NotifierHelper uses to decide where dialogs
 * appear.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using GarteVel.Helpers;
using GarteVel.Interfaces;
using GarteVel.Models;
using GarteVel.Services;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.CurrentActivity;
using Plugin.FirebasePushNotification;
using Plugin.FirebasePushNotification.Abstractions;

namespace GarteVel.Droid
{
    [Application]
    public class AppStart : Application, Application.IActivityLifecycleCallbacks
    {
        #region Constructors
        /// <summary>
        /// This is the constructor the Xamarin.Android runtime uses to create the managed peer of
        /// the Java application object.
        /// </summary>
        public AppStart(IntPtr handle, Android.Runtime.JniHandleOwnership transer) : base(handle, transer)
        {
        }
        #endregion

        #region Override Methods
        public override void OnCreate()
        {
            base.OnCreate();

            // Registered before anything else so that every activity, including the first, is
            // reported to CrossCurrentActivity.
            RegisterActivityLifecycleCallbacks(this);

            App.Initialize();

            Utility.AppConfig();

            //Register Loading Indicator Service:
            ServiceLocator.Instance.Register<ILoadingIndicator, LoadingIndicator>();
            // Mapping these interfaces to their Android implementations lets shared code resolve
            // them through ServiceLocator, for example the dialogs that NotifierHelper shows.
            ServiceLocator.Instance.Register<INotifierHelper, NotifierHelper>();
            ServiceLocator.Instance.Register<IServiceSessionExpire, GarteVel.Droid.Helper.ServiceSessionExpire>();
            ServiceLocator.Instance.Register<IConnectivityHelper, GarteVel.Droid.Helper.ConnectivityHelper>();

            //Register NetworkChangesReceiver
            try
            {
                var intentFilter = new IntentFilter("android.net.conn.CONNECTIVITY_CHANGE");
                // The receiver is registered in code against the connectivity-change broadcast,
                // and other code learns of changes through its static NetworkChanged event.
                RegisterReceiver(new NetworkChangesReceiver(), intentFilter);

                //App Version
                var info = PackageManager.GetPackageInfo(ApplicationContext.PackageName, 0);

                // The version shares a try block with the receiver registration, so a failure
                // there also skips storing the version. Errors here are written only to the
                // console.
                Settings.AppVersion = info.VersionName;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }

            // API level 26 and above require notification channels, so the default channel id and
            // name must be set before Initialize runs.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 26)
            {
                FirebasePushNotificationManager.DefaultNotificationChannelId = "DefaultChannel";
                FirebasePushNotificationManager.DefaultNotificationChannelName = "General";
            }
            FirebasePushNotificationManager.Initialize(this, false, true, true);

            if (Settings.IsNotificationOn)
            {
                //Subscribe
                CrossFirebasePushNotification.Current.Unsubscribe("eventsEn");
                // Unsubscribing and then subscribing to eventsEn renews the topic subscription on
                // each launch. When notifications are off, the device is only unsubscribed.
                CrossFirebasePushNotification.Current.Subscribe("eventsEn");
            }
            else
            {
                //Unsubscribe
                CrossFirebasePushNotification.Current.Unsubscribe("eventsEn");
            }

            // Runs whenever Firebase issues a new token. The token is stored, Settings.Uid is
            // filled from the Android ID if it is empty, and for a logged-in user
            // UserService.RegisterDevice is awaited inside a using block, so the service is
            // disposed afterwards.
            CrossFirebasePushNotification.Current.OnTokenRefresh += async (s, p) =>
            {                
                Settings.DeviceToken = p.Token;

                if (string.IsNullOrEmpty(Settings.Uid))
                {
                    // The Android ID is read from secure settings only when no Uid has been stored
                    // yet, so an existing Uid is never replaced.
                    Settings.Uid = global::Android.Provider.Settings.Secure.GetString(this.ContentResolver, global::Android.Provider.Settings.Secure.AndroidId);
                }
                if (Settings.IsLogin)
                {
                    //Send device token notification if already login:-
                    Settings.DeviceToken = p.Token;
                    using (UserService objLoginService = new UserService())
                    {
                        await objLoginService.RegisterDevice();
                    }
                }
            };

            CrossFirebasePushNotification.Current.OnNotificationReceived += (s, p) =>
            {
                try
                {
                    foreach (var data in p.Data)
                    {
                    }

                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            };

            CrossFirebasePushNotification.Current.OnNotificationOpened += (s, p) =>
            {
               
            };

            CrossFirebasePushNotification.Current.OnNotificationDeleted += (s, p) =>
            {

            };

            CrossFirebasePushNotification.Current.OnNotificationError += (source, e) =>
            {

            };

            // Stored as the integer value of the DeviceOS enum.
            Settings.DeviceOS = (int)DeviceOS.Android;
        }

        public override void OnTerminate()
        {
            base.OnTerminate();

            UnregisterActivityLifecycleCallbacks(this);
        }
        #endregion

        #region Activity Lifecycle Methods
        public void OnActivityCreated(Android.App.Activity activity, Bundle savedInstanceState)
        {
            // Created, started and resumed each set the current activity, so the latest activity
            // to reach any of those states is the one dialogs target. Paused, stopped and
            // destroyed leave it unchanged.
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityDestroyed(Android.App.Activity activity)
        {
        }

        public void OnActivityPaused(Android.App.Activity activity)
        {
        }
        public void OnActivityResumed(Android.App.Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivitySaveInstanceState(Android.App.Activity activity, Bundle outState)
        {
        }

        public void OnActivityStarted(Android.App.Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStopped(Android.App.Activity activity)
        {
        }
        #endregion

        /// <summary>
        /// A nested receiver created directly in OnCreate. Because NetworkChanged is static,
        /// subscribers hear from any instance without holding a reference to one.
        /// </summary>
        [BroadcastReceiver]
        public class NetworkChangesReceiver : BroadcastReceiver
        {
            public static event Action<bool> NetworkChanged;
            public override void OnReceive(Context context, Intent intent)
            {
                if (intent.Extras != null)
                {
                    // Whichever branch runs, subscribers receive
                    // CrossConnectivity.Current.IsConnected. A broadcast without extras raises no
                    // event at all.
                    var netInfo = (Android.Net.NetworkInfo)intent.Extras.Get(Android.Net.ConnectivityManager.ExtraNetworkInfo);
                    if (netInfo != null && netInfo.GetState() == Android.Net.NetworkInfo.State.Connected)
                    {
                        NetworkChanged?.Invoke(CrossConnectivity.Current.IsConnected);
                    }
                    else
                        NetworkChanged?.Invoke(CrossConnectivity.Current.IsConnected);
                }
            }
        }
    }
}
