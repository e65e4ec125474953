// Stand-in for the smaller Android/Java namespaces the app uses (Mono.Android): Android.Net,
// Android.Content.PM, Android.Provider, Android.Database, Android.Media, Android.Animation,
// Java.IO, Java.Util, Java.Net. Files are the device's own folders; the device holds no media.
using System;
using System.IO;
using Android.Content;
using Android.Runtime;
using AndroidStandIn;

namespace Android.Net
{
    /// <summary>A URI (content:, file:, http:...).</summary>
    public partial class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly string text;
        System.Uri parsed;

        Uri(string text)
        {
            this.text = text;
            System.Uri.TryCreate(text, UriKind.Absolute, out parsed);
        }

        public static Uri Parse(string uriString) => new Uri(uriString);
        /// <summary>
        /// The path is added unescaped, so ToString keeps spaces raw, whereas Android's fromFile
        /// percent-encodes them.
        /// </summary>
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);

        public string Scheme => parsed?.Scheme ?? (text.IndexOf(':') > 0 ? text.Substring(0, text.IndexOf(':')) : null);
        public string Authority => parsed?.Authority;
        public string Path => parsed != null ? System.Uri.UnescapeDataString(parsed.AbsolutePath) : text;
        public string LastPathSegment => Path?.TrimEnd('/').Split('/') is string[] p && p.Length > 0 ? p[p.Length - 1] : null;
        public override string ToString() => text;
    }

    /// <summary>What the device's connectivity broadcast carries.</summary>
    public partial class NetworkInfo : Java.Lang.Object
    {
        readonly bool connected;
        internal NetworkInfo(bool connected) { this.connected = connected; }
        public State GetState() => connected ? State.Connected : State.Disconnected;

        public sealed partial class State : Java.Lang.Object
        {
            public static readonly State Connected = new State();
            public static readonly State Disconnected = new State();
        }
    }

    public partial class ConnectivityManager : Java.Lang.Object
    {
        public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";
        public const string ExtraNetworkInfo = "networkInfo";
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Granted = 0,
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400,
        KeyboardHidden = 0x20,
    }

    public partial class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        /// <summary>The installed app's version, from its manifest.</summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => new PackageInfo { VersionName = Device.VersionName };
    }

    [Flags]
    public enum PackageInfoFlags
    {
    }

    public partial class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; set; }
    }
}

namespace Android
{
    public static partial class Manifest
    {
        public static partial class Permission
        {
            public const string Camera = "android.permission.CAMERA";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.Provider
{
    public static partial class Settings
    {
        public static partial class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>The device's id: a fixed value for the stand-in device.</summary>
            public static string GetString(ContentResolver resolver, string name) => name == AndroidId ? "standin0000000001" : null;
        }
    }

    public static partial class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";

        public static partial class MediaColumns
        {
            public const string DisplayName = "_display_name";
        }

        public static partial class Files
        {
            public static partial class FileColumns
            {
                public const string Data = "_data";
            }
        }

        public static partial class Images
        {
            public static partial class ImageColumns
            {
                public const string Data = "_data";
            }

            public static partial class Media
            {
                public static Android.Net.Uri ExternalContentUri => Android.Net.Uri.Parse("content://media/external/images/media");

                public static partial class InterfaceConsts
                {
                    public const string Data = "_data";
                    public const string Id = "_id";
                }
            }
        }

        public static partial class Video
        {
            public static partial class Media
            {
                public static Android.Net.Uri ExternalContentUri => Android.Net.Uri.Parse("content://media/external/video/media");
            }
        }

        public static partial class Audio
        {
            public static partial class Media
            {
                public static Android.Net.Uri ExternalContentUri => Android.Net.Uri.Parse("content://media/external/audio/media");
            }
        }
    }

