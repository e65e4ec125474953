// Stand-in for Android.OS (Mono.Android): Bundle, Handler on the UI thread, Build, Environment.
using System;
using System.Collections.Generic;
using AndroidStandIn;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        N = 24,
        P = 28,
    }

    public static partial class Build
    {
        public static partial class VERSION
        {
            /// <summary>The stand-in device reports Android 9 (API 28).</summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }

    /// <summary>A key/value bag handed between activities and fragments.</summary>
    [Android.Runtime.Register("android/os/Bundle")]
    public sealed partial class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Bundle() { }
        public Bundle(Bundle other) { if (other != null) foreach (var kv in other.values) values[kv.Key] = kv.Value; }

        public bool IsEmpty => values.Count == 0;

        internal void Put(string key, object value) => values[key] = value;

        T Read<T>(string key, T defaultValue)
        {
            if (key != null && values.TryGetValue(key, out var v) && v is T t) return t;
            return defaultValue;
        }

        /// <summary>The stored value as a Java object (numbers and strings boxed).</summary>
        public Java.Lang.Object Get(string key)
        {
            if (key == null || !values.TryGetValue(key, out var v) || v == null) return null;
            switch (v)
            {
                case Java.Lang.Object o: return o;
                case string s: return s;
                case int i: return i;
                case long l: return l;
                case bool b: return b;
                case double d: return d;
                case float f: return f;
                default: return new ObjectWrapper(v);
            }
        }

        internal object GetRaw(string key) => key != null && values.TryGetValue(key, out var v) ? v : null;

        public void Remove(string key) => values.Remove(key);
        public void PutString(string key, string value) => values[key] = value;
        public void PutInt(string key, int value) => values[key] = value;
        public void PutBoolean(string key, bool value) => values[key] = value;
        public void PutStringArray(string key, string[] value) => values[key] = value;
        public void PutParcelable(string key, IParcelable value) => values[key] = value;

        public string GetString(string key) => Read<string>(key, null);
        public int GetInt(string key) => Read(key, 0);
        public int GetInt(string key, int defaultValue) => Read(key, defaultValue);
        public bool GetBoolean(string key) => Read(key, false);
        public bool GetBoolean(string key, bool defaultValue) => Read(key, defaultValue);

        public override string ToString() => "Bundle[" + string.Join(", ", values.Keys) + "]";

        sealed class ObjectWrapper : Java.Lang.Object
        {
            readonly object value;
            public ObjectWrapper(object value) { this.value = value; }
            internal override object BoxedValue => value;
            public override string ToString() => value.ToString();
        }
    }

    public partial interface IParcelable : Android.Runtime.IJavaObject
    {
    }

    /// <summary>Posts work to the UI thread after a delay.</summary>
    [Android.Runtime.Register("android/os/Handler")]
    public partial class Handler : Java.Lang.Object
    {
        static UiThread Ui => UiThread.Current ?? throw new InvalidOperationException("No UI thread: the device has not started.");

        /// <summary>
        /// This always posts to the UI thread, whichever thread made the handler, where Android
        /// posts to the looper the handler was created on. It throws InvalidOperationException when
        /// no UI thread is current.
        /// </summary>
        public bool PostDelayed(Action action, long delayMillis) { Ui.Post(action, delayMillis); return true; }
    }

    /// <summary>The device checks nothing.</summary>
    public static partial class StrictMode
    {
        public static void SetVmPolicy(VmPolicy policy) { }

        public sealed partial class VmPolicy : Java.Lang.Object
        {
            public sealed partial class Builder : Java.Lang.Object
            {
                public VmPolicy Build() => new VmPolicy();
            }
        }
    }

    /// <summary>The device's storage: a folder under the stand-in's data directory.</summary>
    public static partial class Environment
    {

        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Device.StoragePath);
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(System.IO.Path.Combine(Device.StoragePath, type ?? string.Empty));
    }
}
