/*
 * Static helpers for the Android app: screen transitions, colours built from the configured
 * navigation colours, Picasso image loading, conversion of content, document and file URIs into
 * file-system paths, and dialogs, keyboard control, intents and list animations. Path lookup runs
 * in layers: GetPath and GetActualPathFromFile pick a branch from the API level, the URI authority
 * and the scheme, then query the `_data` column through GetDataColumn or getDataColumn. When
 * GetPath finds nothing, GetPathFromDrive copies the content into a folder under external storage
 * and returns the copy's path. Most methods catch exceptions, log them, and return an empty
 * string, null or false, so callers must check those results. ListScroll keeps the last scroll
 * distance in a static field shared by every list that calls it.
 */
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Support.V4.Graphics.Drawable;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Clans.Fab;
using Java.Net;
using Java.Util;
using Plugin.Connectivity;
using Square.Picasso;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using com.refractored;
using Android.Support.V7.Widget;
using GarteVel.Droid;
using GarteVel.Droid.Activity;
using GarteVel.Helpers;

namespace GarteVel.Droid
{
    /// <summary>
    /// Holds only static members; the public constructor creates an instance with no state.
    /// </summary>
    public class Utils
    {
        public Utils()
        {
        }
        /// <summary>
        /// Parsed from Configuration.StatusBarColor on each read, so a new Color is built every
        /// time.
        /// </summary>
        public static Color StatusbarBackgroundColor => Color.ParseColor(Configuration.StatusBarColor);
        /// <summary>
        /// Fade length in milliseconds; AnimateFadeIn also derives its start delays from it.
        /// </summary>
        private static readonly long DURATION_IN_FADE_ID = 500L;
        /// <summary>
        /// Type code that Animate checks; no other value triggers an animation.
        /// </summary>
        public static int FADE_IN = 2;
        /// <summary>
        /// Scroll distance from the previous ListScroll call. It is static, so two lists that share
        /// ListScroll affect each other's comparison.
        /// </summary>
        private static int previousDistance;
        /// <summary>
        /// Ends with '/', so GetPathFromDrive can append a file name directly. The folder is
        /// created with a single Mkdir when it is missing.
        /// </summary>
        public static string sdCardPath = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + "/GarteVel/";
        /// <summary>
        /// Display formats for dates and times; TimePicker formats picked times with TimeFormat.
        /// </summary>
        public static string DateFormat = "dd MMM yyyy";
        public static string DateTimeFormat = "dd MMM yyyy hh:mm tt";
        public static string TimeFormat = "hh:mm tt";
        public static string YearFormat = "yyyy-MM-dd";
        public static string YearTimeSecondFormat = "yyyy-MM-dd HH:mm:ss";
        /// <summary>
        /// Computed once when the type is initialised, so later changes to the navigation colour do
        /// not reach this array. It holds the same colour three times.
        /// </summary>
        public static int[] colorSchemes = { TopNavBackgroundColor.ToArgb(), TopNavBackgroundColor.ToArgb(), TopNavBackgroundColor.ToArgb() };

        /// <summary>
        /// Widths in pixels that the server can return. GetNearestThumbnailSize reads these numbers
        /// directly, so adding or changing a member changes the widths that get requested.
        /// </summary>
        public enum ThumbnailSize
        {
            XSmall = 50,
            Small = 100,
            Medium = 150,
            XMedium = 300,
            Large = 500,
            XLarge = 1000
        };

        public static bool IsInvoiceType { get; set; }

        //action on entering
        public static void EnterAnim(Android.App.Activity activity)
        {


            // OverridePendingTransition only takes effect when called right after StartActivity or
            // Finish on the same activity.
            activity.OverridePendingTransition(Resource.Animation.slide_from_right, Resource.Animation.slide_to_left);

        }

        //action on leaving
        public static void ExitAnim(Android.App.Activity activity)
        {
            // Mirror of EnterAnim: the new screen slides in from the left and the old one leaves
            // to the right, as expected for a back navigation.
            activity.OverridePendingTransition(Resource.Animation.slide_from_left,
             Resource.Animation.slide_to_right);

        }

        //action on entering
        public static void EnterBottomAnim(Android.App.Activity activity)
        {
            // Used by ToFullScreen after it starts the full-screen image activity.
            activity.OverridePendingTransition(Resource.Animation.slide_from_bottom, Resource.Animation.slide_to_bottom);
        }

        //action on leaving
        public static void ExitBottomAnim(Android.App.Activity activity)
        {
            // Paired with EnterBottomAnim when a screen opened from the bottom is closed.
            activity.OverridePendingTransition(Resource.Animation.slide_from_top,
             Resource.Animation.slide_to_top);
        }

        /// <summary>
        /// Keeps only the red, green and blue channels, so the result is always fully opaque. For
        /// example, 0x80FF0000 becomes opaque red.
        /// </summary>
        public static Color GetColorFromHex(int color)
        {
            return Color.Rgb(Color.GetRedComponent(color), Color.GetGreenComponent(color), Color.GetBlueComponent(color));
        }
        public static Color TopNavBackgroundColor
        {
            get
            {
                return Color.ParseColor(Configuration.NavigationBackgroundColor);
            }
        }

        public static Color TopNavBarForegroundColor
        {
            get
            {
                return Color.ParseColor(Configuration.NavigationForegroundColor);
            }
        }

        /// <summary>
        /// Builds a translucent version of the navigation background colour by writing
        /// alpha.ToString() right after the leading '#'.
        /// </summary>
        public static Color SetBackgroundColorAlpha(int alpha)
        {
            // When the configured colour is "#1A2B3C" and alpha is 80, this gives "#801A2B3C".
            // ParseColor reads that as #AARRGGBB, so the alpha byte is hex 80. The decimal digits
            // of alpha are used as hex digits.
            string ss = Configuration.NavigationBackgroundColor.Insert(1, alpha.ToString());
            Color color = Color.ParseColor(ss);
            return color;
        }

