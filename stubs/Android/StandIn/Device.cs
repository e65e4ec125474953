// Stand-in for the Android device itself: it starts the app's [Application] and launcher activity
// on the UI thread, keeps what the app shows (activities, dialogs, toasts, menus), and takes a
// user's touches (tap, type, dialog buttons, menu items, back, network switch).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Views;

namespace AndroidStandIn
{
    public static class Device
    {
        static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> receivers = new List<(BroadcastReceiver, IntentFilter)>();
        static readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>();

        public static UiThread Ui { get; private set; }
        public static Assembly AppAssembly { get; private set; }
        public static ResourceTable ResourceTable { get; private set; }
        public static Android.Content.Res.Resources Resources { get; private set; }
        public static Application Application { get; private set; }
        internal static ActivityStack Activities { get; } = new ActivityStack();
        public static string PackageName { get; private set; } = "com.gartevel.droid";
        public static float Density => 2f;
        public static int ScreenHeight => 1280;

        /// <summary>The device's own folders (app data, shared storage).</summary>
        public static string DataPath { get; private set; } = Path.Combine(Path.GetTempPath(), "gartevel-device", "data");
        public static string StoragePath { get; private set; } = Path.Combine(Path.GetTempPath(), "gartevel-device", "sdcard");

        /// <summary>What the app has shown that is not a window (toasts, intents for other apps), until the screen shows it.</summary>
        internal static readonly List<string> pendingNotes = new List<string>();

        /// <summary>The messages of the alert dialogs shown, in order (cleared by the host when it likes).</summary>
        public static List<string> Alerts { get; } = new List<string>();

        /// <summary>Whether the device has a network (Plugin.Connectivity reads it).</summary>
        public static bool NetworkOn { get; private set; } = true;

        public static bool Started => Ui != null;

        /// <summary>
        /// Creates the app's [Application] class, calls OnCreate and starts the MainLauncher
        /// activity, all on the UI thread. Returns once the launcher has been created and resumed.
        /// </summary>
        public static void Start(Assembly app, string resourcesDirectory = null, string dataDirectory = null)
        {
            if (Started) throw new InvalidOperationException("The device has already started an app.");
            AppAssembly = app;
            if (dataDirectory != null)
            {
                DataPath = Path.Combine(dataDirectory, "data");
                StoragePath = Path.Combine(dataDirectory, "sdcard");
            }
            Directory.CreateDirectory(DataPath);
            Directory.CreateDirectory(StoragePath);
            resourcesDirectory = resourcesDirectory ?? Path.Combine(Path.GetDirectoryName(app.Location), "Resources");
            ResourceTable = new ResourceTable(app, resourcesDirectory);
            Resources = new Android.Content.Res.Resources(ResourceTable);
            ReadManifest(Path.Combine(Path.GetDirectoryName(resourcesDirectory), "AndroidManifest.xml"));
            Ui = new UiThread();

            var appType = app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null && typeof(Application).IsAssignableFrom(t));
            var launcher = app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException("The app has no MainLauncher activity.");
            Ui.Invoke(() =>
            {
                Application = appType != null
                    ? (Application)Activator.CreateInstance(appType, IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer)
                    : new Application();
                Application.OnCreate();
                Activities.Launch(null, new Intent(Application, launcher).AddFlags(ActivityFlags.NewTask), -1);
            });
        }

        static void ReadManifest(string path)
        {
            if (!File.Exists(path)) return;
            var root = System.Xml.Linq.XDocument.Load(path).Root;
            PackageName = (string)root.Attribute("package") ?? PackageName;
            VersionName = (string)root.Attribute(ResourceTable.AndroidNs + "versionName") ?? VersionName;
        }

        public static string VersionName { get; private set; } = "1.0";

        /// <summary>Waits until the app has nothing left to do (see UiThread.Settle).</summary>
        public static void Settle() => Ui.Settle();

        /// <summary>Runs the action on the UI thread, then waits for the app to settle.</summary>
        public static void Do(Action action)
        {
            Ui.Invoke(action);
            Settle();
        }

        public static Activity TopActivity => Activities.Top;

        /// <summary>The popup menu on the screen, if any.</summary>
        internal static Android.Widget.PopupMenu ShowingPopup { get; set; }

        internal static void Note(string line)
        {
            lock (pendingNotes) pendingNotes.Add(line);
        }

        #region Broadcasts and services
        internal static void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (receivers) receivers.Add((receiver, filter));
        }

        internal static void SendBroadcast(Context context, Intent intent)
        {
            List<BroadcastReceiver> targets;
            lock (receivers) targets = receivers.Where(r => r.Filter.HasAction(intent.Action)).Select(r => r.Receiver).ToList();
            foreach (var r in targets) Ui.Post(() => r.OnReceive(context ?? Application, intent));
        }

        internal static Java.Lang.Object GetSystemService(string name)
        {
            lock (services)
            {
                if (services.TryGetValue(name, out var s)) return s;
                switch (name)
                {
                    case Context.InputMethodService: s = new Android.Views.InputMethods.InputMethodManager(); break;
                    case Context.LayoutInflaterService: s = new LayoutInflater(Application); break;
                    case Context.NotificationService: s = new NotificationManager(); break;
                    case Context.DownloadService: s = new DownloadManager(); break;
                    default: return null;
                }
                services[name] = s;
                return s;
            }
        }
        #endregion

        #region The user's touches
        /// <summary>Turns the device's network on or off, as the connectivity broadcast tells the app.</summary>
        public static void SetNetwork(bool on)
        {
            NetworkOn = on;
            Ui.Invoke(() =>
            {
                var intent = new Intent(Android.Net.ConnectivityManager.ConnectivityAction);
                intent.ExtrasBundle.Put(Android.Net.ConnectivityManager.ExtraNetworkInfo, new Android.Net.NetworkInfo(on));
                SendBroadcast(Application, intent);
            });
            Settle();
        }

        /// <summary>The screen as text (top activity, its dialogs, menus, and new toasts).</summary>
        public static string Screen() => Ui.Invoke(() => ScreenWriter.Write());

        /// <summary>Taps the <paramref name="index"/>-th visible view with this id (an item of a list when the id names a list).</summary>
        public static void Tap(string viewId, int? index = null) => Do(() => Touch.Tap(viewId, index));

        public static void Type(string viewId, string text) => Do(() => Touch.Type(viewId, text));

        public static void Button(string which) => Do(() => Touch.DialogButton(which));

        public static void Menu(string itemId) => Do(() => Touch.Menu(itemId));

        public static void Back() => Do(() => Touch.Back());

        /// <summary>Answers the picker or camera the app is waiting on with this file.</summary>
        public static void Pick(string file) => Do(() => Activities.Answer(file));
        #endregion
    }
}
