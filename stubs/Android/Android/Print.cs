// Stand-in for Android.Print (Mono.Android) and the java.io input stream the app's print adapter
// (Helper/CustomPrintDocumentAdapter) uses. The device has no print service: nothing starts a print
// job, so the framework's callbacks are plain; the streams copy a host file's bytes for real.
using System.IO;

namespace Android.Print
{
    public enum PrintContentType
    {
        Document = 0,
    }

    public partial class PrintAttributes : Java.Lang.Object
    {
    }

    public sealed partial class PageRange : Java.Lang.Object
    {
        public static readonly PageRange AllPages = new PageRange();
    }

    public sealed partial class PrintDocumentInfo : Java.Lang.Object
    {
        public sealed partial class Builder : Java.Lang.Object
        {
            public Builder(string name) { }
            public Builder SetContentType(PrintContentType type) => this;
            public PrintDocumentInfo Build() => new PrintDocumentInfo();
        }
    }

    public abstract partial class PrintDocumentAdapter : Java.Lang.Object
    {
        public abstract void OnLayout(PrintAttributes oldAttributes, PrintAttributes newAttributes, Android.OS.CancellationSignal cancellationSignal, LayoutResultCallback callback, Android.OS.Bundle extras);
        public abstract void OnWrite(PageRange[] pages, Android.OS.ParcelFileDescriptor destination, Android.OS.CancellationSignal cancellationSignal, WriteResultCallback callback);

        public partial class LayoutResultCallback : Java.Lang.Object
        {
            public virtual void OnLayoutFinished(PrintDocumentInfo info, bool changed) { }
            public virtual void OnLayoutCancelled() { }
        }

        public partial class WriteResultCallback : Java.Lang.Object
        {
            public virtual void OnWriteFinished(PageRange[] pages) { }
            public virtual void OnWriteFailed(string error) { }
        }
    }
}

namespace Android.OS
{
    public sealed partial class CancellationSignal : Java.Lang.Object
    {
        public bool IsCanceled { get; private set; }
    }

    /// <summary>An open file handed to the app (a host file).</summary>
    public partial class ParcelFileDescriptor : Java.Lang.Object
    {
        public Java.IO.FileDescriptor FileDescriptor { get; }
    }
}

namespace Java.IO
{
    public partial class InputStream : Java.Lang.Object
    {
        internal Stream Stream;

        /// <summary>Reads up to buffer.Length bytes; -1 at the end, as java.io does.</summary>
        public virtual int Read(byte[] buffer)
        {
            int read = Stream.Read(buffer, 0, buffer.Length);
            return read == 0 && buffer.Length > 0 ? -1 : read;
        }

        public virtual void Close() => Stream.Dispose();
    }

    public partial class FileInputStream : InputStream
    {
        public FileInputStream(string name)
        {
            if (!System.IO.File.Exists(name)) throw new FileNotFoundException(name);
            Stream = System.IO.File.OpenRead(name);
        }
    }

    public partial class FileOutputStream
    {
        public FileOutputStream(FileDescriptor fd) { Stream = fd.Stream; FD = fd; }
    }

    public sealed partial class FileDescriptor
    {
        internal FileStream Stream => stream;
    }
}
