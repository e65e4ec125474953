// Stand-in for Android.App (Mono.Android): Application, Activity with its lifecycle, dialogs.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidStandIn;

namespace Android.Content
{
    public partial interface IDialogInterface : IJavaObject
    {
    }
}

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class ApplicationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public string Theme { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public partial class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    /// <summary>The app's process-wide object; the device creates the [Application] subclass first.</summary>
    [Register("android/app/Application")]
    public partial class Application : ContextWrapper
    {
        readonly List<IActivityLifecycleCallbacks> callbacks = new List<IActivityLifecycleCallbacks>();

        public Application() { }
        public Application(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        /// <summary>The running application.</summary>
        public static Context Context => Device.Application;

        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => callbacks.Add(callback);
        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => callbacks.Remove(callback);

        internal void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            foreach (var c in callbacks.ToList()) call(c);
        }

        public partial interface IActivityLifecycleCallbacks : IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }
    }

    /// <summary>A screen: its window and views, options menu, lifecycle, results.</summary>
    [Register("android/app/Activity")]
    public partial class Activity : ContextThemeWrapper
    {
        Window window;
        Menu optionsMenu;
        bool menuCreated;

        public Intent Intent { get; set; }
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed { get; private set; }
        internal bool IsResumed { get; private set; }
        internal bool IsStarted { get; private set; }
        internal Activity ResultTo { get; set; }
        internal int RequestCode { get; set; } = -1;
        internal Result ResultCode { get; private set; } = Result.Canceled;
        internal Intent ResultData { get; private set; }

        public Window Window => window ?? (window = new Window(this));
        public virtual LayoutInflater LayoutInflater => new LayoutInflater(this);
        public virtual MenuInflater MenuInflater => new MenuInflater();

        /// <summary>The options menu as last built by OnCreateOptionsMenu (null before).</summary>
        internal Menu OptionsMenu => optionsMenu;

        #region Lifecycle (called by the device)
        internal void PerformCreate(Bundle state)
        {
            OnCreate(state);
            Device.Application.Dispatch(c => c.OnActivityCreated(this, state));
        }

        internal void PerformStart()
        {
            IsStarted = true;
            OnStart();
            Device.Application.Dispatch(c => c.OnActivityStarted(this));
            OnStarted();
        }

        internal void PerformRestart()
        {
            if (!IsStarted)
            {
                OnRestart();
                PerformStart();
            }
            PerformResume();
        }

        internal void PerformResume()
        {
            if (IsResumed) return;
            IsResumed = true;
            OnResume();
            Device.Application.Dispatch(c => c.OnActivityResumed(this));
            OnResumed();
            if (!menuCreated) Device.Ui.Post(BuildOptionsMenu);
        }

        internal void PerformPause()
        {
            if (!IsResumed) return;
            IsResumed = false;
            OnPausing();
            OnPause();
            Device.Application.Dispatch(c => c.OnActivityPaused(this));
        }

        internal void PerformStop()
        {
            if (!IsStarted) return;
            IsStarted = false;
            OnStopping();
            OnStop();
            Device.Application.Dispatch(c => c.OnActivityStopped(this));
        }

        internal void PerformDestroy()
        {
            IsDestroyed = true;
            OnDestroy();
            Device.Application.Dispatch(c => c.OnActivityDestroyed(this));
            foreach (var d in Dialogs.ToList()) d.Dismiss();
        }

        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        /// <summary>Hooks for the support library's fragment host.</summary>
        internal virtual void OnStarted() { }
        internal virtual void OnResumed() { }
        internal virtual void OnPausing() { }
        internal virtual void OnStopping() { }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }
        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }
        #endregion

        #region Content
        public virtual void SetContentView(int layoutResID)
        {
            Window.SetContentView(LayoutInflater.Inflate(layoutResID, null, false));
        }

        public View FindViewById(int id) => Window.DecorView.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);
        #endregion

        #region Navigation
        public virtual void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            Device.Ui.Post(() => Device.Activities.Remove(this));
        }

        public void FinishAffinity()
        {
            foreach (var a in Device.Activities.All.ToList()) a.Finish();
        }

        public virtual void OnBackPressed() => Finish();

        public void SetResult(Result resultCode) { ResultCode = resultCode; ResultData = null; }
        public void SetResult(Result resultCode, Intent data) { ResultCode = resultCode; ResultData = data; }

        public void StartActivityForResult(Intent intent, int requestCode) => Device.Activities.Start(this, intent, requestCode, null);

        /// <summary>
        /// Does nothing here; on a device it sets the enter and exit animations for the transition.
        /// </summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim) { }

        public void RunOnUiThread(Action action)
        {
            if (Device.Ui.IsCurrent) action();
            else Device.Ui.Post(action);
        }

        public void RequestPermissions(string[] permissions, int requestCode)
        {
            // Every requested permission is reported granted, with no prompt, and the result is
            // posted to the UI queue; on a device the system asks the user and may report
            // Permission.Denied.
            var granted = permissions.Select(p => Permission.Granted).ToArray();
            Device.Ui.Post(() => OnRequestPermissionsResult(requestCode, permissions, granted));
        }

        /// <summary>
        /// Ignored here; on a device it sets the label, icon and colour shown for the task among
        /// recent tasks.
        /// </summary>
        public void SetTaskDescription(ActivityManager.TaskDescription taskDescription) { }
        /// <summary>
        /// Always returns true without checking; on a device the request throws an exception once
        /// content has been added to the window.
        /// </summary>
        public bool RequestWindowFeature(WindowFeatures featureId) => true;
        #endregion

        #region Options menu
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void InvalidateOptionsMenu() => Device.Ui.Post(BuildOptionsMenu);

        void BuildOptionsMenu()
        {
            if (IsDestroyed) return;
            menuCreated = true;
            var menu = new Menu();
            if (OnCreateOptionsMenu(menu))
            {
                OnPrepareOptionsMenu(menu);
                optionsMenu = menu;
            }
            else optionsMenu = null;
        }
        #endregion

        /// <summary>Dialogs showing over this activity, bottom first.</summary>
        internal List<Dialog> Dialogs { get; } = new List<Dialog>();

        public override string ToString() => GetType().Name;
    }

    public static partial class ActivityManager
    {
        public partial class TaskDescription : Java.Lang.Object
        {
            public TaskDescription(string label, Android.Graphics.Bitmap icon, Android.Graphics.Color colorPrimary) { }
        }
    }

    /// <summary>A window over an activity. The device lists it on the screen while it shows.</summary>
    [Register("android/app/Dialog")]
    public partial class Dialog : Java.Lang.Object, IDialogInterface
    {
        Window window;

        public Dialog(Context context) { Context = context; }

        public Context Context { get; }
        public Window Window => window ?? (window = new Window(Context));
        public bool IsShowing { get; private set; }
        internal bool Cancelable { get; private set; } = true;
        internal Activity Owner => Context as Activity ?? (Context as ContextThemeWrapper)?.BaseContext as Activity ?? Device.TopActivity;

        public void SetCancelable(bool flag) => Cancelable = flag;
        public bool RequestWindowFeature(int featureId) => true;

        public virtual void SetContentView(int layoutResID) => Window.SetContentView(new LayoutInflater(Context).Inflate(layoutResID, null, false));
        public virtual void SetContentView(View view) => Window.SetContentView(view);
        public View FindViewById(int id) => Window.DecorView.FindViewById(id);

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        bool created;

        public virtual void Show()
        {
            if (IsShowing) return;
            if (!created) { created = true; OnCreate(null); }
            // Both failures throw InvalidOperationException here, where Android throws
            // WindowManager.BadTokenException when the dialog cannot be attached to a running
            // activity.
            var owner = Owner ?? throw new InvalidOperationException("Unable to add window -- no activity is running");
            if (owner.IsFinishing || owner.IsDestroyed) throw new InvalidOperationException("Unable to add window -- activity is not running");
            IsShowing = true;
            OwnerActivity = owner;
            owner.Dialogs.Add(this);
            OnShown();
        }

        internal Activity OwnerActivity { get; private set; }

        internal virtual void OnShown() { }

        public virtual void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            OwnerActivity?.Dialogs.Remove(this);
            OnDismissed?.Invoke();
        }

        public virtual void Cancel()
        {
            OnCanceled?.Invoke();
            Dismiss();
        }

        internal Action OnDismissed;
        internal Action OnCanceled;
    }

    public enum DialogButtonType
    {
        Negative = -2,
        Positive = -1,
    }

    public partial class DialogClickEventArgs : EventArgs
    {
    }

    /// <summary>An alert: title, message, up to three buttons.</summary>
    [Register("android/app/AlertDialog")]
    public partial class AlertDialog : Dialog
    {
        internal string Title;
        internal string Message;
        internal readonly Button[] Buttons = new Button[3];
        internal readonly EventHandler<DialogClickEventArgs>[] Handlers = new EventHandler<DialogClickEventArgs>[3];

        protected internal AlertDialog(Context context) : base(context)
        {
            for (int i = 0; i < 3; i++)
            {
                int index = i;
                var button = new Button(context) { Visibility = ViewStates.Gone };
                button.Click += (s, e) =>
                {
                    Handlers[index]?.Invoke(this, new DialogClickEventArgs());
                    Dismiss();
                };
                Buttons[i] = button;
            }
        }

        /// <summary>The button for a DialogButtonType value; like a device it exists (hidden) when none was set.</summary>
        public Button GetButton(int whichButton) => IsShowing && whichButton <= -1 && whichButton >= -3 ? Buttons[-1 - whichButton] : null;

        internal override void OnShown()
        {
            lock (Device.Alerts) Device.Alerts.Add(Message);
        }

        internal void SetButton(int which, string text, EventHandler<DialogClickEventArgs> handler)
        {
            var b = Buttons[-1 - which];
            b.Text = text;
            b.Visibility = ViewStates.Visible;
            Handlers[-1 - which] = handler;
        }

        public partial class Builder : Java.Lang.Object
        {
            readonly Context context;
            readonly List<Action<AlertDialog>> steps = new List<Action<AlertDialog>>();
            bool cancelable = true;

            /// <summary>
            /// The theme id is ignored here; on a device it sets the dialog's theme.
            /// </summary>
            public Builder(Context context, int themeResId) { this.context = context; }

            Builder Step(Action<AlertDialog> step) { steps.Add(step); return this; }

            public Builder SetTitle(string title) => Step(d => d.Title = title);
            public Builder SetMessage(string message) => Step(d => d.Message = message);
            public Builder SetCancelable(bool cancelable) { this.cancelable = cancelable; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Step(d => d.SetButton((int)DialogButtonType.Positive, text, handler));
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => Step(d => d.SetButton((int)DialogButtonType.Positive, context.GetString(textId), handler));
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Step(d => d.SetButton((int)DialogButtonType.Negative, text, handler));

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(context);
                foreach (var s in steps) s(dialog);
                dialog.SetCancelable(cancelable);
                return dialog;
            }
        }
    }

    /// <summary>A date picker: the device shows it; the user's "button positive" sets the date it holds.</summary>
    public partial class DatePickerDialog : AlertDialog
    {
        /// <summary>
        /// The theme id is ignored, and the button labels are fixed English text rather than the
        /// platform's localized OK and Cancel strings.
        /// </summary>
        public DatePickerDialog(Context context, int themeResId, IOnDateSetListener listener, int year, int month, int dayOfMonth) : base(context)
        {
            DatePicker = new DatePicker(context);
            DatePicker.UpdateDate(year, month, dayOfMonth);
            Window.SetContentView(DatePicker);
            SetButton((int)DialogButtonType.Positive, "OK", (s, e) => listener?.OnDateSet(DatePicker, DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth));
            SetButton((int)DialogButtonType.Negative, "Cancel", null);
        }

        public DatePicker DatePicker { get; }

        public partial interface IOnDateSetListener : IJavaObject
        {
            void OnDateSet(DatePicker view, int year, int month, int dayOfMonth);
        }
    }

    /// <summary>A time picker: "button positive" sets the time it holds.</summary>
    public partial class TimePickerDialog : AlertDialog
    {
        /// <summary>
        /// The theme id and is24HourView are both ignored here; on a device is24HourView chooses
        /// between 24-hour and AM/PM display.
        /// </summary>
        public TimePickerDialog(Context context, int themeResId, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context)
        {
            TimePicker = new TimePicker(context) { Hour = hourOfDay, Minute = minute };
            Window.SetContentView(TimePicker);
            SetButton((int)DialogButtonType.Positive, "OK", (s, e) => callBack?.Invoke(this, new TimeSetEventArgs(TimePicker.Hour, TimePicker.Minute)));
            SetButton((int)DialogButtonType.Negative, "Cancel", null);
        }

        public TimePicker TimePicker { get; }

        public partial class TimeSetEventArgs : EventArgs
        {
            public TimeSetEventArgs(int hourOfDay, int minute) { HourOfDay = hourOfDay; Minute = minute; }
            public int HourOfDay { get; }
            public int Minute { get; }
        }
    }

    /// <summary>Notifications are recorded; nothing is drawn.</summary>
    public partial class NotificationManager : Java.Lang.Object
    {
        public void Notify(int id, Notification notification) => Device.Note("notification: " + notification?.Title);
        /// <summary>
        /// Does nothing here; on a device it registers the channel with the system.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel) { }
    }

    public partial class Notification : Java.Lang.Object
    {
        internal string Title;
        public NotificationFlags Flags { get; set; }
    }

    [Flags]
    public enum NotificationFlags
    {
        AutoCancel = 16,
    }

    public partial class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { }
        public void SetShowBadge(bool showBadge) { }
    }

    public enum NotificationImportance
    {
        High = 4,
    }

    public partial class PendingIntent : Java.Lang.Object
    {
        /// <summary>
        /// Returns an empty PendingIntent that keeps none of its arguments; on a device it wraps
        /// the intent so the activity can be started later on the app's behalf.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent();
    }

    [Flags]
    public enum PendingIntentFlags
    {
    }

    /// <summary>Downloads are recorded, not fetched.</summary>
    public partial class DownloadManager : Java.Lang.Object
    {
        long lastId;

        public long Enqueue(Request request)
        {
            Device.Note("download: " + request.Uri);
            return ++lastId;
        }

        public partial class Request : Java.Lang.Object
        {
            public Request(Android.Net.Uri uri) { Uri = uri; }
            public Android.Net.Uri Uri { get; }
            /// <summary>
            /// These setters ignore their arguments and only return the request; on a device they
            /// set the download's title, description, notification visibility and destination.
            /// </summary>
            public Request SetTitle(string title) => this;
            public Request SetDescription(string description) => this;
            public void AllowScanningByMediaScanner() { }
            public Request SetNotificationVisibility(DownloadVisibility visibility) => this;
            public Request SetDestinationInExternalPublicDir(string dirType, string subPath) => this;
        }
    }

    public enum DownloadVisibility
    {
        VisibleNotifyCompleted = 1,
    }
}