        /// <summary>
        /// Tints a SwitchCompat: grey thumb and light grey track when off; the navigation colour
        /// and its translucent version when on.
        /// </summary>
        public static void SetSwitchTintList(SwitchCompat switchCompat)
        {
            try
            {
                // A negative attribute id means "state not set", so the first row matches
                // unchecked switches and the second matches checked ones. The order of rows pairs
                // with the order of colours in thumbColors and trackColors.
                int[][] states = { new[] { -global::Android.Resource.Attribute.StateChecked }, new[] { global::Android.Resource.Attribute.StateChecked } };
                // The background tint has a single pressed-state row. When the switch is not
                // pressed, no row matches, and the list falls back to its default colour.
                int[][] states1 = { new[] { global::Android.Resource.Attribute.StatePressed } };
                int[] colors = { (int)Utils.SetBackgroundColorAlpha(80) };
                int[] thumbColors = { Color.Gray.ToArgb(), Utils.TopNavBackgroundColor.ToArgb() };
                int[] trackColors = { Color.LightGray.ToArgb(), Utils.SetBackgroundColorAlpha(60) };

                // DrawableCompat.Wrap makes tint lists work on older API levels. The tint is
                // applied to the wrapper it returns.
                DrawableCompat.SetTintList(DrawableCompat.Wrap(switchCompat.ThumbDrawable), new Android.Content.Res.ColorStateList(states, thumbColors));
                DrawableCompat.SetTintList(DrawableCompat.Wrap(switchCompat.TrackDrawable), new Android.Content.Res.ColorStateList(states, trackColors));
                // Sets the tint used for the pressed highlight behind the switch.
                switchCompat.BackgroundTintList = new Android.Content.Res.ColorStateList(states1, colors);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Shows a long toast through the custom toastmsg layout instead of the default toast view.
        /// Any failure, such as a missing txtMsg view, is logged and no toast appears.
        /// </summary>
        public static void ToastMessage(Android.App.Activity activity, string message)
        {
            try
            {
                Toast toast = new Toast(activity);
                toast.Duration = ToastLength.Long;
                // Inflated without a parent because the toast owns the view and sizes it itself.
                View view = LayoutInflater.From(activity).Inflate(Resource.Layout.toastmsg, null);
                TextView txtLoading = (TextView)view.FindViewById(Resource.Id.txtMsg);
                txtLoading.Text = message;
                toast.View = view;
                toast.Show();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Returns false for null or empty input without running the regex.
        /// </summary>
        public static bool IsValidEmail(string email)
        {
            if (email == null || string.IsNullOrEmpty(email))
            {
                return false;
            }
            return Regex.IsMatch(email, @"^[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?$", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Reads the connectivity plugin's current state on every access. If the plugin throws, the
        /// exception is logged and the property reports no connection.
        /// </summary>
        public static bool IsNetworkAvailable
        {
            get
            {
                try
                {
                    return CrossConnectivity.Current.IsConnected;
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
                return false;
            }
        }

        /// <summary>
        /// Styles the toolbar's direct children: image buttons such as the navigation icon get the
        /// foreground colour, and text views such as the title get Roboto Medium centred
        /// horizontally. Children nested deeper are not touched.
        /// </summary>
        public static void EditToolbar(Android.Support.V7.Widget.Toolbar toolbar, Android.App.Activity activity)
        {
            try
            {
                // Run this after the toolbar has its title and navigation icon; views added later
                // keep their default style.
                for (int i = 0; i < toolbar.ChildCount; i++)
                {
                    View childView = toolbar.GetChildAt(i);
                    ViewGroup.LayoutParams lp = toolbar.LayoutParameters;
                    // The order matters only when a child is both types; the ImageButton branch is
                    // tested first.
                    if (childView is ImageButton)
                    {
                        ((ImageButton)childView).SetColorFilter(TopNavBarForegroundColor, PorterDuff.Mode.SrcAtop);
                    }
                    else if (childView is TextView)
                    {
                        ((TextView)childView).SetTypeface(FontFactory.GetRobotoMedium(activity), TypefaceStyle.Normal);

                        ((TextView)childView).Gravity = GravityFlags.CenterHorizontal;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #region Load Image

        /// <summary>
        /// From Picasso
        /// </summary>
        public static void SetRemoteImage(ImageView view, string thumbnailUrl, bool circle, bool border,
            global::Android.Graphics.Drawables.Drawable Placeholder = null,
            int size = 0, int radius = 0, int borderWidth = 3, int padding = 0, Color? color = null)
        {
            // Only images served from the API image path get the server-side width parameter; size
            // 0 loads the URL unchanged. A width over 1000 maps to the largest size, 1000.
            if (thumbnailUrl.Contains(Configuration.APIImagePath) && size > 0)
            {
                thumbnailUrl = string.Format("{0}?w={1}", thumbnailUrl, GetNearestThumbnailSize(size));
                SetRemoteImage(view, thumbnailUrl, circle, border, Placeholder, radius, borderWidth, padding, color);
            }
            else
            {
                SetRemoteImage(view, thumbnailUrl, circle, border, Placeholder, radius, borderWidth, padding, color);
            }
        }

        /// <summary>
        /// Does the actual load. The first matching branch decides the transform and placeholders:
        /// a non-zero radius always gives rounded corners, even when circle is true. A null or
        /// whitespace URL leaves the view showing whatever it already had.
        /// </summary>
        private static void SetRemoteImage(ImageView view, string thumbnailUrl, bool circle, bool border,
            global::Android.Graphics.Drawables.Drawable Placeholder = null,
            int radius = 0, int borderWidth = 3, int padding = 0, Color? color = null)
        {
            try
            {
                // Fit() defers the load until the view has a size, so the image is scaled to the
                // view's bounds.
                if (!string.IsNullOrWhiteSpace(thumbnailUrl))
                {
                    // Rounded corners always use the property-image placeholder and ignore the
                    // Placeholder argument.
                    if (radius != 0)
                    {
                        Picasso.With(view.Context).Load(Android.Net.Uri.Parse(thumbnailUrl)).Fit().Transform(new RoundedCornerTransformation(radius, 0, RoundedCornerTransformation.CornerType.All, border, borderWidth, padding, color)).Placeholder(Resource.Drawable.placeholder_property_type_image).Into(view);
                    }
                    else if (border && circle && Placeholder != null)
                    {
                        Picasso.With(view.Context).Load(Android.Net.Uri.Parse(thumbnailUrl)).Fit().Transform(new CircleTransform(true, 0, color, borderWidth)).Placeholder(Placeholder).Into(view);
                    }
                    else if (border && circle)
                    {
                        Picasso.With(view.Context).Load(Android.Net.Uri.Parse(thumbnailUrl)).Fit().Transform(new CircleTransform(true)).Placeholder(Resource.Drawable.placeholder_product).Into(view);
                    }
                    else if (!border && circle && Placeholder != null)
                    {
                        Picasso.With(view.Context).Load(Android.Net.Uri.Parse(thumbnailUrl)).Fit().Transform(new CircleTransform(false)).Placeholder(Placeholder).Into(view);
                    }
                    else if (!border && circle)
                    {
                        // Only this circle branch sets an error image; the other circle branches
                        // keep the placeholder when a load fails.
                        Picasso.With(view.Context).Load(Android.Net.Uri.Parse(thumbnailUrl)).Fit().Transform(new CircleTransform(false)).Placeholder(Resource.Drawable.placeholder_product).Error(Resource.Drawable.placeholder_property_type_image).Into(view);
                    }
                    else
                    {
                        // The plain branch uses no transform and no Fit, so Picasso decodes the
                        // image at its full size.
                        Picasso.With(view.Context).Load(Android.Net.Uri.Parse(thumbnailUrl)).Placeholder(Placeholder).Error(Resource.Drawable.placeholder_property_type_image).Into(view);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Returns the smallest ThumbnailSize value that is at least width. For example, 120 gives
        /// 150 and 1000 gives 1000. Anything above 1000 matches no value, so the largest value is
        /// returned.
        /// </summary>
        public static int GetNearestThumbnailSize(int width)
        {
            // Enum.GetValues yields the six declared widths, from 50 to 1000.
            var sizes = Enum.GetValues(typeof(ThumbnailSize)).Cast<int>().ToList();
            int size = sizes.Where(a => a >= width).OrderBy(a => a).DefaultIfEmpty(sizes.Max()).First();

            return size;
        }

        /// <summary>
        /// Chooses a lookup strategy by API level. Level 19 itself uses the CursorLoader path
        /// because the test is strictly greater than 19. Any exception gives an empty string, never
        /// null.
        /// </summary>
        public static string GetRealPathFromURI(Android.Net.Uri uri, Android.App.Activity activity)
        {
            try
            {
                // Neither branch handles document-provider URIs; GetPath and GetActualPathFromFile
                // cover those.
                if ((int)Android.OS.Build.VERSION.SdkInt > 19)
                {
                    return GetRealPathFromUriAPIAbove19(uri, activity);
                }
                else
                {
                    return GetRealPathFromUriAPIBelow19(uri, activity);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
                return string.Empty;
            }
        }
        /// <summary>
        /// Reads the `_data` column from the first row the URI returns. It gives an empty string
        /// when there are no rows and when a query or read throws.
        /// </summary>
        public static string GetRealPathFromUriAPIAbove19(Android.Net.Uri uri, Android.App.Activity activity)
        {
            try
            {
                String result = "";
                string[] proj = new string[] { MediaStore.Images.ImageColumns.Data };
                // The query runs on the calling thread.
                ICursor cursor = activity.ContentResolver.Query(uri, proj, null, null, null);
                if (cursor != null && cursor.Count > 0)
                {
                    cursor.MoveToFirst();
                    // Throws when the provider has no `_data` column; the catch turns that into an
                    // empty string.
                    int path_colum_index = cursor.GetColumnIndexOrThrow(MediaStore.Images.Media.InterfaceConsts.Data);
                    result = cursor.GetString(path_colum_index);
                }
                cursor.Close();
                return result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return string.Empty;
            }
        }
        /// <summary>
        /// Same lookup through a CursorLoader. Returns null when the loader gives no cursor, and an
        /// empty string when reading throws.
        /// </summary>
        public static string GetRealPathFromUriAPIBelow19(Android.Net.Uri uri, Android.App.Activity activity)
        {
            try
            {
                string[] proj = { MediaStore.Images.Media.InterfaceConsts.Data };
                string result = null;
                CursorLoader cursorLoader = new CursorLoader(activity, uri, proj, null, null, null);
                // LoadInBackground runs synchronously on the current thread; no loader callbacks
                // are involved. The cursor is not closed here.
                ICursor cursor = (ICursor)cursorLoader.LoadInBackground();
                if (cursor != null)
                {
                    int column_index =
                    cursor.GetColumnIndexOrThrow(proj[0]);
                    cursor.MoveToFirst();
                    result = cursor.GetString(column_index);
                }
                return result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return string.Empty;
            }
        }

        /// <summary>
        /// Turns a URI string into a path. Content URIs are looked up in their `_data` column,
        /// falling back to GetPath. Strings containing "http" are returned unchanged. Anything else
        /// is parsed as a java.net.URI for a file.
        /// </summary>
        public static string GetPathToImage(Android.App.Activity ac, string uri)
        {
            string str2;
            try
            {
                if (uri.StartsWith("content"))
                {
                    string path = null;
                    try
                    {
                        string[] projection = new string[] { MediaStore.Images.ImageColumns.Data };
                        // Queries every column, then reads `_data` only if the provider has it.
                        // GetColumnIndex returns -1 rather than throwing when the column is
                        // missing.
                        using (ICursor cursor = ac.ContentResolver.Query(Android.Net.Uri.Parse(uri), null, null, null, null))
                        {
                            if (cursor != null)
                            {
                                int column_index = cursor.GetColumnIndex(MediaStore.Images.ImageColumns.Data);
                                cursor.MoveToFirst();
                                if (column_index >= 0)
                                {
                                    path = cursor.GetString(column_index);
                                }
                                cursor.Close();
                            }
                            // No `_data` value, as with many document-provider URIs, so the full
                            // GetPath resolution runs. Its result is returned from inside the
                            // using block.
                            if (path == null)
                            {
                                Android.Net.Uri uri2 = Android.Net.Uri.Parse(uri);
                                return GetPath(ac, uri2);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        exception.LogException();
                    }
                    str2 = path;
                }
                else if (uri.Contains("http"))
                {
                    str2 = uri;
                }
                else
                {
                    // URI.Create throws for text that is not a valid URI, and the File constructor
                    // throws for a URI that is not a file: URI. Both go to the outer catch.
                    Java.IO.File file = new Java.IO.File(URI.Create(uri));
                    str2 = file.AbsolutePath;
                }
            }
            catch (Exception)
            {
                str2 = Android.Net.Uri.Parse(uri).Path;
            }

            return str2;
        }

        /// <summary>
        /// Main path resolver. It tries the API-level, document-provider and scheme branches in
        /// turn. If none yields a path, it copies the content with GetPathFromDrive and returns the
        /// copy's location. Early returns in the primary-storage, content and file branches skip
        /// that copy step.
        /// </summary>
        public static string GetPath(Android.App.Activity ac, Android.Net.Uri uri)
        {
            // Document URIs and DocumentsContract exist from API 19 on, so lower levels go to the
            // cursor lookup.
            bool isKitKat = (int)Build.VERSION.SdkInt >= 19;
            string finalPath = string.Empty;
            try
            {
                // DocumentProvider
                if (!isKitKat)
                {
                    // Calls the Android.Net.Uri overload, which reads the image id from the first
                    // column and looks it up in MediaStore images.
                    finalPath = GetPathToImage(ac, uri);
                }
                else if (DocumentsContract.IsDocumentUri(ac, uri))
                {
                    // Only the "primary" volume is resolved here. Other volumes leave finalPath
                    // empty and end in the copy step.
                    if (IsExternalStorageDocument(uri))
                    {
                        String docId = DocumentsContract.GetDocumentId(uri);
                        String[] split = docId.Split(':');
                        String type = split[0];
                        if ("primary".Equals(type))
                        {
                            // A document id looks like "primary:DCIM/a.jpg". The part after ':' is
                            // appended to the external storage root. Non-primary
                            // volumes fall through to the copy fallback at the end.
                            return Android.OS.Environment.ExternalStorageDirectory + "/" + split[1];
                        }
                    }
                    else if (IsDownloadsDocument(uri))
                    {
                        String id = DocumentsContract.GetDocumentId(uri);

                        try
                        {
                            // Download ids must be numeric. An id such as "raw:/storage/..." makes
                            // Convert.ToInt64 throw; the error is written to the console and the
                            // copy fallback runs.
                            Android.Net.Uri contentUri = ContentUris.WithAppendedId(Android.Net.Uri.Parse("content://downloads/public_downloads"), Convert.ToInt64(id));
                            finalPath = GetDataColumn(ac, contentUri, null, null);
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("Util.GetPath-IsDownloadsDocument(uri) {0}", e);
                        }
                    }
                    else if (IsMediaDocument(uri))
                    {
                        // Media document ids look like "image:1234": the type comes before ':' and
                        // the row id after it.
                        String docId = DocumentsContract.GetDocumentId(uri);
                        String[] split = docId.Split(':');
                        String type = split[0];
                        Android.Net.Uri contentUri = null;
                        // A type other than image, video or audio leaves contentUri null for the
                        // query below.
                        if ("image".Equals(type))
                        {
                            contentUri = MediaStore.Images.Media.ExternalContentUri;
                        }
                        else if ("video".Equals(type))
                        {
                            contentUri = MediaStore.Video.Media.ExternalContentUri;
                        }
                        else if ("audio".Equals(type))
                        {
                            contentUri = MediaStore.Audio.Media.ExternalContentUri;
                        }
                        // The id is passed as a selection argument, not written into the SQL text.
                        String selection = "_id=?";
                        String[] selectionArgs = new String[] { split[1] };
                        finalPath = GetDataColumn(ac, contentUri, selection, selectionArgs);
                    }
                }
                // MediaStore (and general)
                else if ("content".Equals(uri.Scheme, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (IsGooglePhotosUri(uri))
                    {
                        var uriDrive = Android.Net.Uri.Parse(GetPathFromDrive(ac, uri.ToString()));
                        if (uriDrive != null)
                        {
                            return uriDrive.ToString().Replace("file://", "");
                        }
                    }
                    // Returns the `_data` value or null directly, so a null here skips the copy
                    // fallback.
                    return GetDataColumn(ac, uri, null, null);
                }
                // File
                else if ("file".Equals(uri.Scheme, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Plain file URIs already hold the path.
                    return uri.Path;
                }

            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            // Reached by branches that set finalPath only: pre-19 lookups, downloads, media, and
            // primary-storage misses. It is also reached when any branch throws.
            if (string.IsNullOrEmpty(finalPath))
            {
                finalPath = GetPathFromDrive(ac, uri.ToString());
            }

            return finalPath;
        }

        public static bool IsIntentTypeVideo(string IntentType)
        {
            return IntentType.StartsWith("video/", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Copies the content behind uri into sdCardPath under a new unique name and returns the
        /// full path, or null on any failure. The caller owns the copy; nothing here deletes it.
        /// </summary>
        public static string GetPathFromDrive(Android.App.Activity ac, string uri)
        {
            try
            {
                Java.IO.File file = new Java.IO.File(sdCardPath);
                // The MIME type supplies the file extension. When the resolver reports no type,
                // the Substring below throws and the method returns null.
                string ext = ac.ContentResolver.GetType(Android.Net.Uri.Parse(uri));
                // Keeps the text after the last '/': "image/jpeg" gives "jpeg" and
                // "application/pdf" gives "pdf".
                ext = ext.Substring(ext.LastIndexOf("/") + 1);

                if (!file.Exists())
                {
                    file.Mkdir();
                }
                // Timestamp ticks plus a seven-digit random number keep names apart when several
                // copies are made in quick succession.
                string fileNamePath = "GarteVel" + DateTime.Now.Ticks + new System.Random().Next(1000000, 9999999);
                Java.IO.File outputFile = new Java.IO.File(file, fileNamePath + "." + ext);
                // Opens a Java stream on the output file; its descriptor is synced in the finally
                // block below.
                Java.IO.FileOutputStream outath = new Java.IO.FileOutputStream(outputFile);

                string fullFilePath = sdCardPath + fileNamePath + "." + ext;
                // FileMode.Create truncates a file that already has this name.
                FileStream fs = new FileStream(fullFilePath, FileMode.Create);
                Java.IO.BufferedOutputStream outDrive = new Java.IO.BufferedOutputStream(fs);
                Stream input = ac.ContentResolver.OpenInputStream(Android.Net.Uri.Parse(uri));
                try
                {
                    // Copies in 8 KB chunks until Read returns 0, so large files never sit in
                    // memory whole.
                    byte[] buffer = new byte[8192];
                    int read;
                    while ((read = input.Read(buffer, 0, buffer.Count())) > 0)
                    {
                        outDrive.Write(buffer, 0, read);
                    }
                    outDrive.Flush();
                }
                finally
                {
                    // Syncing the descriptor flushes file data to storage before the path is
                    // handed back.
                    outath.FD.Sync();
                    outDrive.Close();
                    input.Close();
                }
                // Same path as outputFile, built as a string so callers can use it directly.
                return fullFilePath;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return null;
        }

        /// <summary>
        /// Two queries. The first reads column 0 of the URI's first row and keeps the text after
        /// the last ':' as an image id ("image:42" gives "42"). The second looks that id up in
        /// MediaStore images and returns its `_data` path, or null.
        /// </summary>
        public static string GetPathToImage(Android.App.Activity activity, Android.Net.Uri uri)
        {
            string finalPath = string.Empty;

            using (var imageTypesCursor = activity.ContentResolver.Query(uri, null, null, null, null))
            {
                // Assumes the first column holds an id-like value; if the query returns no row,
                // GetString throws. This overload has no catch, so callers must handle that.
                imageTypesCursor.MoveToFirst();
                var columnString = imageTypesCursor.GetString(0);
                // If there is no ':', LastIndexOf returns -1 and the whole string is used as the
                // id.
                finalPath = columnString.Substring(columnString.LastIndexOf(":") + 1);
            }

            string path = null;
            string selection = MediaStore.Images.Media.InterfaceConsts.Id + " =? ";

            // Only external image rows are searched, so videos and other files give null.
            using (ICursor cursor = activity.ContentResolver.Query(MediaStore.Images.Media.ExternalContentUri, null, selection, new string[] { finalPath }, null))
            {
                if (cursor == null)
                    return path;

                if (cursor.MoveToFirst())
                {
                    int column_index = cursor.GetColumnIndexOrThrow(MediaStore.Images.Media.InterfaceConsts.Data);
                    path = cursor.GetString(column_index);
                }
                cursor.Close();
            }

            return path;
        }
        /// <summary>
        /// Used by GetPath. Returns the `_data` value of the first row, or null when there is no
        /// row, no such column, or a null cursor. Exceptions from the query propagate to the
        /// caller.
        /// </summary>
        private static string GetDataColumn(Android.App.Activity context, Android.Net.Uri uri, string selection, string[] selectionArgs)
        {
            ICursor cursor = null;
            string dataCol = MediaStore.Files.FileColumns.Data;
            string[] projection = new[] { dataCol };
            try
            {
                cursor = context.ContentResolver.Query(uri, projection, selection, selectionArgs, null);
                // MoveToFirst returns false on an empty result, which avoids reading from a cursor
                // with no rows.
                if (cursor != null && cursor.MoveToFirst())
                {
                    int index = cursor.GetColumnIndex(dataCol);
                    if (index >= 0)
                    {
                        return cursor.GetString(index);
                    }
                }
            }
            finally
            {
                // Runs after the return above too, so the cursor is closed on every exit.
                if (cursor != null)
                    cursor.Close();
            }
            return null;
        }

        /// <summary>
        /// Does the same id-then-MediaStore lookup as GetPathToImage(Activity, Uri), with the
        /// activity first. The other GetRealPathFromURI takes the URI first and behaves
        /// differently.
        /// </summary>
        public static string GetRealPathFromURI(Android.App.Activity activity, Android.Net.Uri uri)
        {
            string finalpath = "";

            using (ICursor imageTypesCursor = activity.ContentResolver.Query(uri, null, null, null, null))
            {
                imageTypesCursor.MoveToFirst();
                var columnString = imageTypesCursor.GetString(0);
                finalpath = columnString.Substring(columnString.LastIndexOf(":") + 1);
            }

            string path = null;
            string selection = MediaStore.Images.Media.InterfaceConsts.Id + " =? ";

            using (ICursor cursor = activity.ContentResolver.Query(MediaStore.Images.Media.ExternalContentUri, null, selection, new string[] { finalpath }, null))
            {
                if (cursor == null)
                    return path;

                // The column index is resolved before moving the cursor; a provider without
                // `_data` throws here.
                int column_index = cursor.GetColumnIndexOrThrow(MediaStore.Images.Media.InterfaceConsts.Data);
                if (cursor.MoveToFirst())
                {
                    path = cursor.GetString(column_index);
                }
            }

            return path;
        }

        /// <summary>
        /// Resolves a path without the copy fallback that GetPath uses. It returns null for
        /// anything it cannot map. Exceptions, including a non-numeric document id, are not caught.
        /// </summary>
        public static string GetActualPathFromFile(Android.App.Activity activity, Android.Net.Uri uri)
        {
            bool isKitKat = (int)Android.OS.Build.VERSION.SdkInt >= 19;

            // The else branch below handles every URI that is not a document URI, on any API
            // level.
            if (isKitKat && DocumentsContract.IsDocumentUri(activity, uri))
            {
                // ExternalStorageProvider
                if (IsExternalStorageDocument(uri))
                {
                    // Unlike GetPath, "primary" is matched ignoring case here.
                    string docId = DocumentsContract.GetDocumentId(uri);
                    char[] DELIMITER = new char[] { ':' };
                    string[] split = docId.Split(DELIMITER);
                    string type = split[0];
                    if ("primary".Equals(type, StringComparison.OrdinalIgnoreCase))
                    {
                        return Android.OS.Environment.ExternalStorageDirectory + "/" + split[1];
                    }
                }
                else if (IsDownloadsDocument(uri))
                {
                    string docId = DocumentsContract.GetDocumentId(uri);
                    char[] DELIMITER = new char[] { ':' };
                    string[] dirs = docId.Split(DELIMITER);
                    string type = dirs[0];
                    // When the downloads document id contains ':', the text after it is
                    // returned directly as the path; otherwise no path is known.
                    return dirs.Length > 1 ? dirs[1] : null;
                }
                else if (IsMediaDocument(uri))
                {
                    // Same type-to-collection mapping as GetPath, but it uses the public
                    // getDataColumn, which throws when `_data` is missing.
                    string docId = DocumentsContract.GetDocumentId(uri);
                    char[] DELIMITER = new char[] { ':' };
                    string[] split = docId.Split(DELIMITER);
                    string type = split[0];
                    Android.Net.Uri contentUri = null;

                    if ("image".Equals(type))
                    {
                        contentUri = MediaStore.Images.Media.ExternalContentUri;
                    }
                    else if ("video".Equals(type))
                    {
                        contentUri = MediaStore.Video.Media.ExternalContentUri;
                    }
                    else if ("audio".Equals(type))
                    {
                        contentUri = MediaStore.Audio.Media.ExternalContentUri;
                    }

                    string selection = "_id=?";
                    string[] selectionArgs = new string[] { split[1] };

                    return getDataColumn(activity, contentUri, selection, selectionArgs);
                }
            }
            else
            {
                // Document URIs from other authorities reach none of these branches and return
                // null.
                if ("content".Equals(uri.Scheme, StringComparison.OrdinalIgnoreCase))
                {
                    // For Google Photos, only the URI's last path segment is returned.
                    if (IsGooglePhotosUri(uri))
                    {
                        return uri.LastPathSegment;
                    }
                    return getDataColumn(activity, uri, null, null);
                }
                else if ("file".Equals(uri.Scheme, StringComparison.OrdinalIgnoreCase))
                {
                    return uri.Path;
                }
            }
            return null;
        }

        /// <summary>
        /// Public twin of GetDataColumn. The difference is GetColumnIndexOrThrow: a missing `_data`
        /// column raises an exception instead of returning null. The finally block closes the
        /// cursor first.
        /// </summary>
        public static string getDataColumn(Android.App.Activity activity, Android.Net.Uri uri, string selection, string[] selectionArgs)
        {
            ICursor cursor = null;
            string column = "_data";
            string[] projection = new[] { column };

            try
            {
                cursor = activity.ContentResolver.Query(uri, projection, selection, selectionArgs, null);
                if (cursor != null && cursor.MoveToFirst())
                {
                    // On a result with no rows, MoveToFirst fails and the method returns null
                    // without reaching this line.
                    int columnIndex = cursor.GetColumnIndexOrThrow(column);
                    return cursor.GetString(columnIndex);
                }
            }
            finally
            {
                if (cursor != null)
                    cursor.Close();
            }
            return null;
        }

        /// <summary>
        /// Scales the image down to the given width, keeping its aspect ratio, and never scales up.
        /// The output is always re-encoded as JPEG at quality 100, even when the size is unchanged.
        /// </summary>
        public static byte[] ResizeImage(byte[] imageData, float width, float height)
        {
            Bitmap originalImage = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length);
            int originalHeight = originalImage.Height;
            int originalWidth = originalImage.Width;
            // Width divided by height, so a 2000×1000 image has a ratio of 2.
            float ratio = (float)originalWidth / (float)originalHeight;
            float newHeight, newWidth = originalWidth;
            if (originalWidth > width)
            {
                newWidth = width;
            }
            // With width 800, the 2000×1000 image becomes 800×400. A 600×300 image with the same
            // limit stays 600×300.
            newHeight = newWidth / ratio;

            var resizedImage = Bitmap.CreateScaledBitmap(originalImage, (int)newWidth, (int)newHeight, false);

            using (var stream = new MemoryStream())
            {
                // Quality 100 keeps the most detail, at the cost of file size.
                resizedImage.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                return stream.ToArray();
            }
        }

        #region resize Image

        //Image/media stuff
        private static bool IsExternalStorageDocument(Android.Net.Uri uri)
        {
            // Authority of the Android external-storage document provider; GetPath and
            // GetActualPathFromFile use it to choose the "primary:path" branch.
            return "com.android.externalstorage.documents".Equals(uri.Authority);
        }

        private static bool IsDownloadsDocument(Android.Net.Uri uri)
        {
            return "com.android.providers.downloads.documents".Equals(uri.Authority);
        }

        private static bool IsMediaDocument(Android.Net.Uri uri)
        {
            return "com.android.providers.media.documents".Equals(uri.Authority);
        }

        /// <summary>
        /// Matches any authority that contains "com.google.android.apps". The path check runs only
        /// when the URI has no authority.
        /// </summary>
        private static bool IsGooglePhotosUri(Android.Net.Uri uri)
        {
            if (uri.Authority != null)
                return uri.Authority.Contains("com.google.android.apps");

            return uri != null && !string.IsNullOrEmpty(uri.Path) && uri.Path.Contains("com.google.android.apps");
        }
        #endregion
        #endregion

        #region method Execute Android functions

        /// <summary>
        /// Hides the keyboard for whichever window holds pView; the view does not need focus.
        /// Application.Context is used so no activity reference is needed.
        /// </summary>
        public static void HideKeyboard(View pView)
        {
            InputMethodManager imm = (InputMethodManager)Application.Context.GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(pView.WindowToken, 0);
        }
        public static void ShowKeyboard(View pView)
        {
            // Posting delays the request until the view has finished pending work such as layout.
            // A view that is not yet attached then still gets the keyboard.
            pView.Post(new Java.Lang.Runnable(() =>
            {
                InputMethodManager imm = (InputMethodManager)Application.Context.GetSystemService(Context.InputMethodService);
                imm.ShowSoftInput(pView, 0);
            }));

        }

        /// <summary>
        /// Shows a two-button confirmation and reports the choice through clicked: true for the
        /// positive button and false for the negative one. The call returns before the user
        /// answers.
        /// </summary>
        public static void ShowAlert(Android.App.Activity activity, string title, string positiveText, string negativeText, Action<bool> clicked, string Message = "")
        {
            // Dialogs must be built and shown on the UI thread, so callers on background threads
            // can use this directly.
            activity.RunOnUiThread(() =>
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(activity, Resource.Style.DialogTheme);
                // Not cancelable, so back and outside taps do nothing; the dialog closes only
                // through its buttons.
                alert.SetCancelable(false);
                if (!string.IsNullOrEmpty(title))
                {
                    alert.SetTitle(title);
                }

                if (!string.IsNullOrEmpty(Message))
                {
                    alert.SetMessage(Message);
                }

                alert.SetPositiveButton(positiveText, (s, args) =>
                {
                    clicked?.Invoke(true);
                });
                // With a null or whitespace negativeText, the dialog has only the positive button.
                if (!string.IsNullOrWhiteSpace(negativeText))
                {
                    alert.SetNegativeButton(negativeText, (s, args) =>
                    {
                        clicked?.Invoke(false);
                    });
                }
                var dialog = alert.Create();
                dialog.Show();
                // Buttons exist only after Show(). The negative one can be null when it was not
                // added, hence the null-conditional call.
                var buttonBackground = dialog.GetButton((int)DialogButtonType.Negative);
                buttonBackground?.SetTextColor(Utils.TopNavBackgroundColor);
                var buttonBackground1 = dialog.GetButton(((int)DialogButtonType.Positive));
                buttonBackground1.SetTextColor(Utils.TopNavBackgroundColor);
            });
        }

        /// <summary>
        /// Shows a message with a single OK button that only closes the dialog. It runs on the UI
        /// thread, and the call returns right away.
        /// </summary>
        public static void ShowAlertOnlyMessage(Android.App.Activity activity, string Message = "")
        {
            activity.RunOnUiThread(() =>
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(activity, Resource.Style.DialogTheme);
                alert.SetCancelable(false);

                if (!string.IsNullOrEmpty(Message))
                {
                    alert.SetMessage(Message);
                }

                // The empty handler still closes the dialog, because AlertDialog buttons dismiss
                // it by default.
                alert.SetPositiveButton(Resource.String.Ok, (s, args) =>
                {
                });
                var dialog = alert.Create();
                dialog.Show();
                var buttonBackground = dialog.GetButton((int)DialogButtonType.Negative);
                buttonBackground?.SetTextColor(Utils.TopNavBackgroundColor);
                var buttonBackground1 = dialog.GetButton(((int)DialogButtonType.Positive));
                buttonBackground1.SetTextColor(Utils.TopNavBackgroundColor);
            });
        }

        /// <summary>
        /// Converts density-independent pixels to pixels and truncates the result. For example, 16
        /// dp at density 2.625 gives 42.
        /// </summary>
        public static int DpToPixels(int dp)
        {
            float density = Application.Context.Resources.DisplayMetrics.Density;
            return (int)(dp * density);
        }

        /// <summary>
        /// Reads a whole file into memory with one Read call. Returns null if the file cannot be
        /// opened or read.
        /// </summary>
        public static byte[] GetByteFromImagePath(string path)
        {
            try
            {
                FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                byte[] bt = new byte[fileStream.Length];
                // The length is converted to int, so a file over int.MaxValue bytes throws here
                // and the method returns null.
                fileStream.Read(bt, 0, Convert.ToInt32(fileStream.Length));
                fileStream.Close();
                return bt;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return null;
        }

        /// <summary>
        /// Resolves the URI to a path, then guesses the type from the file name's extension; ".jpg"
        /// gives "image/jpeg". The guess can be null for unknown extensions. An exception gives an
        /// empty string.
        /// </summary>
        public static string GetMimeType(Android.App.Activity ac, Android.Net.Uri uri)
        {
            string mimeType = string.Empty;
            try
            {
                var path = GetPathToImage(ac, uri.ToString());

                if (path != null)
                {
                    // Only the name is examined; the file contents are not read.
                    mimeType = URLConnection.GuessContentTypeFromName(path);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return mimeType;
        }

        /// <summary>
        /// Extracts a frame thumbnail from a video file, saves it as a PNG in the app folder, and
        /// returns that file's path. If creating the thumbnail fails, the path stays empty.
        /// </summary>
        public static string getThumnailPath(string videoFileName)
        {
            string path = string.Empty;

            try
            {
                float width = 0, height = 0;
                // MiniKind asks for the smaller of the standard thumbnail kinds.
                Bitmap ThumbImage = ThumbnailUtils.CreateVideoThumbnail(videoFileName, ThumbnailKind.MiniKind);
                width = ThumbImage.Width * 2;
                height = ThumbImage.Height * 2;

                Java.IO.File file = new Java.IO.File(sdCardPath);

                if (!file.Exists())
                {
                    file.Mkdir();
                }
                // The name comes from timestamp ticks, so two calls within the same tick would
                // write to the same file.
                path = sdCardPath + "/imagesrec_" + DateTime.Now.Ticks.ToString() + ".png";

                FileStream fs = new FileStream(path, FileMode.Create);
                ThumbImage.Compress(Bitmap.CompressFormat.Png, 100, fs);
                fs.Close();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return path;
        }
        /// <summary>
        /// Finds a path for a picked document. Google Photos content is copied. Other content URIs
        /// map to the Download folder plus the display name. Everything else, or a failed lookup,
        /// goes to the downloads-id lookup, with a "raw:" path as the last resort.
        /// </summary>
        public static string getPDFPath(Android.App.Activity activity, Android.Net.Uri uri)
        {
            ICursor cursor = null;
            try
            {
                if ("content".Equals(uri.Scheme, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (IsGooglePhotosUri(uri))
                    {
                        string drivePath = GetPathFromDrive(activity, uri.ToString());
                        var uriDrive = drivePath != null ? Android.Net.Uri.Parse(drivePath) : null;
                        if (uriDrive != null)
                        {
                            return uriDrive.ToString().Replace("file://", "");
                        }
                    }
                    else
                    {
                        // Only the display name is requested; the path below is assumed to be in
                        // the public Download folder and is not checked to exist.
                        cursor = activity.ContentResolver.Query(uri, new string[] { MediaStore.MediaColumns.DisplayName }, null, null, null);
                        if (cursor != null && cursor.MoveToFirst())
                        {
                            string fileName = cursor.GetString(0);
                            // A display name "a.pdf" gives "<external storage>/Download/a.pdf".
                            string path = Android.OS.Environment.ExternalStorageDirectory.ToString() + "/Download/" + fileName;
                            if (!TextUtils.IsEmpty(path))
                            {
                                return path;
                            }
                        }
                    }
                }
            }
            finally
            {
                cursor?.Close();
            }
            try
            {
                // Reached for non-content URIs, for content URIs whose cursor had no row, and when
                // the Google Photos copy failed. GetDocumentId or ToInt64 throw for non-document
                // or non-numeric ids.
                var id = DocumentsContract.GetDocumentId(uri);
                Android.Net.Uri contentUri = ContentUris.WithAppendedId(Android.Net.Uri.Parse("content://downloads/public_downloads"), Convert.ToInt64(id));
                return getDataColumn(activity, contentUri, null, null);
            }
            catch (Exception ex)
            {
                ex.LogException();
                // Strips a leading "/document/raw:", then a leading "raw:".
                // "/document/raw:/storage/emulated/0/Download/a.pdf" gives
                // "/storage/emulated/0/Download/a.pdf".
                return Regex.Replace(Regex.Replace(uri.Path, "^/document/raw:", ""), "^raw:", "");
            }
        }

        /// <summary>
        /// Dispatches on type; any value other than FADE_IN leaves the view as it is.
        /// </summary>
        public static void Animate(View view, int position, int type)
        {
            if (type == Utils.FADE_IN)
            {
                AnimateFadeIn(view, position);
            }
        }

        /// <summary>
        /// Fades a list item in with a delay that grows with its position, so rows appear one after
        /// another. Position -1 marks a single first item with a fixed delay.
        /// </summary>
        private static void AnimateFadeIn(View view, int position)
        {
            bool isFirstPosition = position == -1;
            position = position + 1;

            view.Alpha = 0;
            AnimatorSet animatorSet = new AnimatorSet();
            ObjectAnimator animator1 = ObjectAnimator.OfFloat(view, "alpha", 0f, .5f, 1f);//fadein

            // Starting a single-value animator sets alpha to 0 at once, so the view stays hidden
            // through the delay.
            ObjectAnimator animator2 = ObjectAnimator.OfFloat(view, "alpha", new float[] { 0f });
            animator2.Start();

            // Position -1 waits 250 ms. Other positions wait (position + 1) × 500 / 3 ms in
            // integer maths: position 0 waits 166 ms and position 2 waits 500 ms.
            animator1.StartDelay = isFirstPosition ? DURATION_IN_FADE_ID / 2 : (position * DURATION_IN_FADE_ID / 3);
            animator1.SetDuration(DURATION_IN_FADE_ID);

            animatorSet.Play(animator1);
            animatorSet.Start();
        }

        /// <summary>
        /// Renders HTML into a TextView and replaces each link with MyClickableSpan1, so a tap
        /// opens the URL in an ACTION_VIEW activity. Failures are logged and the view keeps its old
        /// text.
        /// </summary>
        public static void HtmlTextWithLink(Context context, TextView textView, string html)
        {
            try
            {
                textView.MovementMethod = LinkMovementMethod.Instance;
                var result = Build.VERSION.SdkInt >= BuildVersionCodes.N ? Html.FromHtml(html, FromHtmlOptions.ModeLegacy) : Html.FromHtml(html);
                var builder = new SpannableStringBuilder(result);
                // GetSpans returns the spans of one Java class only, so only URLSpan links are
                // rewritten; other formatting spans stay as they are.
                var span = builder.GetSpans(0, result.Length(), Java.Lang.Class.FromType(typeof(URLSpan)));
                foreach (var s in span)
                {
                    MakeLinkClickable(builder, context, (URLSpan)s);
                }

                textView.SetText(builder, TextView.BufferType.Spannable);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// EditText version of HtmlTextWithLink, with the same parsing and link replacement.
        /// </summary>
        public static void HtmlTextWithLink(Context context, EditText edtText, string html)
        {
            try
            {
                edtText.MovementMethod = LinkMovementMethod.Instance;
                var result = Build.VERSION.SdkInt >= BuildVersionCodes.N ? Html.FromHtml(html, FromHtmlOptions.ModeLegacy) : Html.FromHtml(html);
                var builder = new SpannableStringBuilder(result);
                var span = builder.GetSpans(0, result.Length(), Java.Lang.Class.FromType(typeof(URLSpan)));
                foreach (var s in span)
                {
                    MakeLinkClickable(builder, context, (URLSpan)s);
                }

                edtText.SetText(builder, TextView.BufferType.Spannable);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// ACTION_DIAL opens the dialer with the number filled in and does not place the call. When
        /// no dialer app exists, the failure to start is logged.
        /// </summary>
        public static void DialPhone(Android.App.Activity _context, string number)
        {
            try
            {
                Intent intent = new Intent(Intent.ActionDial);
                intent.SetData(global::Android.Net.Uri.Parse("tel:" + number));
                _context.StartActivity(intent);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// ACTION_SENDTO with a mailto: URI limits the chooser to email apps. The address is also
        /// put in EXTRA_EMAIL.
        /// </summary>
        public static void SendEmail(Android.App.Activity _context, string Email)
        {
            try
            {
                Intent intent = new Intent(Intent.ActionSendto);
                intent.SetData(global::Android.Net.Uri.Parse("mailto:" + Email));
                intent.PutExtra(Intent.ExtraEmail, Email);
                _context.StartActivity(Intent.CreateChooser(intent, "Send Email"));
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public static void OpenWebsite(Android.App.Activity _context, string website)
        {
            try
            {
                Intent intent = new Intent(Intent.ActionView);
                if (!website.StartsWith("https://") && !website.StartsWith("http://"))
                {
                    website = "http://" + website;
                }
                intent.SetData(Android.Net.Uri.Parse(website));
                _context.StartActivity(intent);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Shows the floating action menu while the list scrolls up and hides it while the list
        /// scrolls down. Call it from the list's scroll callback; each call compares against the
        /// previous call's distance.
        /// </summary>
        public static void ListScroll(ListView list, FloatingActionMenu fabMenu)
        {
            try
            {
                View firstItem = list.GetChildAt(0);
                if (firstItem == null)
                    return;

                // Approximates the scroll offset on the assumption that all rows match the first
                // child's height. First visible row 3, row height 100 and top -20 give 320.
                int currentDistance = list.FirstVisiblePosition * firstItem.Height - firstItem.Top;
                // An unchanged distance leaves the menu visibility as it is.
                if (currentDistance < previousDistance)
                {
                    fabMenu.Visibility = ViewStates.Visible;
                }
                else if (currentDistance > previousDistance)
                {
                    fabMenu.Visibility = ViewStates.Invisible;
                }
                previousDistance = currentDistance;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens a 12-hour time picker set to the current time. A pick writes "selectedDate hh:mm
        /// tt" into txtTime and calls _dateTime. The returned string is txtTime's text when the
        /// dialog opens, because the pick arrives later.
        /// </summary>
        public static string TimePicker(Android.App.Activity activity,
            TextView txtTime, string selectedDate, Action _dateTime)
        {
            string dTime = string.Empty;
            try
            {
                var _calendar = Java.Util.Calendar.Instance;

                // The false argument means not 24-hour, so the dialog shows AM/PM.
                TimePickerDialog timePicker = new TimePickerDialog(activity, global::Android.Resource.Style.ThemeHoloLightDialog,
                        (s, args) =>
                        {
                            string millScond1 = new System.Text.StringBuilder().Append(args.HourOfDay).Append(":")
                            .Append(args.Minute).ToString();
                            // Parsing "H:m" accepts unpadded values, so hour 14 and minute 5
                            // ("14:5") become "02:05 PM" after formatting.
                            DateTime orignalDate1 = DateTime.ParseExact(millScond1, "H:m", null);
                            var newDate = orignalDate1.ToString(TimeFormat, CultureInfo.InvariantCulture);
                            txtTime.Text = selectedDate + " " + newDate;
                            _dateTime?.Invoke();
                        }, _calendar.Get(CalendarField.HourOfDay), _calendar.Get(CalendarField.Minute),
                    false);
                timePicker.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

                timePicker.Show();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            // Returned before the user has chosen anything, since Show() does not block.
            return txtTime.Text;
        }

        /// <summary>
        /// Swaps a URLSpan for MyClickableSpan1 over the same range with the same flags.
        /// </summary>
        private static void MakeLinkClickable(ISpannable strBuilder, Context context, URLSpan span)
        {
            try
            {
                int start = strBuilder.GetSpanStart(span);
                int end = strBuilder.GetSpanEnd(span);
                SpanTypes flags = strBuilder.GetSpanFlags(span);
                MyClickableSpan1 clickable = new MyClickableSpan1(context, span);
                strBuilder.SetSpan(clickable, start, end, flags);
                // The original span is removed so only the replacement handles the tap.
                strBuilder.RemoveSpan(span);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens FullScreenImageViewActivity with the path in the "photo" extra and a slide-up
        /// transition. An empty path does nothing.
        /// </summary>
        public static void ToFullScreen(Android.App.Activity activity, string path)
        {
            try
            {
                if (!string.IsNullOrEmpty(path))
                {
                    Intent i = new Intent(activity, typeof(FullScreenImageViewActivity));
                    i.PutExtra("photo", path);
                    activity.StartActivity(i);
                    EnterBottomAnim(activity);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Uses the system resources, so this is the full display height in pixels, independent of
        /// any activity or window.
        /// </summary>
        public static int getScreenHeight()
        {
            return Android.Content.Res.Resources.System.DisplayMetrics.HeightPixels;
        }
        #endregion

        /// <summary>
        /// Click span that opens its URL through the context it was given, instead of URLSpan's
        /// default handling.
        /// </summary>
        private class MyClickableSpan1 : ClickableSpan
        {
            private readonly URLSpan _span;
            private readonly Context _context;
            public MyClickableSpan1(Context context, URLSpan span)
            {
                _span = span;
                _context = context;
            }

            /// <summary>
            /// The URL is parsed on each click. An activity that cannot handle it makes
            /// StartActivity throw, and nothing here catches that.
            /// </summary>
            public override void OnClick(View widget)
            {
                var uri = global::Android.Net.Uri.Parse(_span.URL);
                Intent intent = new Intent(Intent.ActionView, uri);
                _context.StartActivity(intent);
            }

        }

    }
}
