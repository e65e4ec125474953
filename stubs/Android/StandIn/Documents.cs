// Stand-in for the device's document provider (the Downloads documents the system picker opens):
// a file the user picks there is copied into the shared storage's Download folder and handed to the
// app as a content:// document uri, which the ContentResolver then answers about (its path, display
// name, size and MIME type), as a phone's picker and provider do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AndroidStandIn
{
    internal static class Documents
    {
        const string Authority = "com.android.providers.downloads.documents";
        static readonly Dictionary<string, string> files = new Dictionary<string, string>();

        /// <summary>Copies the file into Download and returns its document uri.</summary>
        public static Android.Net.Uri Publish(string file)
        {
            var folder = Path.Combine(Device.StoragePath, "Download");
            Directory.CreateDirectory(folder);
            var copy = Path.Combine(folder, Path.GetFileName(file));
            if (Path.GetFullPath(file) != Path.GetFullPath(copy)) File.Copy(file, copy, true);
            lock (files)
            {
                var uri = $"content://{Authority}/document/{files.Count + 1}";
                files[uri] = copy;
                return Android.Net.Uri.Parse(uri);
            }
        }

        static string PathOf(Android.Net.Uri uri)
        {
            lock (files) return uri != null && files.TryGetValue(uri.ToString(), out var path) ? path : null;
        }

        public static string TypeOf(Android.Net.Uri uri) => PathOf(uri) is string path ? Java.Net.URLConnection.GuessContentTypeFromName(path) : null;

        /// <summary>One row for a published document (all columns when no projection is given), else no cursor.</summary>
        public static Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection)
        {
            var path = PathOf(uri);
            if (path == null) return null;
            var row = new Dictionary<string, string>
            {
                ["_data"] = path,
                ["_display_name"] = Path.GetFileName(path),
                ["_size"] = new FileInfo(path).Length.ToString(),
                ["mime_type"] = TypeOf(uri),
            };
            var columns = projection ?? row.Keys.ToArray();
            return new Cursor(columns, columns.Select(c => row.TryGetValue(c, out var v) ? v : null).ToArray());
        }

        sealed class Cursor : Java.Lang.Object, Android.Database.ICursor
        {
            readonly string[] columns, values;
            int position = -1;

            public Cursor(string[] columns, string[] values) { this.columns = columns; this.values = values; }

            public int Count => 1;
            public bool MoveToFirst() { position = 0; return true; }
            public int GetColumnIndex(string columnName) => Array.IndexOf(columns, columnName);
            public int GetColumnIndexOrThrow(string columnName) =>
                GetColumnIndex(columnName) is int i && i >= 0 ? i : throw new ArgumentException($"column '{columnName}' does not exist");
            public string GetString(int columnIndex) =>
                position == 0 ? values[columnIndex] : throw new InvalidOperationException("Index -1 requested, with a size of 1");
            public void Close() { }
        }
    }
}