    public static partial class DocumentsContract
    {
        /// <summary>
        /// Any content URI whose path contains "/document/" counts here. Android also requires the
        /// authority to be a documents provider.
        /// </summary>
        public static bool IsDocumentUri(Context context, Android.Net.Uri uri) => uri?.Scheme == "content" && uri.Path.Contains("/document/");
        public static string GetDocumentId(Android.Net.Uri uri)
        {
            string path = uri.Path ?? string.Empty;
            int i = path.IndexOf("/document/", StringComparison.Ordinal);
            if (i < 0) throw new ArgumentException("Invalid URI: " + uri);
            return path.Substring(i + 10);
        }
    }
}

namespace Android.Database
{
    public partial interface ICursor : IJavaObject
    {
        int Count { get; }
        bool MoveToFirst();
        int GetColumnIndex(string columnName);
        int GetColumnIndexOrThrow(string columnName);
        string GetString(int columnIndex);
        void Close();
    }
}

namespace Android.Content
{
    /// <summary>A query through the resolver; the device holds no media, so it finds nothing.</summary>
    public partial class CursorLoader : Java.Lang.Object
    {
        readonly Context context;
        readonly Android.Net.Uri uri;
        readonly string[] projection;

        public CursorLoader(Context context, Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            this.context = context; this.uri = uri; this.projection = projection;
        }

        /// <summary>
        /// Only the URI and the projection are passed on, so the selection, its arguments and the
        /// sort order are dropped, unlike Android's loader.
        /// </summary>
        public Java.Lang.Object LoadInBackground() => context.ContentResolver.Query(uri, projection, null, null, null) as Java.Lang.Object;
    }
}

namespace Android.Media
{
    public enum ThumbnailKind
    {
        MiniKind = 1,
    }

    public static partial class ThumbnailUtils
    {
        /// <summary>A frame of the video's mini-kind size (512x384) for a video file; none for a missing file.</summary>
        public static Android.Graphics.Bitmap CreateVideoThumbnail(string filePath, ThumbnailKind kind) =>
            System.IO.File.Exists(filePath) ? Android.Graphics.Bitmap.CreateBitmap(512, 384, Android.Graphics.Bitmap.Config.Argb8888) : null;
    }
}

namespace Android.Animation
{
    /// <summary>Animations end at once.</summary>
    public partial class Animator : Java.Lang.Object
    {
        public long StartDelay { get; set; }
        public virtual Animator SetDuration(long duration) => this;
        public virtual void Start() { }
    }

    public partial class ObjectAnimator : Animator
    {
        public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values)
        {
            // The view jumps to the last alpha value as soon as the animator is made, and other
            // properties are never changed. Android changes nothing before Start.
            if (target is Android.Views.View v && propertyName == "alpha" && values.Length > 0) v.Alpha = values[values.Length - 1];
            return new ObjectAnimator();
        }

        public override Animator SetDuration(long duration) => this;
    }

    public partial class AnimatorSet : Animator
    {
        public Builder Play(Animator anim) => new Builder();

        public partial class Builder : Java.Lang.Object
        {
        }
    }
}

namespace Java.IO
{
    /// <summary>A file on the device's storage (a real folder of the host).</summary>
    public partial class File : Java.Lang.Object
    {
        readonly string path;

        public File(string pathname) { path = pathname ?? throw new Java.Lang.NullPointerException(); }
        public File(File parent, string child) { path = System.IO.Path.Combine(parent.path, child); }
        public File(Java.Net.URI uri) { path = new System.Uri(uri.ToString()).LocalPath; }

        public string Path => path;
        public string AbsolutePath => System.IO.Path.GetFullPath(path);
        public string Name => System.IO.Path.GetFileName(path);
        public bool Exists() => System.IO.File.Exists(path) || Directory.Exists(path);
        /// <summary>
        /// Directory.CreateDirectory also makes missing parent folders, so this succeeds where
        /// Java's mkdir returns false for a missing parent.
        /// </summary>
        public bool Mkdir() { if (Exists()) return false; Directory.CreateDirectory(path); return true; }
        public bool Mkdirs() => Mkdir();

