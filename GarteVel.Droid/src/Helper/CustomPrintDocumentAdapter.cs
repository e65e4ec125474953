/*
 * Feeds an existing file on disk to the Android print framework without changing its bytes.
 * OnLayout reports a document named by the stored path without a page count, and OnWrite copies
 * the file's bytes into the descriptor the print system supplies, then reports every page as
 * written. The string passed to the constructor is opened directly as a file path, so it must name
 * a readable file when OnWrite runs.
 */
using System;
using Android.OS;
using Android.Print;
using Java.IO;

namespace GarteVel.Droid.Helper
{
    /// <summary>
    /// Print document adapter that prints a file.
    /// </summary>
    public class CustomPrintDocumentAdapter : PrintDocumentAdapter
    {
        internal string FileToPrint { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:GarteVel.Droid.Helper.CustomPrintDocumentAdapter"/> class.
        /// </summary>
        /// <param name="fileDesc">File desc.</param>
        internal CustomPrintDocumentAdapter(string fileDesc)
        {
            FileToPrint = fileDesc;
        }

        /// <summary>
        /// Raises the layout event.
        /// </summary>
        /// <param name="oldAttributes">Old attributes.</param>
        /// <param name="newAttributes">New attributes.</param>
        /// <param name="cancellationSignal">Cancellation signal.</param>
        /// <param name="callback">Callback.</param>
        /// <param name="extras">Extras.</param>
        public override void OnLayout(PrintAttributes oldAttributes, PrintAttributes newAttributes, CancellationSignal cancellationSignal, LayoutResultCallback callback, Bundle extras)
        {
            if (cancellationSignal.IsCanceled)
            {
                callback.OnLayoutCancelled();
                return;
            }
            // The path string doubles as the document name; true tells the framework the layout
            // changed, so it goes on to request a write.
            var pdi1 = new PrintDocumentInfo.Builder(FileToPrint).SetContentType(Android.Print.PrintContentType.Document).Build();
            callback.OnLayoutFinished(pdi1, true);
        }

        /// <summary>
        /// Raises the write event.
        /// </summary>
        /// <param name="pages">Pages.</param>
        /// <param name="destination">Destination.</param>
        /// <param name="cancellationSignal">Cancellation signal.</param>
        /// <param name="callback">Callback.</param>
        public override void OnWrite(PageRange[] pages, ParcelFileDescriptor destination, CancellationSignal cancellationSignal, WriteResultCallback callback)
        {
            Java.IO.InputStream input = null;
            Java.IO.OutputStream output = null;
            try
            {

                input = new Java.IO.FileInputStream(FileToPrint);
                output = new FileOutputStream(destination.FileDescriptor);

                byte[] buf = new byte[1024];
                int bytesRead;

                // Read returns -1 at the end of the stream, so the loop copies chunks of up to
                // 1024 bytes until then; a 2500-byte file is written as 1024, 1024 and 452 bytes.
                while ((bytesRead = input.Read(buf)) > 0)
                {
                    output.Write(buf, 0, bytesRead);
                }

                callback.OnWriteFinished(new[] { PageRange.AllPages });

            }
            catch (Java.IO.FileNotFoundException e)
            {
                // A missing file or any other failure is reported through the callback with the
                // exception message instead of propagating.
                callback.OnWriteFailed(e.Message);
            }
            catch (Exception e)
            {
                callback.OnWriteFailed(e.Message);
            }
            finally
            {
                try
                {
                    // Either stream may still be null if opening failed, hence the
                    // null-conditional closes.
                    input?.Close();
                    output?.Close();
                }
                catch (Java.IO.IOException e)
                {
                    e.PrintStackTrace();
                }
            }

        }
    }
}
