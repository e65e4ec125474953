// Stand-in for Android.Content (Mono.Android): Context, Intent, broadcasts, the resolver.
using System;
using System.Collections.Generic;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using AndroidStandIn;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        NoHistory = 0x40000000,
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        ClearTop = 0x4000000,
        ReorderToFront = 0x20000,
        ClearTask = 0x8000,
    }

    /// <summary>The app's environment: resources, assets, services, and starting activities.</summary>
    [Register("android/content/Context")]
    public abstract partial class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string NotificationService = "notification";
        public const string LayoutInflaterService = "layout_inflater";
        public const string DownloadService = "download";

        protected Context() { }
        protected Context(IntPtr handle, JniHandleOwnership transfer) { }

        public virtual Resources Resources => Device.Resources;
        public virtual AssetManager Assets => AssetManager.Instance;
        public virtual string PackageName => Device.PackageName;
        public virtual Context ApplicationContext => Device.Application;
        public virtual ContentResolver ContentResolver => ContentResolver.Instance;
        public virtual PackageManager PackageManager => PackageManager.Instance;
        public virtual Java.IO.File FilesDir => new Java.IO.File(System.IO.Path.Combine(Device.DataPath, "files"));

        public string GetString(int resId) => Resources.GetString(resId);

        public virtual void StartActivity(Intent intent) => Device.Activities.Start(this, intent, -1, null);
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Device.RegisterReceiver(receiver, filter);
            // Always returns null here; on a device it returns the current sticky broadcast
            // matching the filter, if there is one.
            return null;
        }

        public virtual Java.Lang.Object GetSystemService(string name) => Device.GetSystemService(name);

        /// <summary>
        /// Reports every permission granted; on a device it reports Denied for a permission the app
        /// has not been given.
        /// </summary>
        public virtual Permission CheckSelfPermission(string permission) => Permission.Granted;

        public TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs) => new TypedArray(set, attrs);

    }

    [Register("android/content/ContextWrapper")]
    public partial class ContextWrapper : Context
    {
        public ContextWrapper() { }
        public ContextWrapper(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public ContextWrapper(Context baseContext) { BaseContext = baseContext; }
        public Context BaseContext { get; private set; }
    }

    /// <summary>An intent: the target class or action, flags and extras.</summary>
    [Register("android/content/Intent")]
    public partial class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionOpenDocument = "android.intent.action.OPEN_DOCUMENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";
        public const string ExtraMimeTypes = "android.intent.extra.MIME_TYPES";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        Bundle extras;

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        /// <summary>
        /// Only the class is kept; packageContext is not used here.
        /// </summary>
        public Intent(Context packageContext, Type type) { Component = type; }
        public Intent(Intent other)
        {
            Action = other.Action; Data = other.Data; Type = other.Type; Component = other.Component; Flags = other.Flags;
            if (other.extras != null) extras = new Bundle(other.extras);
        }

        /// <summary>The activity class this intent names (null for an action meant for another app).</summary>
        public Type Component { get; set; }
        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        public ActivityFlags Flags { get; set; }
        public ClipData ClipData { get; set; }

        public Bundle Extras => extras == null ? null : new Bundle(extras);

        internal Bundle ExtrasBundle => extras ?? (extras = new Bundle());

        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        /// <summary>
        /// The category is dropped here; on a device it is added to the intent's categories and
        /// used when matching.
        /// </summary>
        public Intent AddCategory(string category) => this;
        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.ExtrasBundle.Put(ExtraIntent, target);
            chooser.ExtrasBundle.PutString(ExtraTitle, title);
            return chooser;
        }

        public Intent PutExtra(string name, string value) { ExtrasBundle.PutString(name, value); return this; }
        public Intent PutExtra(string name, int value) { ExtrasBundle.PutInt(name, value); return this; }
        public Intent PutExtra(string name, bool value) { ExtrasBundle.PutBoolean(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { ExtrasBundle.PutStringArray(name, value); return this; }
        public Intent PutExtra(string name, IParcelable value) { ExtrasBundle.PutParcelable(name, value); return this; }

        public string GetStringExtra(string name) => extras?.GetRaw(name) as string;
        public int GetIntExtra(string name, int defaultValue) => extras != null ? extras.GetInt(name, defaultValue) : defaultValue;
        public bool GetBooleanExtra(string name, bool defaultValue) => extras != null ? extras.GetBoolean(name, defaultValue) : defaultValue;
        public void RemoveExtra(string name) => extras?.Remove(name);

        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null) parts.Add("act=" + Action);
            if (Data != null) parts.Add("dat=" + Data);
            if (Type != null) parts.Add("typ=" + Type);
            if (Component != null) parts.Add("cmp=" + Component.Name);
            if (extras != null && !extras.IsEmpty) parts.Add("(has extras)");
            return "Intent { " + string.Join(" ", parts) + " }";
        }
    }

    public partial class ClipData : Java.Lang.Object
    {
        /// <summary>
        /// Nothing adds to this list, so ItemCount is always 0 here, while a device fills it with
        /// the clip's items.
        /// </summary>
        readonly List<Item> items = new List<Item>();
        public int ItemCount => items.Count;
        public Item GetItemAt(int index) => items[index];

        public partial class Item : Java.Lang.Object
        {
            /// <summary>
            /// Has no setter or constructor here, so it is always null; on a device each item
            /// carries the uri it was built with.
            /// </summary>
            public Android.Net.Uri Uri { get; }
        }
    }

    [Register("android/content/IntentFilter")]
    public partial class IntentFilter : Java.Lang.Object
    {
        readonly List<string> actions = new List<string>();
        public IntentFilter(string action) { actions.Add(action); }
        public bool HasAction(string action) => actions.Contains(action);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class BroadcastReceiverAttribute : Attribute
    {
    }

    [Register("android/content/BroadcastReceiver")]
    public abstract partial class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    /// <summary>Content provider access: the device holds no media or documents, so queries find nothing.</summary>
    public partial class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();

        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) => null;

        public System.IO.Stream OpenInputStream(Android.Net.Uri uri)
        {
            string path = uri?.Path;
            if (uri != null && (uri.Scheme == "file" || uri.Scheme == null) && path != null && System.IO.File.Exists(path))
                return System.IO.File.OpenRead(path);
            throw new Java.IO.FileNotFoundException(uri?.ToString());
        }

        public string GetType(Android.Net.Uri uri) => null;
    }

    public static partial class ContentUris
    {
        public static Android.Net.Uri WithAppendedId(Android.Net.Uri contentUri, long id) => Android.Net.Uri.Parse(contentUri.ToString().TrimEnd('/') + "/" + id);
    }
}