        public override string ToString() => path;
    }

    /// <summary>java.io output streams over a host file.</summary>
    public partial class OutputStream : Java.Lang.Object
    {
        internal Stream Stream;
        public virtual void Write(byte[] buffer, int offset, int count) => Stream.Write(buffer, offset, count);
        public virtual void Flush() => Stream.Flush();
        public virtual void Close() => Stream.Dispose();
    }

    public partial class FileOutputStream : OutputStream
    {
        /// <summary>
        /// An unwritable or missing folder throws .NET's own IO exceptions here, not
        /// Java.IO.FileNotFoundException as on Android.
        /// </summary>
        public FileOutputStream(File file) { Stream = System.IO.File.Create(file.Path); FD = new FileDescriptor((FileStream)Stream); }
        public FileDescriptor FD { get; }
    }

    public sealed partial class FileDescriptor : Java.Lang.Object
    {
        readonly FileStream stream;
        internal FileDescriptor(FileStream stream) { this.stream = stream; }
        public void Sync() => stream.Flush(true);
    }

    /// <summary>Binds java.io.OutputStream arguments as .NET streams, as the binding does.</summary>
    public partial class BufferedOutputStream : OutputStream
    {
        public BufferedOutputStream(Stream output) { Stream = new BufferedStream(output); }
    }

    public partial class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message) { }
    }

    public partial class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message) { }
    }
}

namespace Java.Util
{
    public enum CalendarField
    {
        Year = 1,
        Month = 2,
        DayOfMonth = 5,
        HourOfDay = 11,
        Minute = 12,
    }

    /// <summary>The device's calendar: the host's local time.</summary>
    public partial class Calendar : Java.Lang.Object
    {
        DateTime now = DateTime.Now;

        public static Calendar Instance => new Calendar();

        public int Get(CalendarField field)
        {
            switch (field)
            {
                case CalendarField.Year: return now.Year;
                case CalendarField.Month: return now.Month - 1;
                case CalendarField.DayOfMonth: return now.Day;
                case CalendarField.HourOfDay: return now.Hour;
                case CalendarField.Minute: return now.Minute;
                default: return 0;
            }
        }

        public long TimeInMillis => new DateTimeOffset(now).ToUnixTimeMilliseconds();
        /// <summary>
        /// Month is 0-based, as in Java. Out-of-range fields throw ArgumentOutOfRangeException
        /// instead of rolling over as Java's lenient calendar does, and milliseconds are dropped.
        /// </summary>
        public void Set(int year, int month, int date) => now = new DateTime(year, month + 1, date, now.Hour, now.Minute, now.Second);
    }
}

namespace Java.Net
{
    public partial class URI : Java.Lang.Object
    {
        readonly string text;
        URI(string text) { this.text = text; }
        public static URI Create(string str) => new URI(str);
        public override string ToString() => text;
    }

    public partial class URLConnection : Java.Lang.Object
    {
        /// <summary>A MIME type from the file name's extension.</summary>
        public static string GuessContentTypeFromName(string fname)
        {
            switch (System.IO.Path.GetExtension(fname ?? string.Empty).ToLowerInvariant())
            {
                case ".jpg": case ".jpeg": return "image/jpeg";
                case ".png": return "image/png";
                case ".gif": return "image/gif";
                case ".pdf": return "application/pdf";
                case ".mp4": return "video/mp4";
                case ".txt": return "text/plain";
                case ".doc": return "application/msword";
                case ".xls": return "application/vnd.ms-excel";
                default: return null;
            }
        }
    }
}

namespace Java.Lang
{
    public sealed partial class Integer : Object
    {
        public static int ParseInt(string s) => int.TryParse(s, System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture, out int v) ? v : throw new NumberFormatException("For input string: \"" + s + "\"");
    }

    public partial class NumberFormatException : RuntimeException
    {
        public NumberFormatException(string message) : base(message) { }
    }
}
